using System;
using System.Collections.Generic;
using System.Linq;

namespace GALVILOR.COMMON
{
    /// <summary>
    /// Holds no fields; every member depends only on its arguments, apart from the report check
    /// that reads the current clock, so the methods can be called in any order and none relies on
    /// another having run first.
    /// </summary>
    public static class CommonValidations
    {
        #region Comm Lib Module

        /// <summary>
        /// Passes any non-null, non-empty text; a path of only spaces counts as present, and
        /// nothing checks that the path exists on disk.
        /// </summary>
        public static bool ValidateCONFIGPATH(string CONFIGPATH)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(CONFIGPATH))
            {
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Only presence is tested: the key text is not parsed, decoded or length-checked, so any
        /// non-empty string passes.
        /// </summary>
        public static bool ValidatePRIVATEKEY(string PRIVATEKEY)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(PRIVATEKEY))
            {
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Same presence-only rule as the private key check; null and empty are rejected alike by
        /// string.IsNullOrEmpty.
        /// </summary>
        public static bool ValidatePUBLICKEY(string PUBLICKEY)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(PUBLICKEY))
            {
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Presence only; the certificate text is not loaded or parsed here.
        /// </summary>
        public static bool ValidateCACERT(string CACERT)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(CACERT))
            {
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Presence only; the list text is not opened or read.
        /// </summary>
        public static bool ValidateCRL(string CRL)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(CRL))
            {
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Presence only; no length or character rules apply to the passphrase.
        /// </summary>
        public static bool ValidatePRIVATEKEYPASSPHRASE(string PRIVATEKEYPASSPHRASE)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(PRIVATEKEYPASSPHRASE))
            {
                isValid = false;
            }

            return isValid;
        }

        /// <summary>
        /// Presence only; the receiver key text is passed through without any format check.
        /// </summary>
        public static bool ValidateRECIEVERPUBLICKEY(string RECIEVERPUBLICKEY)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(RECIEVERPUBLICKEY))
            {
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Presence only; unlike the member and user numbers, the serial number has no fixed length
        /// or digit rule.
        /// </summary>
        public static bool ValidateSERIALNUMBER(string SERIALNUMBER)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(SERIALNUMBER))
            {
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Presence only, like the other path checks in this region.
        /// </summary>
        public static bool ValidateEXPORTPATH(string EXPORTPATH)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(EXPORTPATH))
            {
                isValid = false;
            }
            return isValid;
        }
        /// <summary>
        /// Presence only; the copy path is checked independently of the main price update path and
        /// may equal it.
        /// </summary>
        public static bool ValidatePRICEUPDATECSVCOPYPATH(string PRICEUPDATECSVCOPYPATH)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(PRICEUPDATECSVCOPYPATH))
            {
                isValid = false;
            }
            return isValid;
        }
        /// <summary>
        /// Presence only; nothing checks the file extension or that the file exists.
        /// </summary>
        public static bool ValidatePRICEUPDATECSVPATH(string PRICEUPDATECSVPATH)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(PRICEUPDATECSVPATH))
            {
                isValid = false;
            }
            return isValid;
        }
        #endregion

        #region Comm-Control Module

        /// <summary>
        /// This method is used to Validate IPAddress
        /// </summary>
        public static bool ValidateIPAddress(string IPAddressInput)
        {
            bool isValid = true;
            // The ternary maps null or empty to false and anything else to true; the text is not
            // parsed as an address, so a host name or malformed text still passes.
            isValid = (string.IsNullOrEmpty(IPAddressInput)) ? false : true;
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate Port
        /// </summary>
        public static bool ValidatePort(int Port)
        {
            bool isValid = true;
            // Accepts 1 to 65535 inclusive, the full range a 16-bit port number allows; 0,
            // negatives and 65536 fail.
            if (Port <= 0 || Port > 65535)
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate MaxMessageBytes
        /// </summary>
        public static bool ValidateMaxMessageBytes(int MaxMessageBytes)
        {
            bool isValid = true;
            if (MaxMessageBytes < 1024)
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate COMM TYPE
        /// </summary>
        public static bool ValidateCOMMTYPE(string COMMTYPE)
        {
            bool isValid = true;
            // The comparison is ordinal and case-sensitive, so "Client" or " server" fail, and
            // null fails because it equals neither literal.
            if (COMMTYPE != "client" && COMMTYPE != "server")
            {
                isValid = false;
            }

            return isValid;
        }
        /// <summary>
        /// This method is used to Validate PROTOCOL
        /// </summary>
        public static bool ValidatePROTOCOL(string PROTOCOL)
        {
            bool isValid = true;
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate UDPMode
        /// </summary>
        public static bool ValidateUDPMode(string UDPMode)
        {
            bool isValid = true;
            // Only the exact upper-case literals pass; "multicast" or "Broadcast" fail, and null
            // fails because it equals neither.
            if (UDPMode != "MULTICAST" && UDPMode != "BROADCAST")
            {
                isValid = false;
            }
            return isValid;

        }
        /// <summary>
        /// This method is used to Validate MQManagerName
        /// </summary>
        public static bool ValidateMQManagerName(string MQManagerName)
        {
            bool isValid = true;
            // Only the space character is rejected inside the name; tabs and other white space
            // still pass. The null test comes first so Contains is never called on null.
            if (string.IsNullOrEmpty(MQManagerName) || MQManagerName.Contains(" "))
            {
                isValid = false;
            }
            return isValid;

        }
        /// <summary>
        /// This method is used to Validate MQ_FMTType
        /// </summary>
        public static bool ValidateMQ_FMTType(string MQ_FMTType)
        {
            bool isValid = true;
            // Only the exact lower-case literal "string" passes; any other format name, in any
            // case, fails.
            if (string.IsNullOrEmpty(MQ_FMTType) || MQ_FMTType != "string")
            {
                isValid = false;
            }
            return isValid;

        }
        /// <summary>
        /// This method is used to Validate MQ_Protocol
        /// </summary>
        public static bool ValidateMQ_Protocol(string MQ_Protocol)
        {
            bool isValid = true;
            // Only the exact upper-case "TCP" passes; "tcp" fails.
            if (string.IsNullOrEmpty(MQ_Protocol) || MQ_Protocol != "TCP")
            {
                isValid = false;
            }
            return isValid;

        }
        /// <summary>
        /// This method is used to Validate MQ_Channel
        /// </summary>
        public static bool ValidateMQ_Channel(string MQ_Channel)
        {
            bool isValid = true;
            // Same rule as the queue manager name: non-empty and free of the space character.
            if (string.IsNullOrEmpty(MQ_Channel) || MQ_Channel.Contains(" "))
            {
                isValid = false;
            }
            return isValid;

        }
        /// <summary>
        /// This method is used to Validate MQ_Queue
        /// </summary>
        public static bool ValidateMQ_Queue(string MQ_Queue)
        {
            bool isValid = true;
            // Same rule as the channel: non-empty and free of the space character.
            if (string.IsNullOrEmpty(MQ_Queue) || MQ_Queue.Contains(" "))
            {
                isValid = false;
            }
            return isValid;

        }

        public static bool ValidateMEMBERNO(string MEMBERNO)
        {
            bool isValid = true;
            // Requires exactly five characters of any kind; the content is not checked for digits,
            // so "AB12C" passes.
            if (string.IsNullOrEmpty(MEMBERNO) || MEMBERNO.Length != 5)
            {
                isValid = false;
            }
            return isValid;
        }

        public static bool ValidateUSERNO(string USERNO)
        {
            bool isValid = true;
            // Same fixed five-character rule as the member number, with no check on the characters
            // themselves.
            if (string.IsNullOrEmpty(USERNO) || USERNO.Length != 5)
            {
                isValid = false;
            }
            return isValid;
        }

        public static bool ValidateLUDDNO(string LUDDNO)
        {
            bool isValid = true;
            //LUDDNO is numeric only; the range check rejects a leading "-" sign
            int result;
            // The length test runs before TryParse, so only five-character text is parsed.
            // TryParse with default settings also accepts surrounding white space and a leading
            // plus sign, so values such as "+1234" or " 1234" pass as well.
            if (string.IsNullOrEmpty(LUDDNO) || LUDDNO.Length != 5
                || !int.TryParse(LUDDNO, out result) || result < 0)
            {
                isValid = false;
            }
            return isValid;
        }

        public static bool ValidateENVIRONMENT(string ENVIRONMENT)
        {
            bool isValid = true;
            // Presence only; the environment name is not matched against a list.
            if (string.IsNullOrEmpty(ENVIRONMENT))
            {
                isValid = false;
            }
            return isValid;

        }

        public static bool ValidateINSTANCE(string INSTANCE)
        {
            bool isValid = true;
            // Presence only; any non-empty instance name passes.
            if (string.IsNullOrEmpty(INSTANCE))
            {
                isValid = false;
            }
            return isValid;

        }

        public static bool ValidateSYSTEM(string SYSTEM)
        {
            bool isValid = true;
            // Null or empty is handled first so that Length is never read on null.
            if (string.IsNullOrEmpty(SYSTEM))
            {
                isValid = false;
            }
            else
            {
                // Exactly four characters are required, e.g. "ABCD" passes while "ABC" and "ABCDE"
                // fail.
                if (SYSTEM.Length != 4)
                {
                    isValid = false;
                }
            }
            return isValid;
        }

        public static bool ValidateSYSTEMINDICATOR(string SYSTEM)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(SYSTEM))
            {
                isValid = false;
            }
            else
            {
                // Exactly one character is required; the character itself is not restricted.
                if (SYSTEM.Length != 1)
                {
                    isValid = false;
                }
            }
            return isValid;
        }

        public static bool ValidateMESSAGECODE(string MESSAGECODE)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(MESSAGECODE))
            {
                isValid = false;
            }
            else
            {
                // Exactly two characters are required, e.g. "01" passes and "1" fails; digits are
                // not enforced.
                if (MESSAGECODE.Length != 2)
                {
                    isValid = false;
                }
            }
            return isValid;
        }

        public static bool ValidateMESSAGETYPE(string MESSAGETYPE)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(MESSAGETYPE))
            {
                isValid = false;
            }
            else
            {
                // Unlike the fixed-length checks, this sets a minimum: three or more characters
                // pass, so "AB" fails and "ABC" passes.
                if (MESSAGETYPE.Length <= 2)
                {
                    isValid = false;
                }
            }
            return isValid;
        }

        public static bool ValidateENCYPTIONFLAG(string ENCYPTIONFLAG)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(ENCYPTIONFLAG))
            {
                isValid = false;
            }
            else
            {
                // Exactly one character is required, with no restriction on which character.
                if (ENCYPTIONFLAG.Length != 1)
                {
                    isValid = false;
                }
            }
            return isValid;
        }

        public static bool ValidateVERSION(string VERSION)
        {
            bool isValid = true;

            string pattern = @"^^([06]?\d|[0-9]\d|[0-9]\d\d|[0-9]\d\d\d|655[0-2]\d|6553[0-4])\.([06]?\d|[0-9]\d|[0-9]\d\d|[0-9]\d\d\d|655[0-2]\d|6553[0-4])\.([06]?\d|[0-9]\d|[0-9]\d\d|[0-9]\d\d\d|655[0-2]\d|6553[0-4])\.([06]?\d|[0-9]\d|[0-9]\d\d|[0-9]\d\d\d|655[0-2]\d|6553[0-4])$";
            if (string.IsNullOrEmpty(VERSION)
                || !System.Text.RegularExpressions.Regex.IsMatch(VERSION, pattern, System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.CultureInvariant))
            {
                isValid = false;
            }
            return isValid;
        }

        public static bool ValidateLOGPATH(string LOGPATH)
        {
            bool isValid = true;
            // Presence only; the log path is not created or probed.
            if (string.IsNullOrEmpty(LOGPATH))
            {
                isValid = false;
            }
            return isValid;

        }

        public static bool ValidateCSVPATH(string CSVPATH)
        {
            bool isValid = true;
            // Presence only; the CSV path is not checked for existence.
            if (string.IsNullOrEmpty(CSVPATH))
            {
                isValid = false;
            }
            return isValid;
        }

        public static bool ValidateLOGGERMODE(string LOGGERMODE)
        {
            bool isValid = true;
            // Presence only; the logger mode is not matched against a list of modes.
            if (string.IsNullOrEmpty(LOGGERMODE))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate ALGORITHM
        /// </summary>
        public static bool ValidateALGORITHM(string ALGORITHM)
        {
            bool isValid = true;
            // Presence only; the algorithm name is not matched against a known set.
            if (string.IsNullOrEmpty(ALGORITHM))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate ALGOVERSION
        /// </summary>
        public static bool ValidateALGOVERSION(string ALGOVERSION)
        {
            bool isValid = true;
            // Presence only; the version text is not parsed.
            if (string.IsNullOrEmpty(ALGOVERSION))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate ISENABLED
        /// </summary>
        public static bool ValidateISENABLED(string ISENABLED)
        {
            bool isValid = true;
            // Exact upper-case "Y" or "N" only; lower case, null and empty all fail.
            if (ISENABLED != "Y" && ISENABLED != "N")
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate CONNECTIONSTRING
        /// </summary>
        public static bool ValidateCONNECTIONSTRING(string CONNECTIONSTRING)
        {
            bool isValid = true;
            if (string.IsNullOrEmpty(CONNECTIONSTRING) && !(CONNECTIONSTRING.Contains("Data Source"))
                && !(CONNECTIONSTRING.Contains("DATA SOURCE")))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate USERID
        /// </summary>
        public static bool ValidateUSERID(string USERID)
        {
            bool isValid = true;
            // Presence only; the user id has no length or character rule here.
            if (string.IsNullOrEmpty(USERID))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate password
        /// </summary>
        public static bool Validatepassword(string password)
        {
            bool isValid = true;
            // Presence only; no length, strength or character rules apply.
            if (string.IsNullOrEmpty(password))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate PROVIDER
        /// </summary>
        public static bool ValidatePROVIDER(string PROVIDER)
        {
            bool isValid = true;
            // Presence only; any non-empty provider name passes.
            if (string.IsNullOrEmpty(PROVIDER))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate NAME
        /// </summary>
        public static bool ValidateNAME(string NAME)
        {
            bool isValid = true;
            // Presence only; the name is not checked for content.
            if (string.IsNullOrEmpty(NAME))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate INVARIANT
        /// </summary>
        public static bool ValidateINVARIANT(string INVARIANT)
        {
            bool isValid = true;
            // Presence only; the invariant name is not matched against registered names.
            if (string.IsNullOrEmpty(INVARIANT))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate DESCRIPTION
        /// </summary>
        public static bool ValidateDESCRIPTION(string DESCRIPTION)
        {
            bool isValid = true;
            // Presence only; empty descriptions fail, anything else passes.
            if (string.IsNullOrEmpty(DESCRIPTION))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate TYPE
        /// </summary>
        public static bool ValidateTYPE(string TYPE)
        {
            bool isValid = true;
            // Presence only; the type text is not matched against a list.
            if (string.IsNullOrEmpty(TYPE))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate string
        /// </summary>
        public static bool ValidateString(string data)
        {
            bool isValid = true;
            // Same rule as ValidateSTRING: null or empty fails, any other text passes, white space
            // included.
            if (string.IsNullOrEmpty(data))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate STRING
        /// </summary>
        public static bool ValidateSTRING(string VALUE)
        {
            bool isValid = true;
            // Same rule as ValidateString; the two differ only in name.
            if (string.IsNullOrEmpty(VALUE))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate QUERYFILE
        /// </summary>
        public static bool ValidateQUERYFILE(string QUERYFILE)
        {
            bool isValid = true;
            // Presence only; the query file is not opened.
            if (string.IsNullOrEmpty(QUERYFILE))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate CONNECTIONIP
        /// </summary>
        public static bool ValidateCONNECTIONIP(string CONNECTIONIP)
        {
            bool isValid = true;
            // Presence only; unlike ValidatePort, no format or range is checked.
            if (string.IsNullOrEmpty(CONNECTIONIP))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate CONNECTIONID
        /// </summary>
        public static bool ValidateCONNECTIONID(string CONNECTIONID)
        {
            bool isValid = true;
            // Presence only; any non-empty connection id passes.
            if (string.IsNullOrEmpty(CONNECTIONID))
            {
                isValid = false;
            }
            return isValid;

        }

        /// <summary>
        /// This method is used to Validate Queue Mode
        /// </summary>
        public static bool ValidateQueueMode(string mode)
        {
            bool isValid = true;
            // Any non-empty mode passes; the value is not matched against a list of known modes.
            if (string.IsNullOrEmpty(mode))
            {
                isValid = false;
            }
            else
            {
                isValid = true;
            }
            return isValid;

        }

        #endregion
        public static bool IsNumberOnly(string StringValue)
        {
            bool isValid = true;

            // The * quantifier lets the empty string match, so "" counts as number-only. Only
            // ASCII 0 to 9 are allowed, so signs, decimal points and spaces fail, e.g. "123"
            // passes and "12.3" fails. A null argument makes IsMatch throw ArgumentNullException.
            System.Text.RegularExpressions.Regex NotFloatNum = new System.Text.RegularExpressions.Regex("^[0-9]*$");
            if (NotFloatNum.IsMatch(StringValue))
            {
                isValid = true;
            }
            else
            {
                isValid = false;
            }

            return isValid;
        }

        public static bool IsNumberInRange(int IntValue, int MinRange, int MaxRange)
        {
            bool isValid = true;

            // Both bounds are inclusive: (5, 1, 5) passes and (6, 1, 5) fails. If MinRange is
            // above MaxRange no value can satisfy both comparisons.
            if ((IntValue >= MinRange) && (IntValue <= MaxRange))
            {
                isValid = true;
            }
            else
            {
                isValid = false;
            }

            return isValid;
        }

        public static bool IsAlfaNumeric(string StringValue)
        {
            bool isValid = true;
            // Only unaccented ASCII letters and digits match, and the * quantifier lets empty text
            // pass; a space, hyphen or accented letter fails. Null input throws
            // ArgumentNullException.
            System.Text.RegularExpressions.Regex AlfaNumeric = new System.Text.RegularExpressions.Regex("^[a-zA-Z0-9]*$");
            if (AlfaNumeric.IsMatch(StringValue))
            {
                isValid = true;
            }
            else
            {
                isValid = false;
            }

            return isValid;
        }

        public static bool IsAlfaNumericWithSpclChar(string StringValue, string RegEx)
        {
            bool isValid = true;

            // The pattern comes from the caller and is compiled on every call; an invalid pattern
            // throws ArgumentException. Without ^ and $ anchors in the caller's pattern, a single
            // matching substring is enough to pass.
            System.Text.RegularExpressions.Regex AlfaNumericWithSpclChar = new System.Text.RegularExpressions.Regex(RegEx);
            if (AlfaNumericWithSpclChar.IsMatch(StringValue))
            {
                isValid = true;
            }
            else
            {
                isValid = false;
            }

            return isValid;
        }

        public static bool IsGreaterThanMin(string StringValue, int MinLength)
        {
            bool isValid = true;

            // The bound is inclusive: "abc" with MinLength 3 passes and with 4 fails. Null input
            // throws NullReferenceException when Length is read.
            if (StringValue.Length >= MinLength)
            {
                isValid = true;
            }
            else
            {
                isValid = false;
            }

            return isValid;
        }

        public static bool IsSmallerThanMax(string StringValue, int MaxLength)
        {
            bool isValid = true;

            // The bound is inclusive: "abcd" with MaxLength 4 passes and with 3 fails. Null input
            // throws NullReferenceException.
            if (StringValue.Length <= MaxLength)
            {
                isValid = true;
            }
            else
            {
                isValid = false;
            }

            return isValid;
        }

        public static bool IsContainsAlphabetOnly(string StringValue)
        {
            bool isValid = true;

            // Only ASCII letters match, and empty text passes because of the * quantifier; digits,
            // spaces and accented letters fail.
            System.Text.RegularExpressions.Regex Alphabetic = new System.Text.RegularExpressions.Regex("^[a-zA-Z]*$");
            if (Alphabetic.IsMatch(StringValue))
            {
                isValid = true;
            }
            else
            {
                isValid = false;
            }

            return isValid;
        }

        //Validates the string with SpclCharValue to check whether 
        //the StringValue contains only the given SpclCharValue's
        public static bool IsContainsSpclChar(string StringValue, string SpclCharValue)
        {
            bool isValid = true;

            // Each match is a single character outside ASCII letters and digits; IgnoreCase has no
            // effect on this class because both cases are already listed.
            System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(StringValue, @"[^a-zA-Z0-9]", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // Walks the special characters in order and stops at the first one missing from
            // SpclCharValue. Text with no special characters never enters the loop and stays
            // valid. Example: "AB-1_2" with "-_" passes, while "AB@1" with "-_" fails on '@'.
            while (match.Success)
            {
                string specChar = match.ToString();
                match = match.NextMatch();

                // String.Contains tests the one-character match as a substring, so SpclCharValue
                // works as an unordered set of allowed characters and its order or repeats do not
                // matter.
                if (SpclCharValue.Contains(specChar))
                {
                    isValid = true;
                }
                else
                {
                    isValid = false;
                    break;
                }
            }

            return isValid;
        }


        // Entry Web
        public static string ValidateWebOrderEntry(string OMNrmlSecContractId,
                                                   string OMNrmlIsin,
                                                   string OMNrmlPriceValue,
                                                   string OMNrmlAmountValue,
                                                   string OMNrmlMarketMakingValue,
                                                   string OMNrmlCarryValue,
                                                   string OMNrmlMemberClientValue,
                                                   string OMNrmlClientListValue,
                                                   string OMClientCategory,
                                                   string OMNrmlClearingMemberValue,
                                                   string OMNrmlActionValue,
                                                   string OMNrmlAmountTypeValue,
                                                   string OMNrmlDiscQuanValue,
                                                   string OMNrmlMinFillValue,
                                                   string OMNrmlPriceOrYield,
                                                   string OMNrmlTimeValue,
                                                   string OMNrmlGttValue,
                                                   string OMNrmlPriceTypeValue,
                                                   string OMNrmlMarketProtectionValue,
                                                   string OMNrmlLimitOffsetValue,
                                                   string OMNrmlTriggerPriceValue,
                                                   string OMNrmlTrailValue,
                                                   string OMNrmlOrderTypeValue,
                                                   string OMNrmlRefSecIsin,
                                                   string OMNrmlTriggerRefValue,
                                                   string OMNrmlCondRefValue,
                                                   string OMNrmlRefSecValue,
                                                   string OMNrmlCondAmtValue,
                                                   string OMNrmlCondPriceValue,
                                                   string OMNrmlTriggerRefFlagValue)
        {
            if (OMNrmlSecContractId == "")
            {
                return "Security cannot be empty";
            }
            else if (Convert.ToDouble(OMNrmlSecContractId) == 0)
            {
                return "Security cannot be zero";
            }

            if (OMNrmlAmountValue == "")
            {
                return "Amount cannot be empty";
            }
            else if (Convert.ToDouble(OMNrmlAmountValue) == 0)
            {
                return "Amount cannot be zero";
            }


            // Price type 1 needs a price, except that trail types 4 and 11 with trigger reference
            // flag 6 skip this check. Both conditions must hold for the exemption: type 4 with any
            // other flag is still checked.
            if (OMNrmlPriceTypeValue == "1")
            {
                if (OMNrmlOrderTypeValue == "4" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                {
                    // no operation  
                }
                else if (OMNrmlOrderTypeValue == "11" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                {
                    // no operation  
                }
                else
                {
                    // In price mode 1 the value must be non-empty and non-zero; in mode 2 only
                    // emptiness is tested, so a zero yield passes. Any other mode skips the value
                    // check entirely.
                    if (OMNrmlPriceOrYield == "1")
                    {
                        if (OMNrmlPriceValue == "")
                        {
                            return "Price cannot be empty";
                        }
                        else if (Convert.ToDouble(OMNrmlPriceValue) == 0)
                        {
                            return "Price cannot be zero";
                        }
                    }
                    else if (OMNrmlPriceOrYield == "2")
                    {

                        if (OMNrmlPriceValue == "")
                        {
                            return "Yield cannot be empty";
                        }

                    }
                }
            }

            // Price types 2 and 3 both need a market protection value, but only its presence is
            // tested here; the 0 to 100 range is enforced only in ValidateOrderPreference.
            if (OMNrmlPriceTypeValue == "2" || OMNrmlPriceTypeValue == "3")
            {
                if (OMNrmlMarketProtectionValue == "")
                {
                    return "Market Protection cannot be empty";
                }
            }

            // Amount type 2 checks disclosed quantity, type 3 checks minimum fill and type 4
            // checks both; any other amount type skips this block. Each checked value must be
            // non-empty, non-zero and not above the amount, e.g. amount 1000 with DQ 1200 fails.
            if (OMNrmlAmountTypeValue == "2")
            {
                if (OMNrmlDiscQuanValue == "")
                {
                    return "Disclosed Quantity cannot be empty";
                }
                else if (Convert.ToDouble(OMNrmlDiscQuanValue) == 0)
                {
                    return "Disclosed Quantity cannot be zero";
                }
                else if (Convert.ToDouble(OMNrmlDiscQuanValue) > Convert.ToDouble(OMNrmlAmountValue))
                {
                    return "Disclosed Quantity cannot be greater than Amount";
                }

            }
            else if (OMNrmlAmountTypeValue == "3")
            {
                if (OMNrmlMinFillValue == "")
                {
                    return "Minimum Fill cannot be empty";
                }
                else if (Convert.ToDouble(OMNrmlMinFillValue) == 0)
                {
                    return "Minimum Fill cannot be zero";
                }

                else if (Convert.ToDouble(OMNrmlMinFillValue) > Convert.ToDouble(OMNrmlAmountValue))
                {
                    return "Minimum Fill cannot be greater than Amount";
                }

            }

            else if (OMNrmlAmountTypeValue == "4")
            {
                // Type 4 first checks both values for presence and zero, then compares them in a
                // fixed order: DQ against amount, MF against amount, then MF against DQ. Example:
                // amount 1000, DQ 200, MF 300 passes the first two comparisons and fails the last
                // with the MF-over-DQ message.
                if (OMNrmlDiscQuanValue == "")
                {
                    return "Disclosed Quantity cannot be empty";
                }
                else if (Convert.ToDouble(OMNrmlDiscQuanValue) == 0)
                {
                    return "Disclosed Quantity cannot be zero";
                }
                if (OMNrmlMinFillValue == "")
                {
                    return "Minimum Fill cannot be empty";
                }
                else if (Convert.ToDouble(OMNrmlMinFillValue) == 0)
                {
                    return "Minimum Fill cannot be zero";
                }
                else if (Convert.ToDouble(OMNrmlDiscQuanValue) > Convert.ToDouble(OMNrmlAmountValue))
                {
                    return "Disclosed Quantity cannot be greater than Amount";
                }
                else if (Convert.ToDouble(OMNrmlMinFillValue) > Convert.ToDouble(OMNrmlAmountValue))
                {
                    return "Minimum Fill cannot be greater than Amount";
                }
                else if (Convert.ToDouble(OMNrmlMinFillValue) > Convert.ToDouble(OMNrmlDiscQuanValue))
                {
                    return "Minimum Fill cannot be greater than Disclosed Quantity";
                }
            }

            // Time value 3 rejects price type 3 and amount types 2 and 4. These run after the
            // field checks, so a missing disclosed quantity is reported before the IOC conflict.
            if (OMNrmlTimeValue == "3") //IOC Validation
            {
                if (OMNrmlPriceTypeValue == "3")
                {
                    return "MTL and IOC cannot be selected together";
                }

                if (OMNrmlAmountTypeValue == "2")
                {
                    return "DQ and IOC cannot be selected together";
                }

                if (OMNrmlAmountTypeValue == "4")
                {
                    return "DQ+MF and IOC cannot be selected together";
                }
            }

            // Every check below applies only to order types other than 1; a type 1 order returns
            // success once the checks above pass.
            if (OMNrmlOrderTypeValue != "1") // CASE IS SIMPLE
            {
                // Trail types need a limit offset of zero or more when the price type is 1; unlike
                // most numeric fields here, zero is accepted.
                if (OMNrmlOrderTypeValue == "4" || OMNrmlOrderTypeValue == "11")  //TYPE TRAIL 
                {
                    //ELSE : N/A as price is mandatory for LMT
                    if (OMNrmlPriceTypeValue == "1")
                    {
                        if (OMNrmlLimitOffsetValue == "")
                        {
                            return "Limit Offset cannot be empty";
                        }
                        else if (Convert.ToDouble(OMNrmlLimitOffsetValue) < 0)
                        {
                            return "Limit Offset cannot be less than zero";
                        }
                    }
                }

                if (OMNrmlTriggerPriceValue == "" && OMNrmlOrderTypeValue != "8")  //TYPE OCO
                {
                    if (OMNrmlOrderTypeValue == "4" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                    {
                        // no operation  
                    }
                    else if (OMNrmlOrderTypeValue == "11" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                    {
                        // no operation  
                    }
                    else
                    {
                        return "Trigger Price cannot be empty";
                    }

                }
                // A zero trigger is rejected only in price mode 1; in yield mode a zero trigger
                // passes. The exemption branches mirror the ones above, so an empty exempt trigger
                // is never converted.
                if (OMNrmlOrderTypeValue != "8")  //TYPE OCO 
                {
                    if (OMNrmlOrderTypeValue == "4" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                    {
                        // no operation  
                    }
                    else if (OMNrmlOrderTypeValue == "11" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                    {
                        // no operation  
                    }
                    else if (Convert.ToDouble(OMNrmlTriggerPriceValue) == 0 && OMNrmlPriceOrYield == "1")
                    {
                        return "Trigger Price cannot be zero";
                    }
                }

                // The trigger-versus-price comparison runs only for price type 1 and skips types
                // 8, 3 and 10 as well as the conditional trail exemption. It converts both values,
                // which the earlier checks have already required to be present on this path.
                if (OMNrmlOrderTypeValue != "8" & OMNrmlOrderTypeValue != "3" & OMNrmlOrderTypeValue != "10" & OMNrmlPriceTypeValue == "1")  //TYPE OCO 
                {
                    if (OMNrmlOrderTypeValue == "4" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                    {
                        // no operation  
                    }
                    else if (OMNrmlOrderTypeValue == "11" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                    {
                        // no operation  
                    }
                    else
                    {
                        // Which way the trigger must sit depends on the action and on price or
                        // yield mode. In price mode, actions 2 and 3 need trigger >= price and
                        // other actions need trigger <= price; in yield mode, actions 1 and 4 need
                        // trigger >= price and others need trigger <= price. Example: price mode,
                        // action 2, price 101.5, trigger 101.0 returns the lesser-than message.
                        if (OMNrmlPriceOrYield == "1")
                        {

                            if (OMNrmlActionValue == "2" || OMNrmlActionValue == "3")
                            {

                                if (Convert.ToDouble(OMNrmlTriggerPriceValue) < Convert.ToDouble(OMNrmlPriceValue))
                                {
                                    return "Trigger Price cannot be lesser than Price";
                                }
                            }
                            else
                            {
                                if (Convert.ToDouble(OMNrmlTriggerPriceValue) > Convert.ToDouble(OMNrmlPriceValue))
                                {
                                    return "Trigger Price cannot be greater than Price";
                                }
                            }

                        }
                        else if (OMNrmlPriceOrYield == "2")
                        {

                            if (OMNrmlActionValue == "1" || OMNrmlActionValue == "4")
                            {

                                if (Convert.ToDouble(OMNrmlTriggerPriceValue) < Convert.ToDouble(OMNrmlPriceValue))
                                {
                                    return "Trigger Price cannot be lesser than Price";
                                }
                            }
                            else
                            {
                                if (Convert.ToDouble(OMNrmlTriggerPriceValue) > Convert.ToDouble(OMNrmlPriceValue))
                                {
                                    return "Trigger Price cannot be greater than Price";
                                }
                            }

                        }
                    }
                }

                // Trail types need a trail strictly above zero: 0.5 passes, while 0 and -1 fail.
                // This is stricter than the limit offset, where zero is allowed.
                if (OMNrmlOrderTypeValue == "4" || OMNrmlOrderTypeValue == "11")  //TYPE TRAIL 
                {
                    if (OMNrmlTrailValue == "")
                    {
                        return "Trail cannot be empty";
                    }
                    else if (Convert.ToDouble(OMNrmlTrailValue) <= 0)
                    {
                        return "Trail should be greater than zero";

                    }
                }

                // Types 8, 9, 10 and 11 carry a conditional reference security. Trigger reference
                // 5 needs a conditional amount and any other reference needs a conditional price;
                // only presence is tested, not the value.
                if (OMNrmlOrderTypeValue == "8" || OMNrmlOrderTypeValue == "9" || OMNrmlOrderTypeValue == "10" || OMNrmlOrderTypeValue == "11")  //TYPE OCO 
                {
                    if (OMNrmlRefSecValue == "")
                    {
                        return "Conditional Reference Security cannot be empty";
                    }

                    if (OMNrmlTriggerRefValue == "5")
                    {
                        if (OMNrmlCondAmtValue == "")
                        {
                            return "Conditional Amount cannot be empty";
                        }
                    }
                    else
                    {
                        if (OMNrmlCondPriceValue == "")
                        {
                            return "Conditional Price cannot be empty";
                        }
                    }
                }
            }

            // An empty string is the success value; callers show any non-empty result as the
            // error.
            return "";
        }

        /// <summary>
        /// Runs the same sequence as ValidateWebOrderEntry with four differences: the price message
        /// covers price or yield and fires on empty text in either mode, the zero price test
        /// applies only in price mode, the trigger-versus-price comparison excludes types 8 and 3
        /// but not 10, and the conditional block picks amount, price or yield with
        /// CondRefPriceYieldIndc.
        /// </summary>
        public static string ValidateWebAdvanceOrderEntry(string OMNrmlSecContractId,
                                                          string OMNrmlIsin,
                                                          string OMNrmlPriceValue,
                                                          string OMNrmlAmountValue,
                                                          string OMNrmlMarketMakingValue,
                                                          string OMNrmlCarryValue,
                                                          string OMNrmlMemberClientValue,
                                                          string OMNrmlClientListValue,
                                                          string OMClientCategory,
                                                          string OMNrmlClearingMemberValue,
                                                          string OMNrmlActionValue,
                                                          string OMNrmlAmountTypeValue,
                                                          string OMNrmlDiscQuanValue,
                                                          string OMNrmlMinFillValue,
                                                          string OMNrmlPriceOrYield,
                                                          string OMNrmlTimeValue,
                                                          string OMNrmlGttValue,
                                                          string OMNrmlPriceTypeValue,
                                                          string OMNrmlMarketProtectionValue,
                                                          string OMNrmlLimitOffsetValue,
                                                          string OMNrmlTriggerPriceValue,
                                                          string OMNrmlTrailValue,
                                                          string OMNrmlOrderTypeValue,
                                                          string OMNrmlRefSecIsin,
                                                          string OMNrmlTriggerRefValue,
                                                          string OMNrmlCondRefValue,
                                                          string OMNrmlRefSecValue,
                                                          string OMNrmlCondAmtValue,
                                                          string OMNrmlCondPriceValue,
                                                          string OMNrmlCondYieldValue,
                                                          string CondRefPriceYieldIndc,
                                                          string OMNrmlTriggerRefFlagValue)
        {
            // Security id and amount must be present and non-zero before anything else, so the
            // later amount comparisons always convert numeric text.
            if (OMNrmlSecContractId == "")
            {
                return "Security cannot be empty";
            }
            else if (Convert.ToDouble(OMNrmlSecContractId) == 0)
            {
                return "Security cannot be zero";
            }

            if (OMNrmlAmountValue == "")
            {
                return "Amount cannot be empty";
            }
            else if (Convert.ToDouble(OMNrmlAmountValue) == 0)
            {
                return "Amount cannot be zero";
            }

            if (OMNrmlPriceTypeValue == "1")
            {
                if (OMNrmlOrderTypeValue == "4" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                {
                    // no operation  
                }
                else if (OMNrmlOrderTypeValue == "11" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                {
                    // no operation  
                }
                else
                {
                    if (OMNrmlPriceValue == "" & OMNrmlPriceTypeValue == "1")
                    {
                        return "Price/Yield cannot be empty";
                    }
                    else if (Convert.ToDouble(OMNrmlPriceValue) == 0 && OMNrmlPriceTypeValue == "1" && OMNrmlPriceOrYield == "1")
                    {
                        return "Price/Yield cannot be zero";
                    }
                }
            }


            // Presence only, as in the standard entry; the range is left to the preference check.
            if (OMNrmlPriceTypeValue == "2" || OMNrmlPriceTypeValue == "3")
            {
                if (OMNrmlMarketProtectionValue == "")
                {
                    return "Market Protection cannot be empty";
                }
            }

            // Same disclosed-quantity and minimum-fill rules as the standard entry, comparing
            // against the amount already checked above.
            if (OMNrmlAmountTypeValue == "2")
            {
                if (OMNrmlDiscQuanValue == "")
                {
                    return "Disclosed Quantity cannot be empty";
                }
                else if (Convert.ToDouble(OMNrmlDiscQuanValue) == 0)
                {
                    return "Disclosed Quantity cannot be zero";
                }
                else if (Convert.ToDouble(OMNrmlDiscQuanValue) > Convert.ToDouble(OMNrmlAmountValue))
                {
                    return "Disclosed Quantity cannot be greater than Amount";
                }


            }

            else if (OMNrmlAmountTypeValue == "3")
            {
                if (OMNrmlMinFillValue == "")
                {
                    return "Minimum Fill cannot be empty";
                }
                else if (Convert.ToDouble(OMNrmlMinFillValue) == 0)
                {
                    return "Minimum Fill cannot be zero";
                }

                else if (Convert.ToDouble(OMNrmlMinFillValue) > Convert.ToDouble(OMNrmlAmountValue))
                {
                    return "Minimum Fill cannot be greater than Amount";
                }

            }

            else if (OMNrmlAmountTypeValue == "4")
            {
                // For type 4, presence and zero are tested for both values before any comparison,
                // so the comparisons below always convert non-empty text.
                if (OMNrmlDiscQuanValue == "")
                {
                    return "Disclosed Quantity cannot be empty";
                }
                else if (Convert.ToDouble(OMNrmlDiscQuanValue) == 0)
                {
                    return "Disclosed Quantity cannot be zero";
                }
                if (OMNrmlMinFillValue == "")
                {
                    return "Minimum Fill cannot be empty";
                }
                else if (Convert.ToDouble(OMNrmlMinFillValue) == 0)
                {
                    return "Minimum Fill cannot be zero";
                }
                else if (Convert.ToDouble(OMNrmlDiscQuanValue) > Convert.ToDouble(OMNrmlAmountValue))
                {
                    return "Disclosed Quantity cannot be greater than Amount";
                }
                else if (Convert.ToDouble(OMNrmlMinFillValue) > Convert.ToDouble(OMNrmlAmountValue))
                {
                    return "Minimum Fill cannot be greater than Amount";
                }
                else if (Convert.ToDouble(OMNrmlMinFillValue) > Convert.ToDouble(OMNrmlDiscQuanValue))
                {
                    return "Minimum Fill cannot be greater than Disclosed Quantity";
                }
            }

            // IOC conflicts are checked after the field values, in the same order as the standard
            // entry.
            if (OMNrmlTimeValue == "3") //IOC Validation
            {
                if (OMNrmlPriceTypeValue == "3")
                {
                    return "MTL and IOC cannot be selected together";
                }

                if (OMNrmlAmountTypeValue == "2")
                {
                    return "DQ and IOC cannot be selected together";
                }

                if (OMNrmlAmountTypeValue == "4")
                {
                    return "DQ+MF and IOC cannot be selected together";
                }
            }

            if (OMNrmlOrderTypeValue != "1") // CASE IS SIMPLE
            {
                // Zero or more is required for the limit offset of a trail type with price type 1,
                // as in the standard entry.
                if (OMNrmlOrderTypeValue == "4" || OMNrmlOrderTypeValue == "11")  //TYPE TRAIL 
                {
                    //ELSE : N/A as price is mandatory for LMT
                    if (OMNrmlPriceTypeValue == "1")
                    {
                        if (OMNrmlLimitOffsetValue == "")
                        {
                            return "Limit Offset cannot be empty";
                        }
                        else if (Convert.ToDouble(OMNrmlLimitOffsetValue) < 0)
                        {
                            return "Limit Offset cannot be less than zero";
                        }
                    }
                }

                // An empty trigger must be caught here before the zero test below converts it;
                // type 8 and the conditional trail exemption may leave it empty.
                if (OMNrmlTriggerPriceValue == "" && OMNrmlOrderTypeValue != "8")  //TYPE OCO
                {
                    if (OMNrmlOrderTypeValue == "4" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                    {
                        // no operation  
                    }
                    else if (OMNrmlOrderTypeValue == "11" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                    {
                        // no operation  
                    }
                    else
                    {
                        return "Trigger Price/Yield cannot be empty";
                    }

                }
                // As in the standard entry, a zero trigger fails only in price mode 1.
                if (OMNrmlOrderTypeValue != "8")  //TYPE OCO 
                {
                    if (OMNrmlOrderTypeValue == "4" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                    {
                        // no operation  
                    }
                    else if (OMNrmlOrderTypeValue == "11" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                    {
                        // no operation  
                    }
                    else if (Convert.ToDouble(OMNrmlTriggerPriceValue) == 0 && OMNrmlPriceOrYield == "1")
                    {
                        return "Trigger Price/Yield cannot be zero";
                    }
                }

                // Unlike the standard entry, type 10 is not excluded here, so type 10 orders with
                // price type 1 also go through the trigger-versus-price comparison.
                if (OMNrmlOrderTypeValue != "8" & OMNrmlOrderTypeValue != "3" & OMNrmlPriceTypeValue == "1")  //TYPE OCO 
                {
                    if (OMNrmlOrderTypeValue == "4" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                    {
                        // no operation  
                    }
                    else if (OMNrmlOrderTypeValue == "11" & OMNrmlTriggerRefFlagValue == "6")  //TYPE CONDITIONAL
                    {
                        // no operation  
                    }
                    else
                    {
                        // Same direction rules as the standard entry: price mode with action 2 or
                        // 3 and yield mode with action 1 or 4 need trigger >= price, and all other
                        // combinations need trigger <= price. Example: yield mode, action 1, price
                        // 7.25, trigger 7.10 returns the lesser-than message.
                        if (OMNrmlPriceOrYield == "1")
                        {
                            if (OMNrmlActionValue == "2" || OMNrmlActionValue == "3")
                            {
                                if (Convert.ToDouble(OMNrmlTriggerPriceValue) < Convert.ToDouble(OMNrmlPriceValue))
                                {
                                    return "Trigger Price/Yield cannot be lesser than Price";
                                }
                            }
                            else
                            {
                                if (Convert.ToDouble(OMNrmlTriggerPriceValue) > Convert.ToDouble(OMNrmlPriceValue))
                                {
                                    return "Trigger Price/Yield cannot be greater than Price";
                                }
                            }
                        }
                        else if (OMNrmlPriceOrYield == "2")
                        {
                            if (OMNrmlActionValue == "1" || OMNrmlActionValue == "4")
                            {
                                if (Convert.ToDouble(OMNrmlTriggerPriceValue) < Convert.ToDouble(OMNrmlPriceValue))
                                {
                                    return "Trigger Price/Yield cannot be lesser than Price";
                                }
                            }
                            else
                            {
                                if (Convert.ToDouble(OMNrmlTriggerPriceValue) > Convert.ToDouble(OMNrmlPriceValue))
                                {
                                    return "Trigger Price/Yield cannot be greater than Price";
                                }
                            }
                        }
                    }
                }

                // Trail must be present and strictly above zero, the same rule as the standard
                // entry.
                if (OMNrmlOrderTypeValue == "4" || OMNrmlOrderTypeValue == "11")  //TYPE TRAIL 
                {
                    if (OMNrmlTrailValue == "")
                    {
                        return "Trail cannot be empty";
                    }
                    else if (Convert.ToDouble(OMNrmlTrailValue) <= 0)
                    {
                        return "Trail should be greater than zero";

                    }
                }

                // The required conditional value depends first on the trigger reference: 5 needs
                // an amount. Otherwise CondRefPriceYieldIndc 1 needs a price, and any other
                // indicator, empty included, needs a yield.
                if (OMNrmlOrderTypeValue == "8" || OMNrmlOrderTypeValue == "9" || OMNrmlOrderTypeValue == "10" || OMNrmlOrderTypeValue == "11")  //TYPE OCO 
                {
                    if (OMNrmlRefSecValue == "")
                    {
                        return "Conditional Reference Security cannot be empty";
                    }

                    if (OMNrmlTriggerRefValue == "5")
                    {
                        if (OMNrmlCondAmtValue == "")
                        {
                            return "Conditional Amount cannot be empty";
                        }
                    }
                    else if (CondRefPriceYieldIndc == "1")
                    {
                        if (OMNrmlCondPriceValue == "")
                        {
                            return "Conditional Price cannot be empty";
                        }
                    }
                    else
                    {
                        if (OMNrmlCondYieldValue == "")
                        {
                            return "Conditional Yield cannot be empty";
                        }
                    }
                }
            }

            // Reached only when every applicable rule has passed.
            return "";
        }

        // OrderPreference
        public static string ValidateOrderPreference(string OrderPrefBidCoverValue,
                                                     string OrderPrefOfferShortsaleValue,
                                                     string OrderPrefMarketProtectionValue,
                                                     string OrderPrefAmountAbsValue,
                                                     string OrderPrefDiscQuanValue,
                                                     string OrderPrefMinFillValue,
                                                     string OrderPrefTrailValue,
                                                     string OrderPrefLimitOffsetValue,
                                                     string OrderPrefPriceTypeDefaultValue,
                                                     string OrderPrefAmountTypeDefaultValue,
                                                     string OrderPrefTimeCondDefaultValue,
                                                     string[] priceCondCheckedArray,
                                                     string[] amountCondCheckedArray,
                                                     string[] timeCondCheckedArray)
        {
            #region Order Preference Price
            // Checks saved preferences in four passes: filled numeric fields must not be zero, the
            // default price, amount and time types must not conflict, DQ and MF must fit within
            // the default amount, and the checked condition arrays must form allowed combinations.
            // Empty fields are skipped and the first failing rule's message is returned.
            if (OrderPrefBidCoverValue != "")
            {
                if (Convert.ToDouble(OrderPrefBidCoverValue) == 0)
                {
                    return "Bid/Cover Price cannot be zero";
                }
            }
            if (OrderPrefOfferShortsaleValue != "")
            {
                if (Convert.ToDouble(OrderPrefOfferShortsaleValue) == 0)
                {
                    return "Offer/Shortsale Price  cannot be zero";
                }
            }
            // Market protection is bounded, with both ends included: 0 and 100 pass, while 100.5
            // and -1 fail. Unlike the other preference fields, zero is allowed.
            if (OrderPrefMarketProtectionValue != "")
            {
                if (Convert.ToDouble(OrderPrefMarketProtectionValue) > 100 || Convert.ToDouble(OrderPrefMarketProtectionValue) < 0)
                {
                    return "Market Protection should be in the range 0-100";
                }
            }
            #endregion

            #region Order Preference Amount
            // Amount, DQ and MF are only tested for zero here; how they relate to each other is
            // checked in the amount validations further down.
            if (OrderPrefAmountAbsValue != "")
            {
                if (Convert.ToDouble(OrderPrefAmountAbsValue) == 0)
                {
                    return "Amount cannot be zero";
                }
            }
            if (OrderPrefDiscQuanValue != "")
            {
                if (Convert.ToDouble(OrderPrefDiscQuanValue) == 0)
                {
                    return "Disclosed Quantity cannot be zero";
                }
            }
            if (OrderPrefMinFillValue != "")
            {
                if (Convert.ToDouble(OrderPrefMinFillValue) == 0)
                {
                    return "Minimum Fill cannot be zero";
                }
            }
            #endregion

            #region Order Preference Type
            // Trail and limit offset must not be zero when filled; unlike the order entry checks,
            // a negative value is not rejected here.
            if (OrderPrefTrailValue != "")
            {
                if (Convert.ToDouble(OrderPrefTrailValue) == 0)
                {
                    return "Trail Price cannot be zero";
                }
            }
            if (OrderPrefLimitOffsetValue != "")
            {
                if (Convert.ToDouble(OrderPrefLimitOffsetValue) == 0)
                {
                    return "Limit Offset cannot be zero";
                }
            }
            #endregion

            #region Order Default Preference Restriction
            // Default type pairs are checked before the amount comparisons and the condition
            // arrays, so a conflicting default is reported first. Price type 3 with time type 3 is
            // rejected.
            if (OrderPrefPriceTypeDefaultValue == "3" && OrderPrefTimeCondDefaultValue == "3")
            {
                return "MTL and IOC cannot be selected together";
            }

            // With price type 2 as default, amount types 2 and 6 are reported as the DQ conflict.
            if (OrderPrefPriceTypeDefaultValue == "2")
            {
                if (OrderPrefAmountTypeDefaultValue == "2" || OrderPrefAmountTypeDefaultValue == "6")
                {
                    return "MKT and DQ cannot be selected together";
                }
            }

            // With price type 2 as default, amount types 4, 8, 9 and 10 are reported as the DQMF
            // conflict.
            if (OrderPrefPriceTypeDefaultValue == "2")
            {
                if (OrderPrefAmountTypeDefaultValue == "4" || OrderPrefAmountTypeDefaultValue == "8" ||
                   OrderPrefAmountTypeDefaultValue == "9" || OrderPrefAmountTypeDefaultValue == "10")
                {
                    return "MKT and DQMF cannot be selected together";
                }
            }

            // The same amount-type groups are barred from time type 3: 2 and 6 under the DQ
            // message, and 4, 8, 9 and 10 under the DQMF message below.
            if (OrderPrefAmountTypeDefaultValue == "2" || OrderPrefAmountTypeDefaultValue == "6")
            {
                if (OrderPrefTimeCondDefaultValue == "3")
                {
                    return "DQ and IOC cannot be selected together";
                }
            }
            if (OrderPrefAmountTypeDefaultValue == "4" ||
                OrderPrefAmountTypeDefaultValue == "8" ||
                OrderPrefAmountTypeDefaultValue == "9" ||
                OrderPrefAmountTypeDefaultValue == "10")
            {
                if (OrderPrefTimeCondDefaultValue == "3")
                {
                    return "DQMF and IOC cannot be selected together";
                }
            }

            // Price type 2 as default requires time type 3. Because this comes after the DQ and
            // DQMF checks, a type 2 default with amount type 2 and a non-IOC time reports the DQ
            // conflict first.
            if (OrderPrefPriceTypeDefaultValue == "2")
            {
                if (OrderPrefTimeCondDefaultValue != "3")
                {
                    return "MKT and IOC should be selected together";
                }
            }

            #region Amount Validations
            if (OrderPrefAmountTypeDefaultValue != "")
            {
                if (OrderPrefDiscQuanValue != "" && OrderPrefAmountAbsValue != "")
                {
                    if (Convert.ToDouble(OrderPrefAmountAbsValue) < Convert.ToDouble(OrderPrefDiscQuanValue))
                    {
                        return "Amount cannot be less than DQ";
                    }
                }
                if (OrderPrefMinFillValue != "" && OrderPrefAmountAbsValue != "")
                {
                    if (Convert.ToDouble(OrderPrefAmountAbsValue) < Convert.ToDouble(OrderPrefMinFillValue))
                    {
                        return "Amount cannot be less than MF";
                    }
                }
                if (OrderPrefDiscQuanValue != "" && OrderPrefMinFillValue != "")
                {
                    if (Convert.ToDouble(OrderPrefDiscQuanValue) < Convert.ToDouble(OrderPrefMinFillValue))
                    {
                        return "DQ cannot be less than MF";
                    }
                }
            }
            #endregion

            #region Condition Validations
            #region Price Conditions
            //PriceCondition
            for (int i = 0; i < priceCondCheckedArray.Length; i++)
            {
                // Each rule loop finds the first entry of one code, scans the other array for an
                // allowed partner, then returns the message or breaks, since later copies of the
                // same code give the same answer. A null array throws NullReferenceException on
                // Length, and empty arrays pass every rule. Here price condition 3 needs time
                // condition 1 or 2.
                int isCorrectChecked = 0;
                if (priceCondCheckedArray[i] == "3") //MTL
                {
                    //TimeCondition
                    for (int j = 0; j < timeCondCheckedArray.Length; j++)
                    {
                        if (timeCondCheckedArray[j] == "1" || timeCondCheckedArray[j] == "2")
                        {
                            isCorrectChecked = 1;
                            break;
                        }
                    }
                    if (isCorrectChecked == 0)
                    {
                        return "Select Day or GTT in Time Condition for MTL as Price Condition";
                    }
                    else { break; }
                }
            }
            #endregion
            #region Time Conditions
            // Time condition 1 needs price condition 1 or 3. Example: prices {"2"} and times {"1"}
            // pass the rule above because no price is 3, then fail here with the Day message.
            for (int i = 0; i < timeCondCheckedArray.Length; i++)
            {
                int isCorrectChecked = 0;
                if (timeCondCheckedArray[i] == "1") //Day
                {
                    //PriceCondition
                    for (int j = 0; j < priceCondCheckedArray.Length; j++)
                    {
                        if (priceCondCheckedArray[j] == "1" || priceCondCheckedArray[j] == "3")
                        {
                            isCorrectChecked = 1;
                            break;
                        }
                    }
                    if (isCorrectChecked == 0)
                    {
                        return "Select LMT or MTL in Price Condition for Day as Time Condition";
                    }
                    else { break; }
                }
            }

            // Time condition 2 needs price condition 1 or 3, the same partner set as time
            // condition 1.
            for (int i = 0; i < timeCondCheckedArray.Length; i++)
            {
                int isCorrectChecked = 0;
                if (timeCondCheckedArray[i] == "2") //GTT
                {
                    //PriceCondition
                    for (int j = 0; j < priceCondCheckedArray.Length; j++)
                    {
                        if (priceCondCheckedArray[j] == "1" || priceCondCheckedArray[j] == "3")
                        {
                            isCorrectChecked = 1;
                            break;
                        }
                    }
                    if (isCorrectChecked == 0)
                    {
                        return "Select LMT or MTL in Price Condition for GTT as Time Condition";
                    }
                    else { break; }
                }
            }
            #endregion
            #region Amount Condition
            // Amount condition 2 needs price condition 1 or 3.
            for (int i = 0; i < amountCondCheckedArray.Length; i++)
            {
                int isCorrectChecked = 0;
                if (amountCondCheckedArray[i] == "2") //DQ
                {
                    //PriceCondition
                    for (int j = 0; j < priceCondCheckedArray.Length; j++)
                    {
                        if (priceCondCheckedArray[j] == "1" || priceCondCheckedArray[j] == "3")
                        {
                            isCorrectChecked = 1;
                            break;
                        }
                    }
                    if (isCorrectChecked == 0)
                    {
                        return "Select LMT or MTL in Price Condition for DQ as Amount Condition";
                    }
                    else { break; }
                }
            }
            // Amount condition 4 needs price condition 1 or 3, the same partners as amount
            // condition 2.
            for (int i = 0; i < amountCondCheckedArray.Length; i++)
            {
                int isCorrectChecked = 0;
                if (amountCondCheckedArray[i] == "4") //DQMF
                {
                    //PriceCondition
                    for (int j = 0; j < priceCondCheckedArray.Length; j++)
                    {
                        if (priceCondCheckedArray[j] == "1" || priceCondCheckedArray[j] == "3")
                        {
                            isCorrectChecked = 1;
                            break;
                        }
                    }
                    if (isCorrectChecked == 0)
                    {
                        return "Select LMT or MTL in Price Condition for DQMF as Amount Condition";
                    }
                    else { break; }
                }
            }
            // Amount condition 2 also needs time condition 1 or 2, so a DQ amount condition must
            // pass both a price rule and a time rule.
            for (int i = 0; i < amountCondCheckedArray.Length; i++)
            {
                int isCorrectChecked = 0;
                if (amountCondCheckedArray[i] == "2") //DQ
                {
                    //TimeCondition
                    for (int j = 0; j < timeCondCheckedArray.Length; j++)
                    {
                        if (timeCondCheckedArray[j] == "1" || timeCondCheckedArray[j] == "2")
                        {
                            isCorrectChecked = 1;
                            break;
                        }
                    }
                    if (isCorrectChecked == 0)
                    {
                        return "Select Day or GTT in Time Condition for DQ as Amount Condition";
                    }
                    else { break; }
                }
            }
            // Amount condition 4 also needs time condition 1 or 2.
            for (int i = 0; i < amountCondCheckedArray.Length; i++)
            {
                int isCorrectChecked = 0;
                if (amountCondCheckedArray[i] == "4") //DQMF
                {
                    //TimeCondition
                    for (int j = 0; j < timeCondCheckedArray.Length; j++)
                    {
                        if (timeCondCheckedArray[j] == "1" || timeCondCheckedArray[j] == "2")
                        {
                            isCorrectChecked = 1;
                            break;
                        }
                    }
                    if (isCorrectChecked == 0)
                    {
                        return "Select Day or GTT in Time Condition for DQMF as Amount Condition";
                    }
                    else { break; }
                }
            }
            #endregion
            #region IOC and LMT/MKT Condition
            // Time condition 3 needs price condition 1 or 2; price condition 3 alone does not
            // satisfy it.
            for (int i = 0; i < timeCondCheckedArray.Length; i++)
            {
                int isCorrectChecked = 0;
                if (timeCondCheckedArray[i] == "3") //IOC
                {
                    //PriceCondition
                    for (int j = 0; j < priceCondCheckedArray.Length; j++)
                    {
                        if (priceCondCheckedArray[j] == "1" || priceCondCheckedArray[j] == "2")
                        {
                            isCorrectChecked = 1;
                            break;
                        }
                    }
                    if (isCorrectChecked == 0)
                    {
                        return "Select LMT or MKT in Price Condition for IOC as Time Condition";
                    }
                    else { break; }
                }
            }
            // Price condition 2 needs time condition 3, matching the rule for the default types
            // that pairs these two values.
            for (int i = 0; i < priceCondCheckedArray.Length; i++)
            {
                int isCorrectChecked = 0;
                if (priceCondCheckedArray[i] == "2") //MKT
                {
                    //timeCondition
                    for (int j = 0; j < timeCondCheckedArray.Length; j++)
                    {
                        if (timeCondCheckedArray[j] == "3")
                        {
                            isCorrectChecked = 1;
                            break;
                        }
                    }
                    if (isCorrectChecked == 0)
                    {
                        return "Select IOC in Time Condition for MKT as Price Condition";
                    }
                    else { break; }
                }
            }
            #endregion
            #endregion
            #endregion
            // Reached only when every preference and condition rule has passed.
            return "";
        }

        // ConditionalHold
        public static string ValidateConditionalHold(string ConditionalAmountPriceOrYield,
                                                      string ConditionReference,
                                                      string PriceOrYieldIndicator)
        {
            // One input serves as an amount, a price or a yield depending on the reference and
            // indicator. Reference 5 treats it as an amount that must be non-empty and non-zero;
            // otherwise indicator 1 applies the same rules to a price and indicator 2 only
            // requires a yield to be present, so zero passes. Any other indicator returns success
            // without checks.
            if (ConditionReference == "5")
            {
                if (ConditionalAmountPriceOrYield == "")
                {
                    return "Conditional Amount cannot be empty";
                }
                else if (Convert.ToDouble(ConditionalAmountPriceOrYield) == 0)
                {
                    return "Conditional Amount cannot be zero";
                }
            }
            else
            {
                if (PriceOrYieldIndicator == "1")
                {
                    if (ConditionalAmountPriceOrYield == "")
                    {
                        return "Conditional Price cannot be empty";
                    }
                    else if (Convert.ToDouble(ConditionalAmountPriceOrYield) == 0)
                    {
                        return "Conditional Price cannot be zero";
                    }
                }
                else if (PriceOrYieldIndicator == "2")
                {
                    if (ConditionalAmountPriceOrYield == "")
                    {
                        return "Conditional Yield cannot be empty";
                    }
                }

            }

            // An empty string means the hold passed.
            return "";
        }

        //ReportingEntry

        public static string ValidateReportEntry(string ReportingModeCLCL,
                                                  string ReportingModeTMCL,
                                                  string Security,
                                                  string RptMemberType,
                                                  string RptClientCatg,
                                                  string RptDealType,
                                                  string RptIntrmdryType,
                                                  string RptOrderSide,
                                                  string RptSettlementIndc,
                                                  string RptCtrtId,
                                                  string RptIstSeqNumb,
                                                  string RptBrkrAmt,
                                                  string RptOrderPrice,
                                                  string RptOrderAmt,
                                                  string RptBookIndc,
                                                  string RptClientId,
                                                  string RptCMId,
                                                  string RptCMUserNumb,
                                                  string RptCntrCMId,
                                                  string RptCntrClientId,
                                                  string RptCntrCustdId,
                                                  string RptCntrTMId,
                                                  string RptCustdId,
                                                  string RptDealDate,
                                                  string RptDealTime,
                                                  string RptTMId,
                                                  string TransactionID,
                                                  string BusinessDate)
        {
            // Required fields are checked in a fixed order and the first missing one is reported;
            // a brokerage amount is required only when the intermediary type is 2. After that, the
            // deal time is compared with the clock when the deal falls on the business date.
            string txtBusinessDate = "";
            if (Security == "")
            {
                return "Security cannot be empty";
            }

            if (RptIntrmdryType == "2" && RptBrkrAmt == "")
            {
                return "Brokerage amount cannot be empty";
            }

            if (RptOrderPrice == "")
            {
                return "Order price cannot be empty";
            }

            if (RptOrderAmt == "")
            {
                return "Order amount cannot be empty";
            }

            if (RptDealDate == "")
            {
                return "Deal date cannot be empty";
            }


            if (RptDealTime == "")
            {
                return "Deal time cannot be empty";
            }

            if (RptCntrTMId == "")
            {
                return "Counter party trading member cannot be empty";
            }
            // BusinessDate is read as eight characters in year, month, day order and rebuilt as
            // dd-MM-yyyy; text shorter than eight characters makes Substring throw
            // ArgumentOutOfRangeException.
            if (BusinessDate != "")
            {
                txtBusinessDate = BusinessDate.Substring(6, 2) + "-" + BusinessDate.Substring(4, 2) + "-" + BusinessDate.Substring(0, 4);
            }
            if (RptDealDate != "")
            {
                // The deal date is rewritten through CommonMethods.getDateInDDMMYYYY so it can be
                // compared as text with the rebuilt business date; the two only match when that
                // helper yields the same hyphenated day-month-year layout.
                RptDealDate = CommonMethods.getDateInDDMMYYYY(RptDealDate);
            }

            // The time check applies only when all three values are present and the deal date
            // equals the business date; deals on other dates skip it.
            if (RptDealDate != "" && RptDealTime != "" && txtBusinessDate != "")
            {
                if (RptDealDate == txtBusinessDate)
                {
                    // Convert.ToDateTime parses the time text in the current culture and throws
                    // FormatException if it cannot. Only the time-of-day parts are compared with
                    // DateTime.Now, so on the business date a deal time later than the current
                    // time is rejected.
                    DateTime date = Convert.ToDateTime(RptDealTime);
                    if (date.TimeOfDay > DateTime.Now.TimeOfDay)
                    {
                        return "Deal time cannot be greater then current time";
                    }
                }
            }
            // An empty string means the report entry passed.
            return "";
        }

        //SimulateReject
        public static int GetWarningFlagForSoftRejection(int softRejectionCode)
        {
            // Codes 501 to 548 map in consecutive blocks of four to flags 1 to 12, which equals
            // (code - 501) / 4 + 1 with integer division. Any other code, including 500 and 549,
            // gives 0. Example: 510 gives 9 / 4 + 1 = 3, and 548 gives 47 / 4 + 1 = 12.
            switch (softRejectionCode)
            {
                case 501:
                    return 1;
                case 502:
                    return 1;
                case 503:
                    return 1;
                case 504:
                    return 1;
                case 505:
                    return 2;
                case 506:
                    return 2;
                case 507:
                    return 2;
                case 508:
                    return 2;
                case 509:
                    return 3;
                case 510:
                    return 3;
                case 511:
                    return 3;
                case 512:
                    return 3;
                case 513:
                    return 4;
                case 514:
                    return 4;
                case 515:
                    return 4;
                case 516:
                    return 4;
                case 517:
                    return 5;
                case 518:
                    return 5;
                case 519:
                    return 5;
                case 520:
                    return 5;
                case 521:
                    return 6;
                case 522:
                    return 6;
                case 523:
                    return 6;
                case 524:
                    return 6;
                case 525:
                    return 7;
                case 526:
                    return 7;
                case 527:
                    return 7;
                case 528:
                    return 7;
                case 529:
                    return 8;
                case 530:
                    return 8;
                case 531:
                    return 8;
                case 532:
                    return 8;
                case 533:
                    return 9;
                case 534:
                    return 9;
                case 535:
                    return 9;
                case 536:
                    return 9;
                case 537:
                    return 10;
                case 538:
                    return 10;
                case 539:
                    return 10;
                case 540:
                    return 10;
                case 541:
                    return 11;
                case 542:
                    return 11;
                case 543:
                    return 11;
                case 544:
                    return 11;
                case 545:
                    return 12;
                case 546:
                    return 12;
                case 547:
                    return 12;
                case 548:
                    return 12;
                default:
                    return 0;
            }

        }

        public static string GetMBPMBOSpecialIndicator(int indicatorNumber)
        {
            string indicator = "";
            // Codes 1 and 2 give single markers and 3 gives both markers joined with a comma; 0
            // and any unknown code show a dash.
            switch (indicatorNumber)
            {
                case 0:
                    indicator = "-";
                    break;
                case 1:
                    indicator = "*";
                    break;
                case 2:
                    indicator = "#";
                    break;
                case 3:
                    indicator = "*,#";
                    break;
                default:
                    indicator = "-";
                    break;
            }
            return indicator;
        }

        public static string ValidateNullOrEmptyYield(decimal @yield, decimal price)
        {
            string strYield = "";

            try
            {
                // Three outcomes: price and yield both zero give "-", a positive price gives the
                // yield text, and any other case, such as a negative price or a zero price with a
                // non-zero yield, leaves the empty string.
                if (Convert.ToDecimal(price) == Convert.ToDecimal(0) & Convert.ToDecimal(@yield) == Convert.ToDecimal(0))
                {
                    strYield = "-";
                }
                else if (Convert.ToDecimal(price) > Convert.ToDecimal(0))
                {
                    // decimal.ToString uses the current culture and keeps the value's scale, so
                    // 5.50m shows as 5.50 where the decimal separator is a dot.
                    strYield = @yield.ToString();
                }

            }
            catch (Exception)
            {
                strYield = "-";
            }
            return strYield;
        }



        public static string ValidateNullOrEmpty(decimal value)
        {
            string strVal = "";

            try
            {
                // Zero of any scale, such as 0.00m, compares equal to zero and shows as "-"; every
                // other value, negatives included, is shown with ToString in the current culture.
                if (Convert.ToDecimal(value) == Convert.ToDecimal(0))
                {
                    strVal = "-";
                }
                else
                {
                    strVal = value.ToString();
                }
            }
            catch (Exception)
            {
                strVal = "-";
            }
            return strVal;
        }
        public static string ValidateWebSetSpreadAddModifyRemv(string matchtype,
                                                              string price,
                                                              string yield)
        {
            // Match type 3 needs both price and yield, 1 only price and 2 only yield; other match
            // types pass. Trim makes white-space-only text count as empty, and null reaching Trim
            // throws NullReferenceException. When both are missing for type 3, the price message
            // is returned first.
            if (matchtype == "3")
            {
                if (price.Trim() == "")
                {
                    return "Price cannot be empty";
                }

                if (yield.Trim() == "")
                {
                    return "Yield cannot be empty";
                }

            }
            else if (matchtype == "1")
            {
                if (price.Trim() == "")
                {
                    return "Price cannot be empty";
                }

            }
            else if (matchtype == "2")
            {
                if (yield.Trim() == "")
                {
                    return "Yield cannot be empty";
                }
            }

            // An empty string means the spread entry passed.
            return "";
        }
    }
}

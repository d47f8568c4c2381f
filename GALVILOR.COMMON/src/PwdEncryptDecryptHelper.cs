using System;
using System.Linq;
using GALVILOR.COMMON.Configuration;

namespace GALVILOR.COMMON
{
    public static class PwdEncryptDecryptHelper
    {
        private static string _encryptionKey;
        private static Int16 _numberOfReturns;
        private static Int16 _numberOfShifts;
        private static char[] _encryptionCharSet;
        private static Char _fillCharacter;

        /// <summary>
        /// Phase One
        /// Checks whether the input password is valid or not
        /// </summary>
        /// <param name="inputPassword"></param>
        /// <returns></returns>
        public static Boolean CheckPassword(string inputPassword)
        {
            bool isValid = false;
            if (inputPassword.Where(c => !_encryptionCharSet.Contains(c)).Count() <= 0)
                isValid = true;

            return isValid;
        }

        /// <summary>
        /// Phase One
        /// Encrypt the password using standard encryption 
        /// To generate the encrypted password for the db table entries 
        /// by passing the original password
        /// </summary>
        /// <param name="inputOriginalPswd"></param>
        /// <returns>Encrypted Password</returns>
        public static string EncryptPassword(string inputOriginalPswd)
        {
            string phaseOneEncryptedPassword = null;
            string encryptedPassword = null;

            //Phase One
            phaseOneEncrypt(inputOriginalPswd, out phaseOneEncryptedPassword);

            //Phase Two 
            phaseTwoEncrypt(phaseOneEncryptedPassword, _encryptionKey, ref encryptedPassword);

            //Return the encrypted result
            return encryptedPassword;
        }

        /// <summary>
        /// Phase One
        /// For every character in the original password it is replaced it with the encrypted char 
        /// </summary>
        /// <param name="originalPassword"></param>
        /// <param name="phaseOneOutput"></param>

        private static void phaseOneEncrypt(String originalPassword, out String phaseOneOutput)
        {
            phaseOneOutput = String.Concat(originalPassword.Select((c) =>
            {
                char encryptedChar;
                getEncryptedChar(c, out encryptedChar);
                return encryptedChar;
            }).ToArray());
        }

        /// <summary>
        /// Phase Two        
        /// </summary>
        /// <param name="phaseOneOutput"></param>
        /// <param name="inputKey"></param>
        /// <param name="encryptedPswdOutput"></param>
        private static void phaseTwoEncrypt(String phaseOneOutput, String inputKey, ref String encryptedPswdOutput)
        {
            object[] inArry = null;
            object[] outArry = null;
            object[] KeyArray = null;
            Int32 ipLen = 0;
            Int32 keyLen = 0;
            Int32 len = 0;
            int n = 0;
            int r = 0;
            Int16 m = 0;
            Int16 pw = 0;
            Int16 fill = 0;

            ipLen = Convert.ToInt16(phaseOneOutput.Length);
            keyLen = Convert.ToInt16(inputKey.Length);
            fill = 0;
            if (ipLen < keyLen)
            {
                len = 1;
                fill = Convert.ToInt16((keyLen - ipLen));
            }
            else if ((ipLen % keyLen == 0))
            {
                len = Convert.ToInt16(Convert.ToInt32(Math.Floor(Convert.ToDecimal(ipLen / keyLen))));
            }
            else
            {
                len = Convert.ToInt16(Convert.ToInt32(Math.Floor(Convert.ToDecimal(ipLen / keyLen))) + 1);
                fill = Convert.ToInt16((keyLen - Convert.ToInt16((ipLen % keyLen))));
            }
            Array.Resize(ref inArry, ipLen + fill);
            Array.Resize(ref outArry, ipLen + fill);
            Array.Resize(ref KeyArray, keyLen);
            n = 0;

            for (n = 0; (n <= (keyLen - 1)); n++)
            {
                KeyArray[n] = inputKey.Substring(n, 1);
            }
            for (n = 1; (n <= ipLen); n++)
            {
                inArry[n - 1] = phaseOneOutput.Substring(n - 1, 1);
            }

            if ((fill > 0))
            {
                for (n = 1; (n <= (ipLen + fill)); n++)
                {
                    outArry[n - 1] = _fillCharacter;
                }
            }

            n = 0;
            for (n = 0; (n <= (ipLen - 1)); n++)
            {
                m = Convert.ToInt16(Convert.ToInt32(Math.Floor(Convert.ToDecimal(n / keyLen))));
                pw = Convert.ToInt16((n % keyLen));
                r = len * (Convert.ToInt32(KeyArray[pw]) - 1) + m;
                outArry[r] = inArry[n];
            }

            for (n = 0; (n <= (ipLen + fill - 1)); n++)
            {
                encryptedPswdOutput = encryptedPswdOutput + outArry[n];
            }
        }

        /// <summary>
        /// Get the encrypted char for the given original Char (using split up Character set)
        /// </summary>
        /// <param name="inputChar"></param>
        /// <param name="encryptedChar"></param>
        private static void getEncryptedChar(char inputChar, out char encryptedChar)
        {
            short encryptIdx;
            encryptIdx = Convert.ToInt16((Array.IndexOf(_encryptionCharSet, inputChar) + (_numberOfReturns * _numberOfShifts)) % _encryptionCharSet.Length);
            encryptedChar = _encryptionCharSet[encryptIdx];
        }
        /// <summary>
        /// Input: Encrypted Password
        /// Output: Original Password
        /// </summary>
        /// <param name="inputEncryptPswd"></param>
        /// <returns>Original Password</returns>
        public static String decryptPassword(String inputEncryptPswd)
        {
            String phaseTwoDecryptedPassword = null;
            String originalPassword = null;

            //Phase Two
            phaseTwoDecrypt(inputEncryptPswd, _encryptionKey, ref phaseTwoDecryptedPassword);

            //Phase One
            phaseOneDecrypt(phaseTwoDecryptedPassword, out originalPassword);

            //Return the Original Decrypted Result
            return originalPassword;
        }

        /// <summary>
        /// Phase one
        /// decrypt the phase two encrypted password back to normal
        /// </summary>
        /// <param name="phaseTwoPassword"></param>
        /// <param name="originalPassword"></param>
        private static void phaseOneDecrypt(String phaseTwoPassword, out String originalPassword)
        {
            originalPassword = String.Concat(phaseTwoPassword.Select(
                (c) =>
                {
                    char decryptChar;
                    getDecryptChar(c, out decryptChar);
                    return decryptChar;
                }).ToArray());
        }

        /// <summary>
        /// Phase Two
        /// Comupte the phase one encrypted password from phase two encrypted password
        /// </summary>
        /// <param name="encryptedPassword"></param>
        /// <param name="encryptionKey"></param>
        /// <param name="phaseTwoPassword"></param>
        private static void phaseTwoDecrypt(String encryptedPassword, String encryptionKey, ref String phaseTwoPassword)
        {
            object[] encArray = null;
            object[] outArray = null;
            object[] KeyArray = null;
            Int32 ipLen = 0;
            Int32 keyLen = 0;
            Int32 len = 0;
            int n = 0;
            int r = 0;
            Int16 m = 0;
            Int16 pw = 0;

            ipLen = Convert.ToInt16(encryptedPassword.Length);
            keyLen = Convert.ToInt16(encryptionKey.Length);
            len = Convert.ToInt16(Convert.ToInt32(Math.Floor(Convert.ToDecimal(ipLen / keyLen))));
            Array.Resize(ref encArray, ipLen);
            Array.Resize(ref outArray, ipLen);
            Array.Resize(ref KeyArray, keyLen);
            n = 0;
            for (n = 0; (n <= (keyLen - 1)); n++)
            {
                KeyArray[n] = encryptionKey.Substring(n, 1);
            }
            for (n = 1; (n <= ipLen); n++)
            {
                encArray[n - 1] = encryptedPassword.Substring(n - 1, 1);
            }

            n = 0;
            for (n = 0; (n <= (ipLen - 1)); n++)
            {
                m = Convert.ToInt16(Convert.ToInt32(Math.Floor(Convert.ToDecimal(n / keyLen))));
                pw = Convert.ToInt16((n % keyLen));
                r = len * (Convert.ToInt32(KeyArray[pw]) - 1) + m;
                outArray[n] = encArray[r];
            }

            for (n = 0; (n <= (ipLen - 1)); n++)
            {
                if (!(outArray[n].ToString() == _fillCharacter.ToString()))
                {
                    phaseTwoPassword = phaseTwoPassword + outArray[n];
                }
            }
        }

        /// <summary>
        /// Gets the Original char from the given encrypted character using 
        /// split up character set
        /// </summary>
        /// <param name="inputChar"></param>
        /// <param name="decryptChar"></param>
        private static void getDecryptChar(char inputChar, out char decryptChar)
        {
            short decryptIdx;
            decryptIdx = Convert.ToInt16(Array.IndexOf(_encryptionCharSet, inputChar) - (_numberOfReturns * _numberOfShifts));
            if (decryptIdx < 0)
            {
                decryptIdx = (short)(decryptIdx + _encryptionCharSet.Length);
            }
            decryptChar = _encryptionCharSet[decryptIdx];
        }

        static PwdEncryptDecryptHelper()
        {
            try
            {
                GALVILOR.COMMON.Configuration.ConfigApplication config = (GALVILOR.COMMON.Configuration.ConfigApplication)
                ConfigManager.GetCurrentInstance().AppConfig["CLIAPPDATA"];

                _encryptionCharSet = config.PWDENCRYPTIONSTRING.ToCharArray();
                _encryptionKey = config.ENCRYPTIONKEY;
                _numberOfReturns = config.NUMOFRETURNS;
                _numberOfShifts = config.NUMOFSHIFTS;
                _fillCharacter = config.FILLCHARACTER;
            }
            catch(Exception)
            {
                throw;
            }
        }
    }
}

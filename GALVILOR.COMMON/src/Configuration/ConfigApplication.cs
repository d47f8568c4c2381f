/*
 * Builds the application settings from one XML element by reading each child's Value attribute
 * through ConfigConstants.ReadValueAttribute and storing it in a read-only field. The settings
 * fall into three groups. Mandatory ones throw when CommonValidations rejects them. Optional ones
 * keep the field's initial value or take a fixed fallback. Path-like ones are copied as read and
 * are empty when absent. Free-form key/value pairs under APPPARAM go into APP_PARAMS, which
 * Get_APP_PARAMS_Value reads with an empty-string fallback, and construction stops at the first
 * mandatory failure.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace GALVILOR.COMMON.Configuration
{
    /// <summary>
    /// Field initializers run before the constructor body, so each initial value below is what a
    /// setting keeps when its element is missing or rejected and the constructor assigns no
    /// fallback of its own.
    /// </summary>
    public class ConfigApplication : IConfig
    {
        public readonly string MEMBERNO = string.Empty;
        public readonly string GAHM_NO = string.Empty;
        public readonly bool ISFTPREQUIRED = false;
        public readonly bool ISLOGENCRYPTED = false;
        public readonly string DTBS_PATH = string.Empty;
        public readonly string CONNECTIONIP = string.Empty;
        public readonly string CONNECTIONID = string.Empty;
        public readonly string ENVIRONMENT = string.Empty;
        public readonly string INSTANCE = string.Empty;
        public readonly string SYSTEM = string.Empty;
        public readonly string VERSION = string.Empty;
        public readonly string LOGPATH = string.Empty;
        public readonly string EXPORTPATH = string.Empty;
        public readonly string PRICEUPDATECSVCOPYPATH = string.Empty;
        public readonly string PRICEUPDATECSVPATH = string.Empty;
        public readonly string CSVPATH = string.Empty;
        public readonly string LOGGERMODE = string.Empty;
        /// <summary>
        /// Starts true; only a non-empty value other than 1 turns it off.
        /// </summary>
        public readonly bool ISTWIDDLING = true; 
        /// <summary>
        /// Kept only when the DECMULTIPLIER element is absent or empty.
        /// </summary>
        public readonly long DECMULTIPLIER = 10000000;
        public readonly string QMSTATUSPATH = string.Empty;
        public readonly string SLIDERVALUEUI = string.Empty;
        public readonly string SLIDERVALUEAPI = string.Empty;
        public readonly string DEFAULTPATH = string.Empty;
        public readonly string RECONNECT_ATTEMPTS = string.Empty;
        public readonly string RECONNECT_DELAY = string.Empty;

        // Fax server integration (ENHNP-1335).
        public readonly string FTPLOCALPATH = string.Empty;
        /// <summary>
        /// These three flags start true, unlike ISFTPREQUIRED, so omitting their elements leaves
        /// them true.
        /// </summary>
        public readonly bool ISPROXYREQUIRED = true;
        public readonly bool ISQUERYREQUIRED = true;
        public readonly bool ISBROADCASTREQUIRED = true;
        // Code End: ENHNP-1335.

        public readonly string ENCYPTIONFLAG = string.Empty;
        public readonly string SYSTEMINDICATOR = string.Empty;
        public readonly string MESSAGECODE = string.Empty;
        public readonly string MESSAGETYPE = string.Empty;

        // CR-213: password encryption settings
        public readonly string PWDENCRYPTIONSTRING = "etnrioasdhlcf!@#pumygwvbxkqjz^&*01234()-ETNRIOASDHLCF._:PUMYGWVBXKQJZ;56789";
        /// <summary>
        /// These defaults are replaced only when the matching element passes ValidateLOGGERMODE;
        /// NUMOFRETURNS and NUMOFSHIFTS become 0 when their text is present but not a valid short,
        /// since TryParse always writes its out argument.
        /// </summary>
        public readonly short NUMOFRETURNS = 2;
        public readonly short NUMOFSHIFTS  = 13;
        public readonly string ENCRYPTIONKEY  = "00000";
        public readonly char FILLCHARACTER = '%';
        // End of CR-213.

        public readonly string LUDDNUMBER = string.Empty; // Added as part of SCOPE CR 6
        public readonly string PASSWORDKEY = string.Empty;

        /// <summary>
        /// Public and mutable, unlike the readonly fields, and filled only from APPPARAM in the
        /// constructor; lookups are case-sensitive because the dictionary uses the default string
        /// comparer.
        /// </summary>
        public Dictionary<string, string> APP_PARAMS = new Dictionary<string, string>();

        public ConfigApplication(XElement element)
        {

            // Descendants walks every nested level, not just direct children. Any element carrying
            // attributes must have both Key and Value or the read throws, and a repeated Key makes
            // Add throw, aborting construction; elements with no attributes are skipped.
            if (element.Element("APPPARAM") != null)
            {
                foreach (var keySetting in element.Element("APPPARAM").Descendants())
                {
                    if (keySetting.HasAttributes)
                    {
                        APP_PARAMS.Add(keySetting.Attribute("Key").Value, keySetting.Attribute("Value").Value);
                    }
                } 
            }

            // LUDD_NMBR and MEMBER_NMBR are mandatory; an absent element reads as an empty string
            // and reaches the validator like any other value.
            if (CommonValidations.ValidateLUDDNO(ConfigConstants.ReadValueAttribute(element.Element("LUDD_NMBR"))))
                LUDDNUMBER = ConfigConstants.ReadValueAttribute(element.Element("LUDD_NMBR"));
            else
                throw new Exception("Invalid LUDD Number");

            if (CommonValidations.ValidateMEMBERNO(ConfigConstants.ReadValueAttribute(element.Element("MEMBER_NMBR"))))
                MEMBERNO = ConfigConstants.ReadValueAttribute(element.Element("MEMBER_NMBR"));
            else
                throw new Exception("Invalid Member Number");

            // GAHM_NMBR falls back to the string 0 when missing or empty.
            if (ConfigConstants.ReadValueAttribute(element.Element("GAHM_NMBR")) != "")
                GAHM_NO = ConfigConstants.ReadValueAttribute(element.Element("GAHM_NMBR"));
            else
                GAHM_NO = "0";

            if (ConfigConstants.ReadValueAttribute(element.Element("DTBS_PATH")) != "")
                DTBS_PATH = ConfigConstants.ReadValueAttribute(element.Element("DTBS_PATH"));
            else
                DTBS_PATH = "";

            // The connection address is mandatory, while CONNECTIONID below quietly becomes empty
            // when rejected.
            if (CommonValidations.ValidateCONNECTIONIP(ConfigConstants.ReadValueAttribute(element.Element("CONNECTIONIP"))))
                CONNECTIONIP = ConfigConstants.ReadValueAttribute(element.Element("CONNECTIONIP"));
            else
                throw new Exception("Invalid CONNECTION IP");

            if (CommonValidations.ValidateCONNECTIONID(ConfigConstants.ReadValueAttribute(element.Element("CONNECTIONID"))))
                CONNECTIONID = ConfigConstants.ReadValueAttribute(element.Element("CONNECTIONID"));
            else
                CONNECTIONID = "";

            // ENVIRONMENT, INSTANCE and SYSTEM are mandatory and checked in that order, so the
            // first rejected one decides the exception message.
            if (CommonValidations.ValidateENVIRONMENT(ConfigConstants.ReadValueAttribute(element.Element("ENVIRONMENT"))))
                ENVIRONMENT = ConfigConstants.ReadValueAttribute(element.Element("ENVIRONMENT"));
            else
                throw new Exception("Invalid ENVIRONMENT");

            if (CommonValidations.ValidateINSTANCE(ConfigConstants.ReadValueAttribute(element.Element("INSTANCE"))))
                INSTANCE = ConfigConstants.ReadValueAttribute(element.Element("INSTANCE"));
            else
                throw new Exception("Invalid INSTANCE");

            if (CommonValidations.ValidateSYSTEM(ConfigConstants.ReadValueAttribute(element.Element("SYSTEM"))))
                SYSTEM = ConfigConstants.ReadValueAttribute(element.Element("SYSTEM"));
            else
                throw new Exception("Invalid SYSTEM");

            // These four are optional: a rejected value leaves the field at its initial empty
            // string without raising an error.
            if (CommonValidations.ValidateSYSTEMINDICATOR(ConfigConstants.ReadValueAttribute(element.Element("SYSTEMINDICATOR"))))
                SYSTEMINDICATOR = ConfigConstants.ReadValueAttribute(element.Element("SYSTEMINDICATOR"));

            if (CommonValidations.ValidateMESSAGECODE(ConfigConstants.ReadValueAttribute(element.Element("MESSAGECODE"))))
                MESSAGECODE = ConfigConstants.ReadValueAttribute(element.Element("MESSAGECODE"));

            if (CommonValidations.ValidateMESSAGETYPE(ConfigConstants.ReadValueAttribute(element.Element("MESSAGETYPE"))))
                MESSAGETYPE = ConfigConstants.ReadValueAttribute(element.Element("MESSAGETYPE"));

            if (CommonValidations.ValidateENCYPTIONFLAG(ConfigConstants.ReadValueAttribute(element.Element("ENCYPTIONFLAG"))))
                ENCYPTIONFLAG = ConfigConstants.ReadValueAttribute(element.Element("ENCYPTIONFLAG"));

            // Reconnect settings stay strings here; the fallbacks 10 and 30000 apply only to an
            // absent or empty element, and any other text is stored unchecked for the consumer to
            // parse.
            if (ConfigConstants.ReadValueAttribute(element.Element("RECONNECT_ATTEMPTS")) != "")
                RECONNECT_ATTEMPTS = ConfigConstants.ReadValueAttribute(element.Element("RECONNECT_ATTEMPTS"));
            else
                RECONNECT_ATTEMPTS = "10";

            if (ConfigConstants.ReadValueAttribute(element.Element("RECONNECT_DELAY")) != "")
                RECONNECT_DELAY = ConfigConstants.ReadValueAttribute(element.Element("RECONNECT_DELAY"));
            else
                RECONNECT_DELAY = "30000";

            // Boolean settings treat exactly 1 as true; any other non-empty text, such as true or
            // yes, gives false, and an empty value keeps the initial field value.
            if (ConfigConstants.ReadValueAttribute(element.Element("ISLOGENCRYPTED")) != "")
                ISLOGENCRYPTED = (ConfigConstants.ReadValueAttribute(element.Element("ISLOGENCRYPTED")).Equals("1"));
            else
                ISLOGENCRYPTED = false;

            // VERSION is mandatory; its failure discards everything read so far because the object
            // is never returned.
            if (CommonValidations.ValidateVERSION(ConfigConstants.ReadValueAttribute(element.Element("VERSION"))))
                VERSION = ConfigConstants.ReadValueAttribute(element.Element("VERSION"));
            else
                throw new Exception("Invalid VERSION");

            if (!ConfigConstants.ReadValueAttribute(element.Element("ISTWIDDLING")).Equals(""))
                ISTWIDDLING = ConfigConstants.ReadValueAttribute(element.Element("ISTWIDDLING")).Equals("1");

            // Unparsable text replaces the initial value with 0 because TryParse always writes its
            // out argument; assigning a readonly field through out is legal only because this runs
            // inside the constructor.
            if (!ConfigConstants.ReadValueAttribute(element.Element("DECMULTIPLIER")).Equals(""))
                long.TryParse(ConfigConstants.ReadValueAttribute(element.Element("DECMULTIPLIER")), out DECMULTIPLIER); 

            if (!ConfigConstants.ReadValueAttribute(element.Element("ISFTPREQUIRED")).Equals(""))
                ISFTPREQUIRED = ConfigConstants.ReadValueAttribute(element.Element("ISFTPREQUIRED")).Equals("1");

            // Fax server integration (ENHNP-1335).
            if (!ConfigConstants.ReadValueAttribute(element.Element("ISPROXYREQUIRED")).Equals(""))
                ISPROXYREQUIRED = ConfigConstants.ReadValueAttribute(element.Element("ISPROXYREQUIRED")).Equals("1");

            if (!ConfigConstants.ReadValueAttribute(element.Element("ISBROADCASTREQUIRED")).Equals(""))
                ISBROADCASTREQUIRED = ConfigConstants.ReadValueAttribute(element.Element("ISBROADCASTREQUIRED")).Equals("1");

            if (!ConfigConstants.ReadValueAttribute(element.Element("ISQUERYREQUIRED")).Equals(""))
                ISQUERYREQUIRED = ConfigConstants.ReadValueAttribute(element.Element("ISQUERYREQUIRED")).Equals("1");

            // FTPLOCALPATH and the settings after it, through LOGPATH, are gated by
            // ValidateLOGGERMODE and keep their initial values when it rejects them.
            if (CommonValidations.ValidateLOGGERMODE(ConfigConstants.ReadValueAttribute(element.Element("FTPLOCALPATH"))))
                FTPLOCALPATH = ConfigConstants.ReadValueAttribute(element.Element("FTPLOCALPATH"));

            // CR-213: password encryption settings
            if (CommonValidations.ValidateLOGGERMODE(ConfigConstants.ReadValueAttribute(element.Element("PWDENCRYPTIONSTRING"))))
                PWDENCRYPTIONSTRING = ConfigConstants.ReadValueAttribute(element.Element("PWDENCRYPTIONSTRING"));
            if (CommonValidations.ValidateLOGGERMODE(ConfigConstants.ReadValueAttribute(element.Element("NUMOFRETURNS"))))
                Int16.TryParse(ConfigConstants.ReadValueAttribute(element.Element("NUMOFRETURNS")), out NUMOFRETURNS);
            if (CommonValidations.ValidateLOGGERMODE(ConfigConstants.ReadValueAttribute(element.Element("NUMOFSHIFTS"))))
                Int16.TryParse(ConfigConstants.ReadValueAttribute(element.Element("NUMOFSHIFTS")), out NUMOFSHIFTS);
            if (CommonValidations.ValidateLOGGERMODE(ConfigConstants.ReadValueAttribute(element.Element("ENCRYPTIONKEY"))))
                ENCRYPTIONKEY = ConfigConstants.ReadValueAttribute(element.Element("ENCRYPTIONKEY"));
            // Only the first character of the value is used; a value of ab sets FILLCHARACTER to
            // a.
            if (CommonValidations.ValidateLOGGERMODE(ConfigConstants.ReadValueAttribute(element.Element("FILLCHARACTER"))))
                FILLCHARACTER = ConfigConstants.ReadValueAttribute(element.Element("FILLCHARACTER")).ToCharArray()[0];
            // End of CR-213.

            if (CommonValidations.ValidateLOGGERMODE(ConfigConstants.ReadValueAttribute(element.Element("QMSTATUSPATH"))))
                QMSTATUSPATH = ConfigConstants.ReadValueAttribute(element.Element("QMSTATUSPATH"));

            if (CommonValidations.ValidateLOGGERMODE(ConfigConstants.ReadValueAttribute(element.Element("LOGPATH"))))
                LOGPATH = ConfigConstants.ReadValueAttribute(element.Element("LOGPATH"));

            // These paths are copied without validation, so a missing element leaves them empty.
            EXPORTPATH = ConfigConstants.ReadValueAttribute(element.Element("EXPORTPATH"));                

            PRICEUPDATECSVCOPYPATH = ConfigConstants.ReadValueAttribute(element.Element("PRICEUPDATECSVCOPYPATH"));

            PRICEUPDATECSVPATH = ConfigConstants.ReadValueAttribute(element.Element("PRICEUPDATECSVPATH"));

            // CSVPATH is read from the element named CSVV_PATH.
            CSVPATH = ConfigConstants.ReadValueAttribute(element.Element("CSVV_PATH"));

            SLIDERVALUEUI = ConfigConstants.ReadValueAttribute(element.Element("SLIDERVALUEUI"));
            SLIDERVALUEAPI = ConfigConstants.ReadValueAttribute(element.Element("SLIDERVALUEAPI"));

            DEFAULTPATH = ConfigConstants.ReadValueAttribute(element.Element("DEFAULTPATH"));

            PASSWORDKEY = ConfigConstants.ReadValueAttribute(element.Element("PASSWORDKEY"));

            if (CommonValidations.ValidateCONNECTIONIP(ConfigConstants.ReadValueAttribute(element.Element("CONNECTIONIP"))))
                CONNECTIONIP = ConfigConstants.ReadValueAttribute(element.Element("CONNECTIONIP"));

        }

        /// <summary>
        /// Returns the APPPARAM value stored under key, matched case-sensitively, or an empty
        /// string when no entry has it, so a missing key never throws; a null key still throws from
        /// ContainsKey.
        /// </summary>
        public string Get_APP_PARAMS_Value(string key)
        {
            if (APP_PARAMS.ContainsKey(key))
                return APP_PARAMS[key];
            else
                return string.Empty;
        }
    }
}

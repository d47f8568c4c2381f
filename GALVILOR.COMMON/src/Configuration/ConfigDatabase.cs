/*
 * Builds a database connection settings object from one XML section, reading each child element
 * through ConfigConstants.ReadValueAttribute and checking it with a CommonValidations method. The
 * first eight values are required and are checked in a fixed order, so the first rejected one
 * throws and stops construction before any later element is read. The remaining values are
 * optional and keep their field defaults when they are missing, rejected or unparsable.
 * ConfigFactory creates this class for sections whose type attribute is DATASERVICE.
 */
namespace GALVILOR.COMMON.Configuration
{
    using System;
    using System.Xml.Linq;

    public class ConfigDatabase : IConfig
    {
        public string CONNECTIONSTRING = string.Empty;
        public string PROVIDER = string.Empty;
        public string NAME = string.Empty;
        public string INVARIANT = string.Empty;
        public string DESCRIPTION = string.Empty;
        public string TYPE = string.Empty;
        public string QUERYFILE = string.Empty;
        public string PLACEHOLDER = string.Empty;
        /// <summary>
        /// Default pool size, kept whenever the MaxConnectionCount element is absent, rejected by
        /// ValidateString or not a whole number.
        /// </summary>
        public int MaxConnectionCount = 10;
        /// <summary>
        /// False unless the XML constructor finds exactly "1" in the ORACLEBINDBYNAME element.
        /// </summary>
        public bool OracleBindByName;
        public string SYSTEMINDICATOR = string.Empty;
        public string ENVIRONMENT = string.Empty;
        public string DBUSER = string.Empty;

        /// <summary>
        /// Leaves every string field empty and MaxConnectionCount at 10; no validation runs on this
        /// path.
        /// </summary>
        public ConfigDatabase()
        {
        }

        /// <summary>
        /// Each value is read twice, once for the check and once for the assignment, so a field is
        /// only set after its value has passed validation.
        /// </summary>
        public ConfigDatabase(XElement element)
        {
            // Required values, checked in the order CONNECTIONSTRING, PROVIDER, NAME, INVARIANT,
            // DESCRIPTION, TYPE, QUERYFILE, PLACEHOLDER; each failure throws a plain Exception, so
            // callers can tell the failing field apart only by the message text.
            if (CommonValidations.ValidateCONNECTIONSTRING(ConfigConstants.ReadValueAttribute(element.Element("CONNECTIONSTRING"))))
            {
                this.CONNECTIONSTRING = ConfigConstants.ReadValueAttribute(element.Element("CONNECTIONSTRING"));
            }
            else
            {
                throw new Exception("Invalid CONNECTIONSTRING");
            }

            if (CommonValidations.ValidatePROVIDER(ConfigConstants.ReadValueAttribute(element.Element("PROVIDER"))))
            {
                this.PROVIDER = ConfigConstants.ReadValueAttribute(element.Element("PROVIDER"));
            }
            else
            {
                throw new Exception("Invalid DRIVER");
            }

            if (CommonValidations.ValidateNAME(ConfigConstants.ReadValueAttribute(element.Element("NAME"))))
            {
                this.NAME = ConfigConstants.ReadValueAttribute(element.Element("NAME"));
            }
            else
            {
                throw new Exception("Invalid ISDRIVERLOADED");
            }

            if (CommonValidations.ValidateINVARIANT(ConfigConstants.ReadValueAttribute(element.Element("INVARIANT"))))
            {
                this.INVARIANT = ConfigConstants.ReadValueAttribute(element.Element("INVARIANT"));
            }
            else
            {
                throw new Exception("Invalid INVARIANT");
            }

            if (CommonValidations.ValidateDESCRIPTION(ConfigConstants.ReadValueAttribute(element.Element("DESCRIPTION"))))
            {
                this.DESCRIPTION = ConfigConstants.ReadValueAttribute(element.Element("DESCRIPTION"));
            }
            else
            {
                throw new Exception("Invalid DESCRIPTION");
            }

            if (CommonValidations.ValidateTYPE(ConfigConstants.ReadValueAttribute(element.Element("TYPE"))))
            {
                this.TYPE = ConfigConstants.ReadValueAttribute(element.Element("TYPE"));
            }
            else
            {
                throw new Exception("Invalid TYPE");
            }

            if (CommonValidations.ValidateQUERYFILE(ConfigConstants.ReadValueAttribute(element.Element("QUERYFILE"))))
            {
                this.QUERYFILE = ConfigConstants.ReadValueAttribute(element.Element("QUERYFILE"));
            }
            else
            {
                throw new Exception("Invalid TYPE");
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("PLACEHOLDER"))))
            {
                this.PLACEHOLDER = ConfigConstants.ReadValueAttribute(element.Element("PLACEHOLDER"));
            }
            else
            {
                throw new Exception("Invalid PLACEHOLDER");
            }

            // Optional value: "25" sets 25, while "abc" or a number beyond the Int32 range makes
            // TryParse return false, and the default of 10 stays.
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("MaxConnectionCount"))))
            {
                int numberOfConnection = 0;
                if (int.TryParse(ConfigConstants.ReadValueAttribute(element.Element("MaxConnectionCount")), out numberOfConnection))
                {
                    this.MaxConnectionCount = numberOfConnection;
                }
            }

            // Exact, case-sensitive match: "1" gives true, while "true", "01" or " 1" give false.
            this.OracleBindByName = ConfigConstants.ReadValueAttribute(element.Element("ORACLEBINDBYNAME")).Equals("1");
            
            // Optional values are checked with ValidateSTRING, and a rejected value leaves the
            // field empty instead of throwing.
            if (CommonValidations.ValidateSTRING(ConfigConstants.ReadValueAttribute(element.Element("SYSTEMINDICATOR"))))
            {
                this.SYSTEMINDICATOR = ConfigConstants.ReadValueAttribute(element.Element("SYSTEMINDICATOR"));
            }

            if (CommonValidations.ValidateSTRING(ConfigConstants.ReadValueAttribute(element.Element("ENVIRONMENT"))))
            {
                this.ENVIRONMENT = ConfigConstants.ReadValueAttribute(element.Element("ENVIRONMENT"));
            }

            if (CommonValidations.ValidateSTRING(ConfigConstants.ReadValueAttribute(element.Element("DBUSER"))))
            {
                this.DBUSER = ConfigConstants.ReadValueAttribute(element.Element("DBUSER"));
            }
        }
    }
}

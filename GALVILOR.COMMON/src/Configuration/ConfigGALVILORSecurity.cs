/*
 * Builds the security settings from an XML element: each of eight child elements is read through
 * ConfigConstants.ReadValueAttribute, checked by a CommonValidations method, and stored in a
 * read-only field. Every setting is mandatory, so the first one that fails validation aborts
 * construction with an exception naming it, and no partly filled object is returned.
 */
using System;
using System.Xml.Linq;

namespace GALVILOR.COMMON.Configuration
{
    /// <summary>
    /// All fields are readonly and assigned only in the constructor, so an instance never changes
    /// after it is built.
    /// </summary>
    public class ConfigGALVILORSecurity : IConfig
    {
        public readonly string CONFIGPATH = string.Empty;
        public readonly string PRIVATEKEY = string.Empty;
        public readonly string PUBLICKEY = string.Empty;
        public readonly string CACERT = string.Empty;
        public readonly string CRL = string.Empty;
        public readonly string PRIVATEKEYPASSPHRASE = string.Empty;
        public readonly string RECIEVERPUBLICKEY = string.Empty;
        public readonly string SERIALNUMBER = string.Empty;

        /// <summary>
        /// Checks run in field order, CONFIGPATH first; a missing element or one without a Value
        /// attribute reaches its validator as an empty string, so whether an absent setting fails
        /// depends on that validator.
        /// </summary>
        public ConfigGALVILORSecurity(XElement element)
        {
            if (CommonValidations.ValidateCONFIGPATH(ConfigConstants.ReadValueAttribute(element.Element("CONFIGPATH"))))
                CONFIGPATH = ConfigConstants.ReadValueAttribute(element.Element("CONFIGPATH"));
            else
                throw new Exception("CONFIGPATH field required for Security configuration");

            if (CommonValidations.ValidatePRIVATEKEY(ConfigConstants.ReadValueAttribute(element.Element("PRIVATEKEY"))))
                PRIVATEKEY = ConfigConstants.ReadValueAttribute(element.Element("PRIVATEKEY"));
            else
                throw new Exception("PRIVATE KEY field required for Security configuration");

            if (CommonValidations.ValidateCONFIGPATH(ConfigConstants.ReadValueAttribute(element.Element("PUBLICKEY"))))
                PUBLICKEY = ConfigConstants.ReadValueAttribute(element.Element("PUBLICKEY"));
            else
                throw new Exception("PUBLIC KEY field required for Security configuration");

            if (CommonValidations.ValidateCACERT(ConfigConstants.ReadValueAttribute(element.Element("CACERT"))))
                CACERT = ConfigConstants.ReadValueAttribute(element.Element("CACERT"));
            else
                throw new Exception("CA Certificate field required for Security configuration");

            if (CommonValidations.ValidateCRL(ConfigConstants.ReadValueAttribute(element.Element("CRL"))))
                CRL = ConfigConstants.ReadValueAttribute(element.Element("CRL"));
            else
                throw new Exception("CRL field required for Security configuration");

            if (CommonValidations.ValidatePRIVATEKEYPASSPHRASE(ConfigConstants.ReadValueAttribute(element.Element("PRIVATEKEYPASSPHRASE"))))
                PRIVATEKEYPASSPHRASE = ConfigConstants.ReadValueAttribute(element.Element("PRIVATEKEYPASSPHRASE"));
            else
                throw new Exception("Private Key Passphrase field required for Security configuration");

            if (CommonValidations.ValidateRECIEVERPUBLICKEY(ConfigConstants.ReadValueAttribute(element.Element("RECIEVERPUBLICKEY"))))
                RECIEVERPUBLICKEY = ConfigConstants.ReadValueAttribute(element.Element("RECIEVERPUBLICKEY"));
            else
                throw new Exception("Reciever Public Key field required for Security configuration");

            // SERIALNUMBER is the last check, so reaching the end of the constructor means all
            // eight values passed their validators.
            if (CommonValidations.ValidateSERIALNUMBER(ConfigConstants.ReadValueAttribute(element.Element("SERIALNUMBER"))))
                SERIALNUMBER = ConfigConstants.ReadValueAttribute(element.Element("SERIALNUMBER"));
            else
                throw new Exception("Serial Number field required for Security configuration");

        }
    }
}

/*
 * Reads the algorithm, the algorithm version and the enabled flag from one security element, each
 * checked by its own CommonValidations routine. Any failing entry throws, so a constructed object
 * always holds all three values.
 */
using System;
using System.Xml.Linq;

namespace GALVILOR.COMMON.Configuration
{
    /// <summary>
    /// Summary description for ConfigSecurity.
    /// </summary>
    public class ConfigSecurity : IConfig
    {
        /// <summary>
        /// The values are kept as the raw strings read; ISENABLED is not converted to a bool.
        /// </summary>
        private string ALGORITHM = string.Empty;
        private string ALGOVERSION = string.Empty;
        private string ISENABLED = string.Empty;

        /// <summary>
        /// The checks run in the order ALGORITHM, ALGOVERSION, ISENABLED, and only the first
        /// failure is reported.
        /// </summary>
        public ConfigSecurity(XElement element)
        {
            if (CommonValidations.ValidateALGORITHM(ConfigConstants.ReadValueAttribute(element.Element("ALGORITHM"))))
                this.ALGORITHM = ConfigConstants.ReadValueAttribute(element.Element("ALGORITHM"));
            else
                throw new Exception("Algorithm is required for Security Configuration");

            if (CommonValidations.ValidateALGOVERSION(ConfigConstants.ReadValueAttribute(element.Element("ALGOVERSION"))))
                this.ALGOVERSION = ConfigConstants.ReadValueAttribute(element.Element("ALGOVERSION"));
            else
                throw new Exception("ALGOVERSION is required for Security Configuration");

            if (CommonValidations.ValidateISENABLED(ConfigConstants.ReadValueAttribute(element.Element("ISENABLED"))))
                this.ISENABLED = ConfigConstants.ReadValueAttribute(element.Element("ISENABLED"));
            else
                throw new Exception("ISENABLED is required for Security Configuration");
        }
    }
}

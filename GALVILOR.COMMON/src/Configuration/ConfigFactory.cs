/*
 * Picks a settings class from the type attribute of an XML section and passes the whole element to
 * that class's constructor, which does all the reading and validation.
 */
namespace GALVILOR.COMMON.Configuration
{
    using System;
    using System.Xml.Linq;

    public class ConfigFactory
    {
        /// <summary>
        /// Returns null for a type that no case matches, and matching is exact and case-sensitive,
        /// so "dataservice" yields null. A section without a type attribute fails with
        /// NullReferenceException, because Attribute returns null.
        /// </summary>
        public static IConfig CreateConfig(XElement Configuration)
        {
            IConfig config = null;
            try
            {
                switch (Configuration.Attribute("type").Value)
                {
                    case "NETCOMMTCP": config = new ConfigNetCommTCP(Configuration); break;
                    case "NETCOMMUDP": config = new ConfigNetCommUDP(Configuration); break;
                    case "NETCOMMIBMMQ": config = new ConfigNetCommIBMMQ(Configuration); break;
                    case "APPDATA": config = new ConfigApplication(Configuration); break;
                    case "SECURITY": config = new ConfigSecurity(Configuration); break;
                    case "DATASERVICE": config = new ConfigDatabase(Configuration); break;
                    case "WCFSERVER": config = new ConfigWCFServer(Configuration); break;
                    case "WCFCLIENT": config = new ConfigWCFClient(Configuration); break;
                    case "APPLOGGER": config = new ConfigLogger(Configuration); break;
                    case "CCILSECURITY": config = new ConfigGALVILORSecurity(Configuration); break;
                    case "LTUSMAIL": config = new ConfigLotusMailParameters(Configuration); break;
                    case "SMTPMAIL": config = new ConfigMailParameters(Configuration); break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from a constructor, such as a rejected required database value, reach
                // the caller rather than producing a null result.
                throw ex;
            }

            return config;
        }
    }
}

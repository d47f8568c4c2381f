/*
 * Reads the settings for sending log mail through a mail file on a named server: a password,
 * recipient lists, a header and a send switch. Each value is optional and is copied only when
 * CommonValidations.ValidateString accepts it; otherwise the field keeps its empty initial value,
 * and a rejected value never throws. ConfigFactory creates this class for LTUSMAIL sections.
 */
namespace GALVILOR.COMMON.Configuration
{
    using System.Xml.Linq;

    public class ConfigLotusMailParameters : IConfig
    {
        /// <summary>
        /// The fields are readonly, so only the constructors can set them, and the object cannot
        /// change after it is built.
        /// </summary>
        public readonly string PASSWORD = string.Empty;
        public readonly string MAILFILE = string.Empty;
        public readonly string SERVERNAME = string.Empty;
        public readonly string TOLOGMAIL = string.Empty;
        public readonly string BCCLOGMAIL = string.Empty;
        public readonly string CCLOGMAIL = string.Empty;
        public readonly string MAILHEADER = string.Empty;
        /// <summary>
        /// Kept as raw text; nothing here turns it into a bool.
        /// </summary>
        public readonly string SENDMAIL = string.Empty;

        /// <summary>
        /// Leaves every field empty.
        /// </summary>
        public ConfigLotusMailParameters()
        {
        }

        /// <summary>
        /// Each element is read twice, once for the check and once for the assignment.
        /// </summary>
        public ConfigLotusMailParameters(XElement element)
        {
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("PASSWORD"))))
            {
                this.PASSWORD = ConfigConstants.ReadValueAttribute(element.Element("PASSWORD"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("MAILFILE"))))
            {
                this.MAILFILE = ConfigConstants.ReadValueAttribute(element.Element("MAILFILE"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SERVERNAME"))))
            {
                this.SERVERNAME = ConfigConstants.ReadValueAttribute(element.Element("SERVERNAME"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("TOLOGMAIL"))))
            {
                this.TOLOGMAIL = ConfigConstants.ReadValueAttribute(element.Element("TOLOGMAIL"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("BCCLOGMAIL"))))
            {
                this.BCCLOGMAIL = ConfigConstants.ReadValueAttribute(element.Element("BCCLOGMAIL"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("CCLOGMAIL"))))
            {
                this.CCLOGMAIL = ConfigConstants.ReadValueAttribute(element.Element("CCLOGMAIL"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("MAILHEADER"))))
            {
                this.MAILHEADER = ConfigConstants.ReadValueAttribute(element.Element("MAILHEADER"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SENDMAIL"))))
            {
                this.SENDMAIL = ConfigConstants.ReadValueAttribute(element.Element("SENDMAIL"));
            }
        }
    }
}

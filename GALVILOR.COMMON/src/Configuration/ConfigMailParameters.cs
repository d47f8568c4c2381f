/*
 * Reads SMTP delivery settings, two sets of addresses (one for log mail and one for EOD/SOD mail),
 * a header, attachment file names, message texts and a send switch. Every value is optional and is
 * copied only when CommonValidations.ValidateString accepts it; otherwise the field keeps its
 * initial value. Only the port is converted to a number, and everything else stays as text. The
 * fields are readonly, so the constructors are the only place they can be set. ConfigFactory
 * creates this class for SMTPMAIL sections.
 */
namespace GALVILOR.COMMON.Configuration
{
    using System;
    using System.Xml.Linq;

    public class ConfigMailParameters : IConfig
    {
        public readonly string SMTPHOST = string.Empty;
        /// <summary>
        /// Stays 0 when the SMTPPORT element is absent or rejected.
        /// </summary>
        public readonly int SMTPPORT;
        /// <summary>
        /// Kept as raw text with no conversion to bool here, and the same holds for
        /// SMTPUSEDEFAULTCREDENTIAL.
        /// </summary>
        public readonly string SMTPENABLESSL = string.Empty;
        public readonly string SMTPUSEDEFAULTCREDENTIAL = string.Empty;
        public readonly string TOLOGMAIL = string.Empty;
        public readonly string FROMLOGMAIL = string.Empty;
        public readonly string BCCLOGMAIL = string.Empty;
        public readonly string CCLOGMAIL = string.Empty;
        public readonly string TOEODSODMAIL = string.Empty;
        public readonly string FROMEODSODMAIL = string.Empty;
        public readonly string BCCEODSODMAIL = string.Empty;
        public readonly string CCEODSODMAIL = string.Empty;
        public readonly string MAILHEADER = string.Empty;
        public readonly string ATTACHMENTSODEODFILE = string.Empty;
        public readonly string ATTACHMENTLOGFILE = string.Empty;
        public readonly string SODMESSAGE = string.Empty;
        public readonly string EODMESSAGE = string.Empty;
        public readonly string SENDMAIL = string.Empty;

        /// <summary>
        /// Leaves every string empty and SMTPPORT at 0.
        /// </summary>
        public ConfigMailParameters()
        {
        }

        public ConfigMailParameters(XElement element)
        {
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SMTPHOST"))))
            {
                this.SMTPHOST = ConfigConstants.ReadValueAttribute(element.Element("SMTPHOST"));
            }

            // This is the only value that can throw in this constructor: Convert.ToInt32 raises
            // FormatException for text such as "25a" and OverflowException for numbers beyond the
            // Int32 range, while "587" gives 587.
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SMTPPORT"))))
            {
                this.SMTPPORT = Convert.ToInt32(ConfigConstants.ReadValueAttribute(element.Element("SMTPPORT")));
            }

            // The SSL and default-credential settings are stored exactly as written, so "true",
            // "1" and "yes" are not normalised here.
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SMTPENABLESSL"))))
            {
                this.SMTPENABLESSL = ConfigConstants.ReadValueAttribute(element.Element("SMTPENABLESSL"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SMTPUSEDEFAULTCREDENTIAL"))))
            {
                this.SMTPUSEDEFAULTCREDENTIAL = ConfigConstants.ReadValueAttribute(element.Element("SMTPUSEDEFAULTCREDENTIAL"));
            }

            // Log mail addresses. Each one is kept as a single string, and nothing here splits a
            // list of several recipients.
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("TOLOGMAIL"))))
            {
                this.TOLOGMAIL = ConfigConstants.ReadValueAttribute(element.Element("TOLOGMAIL"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("FROMLOGMAIL"))))
            {
                this.FROMLOGMAIL = ConfigConstants.ReadValueAttribute(element.Element("FROMLOGMAIL"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("BCCLOGMAIL"))))
            {
                this.BCCLOGMAIL = ConfigConstants.ReadValueAttribute(element.Element("BCCLOGMAIL"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("CCLOGMAIL"))))
            {
                this.CCLOGMAIL = ConfigConstants.ReadValueAttribute(element.Element("CCLOGMAIL"));
            }

            // EOD/SOD mail addresses, kept separate from the log mail addresses above.
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("TOEODSODMAIL"))))
            {
                this.TOEODSODMAIL = ConfigConstants.ReadValueAttribute(element.Element("TOEODSODMAIL"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("FROMEODSODMAIL"))))
            {
                this.FROMEODSODMAIL = ConfigConstants.ReadValueAttribute(element.Element("FROMEODSODMAIL"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("BCCEODSODMAIL"))))
            {
                this.BCCEODSODMAIL = ConfigConstants.ReadValueAttribute(element.Element("BCCEODSODMAIL"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("CCEODSODMAIL"))))
            {
                this.CCEODSODMAIL = ConfigConstants.ReadValueAttribute(element.Element("CCEODSODMAIL"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("MAILHEADER"))))
            {
                this.MAILHEADER = ConfigConstants.ReadValueAttribute(element.Element("MAILHEADER"));
            }

            // Attachment file names are stored as given, and nothing here checks whether the files
            // exist.
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("ATTACHMENTLOGFILE"))))
            {
                this.ATTACHMENTLOGFILE = ConfigConstants.ReadValueAttribute(element.Element("ATTACHMENTLOGFILE"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("ATTACHMENTSODEODFILE"))))
            {
                this.ATTACHMENTSODEODFILE = ConfigConstants.ReadValueAttribute(element.Element("ATTACHMENTSODEODFILE"));
            }

            // Message texts are kept exactly as read, with no trimming or formatting.
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SODMESSAGE"))))
            {
                this.SODMESSAGE = ConfigConstants.ReadValueAttribute(element.Element("SODMESSAGE"));
            }

            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("EODMESSAGE"))))
            {
                this.EODMESSAGE = ConfigConstants.ReadValueAttribute(element.Element("EODMESSAGE"));
            }

            // Like the SSL and credential settings, the send switch stays as text.
            if (CommonValidations.ValidateString(ConfigConstants.ReadValueAttribute(element.Element("SENDMAIL"))))
            {
                this.SENDMAIL = ConfigConstants.ReadValueAttribute(element.Element("SENDMAIL"));
            }
        }
    }
}

/*
 * Turns a logging XML section into the settings a logger reads: a log location, one file name for
 * each kind of log, a mode, an info level, a storage format for three of the logs, and on/off
 * flags. Every value is optional. A blank or whitespace-only value takes a fixed default, while
 * non-blank text is either mapped through the private set methods or compared with "1". The
 * mapping helpers fall back to a default when they do not recognise the text, so an unexpected
 * value never throws here. ConfigFactory creates this class for APPLOGGER sections.
 */
namespace GALVILOR.COMMON.Configuration
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Xml.Linq;

    public class ConfigLogger : IConfig
    {
        public string LOGPATH = string.Empty;
        public string BROADCASTLOGFILENAME = string.Empty;
        public string INTERACTIVELOGFILENAME = string.Empty;
        public string EXCEPTIONLOGFILENAME = string.Empty;
        public string GENERALLOGFILENAME = string.Empty;
        public string USERSLOGGEDINLOGFILENAME = string.Empty;
        public string PTLOGFILENAME = string.Empty;
        public string SENDERLOGFILENAME = string.Empty;
        public string RECEIVERLOGFILENAME = string.Empty;
        public string QUERYLOGFILENAME = string.Empty;
        /// <summary>
        /// These initializers match the constructor's defaults for blank values, so an object made
        /// by the parameterless constructor also starts in Verbose mode, at level All, with
        /// exception logging on.
        /// </summary>
        public Constants.LOGGERMODE LOGGERMODE = Constants.LOGGERMODE.Verbose;
        /// <summary>
        /// These have no initializer, so until the XML constructor runs they hold the enum's zero
        /// value, not the BINARY default that the constructor uses for blank XML values.
        /// </summary>
        public Constants.LOGGERTYPE BROADCASTLOGTYPE;
        public Constants.LOGGERTYPE INTERACTIVELOGTYPE;
        public Constants.LOGGERTYPE QUERYLOGTYPE;
        public Constants.INFOLOGGINGLEVEL INFOLOGGINGLEVEL = Constants.INFOLOGGINGLEVEL.All;
        public bool ISBROADCASTLOGGED;
        public bool ISINTERACTIVELOGGED;
        public bool ISGENERALINFOLOGGED;
        public bool ISUSERSLOGGEDINLOGGED;
        public bool ISPTINFOLOGGED;
        public bool ISSENDERLOGGED;
        public bool ISRECEIVERLOGGED;
        public bool ISQUERYLOGGED;
        /// <summary>
        /// This is the only flag that defaults to true, both here and for a blank XML value.
        /// </summary>
        public bool ISEXCEPTIONINFOLOGGED = true;
        public bool ISPERFORMANCELOGGED;
        public bool ISLOGENCRYPTED;

        /// <summary>
        /// Leaves LOGPATH and all file names empty; only the fields with initializers carry
        /// defaults.
        /// </summary>
        public ConfigLogger()
        {
        }

        /// <summary>
        /// Each block reads its element twice, first for the blank check and then for the value,
        /// and a whitespace-only value counts as blank.
        /// </summary>
        public ConfigLogger(XElement element)
        {
            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("LOGPATH"))))
            {
                this.LOGPATH = ConfigConstants.ReadValueAttribute(element.Element("LOGPATH"));
            }
            else
            {
                // The fallback is the folder of the entry executable, ending in a separator since
                // the logger joins file names straight onto it.
                this.LOGPATH = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + Path.DirectorySeparatorChar;
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("BROADCASTLOGFILENAME"))))
            {
                this.BROADCASTLOGFILENAME = ConfigConstants.ReadValueAttribute(element.Element("BROADCASTLOGFILENAME"));
            }
            else
            {
                // The default file names are bare words with no folder and no extension.
                this.BROADCASTLOGFILENAME = "Broadcast";
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("INTERACTIVELOGFILENAME"))))
            {
                this.INTERACTIVELOGFILENAME = ConfigConstants.ReadValueAttribute(element.Element("INTERACTIVELOGFILENAME"));
            }
            else
            {
                this.INTERACTIVELOGFILENAME = "Interactive";
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("QUERYLOGFILENAME"))))
            {
                this.QUERYLOGFILENAME = ConfigConstants.ReadValueAttribute(element.Element("QUERYLOGFILENAME"));
            }
            else
            {
                this.QUERYLOGFILENAME = "Query";
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("EXCEPTIONLOGFILENAME"))))
            {
                this.EXCEPTIONLOGFILENAME = ConfigConstants.ReadValueAttribute(element.Element("EXCEPTIONLOGFILENAME"));
            }
            else
            {
                this.EXCEPTIONLOGFILENAME = "Exception";
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("GENERALLOGFILENAME"))))
            {
                this.GENERALLOGFILENAME = ConfigConstants.ReadValueAttribute(element.Element("GENERALLOGFILENAME"));
            }
            else
            {
                this.GENERALLOGFILENAME = "General";
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("USERSLOGGEDINLOGFILENAME"))))
            {
                this.USERSLOGGEDINLOGFILENAME = ConfigConstants.ReadValueAttribute(element.Element("USERSLOGGEDINLOGFILENAME"));
            }
            else
            {
                this.USERSLOGGEDINLOGFILENAME = "UsersLoggedIn";
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("PTLOGFILENAME"))))
            {
                this.PTLOGFILENAME = ConfigConstants.ReadValueAttribute(element.Element("PTLOGFILENAME"));
            }
            else
            {
                this.PTLOGFILENAME = "PT";
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("SENDERLOGFILENAME"))))
            {
                this.SENDERLOGFILENAME = ConfigConstants.ReadValueAttribute(element.Element("SENDERLOGFILENAME"));
            }
            else
            {
                this.SENDERLOGFILENAME = "Sender";
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("RECEIVERLOGFILENAME"))))
            {
                this.RECEIVERLOGFILENAME = ConfigConstants.ReadValueAttribute(element.Element("RECEIVERLOGFILENAME"));
            }
            else
            {
                this.RECEIVERLOGFILENAME = "Receiver";
            }

            // A blank value gives Verbose here, and non-blank text that is not recognised also
            // gives Verbose through setLoggerMode, so only a recognised name can change the mode.
            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("LOGGERMODE"))))
            {
                this.LOGGERMODE = this.setLoggerMode(ConfigConstants.ReadValueAttribute(element.Element("LOGGERMODE")));
            }
            else
            {
                this.LOGGERMODE = Constants.LOGGERMODE.Verbose;
            }

            // A blank value gives All, and unknown text also ends at All through setLoggerLevel.
            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("INFOLOGGINGLEVEL"))))
            {
                this.INFOLOGGINGLEVEL = this.setLoggerLevel(ConfigConstants.ReadValueAttribute(element.Element("INFOLOGGINGLEVEL")));
            }
            else
            {
                this.INFOLOGGINGLEVEL = Constants.INFOLOGGINGLEVEL.All;
            }

            // A blank value gives BINARY, but non-blank text other than exactly TEXT or BINARY
            // gives TEXT, so "binary" in lower case becomes TEXT.
            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("BROADCASTLOGTYPE"))))
            {
                this.BROADCASTLOGTYPE = this.setLoggerType(ConfigConstants.ReadValueAttribute(element.Element("BROADCASTLOGTYPE")));
            }
            else
            {
                this.BROADCASTLOGTYPE = Constants.LOGGERTYPE.BINARY;
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("INTERACTIVELOGTYPE"))))
            {
                this.INTERACTIVELOGTYPE = this.setLoggerType(ConfigConstants.ReadValueAttribute(element.Element("INTERACTIVELOGTYPE")));
            }
            else
            {
                this.INTERACTIVELOGTYPE = Constants.LOGGERTYPE.BINARY;
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("QUERYLOGTYPE"))))
            {
                this.QUERYLOGTYPE = this.setLoggerType(ConfigConstants.ReadValueAttribute(element.Element("QUERYLOGTYPE")));
            }
            else
            {
                this.QUERYLOGTYPE = Constants.LOGGERTYPE.BINARY;
            }

            // Flags are true only for exactly "1"; "0", "true" and "yes" all give false, and so
            // does a blank value.
            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("ISBROADCASTLOGGED"))))
            {
                this.ISBROADCASTLOGGED = ConfigConstants.ReadValueAttribute(element.Element("ISBROADCASTLOGGED")).Equals("1");
            }
            else
            {
                this.ISBROADCASTLOGGED = false;
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("ISINTERACTIVELOGGED"))))
            {
                this.ISINTERACTIVELOGGED = ConfigConstants.ReadValueAttribute(element.Element("ISINTERACTIVELOGGED")).Equals("1");
            }
            else
            {
                this.ISINTERACTIVELOGGED = false;
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("ISQUERYLOGGED"))))
            {
                this.ISQUERYLOGGED = ConfigConstants.ReadValueAttribute(element.Element("ISQUERYLOGGED")).Equals("1");
            }
            else
            {
                this.ISQUERYLOGGED = false;
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("ISGENERALINFOLOGGED"))))
            {
                this.ISGENERALINFOLOGGED = ConfigConstants.ReadValueAttribute(element.Element("ISGENERALINFOLOGGED")).Equals("1");
            }
            else
            {
                this.ISGENERALINFOLOGGED = false;
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("ISUSERSLOGGEDINLOGGED"))))
            {
                this.ISUSERSLOGGEDINLOGGED = ConfigConstants.ReadValueAttribute(element.Element("ISUSERSLOGGEDINLOGGED")).Equals("1");
            }
            else
            {
                this.ISUSERSLOGGEDINLOGGED = false;
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("ISSENDERLOGGED"))))
            {
                this.ISSENDERLOGGED = ConfigConstants.ReadValueAttribute(element.Element("ISSENDERLOGGED")).Equals("1");
            }
            else
            {
                this.ISSENDERLOGGED = false;
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("ISRECEIVERLOGGED"))))
            {
                this.ISRECEIVERLOGGED = ConfigConstants.ReadValueAttribute(element.Element("ISRECEIVERLOGGED")).Equals("1");
            }
            else
            {
                this.ISRECEIVERLOGGED = false;
            }

            // Unlike the other flags, a blank value leaves exception logging on, while any
            // non-blank value other than "1", such as "0", turns it off.
            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("ISEXCEPTIONINFOLOGGED"))))
            {
                this.ISEXCEPTIONINFOLOGGED = ConfigConstants.ReadValueAttribute(element.Element("ISEXCEPTIONINFOLOGGED")).Equals("1");
            }
            else
            {
                this.ISEXCEPTIONINFOLOGGED = true;
            }

            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("ISPERFORMANCELOGGED"))))
            {
                this.ISPERFORMANCELOGGED = ConfigConstants.ReadValueAttribute(element.Element("ISPERFORMANCELOGGED")).Equals("1");
            }
            else
            {
                this.ISPERFORMANCELOGGED = false;
            }

            // The flag is only stored here; no encryption takes place in this class.
            if (!string.IsNullOrWhiteSpace(ConfigConstants.ReadValueAttribute(element.Element("ISLOGENCRYPTED"))))
            {
                this.ISLOGENCRYPTED = ConfigConstants.ReadValueAttribute(element.Element("ISLOGENCRYPTED")).Equals("1");
            }
            else
            {
                this.ISLOGENCRYPTED = false;
            }
        }

        /// <summary>
        /// Maps upper-case names to LOGGERMODE. The comparison is case-sensitive, so "none" is not
        /// matched and yields Verbose rather than None.
        /// </summary>
        private Constants.LOGGERMODE setLoggerMode(string mode)
        {
            switch (mode)
            {
                case "NONE": return Constants.LOGGERMODE.None;
                case "INFORMATION": return Constants.LOGGERMODE.Information;
                case "EXCEPTIONS": return Constants.LOGGERMODE.Exceptions;
                case "VERBOSE": return Constants.LOGGERMODE.Verbose;
            }

            return Constants.LOGGERMODE.Verbose;
        }

        /// <summary>
        /// Follows the same pattern for the info level: OFF through ALL map one to one, and
        /// anything else, such as "Warn", yields All.
        /// </summary>
        private Constants.INFOLOGGINGLEVEL setLoggerLevel(string mode)
        {
            switch (mode)
            {
                case "OFF": return Constants.INFOLOGGINGLEVEL.Off;
                case "FATAL": return Constants.INFOLOGGINGLEVEL.Fatal;
                case "ERROR": return Constants.INFOLOGGINGLEVEL.Error;
                case "WARN": return Constants.INFOLOGGINGLEVEL.Warn;
                case "INFO": return Constants.INFOLOGGINGLEVEL.Info;
                case "DEBUG": return Constants.INFOLOGGINGLEVEL.Debug;
                case "ALL": return Constants.INFOLOGGINGLEVEL.All;
            }

            return Constants.INFOLOGGINGLEVEL.All;
        }

        /// <summary>
        /// Unrecognised text yields TEXT here, which is not the BINARY that the constructor uses
        /// when the value is blank.
        /// </summary>
        private Constants.LOGGERTYPE setLoggerType(string mode)
        {
            switch (mode)
            {
                case "TEXT": return Constants.LOGGERTYPE.TEXT;
                case "BINARY": return Constants.LOGGERTYPE.BINARY;
            }

            return Constants.LOGGERTYPE.TEXT;
        }
    }
}

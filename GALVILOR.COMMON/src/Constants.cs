/*
 * Shared enumerations of the GALVILOR parts: logger modes, levels and storage types, datagram
 * modes, and the message-number table that GetResponseMessages reads by reflection.
 */
namespace GALVILOR.COMMON
{
    public static class Constants
    {
        /// <summary>
        /// LogWriter switches on the upper-case names; ConfigLogger sets the mixed-case ones, which
        /// are the same values under the names used in configuration files.
        /// </summary>
        public enum LOGGERMODE
        {
            NOLOGGER,
            EXCEPTION,
            ERROR,
            DEBUG,
            RELEASE,
            None = NOLOGGER,
            Exceptions = EXCEPTION,
            Information = RELEASE,
            Verbose = DEBUG
        }

        /// <summary>
        /// An entry is written when its level is at or below the configured one, so Off writes
        /// nothing and All writes everything.
        /// </summary>
        public enum INFOLOGGINGLEVEL
        {
            Off,
            Fatal,
            Error,
            Warn,
            Info,
            ILOG_HIGH,
            Debug,
            DetailLogging,
            DetailedCessation,
            LEVEL_HIGH,
            INFOEXTREME,
            All,
            ERROR = Error
        }

        public enum LOGGERTYPE
        {
            TEXT,
            BINARY
        }

        public enum DGRAMMode
        {
            UNICAST,
            MULTICAST,
            BROADCAST
        }

        public enum ApplicationType
        {
            FORXCommon,
            CALL
        }

        public class CMessageNumber
        {
            public CMessageNumber(int messageNumber, bool isResponse, ApplicationType appType)
            {
                pMessageNumber = messageNumber;
                IsResponse = isResponse;
                AppType = appType;
            }

            public int pMessageNumber { get; }
            public bool IsResponse { get; }
            public ApplicationType AppType { get; }
        }

        /// <summary>
        /// The messages exchanged between terminals, the DAP and the host.
        /// </summary>
        public static class MessageNumbers
        {
            public static readonly CMessageNumber SECURE_CONNECT_REQUEST = new CMessageNumber(1, false, ApplicationType.FORXCommon);
            public static readonly CMessageNumber SECURE_VERIFY_REQUEST = new CMessageNumber(2, false, ApplicationType.FORXCommon);
            public static readonly CMessageNumber SECURE_HANDSHAKE_RESPONSE = new CMessageNumber(8, true, ApplicationType.FORXCommon);
            public static readonly CMessageNumber SECURE_CONNECT_RESPONSE = new CMessageNumber(9, true, ApplicationType.FORXCommon);
            public static readonly CMessageNumber MGTY_LIST = new CMessageNumber(100, true, ApplicationType.FORXCommon);
            public static readonly CMessageNumber USER_LOGOFF_NOTICE = new CMessageNumber(161, true, ApplicationType.CALL);
            public static readonly CMessageNumber LUDD_LOGIN_REQUEST = new CMessageNumber(211, false, ApplicationType.FORXCommon);
            public static readonly CMessageNumber USER_LOGIN_REQUEST = new CMessageNumber(213, false, ApplicationType.CALL);
            public static readonly CMessageNumber USER_LOGOFF_REQUEST = new CMessageNumber(214, false, ApplicationType.CALL);
            public static readonly CMessageNumber USER_RELOGIN_REQUEST = new CMessageNumber(215, false, ApplicationType.CALL);
            public static readonly CMessageNumber NEXUS_LOGIN_REQUEST = new CMessageNumber(227, false, ApplicationType.CALL);
            public static readonly CMessageNumber LUDD_LOGIN_RESPONSE = new CMessageNumber(811, true, ApplicationType.FORXCommon);
            public static readonly CMessageNumber USER_LOGIN_RESPONSE = new CMessageNumber(813, true, ApplicationType.CALL);
            public static readonly CMessageNumber USER_LOGOFF_RESPONSE = new CMessageNumber(814, true, ApplicationType.CALL);
            public static readonly CMessageNumber USER_RELOGIN_RESPONSE = new CMessageNumber(815, true, ApplicationType.CALL);
            public static readonly CMessageNumber NEXUS_LOGIN_RESPONSE = new CMessageNumber(827, true, ApplicationType.CALL);
            public static readonly CMessageNumber HOST_EVENT = new CMessageNumber(997, true, ApplicationType.CALL);
            public static readonly CMessageNumber HEARTBEAT = new CMessageNumber(8888, false, ApplicationType.FORXCommon);
        }
    }
}

/*
 * Holds the string keys that name configuration sections, connections and application parameters,
 * plus two helpers that read and write an element's Value attribute. The constants are
 * compile-time, so their values are baked into every assembly that uses them, and changing one
 * needs those assemblies rebuilt. APPLICATIONS describes each application by name, by whether it
 * has a user interface, and by a short label, and it builds a fresh object on every access.
 */
using System;
using System.Xml.Linq;

namespace GALVILOR.COMMON.Configuration
{
    public static class ConfigConstants
    {
        /// <summary>
        /// Section type names. Only the string value matters to anything comparing against it, so
        /// renaming a constant is harmless, but editing a value changes which section it names.
        /// </summary>
        public const string CONFIG_TYPE_NETCOMMTCP = "NETCOMMTCP";
        public const string CONFIG_TYPE_NETCOMMUDP = "NETCOMMUDP";
        public const string CONFIG_TYPE_NETCOMMIBMMQ = "NETCOMMIBMMQ";
        public const string CONFIG_TYPE_APPDATA = "APPDATA";
        public const string CONFIG_TYPE_DATASERVICE = "DATASERVICE";
        public const string CONFIG_TYPE_SECURITY = "SECURITY";
        public const string CONFIG_TYPE_GALVILOR_SECURITY = "CCILSECURITY";
        public const string CONFIG_TYPE_WCFSERVER = "WCFSERVER";
        public const string CONFIG_TYPE_WCFCLIENT = "WCFCLIENT";
        public const string CONFIG_TYPE_LOGGER = "APPLOGGER";

        // DAP NETCOMM Connections
        public const string DAP_HE_PROXY_CONN = "HEPROXYCONN";

        public const string DAP_HE_QI_CONN = "HOSTQICONN";
        public const string DAP_HE_II_CONN = "HOSTIICONN";
        public const string DAP_HE_II_RECV_CONN = "HOSTIIRECVCONN";
        /// <summary>
        /// DAP_HE_BI_CONN and DAP_HE_BI_CONN_TCP share one value, so both name the same connection,
        /// while the UDP variant is distinct.
        /// </summary>
        public const string DAP_HE_BI_CONN = "HOSTBICONN";
        public const string DAP_HE_BI_CONN_TCP = "HOSTBICONN";
        public const string DAP_HE_BI_CONN_UDP = "HOSTBICONN_UDP";
        public const string DAP_CLI_I_CONN = "DAPCLIICONN";
        public const string DAP_CLI_B_CONN = "DAPCLIBCONN";
        public const string DAP_CLI_Q_CONN = "DAPCLIQCONN";
        public const string CLI_DAP_I_CONN = "CLIDAPICONN";
        public const string CLI_DAP_B_CONN = "CLIDAPBCONN";
        public const string CLI_DAP_Q_CONN = "CLIDAPQCONN";
        public const string CLI_DAS_CONN = "CLIDASCONN";
        public const string APP_LOG_DATA = "APPLOGDATA";
        public const string DAS_LDBS_CONFIG = "LDBS";
        // Common Client App Data
        public const string CLI_APPDATA = "CLIAPPDATA";
        public const string SMTP_PARAM = "SMTPMAIL";

        public const string LTUS_PARAM = "LTUSMAIL";
        /// <summary>
        /// DAS_LDB_CONFIG differs from DAS_LDBS_CONFIG above by one letter; they are separate keys.
        /// </summary>
        public const string DAS_LDB_CONFIG = "LDB";
        public const string DAS_WDB_CONFIG = "WDB";
        public const string DAS_HDB_CONFIG = "HDB";
        public const string DAS_MLDB_CONFIG = "MLDB";

        public const string WS_HOST_II_WCF_CONFIG = "WCFIICONFIG";
        public const string WS_HOST_BI_WCF_CONFIG = "WCFBICONFIG";


        /// <summary>
        /// Never returns null: a missing element and a missing Value attribute both give an empty
        /// string, so absent and empty settings look the same to callers.
        /// </summary>
        public static string ReadValueAttribute(XElement element)
        {
            string value = "";
            if (element != null && element.Attribute("Value") != null)
            {
                value = element.Attribute("Value").Value;
            }
            return value;
        }

        /// <summary>
        /// Only updates an existing Value attribute; if the element or attribute is missing, the
        /// call does nothing and never creates one. Changes stay in the in-memory XElement until
        /// the caller saves the document.
        /// </summary>
        public static void WriteValueAttribute(XElement element, string value)
        {
            if (element != null && element.Attribute("Value") != null)
            {
                element.Attribute("Value").Value = value;
            }
        }

        /// <summary>
        /// Each static property below returns a new instance on every read, so two reads of the
        /// same application are different objects. Compare Value rather than references; changing
        /// one instance's settable properties affects no other.
        /// </summary>
        public class APPLICATIONS
        {
            /// <summary>
            /// isUIAPP and shortDescription default to false and empty, which is the pattern used
            /// for the background services below.
            /// </summary>
            public APPLICATIONS(string value, bool isUIAPP = false, string shortDescription = "")
            {
                this.Value = value;
                this.IsUIAPP = isUIAPP;
                this.ShortDescription = shortDescription;
            }

            public string Value { get; set; }
            public string ShortDescription { get; set; }
            public bool IsUIAPP { get; set; }

            /// <summary>
            /// UI applications carry a short label such as NDS-DELR, while services leave it empty.
            /// </summary>
            public static APPLICATIONS NDS_DEALER
            {
                get { return new APPLICATIONS("NDSDealer", true, "NDS-DELR"); }
            }
            
            public static APPLICATIONS NDS_ADMIN
            {
                get { return new APPLICATIONS("NDSAdmin", true, "NDS-ADMN"); }
            }

            public static APPLICATIONS NDS_PROXY_DATA_SERVICE
            {
                get { return new APPLICATIONS("NDSProxyDataService", false, ""); }
            }

            public static APPLICATIONS NDS_WEB_BROADCAST_SERVICE
            {
                get { return new APPLICATIONS("NDSWBS", false, ""); }
            }

            public static APPLICATIONS NDS_WEB_INTERACTIVE_SERVICE
            {
                get { return new APPLICATIONS("NDSWIS", false, ""); }
            }

            public static APPLICATIONS NDS_WEB_QUERY_SERVICE
            {
                get { return new APPLICATIONS("NDSWQS", false, ""); }
            }

            public static APPLICATIONS NDS_WEB_BROADCAST_INTERFACE
            {
                get { return new APPLICATIONS("NDSWBI", false, ""); }
            }

            public static APPLICATIONS NDS_WEB_INTERACTIVE_INTERFACE
            {
                get { return new APPLICATIONS("NDSWII", false, ""); }
            }

            public static APPLICATIONS NDS_WEB_SYSTEM
            {
                get { return new APPLICATIONS("NDSWEB", true, "WEB"); }
            }

            public static APPLICATIONS NDS_UTIL_TOOLS
            {
                get { return new APPLICATIONS("NDSUtilTools", true, "UTIL"); }
            }

            public static APPLICATIONS COMN_DATA_SERVICE
            {
                get { return new APPLICATIONS("COMNDataService", false, ""); }
            }


            public static APPLICATIONS COMN_DAP
            {
                get { return new APPLICATIONS("COMNDAP", false, ""); }
            }

            public static APPLICATIONS FORX_NMON
            {
                get { return new APPLICATIONS("FORXNMON", false, ""); }
            }

            public static APPLICATIONS CALL_DAP
            {
                get { return new APPLICATIONS("CALLDAP", false, ""); }
            }

            #region call new apps

            public static APPLICATIONS NDSCALL_DEALER
            {
                get { return new APPLICATIONS("NDSCALLDealer", true, "CALL-DELR"); }
            }

            public static APPLICATIONS NDSCALL_ADMIN
            {
                get { return new APPLICATIONS("NDSCALLAdmin", true, "CALL-ADMN"); }
            }

            public static APPLICATIONS NDSCALL_DAP_MONITOR
            {
                get { return new APPLICATIONS("NDSCALLDAPMonitor", true, "CALL-MNTR"); }
            }

            #endregion            

            #region CROMS APPS

            public static APPLICATIONS CROMS_DAP
            {
                get { return new APPLICATIONS("CROMSDAP", false, ""); }
            }

            public static APPLICATIONS CROMS_DEALER
            {
                get { return new APPLICATIONS("CROMSDealer", true, "CROMS-DELR"); }
            }

            public static APPLICATIONS CROMS_ADMIN
            {
                get { return new APPLICATIONS("CROMSAdmin", true, "CROMS-ADMN"); }
            }

            public static APPLICATIONS CROMS_DAP_MONITOR
            {
                get { return new APPLICATIONS("CROMSDAPMonitor", true, "CROMS-MNTR"); }
            }

            #endregion
        }

        /// <summary>
        /// Key names for ConfigApplication.APP_PARAMS entries; pass TIME_OFFSET to
        /// Get_APP_PARAMS_Value, which returns an empty string when no APPPARAM entry carries that
        /// Key.
        /// </summary>
        public static class APP_PARAMS
        {
            public const string TIME_OFFSET = "TIMEOFFSET";
        }
    }
}

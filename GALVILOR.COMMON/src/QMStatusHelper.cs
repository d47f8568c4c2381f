/*
 * Reports the state of two message queue channels, a sender and a receiver, by reading text files
 * from a configured status folder and searching them for known status markers. A static
 * constructor loads the application configuration that supplies that folder, so every static
 * method depends on that step succeeding. Results live in static fields shared by all instances:
 * one status string and one color name per channel, and the receiver check can overwrite the
 * sender's fields too. Instance event handlers advance two progress counters in steps of 5 and
 * trigger the channel checks, while window and version text are exposed through plain properties.
 */
using System;


using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;
using Microsoft.VisualBasic.FileIO;
using System.Text;
using System.ServiceProcess;
using System.Windows;
using System.Windows.Forms;

namespace GALVILOR.COMMON
{
    /// <summary>
    /// Instances hold UI-facing state such as window flags, progress values and labels, but the
    /// channel results sit in static fields, so every instance sees the same channel status.
    /// </summary>
    public class QMStatusHelper
    {
        private string serviceStatus = string.Empty;
        private const string cnst_srvc_notx_foud = "The specified service does not exist";
        private const string cnst_mqxx_notx_inst = "IBM Websphere MQ Server is not installed";
        private const string cnst_hide_wndw = "Hidden";
        private const string cnst_vsbl_wndw = "Visible";
        /// <summary>
        /// Each instance creates its own NotifyIcon when it is constructed.
        /// </summary>
        private NotifyIcon ntfy_icon = new NotifyIcon();

        public string InstalPath;
        /// <summary>
        /// Static, so one flag is shared by every instance in the process; it starts as false.
        /// </summary>
        public static bool remaindermessageshownflag;
        /// <summary>
        /// Last sender status, shared by all instances. rvvd_chck_sndr_stat clears it to an empty
        /// string before each read, and rvvd_chck_rcvr_stat may also overwrite it.
        /// </summary>
        private static string rvst_sndr_stat ;
        private bool cnst_mqxx_inst_onxx_mach;

        private string rvst_wndw_stat_hide_vsbl;
        private string _rvbt_vsbl;
        public string rvbt_vsbl
        {
            get
            {
                return _rvbt_vsbl;
            }
            set
            {
                _rvbt_vsbl = value;
            }
        }

        private static ServiceController IBMMQService ;

        /// <summary>
        /// Assigned by the static constructor; both status readers build their file paths from its
        /// QMSTATUSPATH.
        /// </summary>
        private static GALVILOR.COMMON.Configuration.ConfigApplication Config ;
        private static GALVILOR.COMMON.Configuration.ConfigNetCommIBMMQ Config1;

        private bool rvbl_load_flag;
        private string keyValue;
        private bool lvst_keyx_exst;
        private string rvst_ibmx_path;
        internal static GALVILOR.COMMON.Configuration.ConfigManager AppConfigManager;
        private bool rvbl_wndw_enbl;
        public bool Rvbl_wndw_enbl
        {
            get { return rvbl_wndw_enbl; }
            set { rvbl_wndw_enbl = value; }
        }

        private bool rvbl_strt_enbl;
        public bool Rvbl_strt_enbl
        {
            get { return rvbl_strt_enbl; }
            set { rvbl_strt_enbl = value; }
        }

        private int rvst_prgs_barx_vale;
        public int Rvst_prgs_barx_vale
        {
            get { return rvst_prgs_barx_vale; }
            set { rvst_prgs_barx_vale = value; }
        }

        private int rvst_ibmx_prgs_barx_vale;
        public int Rvst_ibmx_prgs_barx_vale
        {
            get { return rvst_ibmx_prgs_barx_vale; }
            set { rvst_ibmx_prgs_barx_vale = value; }
        }

        private bool rvbl_istl_mmbr_gtwy = true;
        private static string rvst_rcvr_stat;
        /// <summary>
        /// Color names chosen alongside each channel status. A branch that sets only the status
        /// leaves the color from an earlier call in place.
        /// </summary>
        private static string rvst_sndr_labl_text_colr;
        private static string rvst_rcvr_labl_text_colr;

        public static string Rvst_rcvr_stat
        {
            get { return rvst_rcvr_stat; }
            set
            {
                rvst_rcvr_stat = value;
            }
        }
        private static string rvst_srvc_stat;
        public static string Rvst_srvc_stat
        {
            get { return rvst_srvc_stat; }
            set { rvst_srvc_stat = value; }
        }
        private static string rvst_ibmx_srvc_stat;

        public static string Rvst_ibmx_srvc_stat
        {
            get { return rvst_ibmx_srvc_stat; }
            set { rvst_ibmx_srvc_stat = value; }
        }
        /// <summary>
        /// Runs once, before the type is first used. The CLIAPPDATA entry is cast explicitly to
        /// ConfigApplication; if the lookup or the cast throws, the type initializer fails and
        /// every later use of the class throws TypeInitializationException.
        /// </summary>
        static QMStatusHelper()
        {
            Config = (GALVILOR.COMMON.Configuration.ConfigApplication)GALVILOR.COMMON.Configuration.ConfigManager.GetInstance(GALVILOR.COMMON.Configuration.ConfigConstants.APPLICATIONS.COMN_DAP).AppConfig["CLIAPPDATA"];
        }

        public static string rvvd_chck_sndr_stat()
        {
            string qmStatusDir = null;
            string finaloutputdata = null;

            qmStatusDir = Config.QMSTATUSPATH;

            rvst_sndr_stat = "";
            // ReadAllText throws if the file or folder is missing, so the exception reaches the
            // caller and the status stays empty. The file name is joined with a backslash, so a
            // QMSTATUSPATH of dir yields dir\output_sndr.txt.
            finaloutputdata = Microsoft.VisualBasic.FileIO.FileSystem.ReadAllText(qmStatusDir + @"\output_sndr.txt");
            // InStr returns a 1-based position, or 0 when the text is absent, and
            // CompareMethod.Text makes the match case-insensitive. Branches are tried in order and
            // the first hit wins, so a file containing both STATUS(RUNNING) and STATUS(STOPPED)
            // reports RUNNING.
            if (Strings.InStr(finaloutputdata, "STATUS(RUNNING)", CompareMethod.Text) > 0)
            {
                rvst_sndr_labl_text_colr = "Green";
                rvst_sndr_stat = "RUNNING";
            }
            else if (Strings.InStr(finaloutputdata, "STATUS(INACTIVE)", CompareMethod.Text) > 0)
            {
                rvst_sndr_labl_text_colr = "Red";
                rvst_sndr_stat = "INACTIVE";
            }
            else if (Strings.InStr(finaloutputdata, "STATUS(BINDING)", CompareMethod.Text) > 0)
            {
                rvst_sndr_labl_text_colr = "Red";
                rvst_sndr_stat = "BINDING";
            }
            else if (Strings.InStr(finaloutputdata, "STATUS(RETRYING)", CompareMethod.Text) > 0)
            {
                rvst_sndr_labl_text_colr = "Red";
                rvst_sndr_stat = "RETRYING";
            }
            else if (Strings.InStr(finaloutputdata, "STATUS(STOPPED)", CompareMethod.Text) > 0)
            {
                rvst_sndr_labl_text_colr = "Red";
                rvst_sndr_stat = "STOPPED";
            }
            else if (Strings.InStr(finaloutputdata, "STATUS(INITIALIZING)", CompareMethod.Text) > 0)
            {
                rvst_sndr_labl_text_colr = "Red";
                rvst_sndr_stat = "INITIALIZING";
            }
            else if (Strings.InStr(finaloutputdata, "WebSphere MQ queue manager not available", CompareMethod.Text) > 0)
            {
                rvst_sndr_stat = "WebSphere MQ queue manager not available";
                rvst_sndr_labl_text_colr = "Red";
            }
            else if (Strings.InStr(finaloutputdata, "WebSphere MQ queue manager quiescing", CompareMethod.Text) > 0)
            {
                rvst_sndr_stat = "WebSphere MQ queue manager quiescing";
                rvst_sndr_labl_text_colr = "Red";
            }
            else if (Strings.InStr(finaloutputdata, "Channel Status not found", CompareMethod.Text) > 0)
            {
                rvst_sndr_stat = "Channel Status not found";
                rvst_sndr_labl_text_colr = "Red";
            }
            else if (Strings.InStr(finaloutputdata, "STATUS(STOPPING)", CompareMethod.Text) > 0)
            {
                // Unlike the other channel states, this one keeps the full STATUS(STOPPING) text
                // as its status.
                rvst_sndr_stat = "STATUS(STOPPING)";
                rvst_sndr_labl_text_colr = "Red";
            }
            else if (Strings.InStr(finaloutputdata, "WebSphere MQ queue manager does not exist", CompareMethod.Text) > 0)
            {
                // This branch sets the status but not the color, so the sender color from the
                // previous call, or from the receiver check, remains.
                rvst_sndr_stat = "Queue manager does not exist.";
            }

            // Returns an empty string when no marker matches.
            return rvst_sndr_stat;
        }

        public static string rvvd_chck_rcvr_stat()
        {
            string qmStatusDir = null;
            string finaloutputdata = null;

            qmStatusDir = Config.QMSTATUSPATH;
            rvst_rcvr_stat = "";
            finaloutputdata = Microsoft.VisualBasic.FileIO.FileSystem.ReadAllText(qmStatusDir + @"\output_rcvr.txt");
            if (Strings.InStr(finaloutputdata, "STATUS(RUNNING)", CompareMethod.Text) > 0)
            {
                rvst_rcvr_labl_text_colr = "Green";
                rvst_rcvr_stat = "RUNNING";
            }
            else if (Strings.InStr(finaloutputdata, "STATUS(INACTIVE)", CompareMethod.Text) > 0)
            {
                rvst_rcvr_labl_text_colr = "Red";
                rvst_rcvr_stat = "INACTIVE";
            }
            else if (Strings.InStr(finaloutputdata, "STATUS(BINDING)", CompareMethod.Text) > 0)
            {
                rvst_rcvr_labl_text_colr = "Red";
                rvst_rcvr_stat = "BINDING";
            }
            else if (Strings.InStr(finaloutputdata, "STATUS(RETRYING)", CompareMethod.Text) > 0)
            {
                rvst_rcvr_labl_text_colr = "Red";
                rvst_rcvr_stat = "RETRYING";
            }
            else if (Strings.InStr(finaloutputdata, "STATUS(STOPPED)", CompareMethod.Text) > 0)
            {
                rvst_rcvr_labl_text_colr = "Red";
                rvst_rcvr_stat = "STOPPED";
            }
            else if (Strings.InStr(finaloutputdata, "STATUS(INITIALIZING)", CompareMethod.Text) > 0)
            {
                rvst_rcvr_labl_text_colr = "Red";
                rvst_rcvr_stat = "INITIALIZING";
            }
            else if (Strings.InStr(finaloutputdata, "WebSphere MQ queue manager not available", CompareMethod.Text) > 0)
            {
                rvst_rcvr_stat = "WebSphere MQ queue manager not available";
                rvst_rcvr_labl_text_colr = "Red";
            }
            else if (Strings.InStr(finaloutputdata, "WebSphere MQ queue manager quiescing", CompareMethod.Text) > 0)
            {
                rvst_rcvr_stat = "WebSphere MQ queue manager quiescing";
                rvst_rcvr_labl_text_colr = "Red";
            }
            else if (Strings.InStr(finaloutputdata, "Channel Status not found", CompareMethod.Text) > 0)
            {
                rvst_rcvr_stat = "Channel Status not found";
                rvst_rcvr_labl_text_colr = "Red";
            }
            else if (Strings.InStr(finaloutputdata, "STATUS(STOPPING)", CompareMethod.Text) > 0)
            {
                rvst_rcvr_stat = "STATUS(STOPPING)";
                rvst_rcvr_labl_text_colr = "Red";
            }
            else if (Strings.InStr(finaloutputdata, "WebSphere MQ queue manager does not exist", CompareMethod.Text) > 0)
            {
                // Besides the receiver fields, this branch also rewrites the sender status and
                // color. A later rvvd_chck_sndr_stat call clears the sender status again, but it
                // keeps OrangeRed if its own file only matches the does-not-exist branch.
                rvst_sndr_stat = "Queue manager does not exist";
                rvst_sndr_labl_text_colr = "OrangeRed";
                rvst_rcvr_stat = "Queue manager does not exist";
                rvst_rcvr_labl_text_colr = "Red";
            }
            return rvst_rcvr_stat;
        }

        private void checkChannelStatus(object sender, EventArgs e)
        {

            // Advances by 5 per call and resets only at exactly 100. From 0, the twentieth call
            // reaches 100 and sets it back to 0. A starting value that is not a multiple of 5,
            // such as 3, steps from 98 to 103 and is never reset.
            Rvst_ibmx_prgs_barx_vale = Rvst_ibmx_prgs_barx_vale + 5;
            if (Rvst_ibmx_prgs_barx_vale == 100)
            {
                Rvst_ibmx_prgs_barx_vale = 0;
            }
        }
        private string _rvbl_wndw_stte;
        public string rvbl_wndw_stte
        {
            get
            {
                return _rvbl_wndw_stte;
            }
            set
            {
                _rvbl_wndw_stte = value;
            }
        }
        private string _rvst_vers_labl;
        public string pvst_vers_labl
        {
            get
            {
                return _rvst_vers_labl;
            }
            set
            {
                _rvst_vers_labl = value;
            }
        }

        private void checkServicesAndChannelsStatus(object sender, EventArgs e)
        {
            // The channel files are read only when this flag is true, and it starts as false. The
            // return values are discarded because the results are kept in the static status and
            // color fields.
            if (cnst_mqxx_inst_onxx_mach == true)
            {
                // Order matters here: checking the receiver first lets the sender read replace the
                // sender status that the receiver's does-not-exist branch writes. In the reverse
                // order, that branch's text would stay.
                rvvd_chck_rcvr_stat();
                rvvd_chck_sndr_stat();

            }
            // Copied on every call, whether or not the channels were checked.
            rvbl_wndw_stte = rvst_wndw_stat_hide_vsbl;
        }

        private void checkGatewayandibmService(object sender, EventArgs e)
        {
            // Same step-and-wrap rule as the IBM progress counter: +5 per call, back to 0 only
            // when it lands exactly on 100.
            Rvst_prgs_barx_vale = Rvst_prgs_barx_vale + 5;


            if (Rvst_prgs_barx_vale == 100)
            {
                Rvst_prgs_barx_vale = 0;
            }
            // Exact, case-sensitive comparison against both static service statuses. While both
            // match, the value is forced back to 100 on every call; it reaches 105 only briefly
            // inside the call and reads 100 afterwards.
            if (Rvst_srvc_stat == "Member Gateway Started Successfully" && Rvst_ibmx_srvc_stat == "IBM MQ Service Started Successfully")
            {
                Rvst_prgs_barx_vale = 100;
            }

        }
    }
}

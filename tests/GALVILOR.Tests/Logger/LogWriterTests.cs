/*
 * Exercises the process-wide logger end to end against real files in a fresh temporary folder per
 * test. Each test builds an APPLOGGER section through Configure, clears the static loggerInstance
 * field by reflection so that GetInstance builds a new writer from that section, writes entries,
 * and then polls the expected daily file until the text shows up rather than reading it once. The
 * date-change tests invoke the private dateChangeHandler by reflection to run the midnight restart
 * at once. Configure must run before LogFile is used, because it sets the folder that LogFile
 * builds names from.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using GALVILOR.COMMON;
using GALVILOR.COMMON.Configuration;
using GALVILOR.LOGGER;
using Xunit;

namespace GALVILOR.Tests.Logger
{
    public class LogWriterTests
    {
        /// <summary>
        /// Turns on every category flag, so the files a test sees opened depend only on LOGGERMODE.
        /// </summary>
        private const string AllCategories = @"<ISGENERALINFOLOGGED Value=""1""/><ISINTERACTIVELOGGED Value=""1""/><ISBROADCASTLOGGED Value=""1""/>
    <ISQUERYLOGGED Value=""1""/><ISSENDERLOGGED Value=""1""/><ISRECEIVERLOGGED Value=""1""/><ISPERFORMANCELOGGED Value=""1""/>";

        /// <summary>
        /// Set by Configure and ending in "/", so LogFile and the performance file path can append
        /// a file name directly.
        /// </summary>
        private string _logPath;

        private ConfigManager Configure(string mode, string settings)
        {
            // A GUID in "N" format gives each call its own folder, so no test sees another test's
            // files.
            _logPath = Path.Combine(Path.GetTempPath(), "galvilor-log-" + Guid.NewGuid().ToString("N")) + "/";
            // Splices the folder, the mode and any extra settings into one Configuration section
            // keyed APPLOGDATA.
            return TestConfig.Load("LOGGER", @"<Configuration key=""APPLOGDATA"" type=""APPLOGGER"">
    <LOGPATH Value=""" + _logPath + @"""/><LOGGERMODE Value=""" + mode + @"""/>" + settings + @"
  </Configuration>");
        }

        /// <summary>
        /// Starts the process's logger afresh from an APPLOGGER section.
        /// </summary>
        private LogWriter Start(string mode, string settings, out bool isStarted)
        {
            ConfigManager config = Configure(mode, settings);
            // Without nulling the private static instance, GetInstance would hand back the logger
            // an earlier test started, still writing to that test's folder.
            typeof(LogWriter).GetField("loggerInstance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            return LogWriter.GetInstance(config, "APP", out isStarted);
        }

        /// <summary>
        /// Runs the midnight restart on the held instance at once.
        /// </summary>
        private static void DateChange(LogWriter held)
        {
            // Takes the logger section from ConfigManager's current instance rather than from a
            // parameter, so it relies on Start having loaded one.
            ConfigLogger loggerConfig = (ConfigLogger)ConfigManager.GetCurrentInstance().GetConfig("APPLOGDATA");
            // Invoke's array is the parameter list, and the handler's single argument is itself an
            // object array holding the component prefix "APP" and the logger section.
            typeof(LogWriter).GetMethod("dateChangeHandler", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(held, new object[] { new object[] { "APP", loggerConfig } });
        }

        private string LogFile(string component)
        {
            // The name is the prefix, the component and the current date as day, abbreviated month
            // name and four-digit year; the month abbreviation follows the current culture.
            return _logPath + "APP_" + component + "_" + DateTime.Now.ToString("ddMMMyyyy") + ".log";
        }

        private static string ReadWhenContains(string file, string expected)
        {
            string text = "";
            // Tries at most 50 times at 100 ms apart, about five seconds in all, and stops as soon
            // as the text contains the expected piece.
            for (int i = 0; i < 50 && !text.Contains(expected); i++)
            {
                Thread.Sleep(100);
                if (File.Exists(file))
                {
                    // FileShare.ReadWrite lets the read open while the logger still has the file
                    // open for writing.
                    using (StreamReader reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        text = reader.ReadToEnd();
                    }
                }
            }
            // On timeout this returns the last text read, or "" if the file never appeared, so the
            // caller's asserts fail against real content.
            return text;
        }

        /// <summary>
        /// Each row gives a LOGGERMODE and the comma-separated components expected as files, listed
        /// in ordinal order; NONE expects no files at all.
        /// </summary>
        [Theory]
        [InlineData("NONE", "")]
        [InlineData("EXCEPTIONS", "Exception")]
        [InlineData("INFORMATION", "Exception,General")]
        [InlineData("VERBOSE", "Broadcast,Broadcast_General,Exception,General,Interactive,PT,Query,Query_General,Receiver,Sender")]
        public void EachModeOpensItsFiles(string mode, string components)
        {
            bool isStarted;
            Start(mode, AllCategories, out isStarted);

            Assert.True(isStarted);
            // A mode that opens nothing may leave the folder uncreated, which counts as no files;
            // ordinal sorting makes the comparison independent of directory enumeration order.
            string[] opened = Directory.Exists(_logPath) ? Directory.GetFiles(_logPath).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray() : new string[0];
            // RemoveEmptyEntries turns the empty string of the NONE row into an empty array.
            string[] expected = components.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(c => Path.GetFileName(LogFile(c))).ToArray();
            Assert.Equal(expected, opened);
        }

        [Fact]
        public void GeneralEntriesAboveTheConfiguredLevelAreLeftOut()
        {
            bool isStarted;
            // With INFOLOGGINGLEVEL at INFO, the test expects a DetailLogging entry to be dropped
            // and an ERROR entry to be kept.
            LogWriter writer = Start("INFORMATION", @"<ISGENERALINFOLOGGED Value=""1""/><INFOLOGGINGLEVEL Value=""INFO""/>", out isStarted);

            writer.writeToGeneralLog("detail entry", "Test", Constants.INFOLOGGINGLEVEL.DetailLogging);
            writer.writeToGeneralLog("error entry", "Test", Constants.INFOLOGGINGLEVEL.ERROR);

            // The test waits only for the entry written second and then checks that the first is
            // absent.
            string text = ReadWhenContains(LogFile("General"), "error entry");
            // Expected entry shape: the message, then ", From : " and the source.
            Assert.Contains("error entry, From : Test", text);
            Assert.DoesNotContain("detail entry", text);
        }

        [Fact]
        public void ExceptionBlockCarriesMessageAndInnerException()
        {
            bool isStarted;
            LogWriter writer = Start("EXCEPTIONS", "", out isStarted);

            // The inner exception is what the test polls for, and both it and the outer message
            // must appear as labelled fields.
            writer.writeToExceptionLog(new InvalidOperationException("outer failure", new TimeoutException("inner failure")), "Test");

            string text = ReadWhenContains(LogFile("Exception"), "inner failure");
            Assert.Contains("Message          : outer failure", text);
            Assert.Contains("InnerException   : System.TimeoutException: inner failure", text);
        }

        [Fact]
        public void BroadcastAndQueryEntriesAreReadBack()
        {
            bool isStarted;
            LogWriter writer = Start("VERBOSE", AllCategories, out isStarted);

            // Raw bytes go to the Broadcast and Query files, while the object written next is
            // expected as indented "name": value text in Query_General.
            writer.writeToBroadcastLog(Encoding.ASCII.GetBytes("BROADCAST-FRAME"));
            writer.writeToQueryLog(Encoding.ASCII.GetBytes("QUERY-FRAME"));
            writer.writeToQueryLog((object)new { Query = "GetUsers", Rows = 2 });

            foreach (string component in new[] { "Broadcast", "Query" })
            {
                // Polls for "=" as base64 padding: the decoded line is 26 bytes of prefix plus the
                // frame, 41 bytes for BROADCAST-FRAME and 37 for QUERY-FRAME, neither a multiple
                // of 3, so each encoded line ends in padding.
                string line = ReadWhenContains(LogFile(component), "=").Trim();
                string decoded = Encoding.ASCII.GetString(Convert.FromBase64String(line));
                // Substring(26) skips the fixed-length prefix ahead of the frame bytes.
                Assert.Equal(component.ToUpper() + "-FRAME", decoded.Substring(26));
            }
            Assert.Contains("\"Query\": \"GetUsers\"", ReadWhenContains(LogFile("Query_General"), "GetUsers"));
        }

        [Fact]
        public void EncryptedLogHoldsNoPlainText()
        {
            bool isStarted;
            // ISLOGENCRYPTED on: the test expects one base64 line with no plain text in it.
            LogWriter writer = Start("INFORMATION", @"<ISGENERALINFOLOGGED Value=""1""/><ISLOGENCRYPTED Value=""1""/>", out isStarted);

            writer.writeToGeneralLog("secret entry", "Test");

            string[] lines = ReadWhenContains(LogFile("General"), "=").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Single(lines);
            Assert.DoesNotContain("secret entry", lines[0]);
            // FromBase64String throws FormatException on anything that is not base64, which fails
            // the test without an Assert.
            Convert.FromBase64String(lines[0]);
        }

        [Fact]
        public void PerformanceLogWritesCsvRows()
        {
            // Only Configure runs here, since PerformanceLogs is built directly and the singleton
            // is not involved.
            ConfigManager config = Configure("VERBOSE", @"<ISPERFORMANCELOGGED Value=""1""/>");
            bool isStarted;

            LogWriter.PerformanceLogs performance = new LogWriter.PerformanceLogs("APP", true, false, config, out isStarted);
            performance.writeToLog("order 1,accepted", "Test");

            Assert.True(isStarted);
            // This file follows its own pattern, with the date as ddMMyyyy digits in front and a
            // .csv suffix, unlike the names LogFile builds.
            string file = _logPath + DateTime.Now.ToString("ddMMyyyy") + "_APP_FORWARDPATH_OUT.csv";
            // The row is expected to contain a " , " separator besides the message and ", From :
            // Test".
            Assert.Contains(" , ", ReadWhenContains(file, "order 1,accepted, From : Test"));
        }

        [Fact]
        public void HeldInstanceWritesOnAfterTheDateChange()
        {
            bool isStarted;
            LogWriter held = Start("INFORMATION", @"<ISGENERALINFOLOGGED Value=""1""/>", out isStarted);

            DateChange(held);
            held.writeToGeneralLog("after midnight", "Test");

            Assert.Contains("after midnight", ReadWhenContains(LogFile("General"), "after midnight"));
            // After the restart, GetInstance with no arguments must still return the object the
            // caller holds.
            Assert.Same(held, LogWriter.GetInstance());
        }

        [Fact]
        public void DateChangeStopsTheEarlierPerformanceWorker()
        {
            bool isStarted;
            LogWriter held = Start("VERBOSE", @"<ISPERFORMANCELOGGED Value=""1""/>", out isStarted);
            // Captures the private thLogPT thread before the restart so the test can wait for it
            // to end.
            Thread before = (Thread)typeof(LogWriter).GetField("thLogPT", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(held);

            DateChange(held);

            // Join returns true only if that worker ends within five seconds.
            Assert.True(before.Join(5000));
        }

        [Fact]
        public void PerformanceLogOfAnEarlierStartThatDayIsKept()
        {
            bool isStarted;
            LogWriter held = Start("VERBOSE", @"<ISPERFORMANCELOGGED Value=""1""/>", out isStarted);
            held.writeToPTLog("first entry", "Test");
            // Waits until the first entry is on disk before the restart.
            ReadWhenContains(LogFile("PT"), "first entry");

            // Run on the same day, the restart reopens the same file.
            DateChange(held);
            held.writeToPTLog("entry after the restart", "Test");

            string text = ReadWhenContains(LogFile("PT"), "entry after the restart");
            Assert.Contains("entry after the restart", text);
            // The first entry surviving shows the restart appended to the day's file instead of
            // starting it empty.
            Assert.Contains("first entry", text);
        }
    }
}

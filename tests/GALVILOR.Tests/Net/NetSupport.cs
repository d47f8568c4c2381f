/*
 * Shared helpers for the network tests: they build configuration sections, load them along with a
 * logger, start NetComm links wired to an Inbox, and supply a heartbeat frame. Inbox moves
 * messages from NetComm's callback threads to the test thread through a blocking collection, so a
 * test can wait on delivery.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using GALVILOR.COMMON;
using GALVILOR.COMMON.Configuration;
using GALVILOR.LOGGER;
using GALVILOR.MESSAGES;
using GALVILOR.NET;
using Xunit;

namespace GALVILOR.Tests.Net
{
    public class HeartbeatFrame : IHearbeatManager
    {
        public OnErrorCallback OnError { get; set; }

        public byte[] GetHeartbeat()
        {
            // Built with the same framing as the tests: "8888" becomes "00088888".
            return NetSupport.Frame("8888");
        }
    }

    /// <summary>
    /// Collects what a NetComm delivers, for the test thread to wait on.
    /// </summary>
    public class Inbox
    {
        private readonly BlockingCollection<byte[]> _received = new BlockingCollection<byte[]>();

        public void Receive(byte[] Msg)
        {
            _received.Add(Msg);
        }

        public byte[] Next()
        {
            byte[] msg;
            // Waits up to five seconds and fails the test with "nothing arrived" if nothing came.
            Assert.True(_received.TryTake(out msg, 5000), "nothing arrived");
            return msg;
        }

        public void NothingArrives()
        {
            byte[] msg;
            // Waits one second and fails if anything came in that time.
            Assert.False(_received.TryTake(out msg, 1000), "a message arrived");
        }

        public string NextText()
        {
            return Encoding.ASCII.GetString(Next());
        }
    }

    public static class NetSupport
    {
        /// <summary>
        /// A frame: its total length in 4 digits, then the body.
        /// </summary>
        public static byte[] Frame(string body)
        {
            // D4 pads the total length to four digits: "LOGIN" (5 characters) becomes "0009LOGIN".
            return Encoding.ASCII.GetBytes((body.Length + 4).ToString("D4") + body);
        }

        /// <summary>
        /// Loads the sections with a logger, which the transports need, and starts that logger
        /// unless one runs already.
        /// </summary>
        public static ConfigManager Load(params string[] sections)
        {
            string log = @"<Configuration key=""APPLOGDATA"" type=""APPLOGGER""><LOGPATH Value=""" + Path.GetTempPath() + @"galvilor-net-log/""/><LOGGERMODE Value=""EXCEPTIONS""/></Configuration>";
            ConfigManager config = TestConfig.Load("NET", log + string.Join("", sections));
            bool isStarted;
            // Only the first Load in the process starts a logger; later calls keep that logger and
            // its folder.
            if (LogWriter.GetInstance() == null)
                LogWriter.GetInstance(config, "NET", out isStarted);
            return config;
        }

        public static string Section(string key, string type, string settings)
        {
            return @"<Configuration key=""" + key + @""" type=""" + type + @""">" + settings + "</Configuration>";
        }

        public static string Tcp(string key, string commType, int port, string settings = "")
        {
            // Queued delivery on, a 1024-byte read limit and keep-alive off; any extra settings
            // are appended to the section.
            return Section(key, "NETCOMMTCP", @"<COMM_TYPE Value=""" + commType + @"""/><PROTOCOL_IDNT Value=""TCP""/><QUEUE_DATA Value=""True""/>
    <SERVER_IP Value=""127.0.0.1""/><SERVER_PORT Value=""" + port + @"""/><MAX_MESSAGE_BYTES Value=""1024""/><IsKeepAliveOn Value=""0""/>" + settings);
        }

        public static NetComm Start(ConfigManager config, string key, Inbox inbox, IHearbeatManager heartbeat = null, ClientRegCallback register = null)
        {
            // Each link gets its own DefragmentManager, so partial frames are never shared between
            // links.
            NetComm comm = new NetComm(config.GetConfig(key), new MessageHelper.DefragmentManager(), heartbeat);
            if (register != null)
                comm.RegClientCallback = register;
            comm.DataCallback = inbox.Receive;
            // Fails the calling test at once if the link does not start.
            Assert.True(comm.StartNetwork());
            return comm;
        }
    }
}

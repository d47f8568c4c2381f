/*
 * Checks configuration loading and a few shared helpers: auto-reconnect settings, the queue
 * handler, and payload and log encryption. Most tests write a configuration under their own
 * application name (PLAIN, ENCRYPTED, NUMBERS and so on) through TestConfig, then read values back
 * through GetConfig with CLI_APPDATA. They assert either the values read or the exception and
 * message the loader raises.
 */
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GALVILOR.COMMON;
using GALVILOR.COMMON.Configuration;
using Xunit;

namespace GALVILOR.Tests.Common
{
    public class ConfigurationTests
    {
        [Fact]
        public void PlainFileLoadsItsSections()
        {
            ConfigManager config = TestConfig.Load("PLAIN", TestConfig.AppData);

            ConfigApplication app = (ConfigApplication)config.GetConfig(ConfigConstants.CLI_APPDATA);
            Assert.Equal("12345", app.LUDDNUMBER);
            Assert.Equal("3", app.RECONNECT_ATTEMPTS);
            Assert.Equal("30000", app.RECONNECT_DELAY);
        }

        [Fact]
        public void EncryptedFileLoadsWithoutThePlainMarker()
        {
            // The whole CONFIG document is encrypted with EncryptBytes and stored as base64 with
            // no ENCRYPTFLAG attribute. It is loaded through GetChangedInstance directly instead
            // of TestConfig.Load.
            string xml = "<CONFIG>" + TestConfig.AppData + "</CONFIG>";
            byte[] cipher = new EncryptDecrypt().EncryptBytes(Encoding.UTF8.GetBytes(xml));
            TestConfig.Write("ENCRYPTED", Convert.ToBase64String(cipher));

            ConfigManager config = ConfigManager.GetChangedInstance(new ConfigConstants.APPLICATIONS("ENCRYPTED"));

            // The member number 54321 comes from TestConfig.AppData unchanged, so reading it
            // proves the decrypted document was parsed.
            Assert.Equal("54321", ((ConfigApplication)config.GetConfig(ConfigConstants.CLI_APPDATA)).MEMBERNO);
        }

        [Fact]
        public void FileThatIsNeitherEncryptedNorMarkedPlainIsRejected()
        {
            // The root claims encryption with ENCRYPTFLAG="Y" while the body is plain XML, and
            // loading it is expected to throw ArgumentException.
            TestConfig.Write("UNMARKED", "<CONFIG ENCRYPTFLAG=\"Y\">" + TestConfig.AppData + "</CONFIG>");

            Assert.Throws<ArgumentException>(() => ConfigManager.GetChangedInstance(new ConfigConstants.APPLICATIONS("UNMARKED")));
        }

        [Fact]
        public void LuddAndMemberNumbersFollowTheirOwnRules()
        {
            // Letters in place of the member number still load, while the same letters in place of
            // the LUDD number 12345 make loading throw with the message checked below.
            ConfigManager config = TestConfig.Load("NUMBERS", TestConfig.AppData.Replace("54321", "AB123"));
            Exception ex = Assert.Throws<Exception>(() => TestConfig.Load("BADLUDD", TestConfig.AppData.Replace("12345", "AB123")));

            Assert.Equal("AB123", ((ConfigApplication)config.GetConfig(ConfigConstants.CLI_APPDATA)).MEMBERNO);
            Assert.Equal("Invalid LUDD Number", ex.Message);
        }

        [Fact]
        public void MandatoryApplicationValueIsEnforced()
        {
            // Changing SYSTEM from CALL to CAL must fail with "Invalid SYSTEM".
            Exception ex = Assert.Throws<Exception>(() => TestConfig.Load("NOSYSTEM", TestConfig.AppData.Replace("<SYSTEM Value=\"CALL\"/>", "<SYSTEM Value=\"CAL\"/>")));
            Assert.Equal("Invalid SYSTEM", ex.Message);
        }

        [Fact]
        public void ReconnectSettingsComeFromConfiguration()
        {
            // Adds a WCF server section whose endpoint sets OPENTIMEOUT to 7, besides the
            // application data.
            TestConfig.Load("RECONNECT", TestConfig.AppData, @"<Configuration key=""WCFIICONFIG"" type=""WCFSERVER"">
    <ASSEMBLYNAME Value=""GALVILOR.Tests""/><CONTRACT Value=""GALVILOR.Tests.IEchoService""/><SERVICE Value=""GALVILOR.Tests.EchoService""/>
    <WCFENDPOINTS><WCFENDPOINT><BINDING Value=""NETTCP""/><OPENTIMEOUT Value=""7""/><ENDPOINTADDRESS Value=""net.tcp://127.0.0.1:18600/""/></WCFENDPOINT></WCFENDPOINTS>
  </Configuration>");
            int count = 0, delay = 0, openTimeOut = 0;

            CommonMethods.GetAutoReconnectSettings(ref count, ref delay, ref openTimeOut);

            // Count and delay match the RECONNECT_ATTEMPTS and RECONNECT_DELAY values of AppData,
            // and the open timeout of 7 is expected back as 7000, in milliseconds.
            Assert.Equal(3, count);
            Assert.Equal(30000, delay);
            Assert.Equal(7000, openTimeOut);
        }

        [Fact]
        public void QueueKeepsOrderAndASignalSentBeforeWait()
        {
            iQueueHandler<string> queue = new iQueueHandler<string>();
            queue.Enqueue("a");
            queue.Enqueue("b");

            // Both items were enqueued before any Wait, so the first Wait must return within two
            // seconds.
            Assert.True(Task.Run(() => queue.Wait()).Wait(2000));
            Assert.Equal("a", queue.Dequeue());
            Assert.Equal("b", queue.Dequeue());
            // Dequeue on an empty queue gives null rather than throwing.
            Assert.Null(queue.Dequeue());

            // A Set made before Wait is kept, so the next Wait returns. The one after it is
            // expected to still block at 300 ms, so one Set releases one Wait.
            queue.Set();
            Assert.True(Task.Run(() => queue.Wait()).Wait(2000));
            Assert.False(Task.Run(() => queue.Wait()).Wait(300));
        }

        [Fact]
        public void PayloadEncryptionRoundTripsAndLogEncryptionGivesOneLine()
        {
            EncryptDecrypt crypt = new EncryptDecrypt();
            byte[] data = Encoding.ASCII.GetBytes("payload between terminal and DAP");

            byte[] cipher = crypt.EncryptBytes(data);

            Assert.NotEqual(data, cipher);
            Assert.Equal(data, crypt.DecryptBytes(cipher));
            // With the flag true the encrypted log text must contain no line feed, and the flag
            // must change the output.
            string line = TripleDES.Encrypt("first\r\nsecond", true);
            Assert.DoesNotContain("\n", line);
            Assert.NotEqual(line, TripleDES.Encrypt("first\r\nsecond", false));
        }
    }
}

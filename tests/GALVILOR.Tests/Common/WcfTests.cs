/*
 * Exercises WCFHelper hosting and client creation end to end. Each test builds XML text for an
 * ECHOSERVER host and an ECHOCLIENT client and loads it through TestConfig into a ConfigManager.
 * HostAndCall then hosts the echo service under 12345, calls Echo through a client built from the
 * client configuration, and returns the helper's description of where it listens. Tests vary the
 * address scheme and security mode by string replacement on the generated XML. A last test calls
 * the service account validator directly.
 */
using System.ServiceModel;
using GALVILOR.COMMON;
using GALVILOR.COMMON.Configuration;
using Xunit;

namespace GALVILOR.Tests
{
    /// <summary>
    /// The server configuration names this contract and EchoService by full type name, so the
    /// namespace and assembly must match the CONTRACT, SERVICE and ASSEMBLYNAME values in Server.
    /// </summary>
    [ServiceContract]
    public interface IEchoService
    {
        [OperationContract]
        string Echo(string text);
    }

    public class EchoService : IEchoService
    {
        public string Echo(string text)
        {
            // The prefix proves a real round trip rather than the input coming back: Echo("hi")
            // must return "echo:hi".
            return "echo:" + text;
        }
    }
}

namespace GALVILOR.Tests.Common
{
    public class WcfTests
    {
        private static string Server(string port, string extra = "")
        {
            return @"<Configuration key=""ECHOSERVER"" type=""WCFSERVER"">
    <ASSEMBLYNAME Value=""GALVILOR.Tests""/><CONTRACT Value=""GALVILOR.Tests.IEchoService""/><SERVICE Value=""GALVILOR.Tests.EchoService""/>" + extra + @"
    <WCFENDPOINTS><WCFENDPOINT><BINDING Value=""NETTCP""/><SECURITYMODE Value=""NONE""/><ENDPOINTADDRESS Value=""net.tcp://127.0.0.1:" + port + @"/Echo/""/></WCFENDPOINT></WCFENDPOINTS>
  </Configuration>";
        }

        private static string Client(string address)
        {
            return @"<Configuration key=""ECHOCLIENT"" type=""WCFCLIENT"">
    <BINDING Value=""NETTCP""/><SECURITYMODE Value=""NONE""/><INACTIVITYTIMEOUT Value=""600""/><ENDPOINTADDRESS Value=""" + address + @"""/>
  </Configuration>";
        }

        /// <summary>
        /// Hosts ECHOSERVER for LUDD 12345, calls it through ECHOCLIENT and returns the hosting
        /// details.
        /// </summary>
        private static string HostAndCall(ConfigManager config, string text)
        {
            WCFHelper helper = new WCFHelper();
            // The ready address in the first test ends in /Echo/12345/, so the value given here is
            // appended to the endpoint address, and the client addresses are written to match.
            Assert.True(helper.hostService((ConfigWCFServer)config.GetConfig("ECHOSERVER"), "12345"));
            try
            {
                IEchoService client = WCFHelper.getWCFClient<IEchoService>(config.GetConfig("ECHOCLIENT"));
                Assert.Equal("echo:" + text, client.Echo(text));
                ((ICommunicationObject)client).Abort();
                // Read before closeHost runs in finally, while the helper still describes the live
                // host.
                return helper.ToString();
            }
            finally
            {
                // Closing in finally releases the host even when an assertion fails.
                helper.closeHost();
            }
        }

        [Fact]
        public void HostedServiceAnswersAClientBuiltFromConfiguration()
        {
            ConfigManager config = TestConfig.Load("WCF", Server("18611"), Client("net.tcp://127.0.0.1:18611/Echo/12345/"));

            Assert.Equal("The service is ready at net.tcp://127.0.0.1:18611/Echo/12345/", HostAndCall(config, "hi"));
        }

        [Fact]
        public void WebSocketServiceIsHostedAtItsAddress()
        {
            ConfigManager config = TestConfig.Load("WCFWS",
                Server("18612", @"<ISWEBSOCKETSERVICE Value=""1""/>").Replace("net.tcp://127.0.0.1:18612/Echo/", "ws://127.0.0.1:18612/Echo/"),
                Client("net.tcp://127.0.0.1:18612/Echo/"));

            Assert.Equal("The service is ready at ws://127.0.0.1:18612/Echo/", HostAndCall(config, "ws"));
        }

        /// <summary>
        /// Mono implements neither message security nor transport with message credentials on
        /// net.tcp, so the identity runs over transport security and the service account check is
        /// tested on the validator itself below.
        /// </summary>
        [Fact]
        public void ServiceWithCertificateIdentityAnswersOverTransportSecurity()
        {
            string identity = @"<IDENTITY Value=""GALVILOR dap""/><CERTIFICATEEXPORTTYPE Value=""CUSTOM""/><CERTIFICATEPATH Value=""certs/dap.pfx""/><CERTIFICATEKEY Value=""galvilor""/>";
            // Every NONE in both configurations becomes TRANSPORT. The client gains a DNSIDENTITY
            // element, matching the server's IDENTITY, inserted before BINDING.
            ConfigManager config = TestConfig.Load("WCFID", Server("18613", identity).Replace("NONE", "TRANSPORT"),
                Client("net.tcp://127.0.0.1:18613/Echo/12345/").Replace("NONE", "TRANSPORT").Replace("<BINDING", @"<DNSIDENTITY Value=""GALVILOR dap""/><BINDING"));

            // There is no ready-address check here; passing means HostAndCall's echo assertion
            // held over the secured channel.
            HostAndCall(config, "id");
        }

        [Fact]
        public void ServiceAccountIsTheOnlyOneAccepted()
        {
            ServiceAuthValidation validator = new ServiceAuthValidation();

            // Must not throw for NDSUSER with the service key; for the wrong password any
            // exception type counts as a rejection.
            validator.Validate("NDSUSER", "<service-key>");
            Assert.ThrowsAny<System.Exception>(() => validator.Validate("NDSUSER", "wrong"));
        }
    }
}

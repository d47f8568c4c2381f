/*
 * Runs NetComm server and client links over loopback, each test on its own port so that no two
 * tests share a listener. The server's RegClientCallback gets the first frame from a client, and
 * the number it returns is the id that WriteData later uses to address that client. An empty
 * message in an inbox is how these tests observe a connection that has closed.
 */
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using GALVILOR.COMMON.Configuration;
using GALVILOR.MESSAGES;
using GALVILOR.NET;
using Xunit;

namespace GALVILOR.Tests.Net
{
    public class TcpTests
    {
        [Fact]
        public void FramesArriveWholeBothWaysAfterTheLogin()
        {
            ConfigManager config = NetSupport.Load(NetSupport.Tcp("HOST", "server", 18701), NetSupport.Tcp("DAP", "client", 18701));
            Inbox atHost = new Inbox(), atDap = new Inbox();
            string login = null;
            // Returns 7 as the client id, which WriteData uses below to address this client.
            using (NetComm host = NetSupport.Start(config, "HOST", atHost, register: msg => { login = Encoding.ASCII.GetString(msg); return 7; }))
            using (NetComm dap = NetSupport.Start(config, "DAP", atDap))
            {
                dap.WriteData(NetSupport.Frame("LOGIN"));
                // "LOGIN" plus its 4-digit length prefix is 9 bytes, hence "0009".
                Assert.Equal("0009LOGIN", atHost.NextText());
                Assert.Equal("0009LOGIN", login);

                // Larger than MAX_MESSAGE_BYTES, so it reaches the client in several reads.
                string body = new string('x', 3000);
                // The frame is 3004 bytes against a MAX_MESSAGE_BYTES of 1024, yet it must arrive
                // as one message.
                Assert.True(host.WriteData(NetSupport.Frame(body), 7));
                Assert.Equal("3004" + body, atDap.NextText());
                // A client channel has no clients of its own to address.
                Assert.False(dap.WriteData(NetSupport.Frame("ONE"), 7));
            }
        }

        [Fact]
        public void PacketsAfterACallbackThatThrowsStillArrive()
        {
            ConfigManager config = NetSupport.Load(NetSupport.Tcp("QHOST", "server", 18706), NetSupport.Tcp("QDAP", "client", 18706));
            Inbox atHost = new Inbox();
            ManualResetEventSlim thrown = new ManualResetEventSlim();
            using (NetComm host = NetSupport.Start(config, "QHOST", atHost))
            using (NetComm dap = NetSupport.Start(config, "QDAP", new Inbox()))
            {
                // Throws only for the first frame and delivers every later one.
                host.DataCallback = msg => { if (!thrown.IsSet) { thrown.Set(); throw new InvalidOperationException("first frame"); } atHost.Receive(msg); };
                dap.WriteData(NetSupport.Frame("FIRST"));
                // The second frame goes out only after the first has reached the throwing
                // callback.
                Assert.True(thrown.Wait(5000));
                dap.WriteData(NetSupport.Frame("SECOND"));
                Assert.Equal("0010SECOND", atHost.NextText());
            }
        }

        [Fact]
        public void StoppedServerClosesItsClients()
        {
            ConfigManager config = NetSupport.Load(NetSupport.Tcp("SHOST", "server", 18707), NetSupport.Tcp("SDAP", "client", 18707));
            Inbox atHost = new Inbox(), atDap = new Inbox();
            using (NetComm host = NetSupport.Start(config, "SHOST", atHost))
            using (NetComm dap = NetSupport.Start(config, "SDAP", atDap))
            {
                dap.WriteData(NetSupport.Frame("LOGIN"));
                atHost.Next();
                host.StopNetwork();
                // Stopping the server must reach the client as an empty message.
                Assert.Empty(atDap.Next());
            }
        }

        [Fact]
        public void IdleClientSendsHeartbeats()
        {
            // Only the client has a 200 ms heartbeat interval, so the server hears from it without
            // the client writing anything.
            ConfigManager config = NetSupport.Load(NetSupport.Tcp("HBHOST", "server", 18702), NetSupport.Tcp("HBDAP", "client", 18702, @"<HEARTBEAT_INTERVAL Value=""200""/>"));
            Inbox atHost = new Inbox();
            using (NetComm host = NetSupport.Start(config, "HBHOST", atHost))
            using (NetComm dap = NetSupport.Start(config, "HBDAP", new Inbox(), new HeartbeatFrame()))
            {
                Assert.Equal("00088888", atHost.NextText());
            }
        }

        [Fact]
        public void ClientReconnectsAfterTheServerRestarts()
        {
            ConfigManager config = NetSupport.Load(NetSupport.Tcp("RHOST", "server", 18703), NetSupport.Tcp("RDAP", "client", 18703));
            Inbox atHost = new Inbox(), atDap = new Inbox();
            NetComm dap;
            using (NetSupport.Start(config, "RHOST", atHost))
            {
                dap = NetSupport.Start(config, "RDAP", atDap);
                dap.WriteData(NetSupport.Frame("LOGIN"));
                atHost.Next();
            }
            // Disposing the server ends the client's connection, which the client sees as an empty
            // message.
            Assert.Empty(atDap.Next());
            dap.StopNetwork();
            // A stopped NetComm cannot be started again; a new object is needed.
            Assert.Equal("Dirty Comm Object.", Assert.Throws<Exception>(() => dap.StartNetwork()).Message);
            using (NetComm early = new NetComm(config.GetConfig("RDAP"), new MessageHelper.DefragmentManager()))
            {
                // With no server listening, a client's StartNetwork throws a SocketException
                // instead of returning false.
                Assert.ThrowsAny<SocketException>(() => early.StartNetwork());
            }

            // A new server on the same port and a new client object must talk normally again.
            using (NetSupport.Start(config, "RHOST", atHost))
            using (dap = NetSupport.Start(config, "RDAP", atDap))
            {
                dap.WriteData(NetSupport.Frame("AGAIN"));
                Assert.Equal("0009AGAIN", atHost.NextText());
            }
        }

        [Fact]
        public void ServerDropsAClientWhoseLoginIsRefused()
        {
            ConfigManager config = NetSupport.Load(NetSupport.Tcp("NHOST", "server", 18704), NetSupport.Tcp("NDAP", "client", 18704));
            Inbox atDap = new Inbox();
            // Returning 0 from the register callback refuses the login; the client then sees an
            // empty message and the server keeps no clients.
            using (NetComm host = NetSupport.Start(config, "NHOST", new Inbox(), register: msg => 0))
            using (NetComm dap = NetSupport.Start(config, "NDAP", atDap))
            {
                dap.WriteData(NetSupport.Frame("LOGIN"));
                Assert.Empty(atDap.Next());
                Assert.Equal(0, host.ClientCount());
            }
        }

        [Fact]
        public void ClientKeepsToItsBytesPerSecond()
        {
            // At 2000 bytes per second, two 1000-byte frames (996 plus the 4-byte prefix) are
            // expected to take about a second, which the 900 to 3000 ms window checks.
            ConfigManager config = NetSupport.Load(NetSupport.Tcp("THOST", "server", 18705), NetSupport.Tcp("TDAP", "client", 18705, @"<BYTES_PER_SECOND Value=""2000""/>"));
            Inbox atHost = new Inbox();
            using (NetSupport.Start(config, "THOST", atHost))
            using (NetComm dap = NetSupport.Start(config, "TDAP", new Inbox()))
            {
                Stopwatch watch = Stopwatch.StartNew();
                dap.WriteData(NetSupport.Frame(new string('a', 996)));
                dap.WriteData(NetSupport.Frame(new string('b', 996)));
                Assert.InRange(watch.ElapsedMilliseconds, 900, 3000);
                // Throttling must not split or merge frames, so each arrives as exactly 1000
                // bytes.
                Assert.Equal(1000, atHost.Next().Length);
                Assert.Equal(1000, atHost.Next().Length);
            }
        }
    }
}

/*
 * Sends framed datagrams between two NetComm endpoints built from UDP configuration sections, and
 * checks what the receiving endpoint's Inbox gets. Udp renders one NETCOMMUDP section. Load pairs
 * a multicast client, FEED, with a server, SEND, on one port. Each test starts FEED before SEND,
 * writes a frame, then reads or waits on the receiver's Inbox. Each test uses its own port, 18720
 * to 18723.
 */
using System.Net;
using System.Net.Sockets;
using GALVILOR.COMMON.Configuration;
using GALVILOR.NET;
using Xunit;

namespace GALVILOR.Tests.Net
{
    /// <summary>
    /// The receiver joins its group on the loopback interface; the sender sends to the receiver's
    /// loopback address, so no datagram leaves this machine.
    /// </summary>
    public class UdpTests
    {
        /// <summary>
        /// The destination goes into MULTICAST_IP for both sides: for a client it is the group
        /// joined, and for the sender it is the address written to.
        /// </summary>
        private static string Udp(string key, string commType, string destination, int port, string source = "127.0.0.1", string mode = "MULTICAST")
        {
            return NetSupport.Section(key, "NETCOMMUDP", @"<COMM_TYPE Value=""" + commType + @"""/><PROTOCOL_IDNT Value=""UDP""/>
    <MULTICAST_IP Value=""" + destination + @"""/><MULTICAST_SOURCE_IP Value=""" + source + @"""/><MULTICAST_PORT Value=""" + port + @"""/>
    <LOCAL_IP Value=""127.0.0.1""/><MAX_MESSAGE_BYTES Value=""2048""/><UDPMODE Value=""" + mode + @"""/>");
        }

        private static ConfigManager Load(int port)
        {
            return NetSupport.Load(Udp("FEED", "client", "239.255.87.1", port), Udp("SEND", "server", "127.0.0.1", port));
        }

        [Fact]
        public void DatagramArrivesWhole()
        {
            ConfigManager config = Load(18720);
            Inbox received = new Inbox();
            // The 1500 characters plus the four-character prefix seen in the other tests' expected
            // text stay under the 2048 of MAX_MESSAGE_BYTES, so one datagram should carry the
            // whole frame.
            byte[] frame = NetSupport.Frame(new string('u', 1500));
            using (NetSupport.Start(config, "FEED", received))
            using (NetComm sender = NetSupport.Start(config, "SEND", new Inbox()))
            {
                sender.WriteData(frame);
                Assert.Equal(frame, received.Next());
            }
        }

        [Fact]
        public void BroadcastSenderReachesTheReceiver()
        {
            ConfigManager config = NetSupport.Load(Udp("FEED", "client", "239.255.87.1", 18722), Udp("SEND", "server", "127.255.255.255", 18722, mode: "BROADCAST"));
            Inbox received = new Inbox();
            using (NetSupport.Start(config, "FEED", received))
            using (NetComm sender = NetSupport.Start(config, "SEND", new Inbox()))
            {
                sender.WriteData(NetSupport.Frame("TO ALL"));
                // The expected text is the body behind a four-digit prefix: 0010 is the 4 prefix
                // characters plus the 6 of TO ALL, and 0016 below is 4 plus 12.
                Assert.Equal("0010TO ALL", received.NextText());
            }
        }

        [Fact]
        public void GroupDatagramJoinedOnLoopbackArrives()
        {
            ConfigManager config = NetSupport.Load(Udp("FEED", "client", "239.255.87.1", 18723));
            Inbox received = new Inbox();
            using (NetSupport.Start(config, "FEED", received))
            using (Socket sender = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
            {
                // A plain socket replaces SEND here. Setting its outgoing multicast interface to
                // loopback sends the group datagram out the interface the receiver joined on.
                sender.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastInterface, IPAddress.Loopback.GetAddressBytes());
                sender.SendTo(NetSupport.Frame("TO THE GROUP"), new IPEndPoint(IPAddress.Parse("239.255.87.1"), 18723));
                Assert.Equal("0016TO THE GROUP", received.NextText());
            }
        }

        [Fact]
        public void DatagramFromAnotherSourceIsDropped()
        {
            // The receiver expects its datagrams from 0.0.0.0, which no datagram comes from.
            ConfigManager config = NetSupport.Load(Udp("FEED", "client", "239.255.87.1", 18721, "0.0.0.0"), Udp("SEND", "server", "127.0.0.1", 18721));
            Inbox received = new Inbox();
            using (NetSupport.Start(config, "FEED", received))
            using (NetComm sender = NetSupport.Start(config, "SEND", new Inbox()))
            {
                sender.WriteData(NetSupport.Frame("FROM SOURCE"));
                received.NothingArrives();
            }
        }
    }
}

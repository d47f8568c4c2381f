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
        private static string Udp(string key, string commType, string destination, int port)
        {
            return NetSupport.Section(key, "NETCOMMUDP", @"<COMM_TYPE Value=""" + commType + @"""/><PROTOCOL_IDNT Value=""UDP""/>
    <MULTICAST_IP Value=""" + destination + @"""/><MULTICAST_SOURCE_IP Value=""127.0.0.1""/><MULTICAST_PORT Value=""" + port + @"""/>
    <LOCAL_IP Value=""127.0.0.1""/><MAX_MESSAGE_BYTES Value=""2048""/><UDPMODE Value=""MULTICAST""/>");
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
            byte[] frame = NetSupport.Frame(new string('u', 1500));
            using (NetSupport.Start(config, "FEED", received))
            using (NetComm sender = NetSupport.Start(config, "SEND", new Inbox()))
            {
                sender.WriteData(frame);
                Assert.Equal(frame, received.Next());
            }
        }

        [Fact]
        public void DatagramFromAnotherSourceIsDropped()
        {
            ConfigManager config = Load(18721);
            Inbox received = new Inbox();
            byte[] frame = NetSupport.Frame("FROM SOURCE");
            using (NetSupport.Start(config, "FEED", received))
            using (NetComm sender = NetSupport.Start(config, "SEND", new Inbox()))
            using (UdpClient other = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0.2"), 0)))
            {
                other.Send(new byte[] { 1, 2, 3 }, 3, "127.0.0.1", 18721);
                sender.WriteData(frame);
                Assert.Equal(frame, received.Next());
            }
        }
    }
}

/*
 * Tests NetComm's IBM MQ transport against queues modelled as folders under a temporary root named
 * by the GALVILOR_MQ_ROOT environment variable, laid out as root, queue manager, queue, with
 * messages as .msg files. WithPair creates the folders, loads two links that each send to the
 * queue the other reads, starts both, runs the test body, stops them and deletes the root. Test
 * messages carry fixed-width fields of 48, 48 and 32 characters ahead of the body.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using GALVILOR.COMMON.Configuration;
using GALVILOR.NET;
using Xunit;

namespace GALVILOR.Tests.Net
{
    public class MqTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own root.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "galvilor-mq-" + Guid.NewGuid().ToString("N"));

        private static string Mq(string key, string sendTo, string receiveFrom)
        {
            // sendTo fills REMOTE_SENDER_QUEUE and receiveFrom fills LOCAL_RECEIVER_QUEUE;
            // everything else, queue manager QM1 included, is shared.
            return NetSupport.Section(key, "NETCOMMIBMMQ", @"<COMM_TYPE Value=""client""/><PROTOCOL_IDNT Value=""IBMMQ""/>
    <SERVER_IP Value=""127.0.0.1""/><SERVER_PORT Value=""1414""/><MQ_MANAGER_NAME Value=""QM1""/><THREAD_SLEEP Value=""10""/>
    <MQ_FMTType Value=""string""/><MQ_Protocol Value=""TCP""/><SENDER_CHANNEL Value=""TO.HOST""/><RECEIVER_CHANNEL Value=""FROM.HOST""/>
    <SERVER_CONNECTION_CHANNEL Value=""SVRCONN""/><TRANSMISSION_QUEUE Value=""XMITQ""/><REMOTE_SENDER_QUEUE Value=""" + sendTo + @"""/>
    <NMON_REMOTE_SENDER_QUEUE Value=""NMON""/><LOCAL_RECEIVER_QUEUE Value=""" + receiveFrom + @"""/><MAX_MESSAGE_BYTES Value=""4096""/>");
        }

        private static readonly byte[] Message = Numbered("BODY OF THE MESSAGE");

        private static byte[] Numbered(string body)
        {
            return Encoding.ASCII.GetBytes("REPLY.Q".PadRight(48) + "QM1".PadRight(48) + "20260101120000".PadRight(32) + body);
        }

        /// <summary>
        /// Runs the test with two connected NetComms, each sending to the queue the other reads.
        /// </summary>
        private void WithPair(Action<NetComm, Inbox> test)
        {
            // This overload drops the second NetComm for tests that only send from the first.
            WithPair((a, b, atB) => test(a, atB));
        }

        private void WithPair(Action<NetComm, NetComm, Inbox> test)
        {
            // The variable is process-wide and is set before any link connects.
            Environment.SetEnvironmentVariable("GALVILOR_MQ_ROOT", _root);
            // the queue manager and its queues, defined as folders
            foreach (string queue in new[] { "TO.A", "TO.B", "NMON" })
                Directory.CreateDirectory(Path.Combine(_root, "QM1", queue));
            // MQA sends to TO.B and reads TO.A while MQB does the reverse, so whatever a writes
            // lands in atB.
            ConfigManager config = NetSupport.Load(Mq("MQA", "TO.B", "TO.A"), Mq("MQB", "TO.A", "TO.B"));
            Inbox atB = new Inbox();
            // Whatever reaches a goes to an unused inbox unless the test replaces a's
            // DataCallback.
            using (NetComm a = NetSupport.Start(config, "MQA", new Inbox()))
            using (NetComm b = NetSupport.Start(config, "MQB", atB))
            {
                test(a, b, atB);
                a.StopNetwork();
                b.StopNetwork();
            }
            // Guarded because a test may already have deleted the root itself.
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        [Fact]
        public void MessagePutByOneIsReceivedByTheOther()
        {
            WithPair((a, atB) =>
            {
                Assert.True(a.WriteData(Message));
                Assert.Equal(Message, atB.Next());
            });
        }

        [Fact]
        public void ListMessageForN50150GoesToTheNmonQueue()
        {
            WithPair((a, atB) =>
            {
                // The list form is body, reply queue and queue manager; a reply queue ending in
                // N50150 is expected to go to NMON and not to TO.B.
                Assert.True(a.WriteData(new ArrayList { "LIST BODY", "REPLYQ.N50150", "QM1" }));
                Assert.Single(Directory.GetFiles(Path.Combine(_root, "QM1", "NMON"), "*.msg"));
                Assert.Empty(Directory.GetFiles(Path.Combine(_root, "QM1", "TO.B"), "*.msg"));
            });
        }

        [Fact]
        public void LinkSendsAndReceivesAtOnceWithoutLosingAMessage()
        {
            WithPair((a, b, atB) =>
            {
                Inbox atA = new Inbox();
                a.DataCallback = atA.Receive;
                // a sends 100 messages on a task while b sends 100 on the test thread, and each
                // side must then receive all of them in order.
                Task fromA = Task.Run(() => { for (int i = 0; i < 100; i++) Assert.True(a.WriteData(Numbered("TO B " + i))); });
                for (int i = 0; i < 100; i++)
                    Assert.True(b.WriteData(Numbered("TO A " + i)));
                fromA.Wait();
                for (int i = 0; i < 100; i++)
                {
                    Assert.Equal(Numbered("TO B " + i), atB.Next());
                    Assert.Equal(Numbered("TO A " + i), atA.Next());
                }
            });
        }

        [Fact]
        public void LinksMadeBeforeEitherConnectsKeepTheirOwnQueues()
        {
            WithPair((a, atB) =>
            {
                // Both links exist before either connects, and only toB is started; its write must
                // still reach B, so making the second link must not change the first one's queues.
                ConfigManager config = NetSupport.Load(Mq("MQE", "TO.B", "NMON"), Mq("MQF", "NMON", "NMON"));
                using (NetComm toB = new NetComm(config.GetConfig("MQE")))
                using (NetComm other = new NetComm(config.GetConfig("MQF")))
                {
                    Assert.True(toB.StartNetwork());
                    Assert.True(toB.WriteData(Message));
                    Assert.Equal(Message, atB.Next());
                    toB.StopNetwork();
                }
            });
        }

        [Fact]
        public void SendAfterDisconnectReportsFailure()
        {
            WithPair((a, atB) =>
            {
                a.StopNetwork();
                Assert.False(a.WriteData(Message));
                Assert.False(a.WriteData(new ArrayList { "LIST BODY", "REPLYQ.N10211", "QM1" }));
            });
        }

        [Fact]
        public void UnknownQueueManagerOrQueueIsRefused()
        {
            WithPair((a, atB) =>
            {
                // MQC reads TO.X, which has no folder, and MQD names QM2, which has none either;
                // both must fail to start.
                ConfigManager config = NetSupport.Load(Mq("MQC", "TO.B", "TO.X"), Mq("MQD", "TO.B", "TO.A").Replace("QM1", "QM2"));
                Assert.False(new NetComm(config.GetConfig("MQC")).StartNetwork());
                Assert.False(new NetComm(config.GetConfig("MQD")).StartNetwork());
            });
        }

        [Fact]
        public void LostQueueManagerReadsAsABrokenConnection()
        {
            WithPair((a, atB) =>
            {
                // Removing the whole root under running links is expected to give B an empty
                // message, as a broken connection, and to make a's next write fail.
                Directory.Delete(_root, true);
                Assert.Empty(atB.Next());
                Assert.False(a.WriteData(Message));
            });
        }
    }
}

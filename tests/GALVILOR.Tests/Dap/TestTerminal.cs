/*
 * Acts as a terminal for the DAP tests. It opens a duplex net.tcp channel to the DAP service,
 * builds encrypted CALL messages and collects everything the DAP pushes back. The main callback
 * and the nested BroadcastCallback both put decrypted text into the one Received queue. Connection
 * and forced-logout callbacks go into Events. SignIn chains Login, the 813 reply, Register on the
 * main service and Register on a broadcast channel. Next lets tests take messages by number in any
 * order.
 */
using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.Text;
using GALVILOR.COMMON;
using GALVILOR.DAP;
using GALVILOR.MESSAGES;
using Xunit;

namespace GALVILOR.Tests.Dap
{
    /// <summary>
    /// A terminal speaking to the DAP's two WCF services directly, as the terminal library does.
    /// Callbacks run at once rather than through the test runner's synchronization context.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class TestTerminal : IClientCallback, IDisposable
    {
        public readonly IDAPService Dap;
        public IDAPBSService Broadcast;
        /// <summary>
        /// Filled from WCF callback threads and drained by the test thread, hence a thread-safe
        /// blocking queue.
        /// </summary>
        public readonly BlockingCollection<string> Received = new BlockingCollection<string>();
        public readonly BlockingCollection<string> Events = new BlockingCollection<string>();
        public string UserName;
        public string UserNumber;
        public readonly int Member;
        /// <summary>
        /// Shared by every terminal and incremented atomically, so each message in the process gets
        /// a distinct correlation id, the first being 7001.
        /// </summary>
        private static int _correlation = 7000;

        public TestTerminal(int member = 20002)
        {
            Member = member;
            Dap = Open<IDAPService>(this, "net.tcp://127.0.0.1:18501/DAP/10001/");
        }

        internal static T Open<T>(object callback, string address)
        {
            // No security, and the given object serves as the callback instance; WCF opens the
            // channel on first use.
            return new DuplexChannelFactory<T>(new InstanceContext(callback), new NetTcpBinding(SecurityMode.None), address).CreateChannel();
        }

        public static byte[] Message(int number, string body, string user, int member, out string correlation)
        {
            correlation = System.Threading.Interlocked.Increment(ref _correlation).ToString();
            HeaderCALL header = new HeaderCALL
            {
                SystemIndicator = 'C', EnvironmentIndicator = "T1", MessageLength = body.Length.ToString(), MessageNumber = number.ToString(),
                LuddNumber = "10001", CorrelationId = correlation, MemberNumber = member.ToString(), UserNumber = user
            };
            // The header is rendered in its DAP-login form, joined with the body and encrypted as
            // a whole; Receive reverses this on the way in.
            return new EncryptDecrypt().EncryptBytes(MessageHelper.ConvertMessagetoBytes(new CallMessage { Header = header.GetHeaderForDAPLogin(), Message = body }));
        }

        /// <summary>
        /// Sends a 213 sign-in and returns the DAP's answer; the 813 arrives in Received.
        /// </summary>
        public ErrorCodes Login(string loginId)
        {
            string correlation;
            byte[] data = Message(213, loginId + "~" + Member + "~secret~", "0", Member, out correlation);
            // The correlation is padded to ten digits and appended to the login id, giving each
            // login its own name; for example DEALER1 with 7001 becomes DEALER10000007001.
            UserName = loginId + correlation.PadLeft(10, '0');
            return Dap.Login(UserName, data, Member);
        }

        /// <summary>
        /// Signs in, waits for 813, registers both services and returns the user number.
        /// </summary>
        public string SignIn(string loginId)
        {
            Assert.Equal(ErrorCodes.SUCCESS, Login(loginId));
            string reply = Next(813);
            // The user number is the second ~ field of the 813 body after the 128-character
            // header.
            UserNumber = reply.Substring(128).Split('~')[1];
            Assert.Equal(ErrorCodes.SUCCESS, Dap.Register(UserName, UserNumber, 42));
            // A separate broadcast channel, registered with the same user and member, delivers
            // into the same Received queue.
            Broadcast = Open<IDAPBSService>(new BroadcastCallback(this), "net.tcp://127.0.0.1:18502/DAPBS/10001/");
            Assert.Equal(ErrorCodes.SUCCESS, Broadcast.Register(UserNumber, 42, Member));
            return UserNumber;
        }

        public void Send(int number, string body)
        {
            string correlation;
            Assert.Equal(ErrorCodes.SUCCESS, Dap.Send(Message(number, body, UserNumber, Member, out correlation)));
        }

        /// <summary>
        /// Holds messages already taken from Received that no call to Next has claimed yet.
        /// </summary>
        private readonly System.Collections.Generic.List<string> _unclaimed = new System.Collections.Generic.List<string>();

        /// <summary>
        /// The first message received with this number, or null after the wait; messages with other
        /// numbers are kept for later calls.
        /// </summary>
        public string Next(int number, int seconds = 20)
        {
            // Skipped messages are searched first, so one that arrived before it was asked for is
            // not lost.
            string message = _unclaimed.Find(m => MessageHelper.GetMessageNumberfromHostMessage(m) == number);
            DateTime until = DateTime.Now.AddSeconds(seconds);
            // The remaining time is recomputed on each pass and clamped at zero, so the whole call
            // waits at most the given seconds; a message with another number is kept and the loop
            // goes on.
            while (message == null && Received.TryTake(out message, until - DateTime.Now > TimeSpan.Zero ? until - DateTime.Now : TimeSpan.Zero))
            {
                // Every taken message is recorded first; the matching one is removed again below,
                // and the others stay.
                _unclaimed.Add(message);
                if (MessageHelper.GetMessageNumberfromHostMessage(message) != number)
                {
                    message = null;
                }
            }
            // After a timeout message is null, and the removal changes nothing.
            _unclaimed.Remove(message);
            return message;
        }

        /// <summary>
        /// Whether this callback event arrives within the wait; other events are skipped.
        /// </summary>
        public bool Event(string name, int seconds = 20)
        {
            string received;
            // Each TryTake waits the full time afresh, so skipped events can stretch the total
            // wait beyond the given seconds.
            while (Events.TryTake(out received, seconds * 1000))
            {
                if (received == name)
                {
                    return true;
                }
            }
            return false;
        }

        public void Receive(byte[] Data)
        {
            // Decrypted and decoded as ASCII before queueing, so tests work with header and body
            // text.
            Received.Add(Encoding.ASCII.GetString(new EncryptDecrypt().DecryptBytes(Data)));
        }

        public void ForcelogOut()
        {
            Events.Add("ForcelogOut");
        }

        public void ConnectionStatusChange(ConnectStatus status)
        {
            Events.Add(status.ToString());
        }

        public void Dispose()
        {
            ((ICommunicationObject)Dap).Abort();
            // Broadcast is null unless SignIn or a test has opened it.
            if (Broadcast != null)
            {
                ((ICommunicationObject)Broadcast).Abort();
            }
        }

        [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
        internal class BroadcastCallback : IClientBSCallback
        {
            private readonly TestTerminal _terminal;

            public BroadcastCallback(TestTerminal terminal)
            {
                _terminal = terminal;
            }

            public void Receive(byte[] Data)
            {
                // Forwards to the owning terminal, so broadcasts and direct messages share one
                // queue.
                _terminal.Receive(Data);
            }
        }
    }
}

/*
 * Runs end-to-end tests of the DAP process against an exchange host running in this process. Each
 * test gets a new GatewayFixture, so a fresh host and DAP. It drives TestTerminal clients through
 * sign-in, sending, host commands and reconnects. Assertions read what terminals receive, matched
 * by message number, or what the host received, matched on the four-digit number at header offset
 * 10. The host is steered by text commands such as send, drop and numbered events. Some tests only
 * check that a DAP call returns within a time limit.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.Text;
using System.Threading;
using GALVILOR.COMMON.NexusSigner;
using GALVILOR.DAP;
using GALVILOR.MESSAGES;
using NexusSigner;
using Xunit;

namespace GALVILOR.Tests.Dap
{
        public class DapTests : IDisposable
    {
        /// <summary>
        /// Created per test and disposed after it, so no test sees another's sessions, users or
        /// host state.
        /// </summary>
        private readonly GatewayFixture _gateway;

        public DapTests()
        {
            _gateway = new GatewayFixture();
        }

        public void Dispose()
        {
            _gateway.Dispose();
        }

        private static int UserOf(string message)
        {
            // Messages are handled as ASCII text here; the user number is read from the header
            // bytes.
            return MessageHelper.GetUserNumberFromHeader(Encoding.ASCII.GetBytes(message));
        }

        [Fact]
        public void TerminalSignsInSendsAndGetsReplyAndBroadcast()
        {
            using (TestTerminal terminal = new TestTerminal())
            {
                string user = terminal.SignIn("DEALER1");

                // The host answers the sender with 901 and broadcasts 701; both arrive in the
                // terminal's one Received queue.
                terminal.Send(301, "BUY~1000~99.50~");

                string reply = terminal.Next(901);
                // Bodies start after the 128-character header, so Substring(128) yields the text
                // the host wrote.
                Assert.Equal("BUY~0~", reply.Substring(128));
                Assert.Equal(int.Parse(user), UserOf(reply));
                Assert.Equal("301~BUY~", terminal.Next(701).Substring(128));
                Assert.True(terminal.Dap.NofUsersLoggedIn() >= 1);
            }
        }

        [Fact]
        public void SecondLoginOfASignedInUserIsRefused()
        {
            using (TestTerminal first = new TestTerminal())
            using (TestTerminal second = new TestTerminal())
            {
                string user = first.SignIn("DEALER2");
                string correlation;

                // The second terminal sends its own 213 for the same login id and member, passing
                // the first session's user number, while that session is still live.
                ErrorCodes result = second.Dap.Login(user, TestTerminal.Message(213, "DEALER2~20002~secret~", "0", 20002, out correlation), 20002);

                Assert.Equal(ErrorCodes.AlreadyLoggedIn, result);
            }
        }

        /// <summary>
        /// Has the host send a message until the terminal receives it, at most three times: under
        /// Mono a callback that the DAP writes at the same moment as one to another terminal is now
        /// and then lost on its way (README, "Under Mono").
        /// </summary>
        private string Routed(string command, TestTerminal to, int number)
        {
            string message = null;
            // Stops at the first success. Each attempt resends the command and waits five seconds,
            // so three lost callbacks cost 15 seconds and return null.
            for (int attempt = 0; attempt < 3 && message == null; attempt++)
            {
                _gateway.Host.Command(command);
                message = to.Next(number, 5);
            }
            return message;
        }

        [Fact]
        public void HostMessagesAreRoutedToTheUserTheMemberOrAll()
        {
            using (TestTerminal a = new TestTerminal(20002))
            using (TestTerminal b = new TestTerminal(30003))
            {
                string userA = a.SignIn("DEALER3");
                string userB = b.SignIn("DEALER4");

                // The send command carries a number, a routing kind, a member and a user. RESP
                // with user B's number reaches b, MMBR with 20002 reaches a's member, and GRUP
                // with zeros goes to every terminal.
                Assert.Equal(int.Parse(userB), UserOf(Routed("send 501 RESP 0 " + userB + " TO-USER~", b, 501)));
                Assert.Equal(int.Parse(userA), UserOf(Routed("send 502 MMBR 20002 0 TO-MEMBER~", a, 502)));
                Assert.NotNull(Routed("send 503 GRUP 0 0 TO-ALL~", a, 503));
                // b may already hold the 503 from the first broadcast; only if not is it resent,
                // which a also receives but no longer checks.
                Assert.NotNull(b.Next(503, 5) ?? Routed("send 503 GRUP 0 0 TO-ALL~", b, 503));
                // Short waits confirm the user-routed 501 never reached a and the member-routed
                // 502 never reached b, whose member is 30003.
                Assert.Null(a.Next(501, 1));
                Assert.Null(b.Next(502, 1));
            }
        }

        [Fact]
        public void ReconnectingTerminalReRegistersAndALostOneIsLoggedOffAtTheHost()
        {
            TestTerminal terminal = new TestTerminal();
            string user = terminal.SignIn("DEALER5");
            ((ICommunicationObject)terminal.Dap).Abort();
            // Gives the DAP time to see the aborted channel before another terminal takes over the
            // session.
            Thread.Sleep(1000);

            TestTerminal again = new TestTerminal();
            // Re-registering the user number from a new channel within the reconnect window must
            // succeed, and the host must then see no 214 logoff for that user during six seconds.
            Assert.Equal(ReRegisterErrorCodes.SUCCESS, again.Dap.ReRegister(user, 42));
            Assert.Null(_gateway.HostReceived(m => m.Header.Substring(10, 4) == "0214" && UserOf(m.Header) == int.Parse(user), 6));

            // With both channels dropped and no re-register, the host must receive the 214 logoff
            // for the user once the reconnect window ends, within 30 seconds.
            again.Dispose();
            terminal.Dispose();

            // after the DAP's reconnect window: RECONNECT_ATTEMPTS x RECONNECT_DELAY + RECONNECT_DELAY
            Assert.NotNull(_gateway.HostReceived(m => m.Header.Substring(10, 4) == "0214" && UserOf(m.Header) == int.Parse(user), 30));
        }

        [Fact]
        public void HostEventsForceUsersOut()
        {
            using (TestTerminal dropped = new TestTerminal())
            using (TestTerminal kept = new TestTerminal())
            {
                string droppedUser = dropped.SignIn("DEALER6");
                string keptUser = kept.SignIn("DEALER7");

                // After 997 with 1011 the dropped user gets no further 501, while the kept user
                // still does after 161 with SUSP.
                _gateway.Host.Command("997 1011 " + droppedUser);
                Assert.NotNull(dropped.Next(997));
                _gateway.Host.Command("161 " + keptUser + " SUSP");
                Assert.NotNull(kept.Next(161));
                _gateway.Host.Command("send 501 RESP 0 " + droppedUser + " TO-DROPPED~");
                _gateway.Host.Command("send 501 RESP 0 " + keptUser + " TO-KEPT~");
                Assert.NotNull(kept.Next(501));
                Assert.Null(dropped.Next(501, 2));

                // 811 from the host reaches signed-in terminals as the ForcelogOut callback.
                _gateway.Host.Command("811");
                Assert.True(kept.Event("ForcelogOut"));
                // the DAP clears its sessions only after the notices are out: sign in after that
                for (int i = 0; i < 50 && kept.Dap.NofUsersLoggedIn() > 0; i++)
                {
                    Thread.Sleep(100);
                }

                // DEALER8 is a fresh login id, so success shows the DAP takes sign-ins again after
                // the forced logout.
                Assert.Equal(ErrorCodes.SUCCESS, kept.Login("DEALER8"));
                Assert.NotNull(kept.Next(813));
            }
        }

        [Fact]
        public void LostHostChannelIsAnnouncedToTerminals()
        {
            using (TestTerminal terminal = new TestTerminal())
            {
                terminal.SignIn("DEALER9");

                // drop makes the host close its channels to the DAP. Event skips other events, so
                // the disconnect must be reported before the reconnect.
                _gateway.Host.Command("drop");

                Assert.True(terminal.Event("InteractiveDisconnect"));
                Assert.True(terminal.Event("InteractiveReconnect"));
            }
        }

        [Fact]
        public void ChallengeIsSignedAndValidatedThroughTheSigner()
        {
            // Runs a signing service on a local HTTP address so ValidateLogin has a signer to
            // verify through; finally stops it whatever the outcome.
            NexusSignerService signer = new NexusSignerService("http://127.0.0.1:18520/osif/");
            signer.Start();
            try
            {
                using (TestTerminal terminal = new TestTerminal())
                {
                    string challenge = terminal.Dap.GetChallenge();
                    X509Certificate2 user = new X509Certificate2(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "certs", "nexus-user.pfx"), "galvilor");
                    string signature;
                    using (RSA key = user.GetRSAPrivateKey())
                    {
                        // The challenge's ASCII bytes are signed with the user certificate's RSA
                        // key using SHA-256 and PKCS#1 v1.5 padding, then sent as Base64.
                        signature = Convert.ToBase64String(key.SignData(Encoding.ASCII.GetBytes(challenge), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
                    }

                    VerifyResponse response = terminal.Dap.ValidateLogin(challenge, signature);

                    Assert.True(response.Verified);
                }
            }
            finally
            {
                signer.Stop();
            }
        }

        [Fact]
        public void DapLogsOffAndOnAtTheHost()
        {
            using (TestTerminal terminal = new TestTerminal())
            {
                terminal.SignIn("DEALER10");
                // Counting first limits the check to the 211 messages caused by the logoff and
                // logon below.
                int before = _gateway.Host.Received.Count;

                Assert.Equal(ErrorCodes.SUCCESS, terminal.Dap.DAPLogOff());
                Assert.Equal(ErrorCodes.SUCCESS, terminal.Dap.DAPLogin());

                // Each 211 body starts with its sign-on indicator: SGNF for the logoff, then SGNN
                // for the logon.
                string[] logins = _gateway.Host.Received.Skip(before).Where(m => m.Header.Substring(10, 4) == "0211").Select(m => m.Message.Split('~')[0]).ToArray();
                Assert.Equal(new[] { "SGNF", "SGNN" }, logins);
            }
        }

        [Fact]
        public void SignInAfterDapLogOffSignsTheDapOnAgain()
        {
            using (TestTerminal first = new TestTerminal())
            using (TestTerminal next = new TestTerminal())
            {
                Assert.Equal(ErrorCodes.SUCCESS, first.Login("DEALER12"));
                Assert.NotNull(first.Next(813));
                // The result is ignored; the call makes the second terminal's channel connect
                // before the DAP logs off.
                next.Dap.NofUsersLoggedIn();

                Assert.Equal(ErrorCodes.SUCCESS, first.Dap.DAPLogOff());

                // SignIn asserts every step, so this passes only if a user can fully sign in after
                // the DAP logoff.
                next.SignIn("DEALER13");
            }
        }

        /// <summary>
        /// Whether the call returns within the wait; a DAP that never answers holds it until the
        /// channel's own timeout.
        /// </summary>
        private static bool Ends(Action call, int seconds = 20)
        {
            // The call runs on a pool thread and is not cancelled on timeout. An exception it
            // throws surfaces from Wait as an AggregateException rather than as false.
            return System.Threading.Tasks.Task.Run(call).Wait(TimeSpan.FromSeconds(seconds));
        }

        /// <summary>
        /// Has the host close both channels when it receives the DAP's 211 with this indicator,
        /// before it answers.
        /// </summary>
        private void DropOn(string indicator)
        {
            // The handler stays attached for the rest of this host's life, so every matching 211
            // triggers a drop, not just the first.
            _gateway.Host.Logged += line =>
            {
                // Matches the host's log line format: a RECV of 211 whose body, after the " | "
                // separator, begins with the indicator.
                if (line.Contains(" RECV 211 ") && line.Contains(" | " + indicator + "~"))
                {
                    _gateway.Host.Command("drop");
                }
            };
        }

        [Fact]
        public void DapLoginFailsWhenTheHostDropsBeforeItsReply()
        {
            using (TestTerminal admin = new TestTerminal())
            {
                DropOn("SGNN");
                ErrorCodes result = ErrorCodes.SUCCESS;

                // result stays SUCCESS unless the call returns, so both asserts are needed: one
                // that the call ended within 20 seconds and one that it reported ERROR.
                Assert.True(Ends(() => result = admin.Dap.DAPLogin()));
                Assert.Equal(ErrorCodes.ERROR, result);
            }
        }

        [Fact]
        public void BroadcastsGoToTheSessionAUserRegisteredFromLast()
        {
            using (TestTerminal terminal = new TestTerminal())
            {
                string user = terminal.SignIn("DEALER12");
                IDAPBSService first = terminal.Broadcast;
                // A second broadcast channel registers the same user. Once the first is aborted,
                // the 701 for this user's 301 must reach the newer registration.
                terminal.Broadcast = TestTerminal.Open<IDAPBSService>(new TestTerminal.BroadcastCallback(terminal), "net.tcp://127.0.0.1:18502/DAPBS/10001/");
                Assert.Equal(ErrorCodes.SUCCESS, terminal.Broadcast.Register(user, 42, terminal.Member));
                ((ICommunicationObject)first).Abort();
                Thread.Sleep(1000);

                terminal.Send(301, "BUY~1000~99.50~");

                Assert.NotNull(terminal.Next(701, 10));
            }
        }

        [Fact]
        public void DapLogOffEndsWhenTheHostDropsBeforeItsReply()
        {
            using (TestTerminal admin = new TestTerminal())
            {
                Assert.Equal(ErrorCodes.SUCCESS, admin.Dap.DAPLogin());
                DropOn("SGNF");

                // Only checks that the logoff returns; its result is not asserted.
                Assert.True(Ends(() => admin.Dap.DAPLogOff()));
            }
        }

        [Fact]
        public void RegisterFailsWhileTheHostLinkIsDown()
        {
            using (TestTerminal terminal = new TestTerminal())
            {
                Assert.Equal(ErrorCodes.SUCCESS, terminal.Login("DEALER13"));
                // The user number is the second ~ field of the 813 body; Register is not called
                // until the host link is down.
                string user = terminal.Next(813).Substring(128).Split('~')[1];
                // a stopped host takes its channels down and refuses the DAP's reconnects
                _gateway.Host.Stop();
                Assert.True(terminal.Event("InteractiveDisconnect"));

                // The DAP answers ERROR, rather than hanging or succeeding, while it cannot reach
                // the host.
                Assert.Equal(ErrorCodes.ERROR, terminal.Dap.Register(terminal.UserName, user, 42));
            }
        }

        [Fact]
        public void DapLogOffOfALoggedOffDapEnds()
        {
            using (TestTerminal admin = new TestTerminal())
            {
                Assert.Equal(ErrorCodes.SUCCESS, admin.Dap.DAPLogin());
                Assert.Equal(ErrorCodes.SUCCESS, admin.Dap.DAPLogOff());

                // The inner assert runs inside the task, so a wrong result surfaces as an
                // exception from Ends's Wait, not as false.
                Assert.True(Ends(() => Assert.Equal(ErrorCodes.ERROR, admin.Dap.DAPLogOff())));
            }
        }

        [Fact]
        public void MessagesForAnAbsentTerminalArriveAfterItReRegisters()
        {
            using (TestTerminal terminal = new TestTerminal())
            using (TestTerminal again = new TestTerminal())
            {
                string user = terminal.SignIn("DEALER14");
                ((ICommunicationObject)terminal.Dap).Abort();
                Thread.Sleep(1000);
                // Sent while no channel is registered for the user, so the DAP has to hold it
                // until the re-register.
                _gateway.Host.Command("send 501 RESP 0 " + user + " WHILE-AWAY~");
                Thread.Sleep(1000);

                Assert.Equal(ReRegisterErrorCodes.SUCCESS, again.Dap.ReRegister(user, 42));

                // The null-conditional turns a missed message into a null compared with the
                // expected body instead of an exception.
                Assert.Equal("WHILE-AWAY~", again.Next(501, 10)?.Substring(128));
            }
        }
    }
}

/*
 * Drives InteractiveInterpreter end to end against a GatewayFixture. Each test builds a fresh
 * interpreter from the example terminal's configuration, sends CALL messages to it, and polls its
 * received messages for an expected number and body start. xUnit makes a new InterpreterTests per
 * test, so each test gets its own gateway, and Dispose afterwards clears the static
 * BroadcastInterpreter instance that a sign-in may have left. Some tests also run the terminal
 * executable under mono and check what it prints. Static fields of the interpreter classes are
 * reached by reflection, either to reset state between tests or to break the channel on purpose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using GALVILOR.CALL.MessageInterpreter;
using GALVILOR.COMMON.Configuration;
using GALVILOR.MESSAGES;
using GALVILOR.Tests.Dap;
using Xunit;

namespace GALVILOR.Tests.Terminal
{
        public class InterpreterTests : IDisposable
    {
        private readonly GatewayFixture _gateway;
        /// <summary>
        /// Shared by every test in the process; Interlocked.Increment gives each message a distinct
        /// correlation id, starting at 5001.
        /// </summary>
        private static int _correlation = 5000;

        public InterpreterTests()
        {
            _gateway = new GatewayFixture();
        }

        /// <summary>
        /// Stops the broadcast side left by a test's interpreter, then the gateway.
        /// </summary>
        public void Dispose()
        {
            // objInstance is a private static, so it outlives the interpreter. Setting it to null
            // after disposing means the next test's sign-in starts with no broadcast instance,
            // which RefusedSignInIsHandedOnWithoutRegistering relies on when it checks for null.
            FieldInfo broadcast = typeof(BroadcastInterpreter).GetField("objInstance", BindingFlags.NonPublic | BindingFlags.Static);
            ((BroadcastInterpreter)broadcast.GetValue(null))?.Dispose();
            broadcast.SetValue(null, null);
            _gateway.Dispose();
        }

        /// <summary>
        /// Loads the example terminal's configuration, with other settings where given.
        /// </summary>
        internal static ConfigManager LoadTerminalConfig(params string[] replacements)
        {
            string text = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config_NDSCALLDealer.cnf"));
            // Replacements come in pairs, the text to find and then its replacement. Each pair
            // replaces every occurrence in the whole file before the file is written and loaded.
            for (int i = 0; i < replacements.Length; i += 2)
            {
                text = text.Replace(replacements[i], replacements[i + 1]);
            }
            TestConfig.Write("NDSCALLDealer", text);
            return ConfigManager.GetChangedInstance(ConfigConstants.APPLICATIONS.NDSCALL_DEALER);
        }

        /// <summary>
        /// Starts a fresh interpreter on the terminal configuration.
        /// </summary>
        private static InteractiveInterpreter Start(params string[] replacements)
        {
            ConfigManager config = LoadTerminalConfig(replacements);
            // IsUserLoggedOff is static, so a value left by an earlier interpreter in this process
            // would otherwise carry into the new one.
            typeof(InteractiveInterpreter).GetField("IsUserLoggedOff", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            // Made off the test runner's synchronization context, so that WCF callbacks reach the
            // interpreter while the test waits.
            return System.Threading.Tasks.Task.Run(() => new InteractiveInterpreter(config, "Test")).Result;
        }

        private static CallMessage Message(int number, string body, string user = "0")
        {
            HeaderCALL header = new HeaderCALL
            {
                SystemIndicator = 'C', EnvironmentIndicator = "T1", MessageLength = body.Length.ToString(), MessageNumber = number.ToString(),
                LuddNumber = "10001", CorrelationId = Interlocked.Increment(ref _correlation).ToString(), MemberNumber = "20002", UserNumber = user
            };
            return new CallMessage { Header = header.GetHeaderForDAPLogin(), Message = body };
        }

        /// <summary>
        /// Polls the interpreter until a message with this number and body start arrives.
        /// </summary>
        private static CallMessage Next(InteractiveInterpreter interpreter, string numberAndStart, int seconds = 30)
        {
            // Messages that do not match are taken and dropped, so a later call can no longer see
            // them. On timeout the result is null, which lets a test assert that nothing matching
            // arrived.
            DateTime until = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < until)
            {
                CallMessage message = null;
                bool dataExists = false;
                interpreter.CheckForRecievedMessages(ref message, ref dataExists);
                if (!dataExists)
                {
                    Thread.Sleep(50);
                }
                else if ((message.Header.Substring(10, 4) + " " + message.Message).StartsWith(numberAndStart))
                {
                    return message;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs the example terminal with these arguments and no input, and returns what it printed.
        /// </summary>
        private static string RunExample(string arguments, out int exitCode)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "GALVILOR.CALL.Terminal.exe " + arguments)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardInput = true
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process terminal = Process.Start(start);
            // Closing standard input at once means any read the terminal makes sees end of input
            // instead of waiting.
            terminal.StandardInput.Close();
            // The whole output is read before waiting for exit, because waiting first could stall
            // if the terminal filled the pipe and blocked on writing.
            string output = terminal.StandardOutput.ReadToEnd();
            Assert.True(terminal.WaitForExit(60000));
            exitCode = terminal.ExitCode;
            return output;
        }

        [Fact]
        public void ExampleTerminalSignsInTradesAndSignsOut()
        {
            int exitCode;
            // The arguments are the same three fields the other tests send in the body of message
            // 213.
            string output = RunExample("DEALER20 20002 secret", out exitCode);

            Assert.Equal(0, exitCode);
            Assert.Contains("N100813 DEALER20~", output);
            Assert.Contains("N100901 BUY~0~", output);
            Assert.Contains("N100701 301~BUY~", output);
            Assert.Contains("N100814 ", output);
        }

        [Fact]
        public void LostChannelIsReportedAndTheSessionGoesOnAfterReRegister()
        {
            // Replaces the configured RECEIVETIMEOUT of 20 with 2 for this test only.
            InteractiveInterpreter interpreter = Start("<RECEIVETIMEOUT Value=\"20\"/>", "<RECEIVETIMEOUT Value=\"2\"/>");
            try
            {
                interpreter.Send(Message(213, "DEALER21~20002~secret~"));
                // Field 1 of the sign-in reply is the user number that later messages carry in
                // their header.
                string user = Next(interpreter, "0813 DEALER21~").Message.Split('~')[1];
                Thread.Sleep(500);

                ((ICommunicationObject)typeof(InteractiveInterpreter).GetField("MessageInterpreterClient", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Abort();

                Assert.NotNull(Next(interpreter, "9999 DISC~DAPP~", 20));
                Assert.NotNull(Next(interpreter, "9999 CONN~DAPP~", 20));
                interpreter.Send(Message(301, "SELL~5~", user));
                Assert.NotNull(Next(interpreter, "0901 SELL~0~"));
            }
            finally
            {
                interpreter.Dispose();
            }
        }

        [Fact]
        public void SecondSignInWhileTheFirstIsInProgressIsRejected()
        {
            InteractiveInterpreter interpreter = Start();
            try
            {
                CallMessage signIn = Message(213, "DEALER22~20002~secret~");
                // The same message, correlation id included, is sent twice before any reply is
                // read, so the second arrives while the first sign-in is still being handled.
                interpreter.Send(signIn);
                interpreter.Send(signIn);
                Thread.Sleep(1000);

                Assert.NotNull(Next(interpreter, "9998 RJCT~SGIN~Login in progress from a different terminal~"));
            }
            finally
            {
                interpreter.Dispose();
            }
        }

        [Fact]
        public void RefusedSignInIsHandedOnWithoutRegistering()
        {
            InteractiveInterpreter interpreter = Start();
            try
            {
                interpreter.Send(Message(213, "DEALER23~20002~wrong~"));

                Assert.NotNull(Next(interpreter, "0813 DEALER23~0~1~"));
                // Waits only 3 seconds for any 9998 notice and expects none, then checks that no
                // broadcast instance was made.
                Assert.Null(Next(interpreter, "9998 ", 3));
                Assert.Null(typeof(BroadcastInterpreter).GetField("objInstance", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null));
            }
            finally
            {
                interpreter.Dispose();
            }
        }

        [Fact]
        public void BroadcastServiceNotReachedAtOneSignInIsReachedAtTheNext()
        {
            // The first interpreter's configuration has every 18502 turned into 18599, and its
            // sign-in is expected to end in a FATL notice. The second interpreter, on the
            // unchanged file, then signs in and trades.
            InteractiveInterpreter first = Start("18502", "18599");
            try
            {
                first.Send(Message(213, "DEALER25~20002~secret~"));

                Assert.NotNull(Next(first, "9998 FATL~SGIN~"));
            }
            finally
            {
                first.Dispose();
            }
            InteractiveInterpreter interpreter = Start();
            try
            {
                interpreter.Send(Message(213, "DEALER26~20002~secret~"));
                string user = Next(interpreter, "0813 DEALER26~").Message.Split('~')[1];
                interpreter.Send(Message(301, "SELL~5~", user));

                Assert.NotNull(Next(interpreter, "0701 301~SELL~"));
            }
            finally
            {
                interpreter.Dispose();
            }
        }

        [Fact]
        public void AdminFormBesideASignedInSessionLeavesItWorking()
        {
            InteractiveInterpreter interpreter = Start();
            try
            {
                interpreter.Send(Message(213, "DEALER24~20002~secret~"));
                string user = Next(interpreter, "0813 DEALER24~").Message.Split('~')[1];
                int exitCode;
                // Runs the terminal's admin form as a separate process while this sign-in is live.
                // The count is 1 here and 0 after the 214 sign-out below, and the session still
                // trades in between.
                string output = RunExample("admin count expiry login", out exitCode);

                Assert.Equal(0, exitCode);
                Assert.Contains("LoginDAP: SUCCESS", output);
                Assert.Contains("Users signed in at the DAP: 1", output);
                Assert.Contains("Certificate expiry: ", output);
                interpreter.Send(Message(301, "SELL~5~", user));
                Assert.NotNull(Next(interpreter, "0901 SELL~0~"));
                interpreter.Send(Message(214, user + "~20002~", user));
                Assert.NotNull(Next(interpreter, "0814 "));
                Assert.Contains("Users signed in at the DAP: 0", RunExample("admin count", out exitCode));
            }
            finally
            {
                interpreter.Dispose();
            }
        }
    }

    /// <summary>
    /// Has no GatewayFixture, so the interpreter starts with no DAP to reach.
    /// </summary>
    public class InterpreterWithoutDapTests
    {
        [Fact]
        public void MissingDapIsAFatalNoticeNotAnException()
        {
            // Every 18501 becomes 18599 in the configuration, and the fatal notice is already
            // waiting at the first check, with no polling.
            InteractiveInterpreter interpreter = new InteractiveInterpreter(InterpreterTests.LoadTerminalConfig("18501", "18599"), "Down");
            try
            {
                CallMessage message = null;
                bool dataExists = false;

                interpreter.CheckForRecievedMessages(ref message, ref dataExists);

                Assert.True(dataExists);
                Assert.StartsWith("FATL~SGIN~", message.Message);
            }
            finally
            {
                // its threads must end before the test domain unloads
                interpreter.Dispose();
            }
        }
    }
}

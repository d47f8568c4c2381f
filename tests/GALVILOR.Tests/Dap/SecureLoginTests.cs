/*
 * Checks the DAP's certificate sign-on with a host that does not trust it. Each test starts its
 * own GatewayFixture with TrustFlag N and reads what the host receives by message number. A good
 * handshake shows as 0001 followed by 0002, whose body takes the form Sealed matches. A failed one
 * shows as ERROR from DAPLogin, no 0002, and one more DAPSecureConnError line in the newest DAP
 * general log. One test swaps the authority file and restores it in finally before checking that a
 * later login succeeds.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Text.RegularExpressions;
using ExchangeHost;
using GALVILOR.DAP;
using Xunit;

namespace GALVILOR.Tests.Dap
{
    /// <summary>
    /// The DAP signing in to a host that does not trust it (811 trust flag N).
    /// </summary>
    public class SecureLoginTests
    {
        /// <summary>
        /// Two Base64 strings joined by a single ~ and nothing else.
        /// </summary>
        private static readonly Regex Sealed = new Regex("^[A-Za-z0-9+/=]+~[A-Za-z0-9+/=]+$");

        private static string Number(GALVILOR.MESSAGES.CallMessage message)
        {
            // Header characters 10 to 13 hold the zero-padded message number, such as 0301.
            return message.Header.Substring(10, 4);
        }

        [Fact]
        public void UntrustedDapSignsInThroughTheCertificateHandshake()
        {
            using (GatewayFixture gateway = new GatewayFixture(new HostSettings { TrustFlag = 'N', ReminderDays = 4000 }))
            using (TestTerminal terminal = new TestTerminal())
            {
                Assert.Equal(ErrorCodes.SUCCESS, terminal.Dap.DAPLogin());

                Assert.NotNull(gateway.HostReceived(m => Number(m) == "0001"));
                // The 0002 of the handshake must carry a sealed body, not plain text.
                Assert.Matches(Sealed, gateway.HostReceived(m => Number(m) == "0002").Message);
                // the shipped certificate expires within the host's reminder days
                Assert.Matches("^Certificate will Expire in [0-9]+ day\\(s\\)$", terminal.Dap.CertificateExpiryDetails());
            }
        }

        [Fact]
        public void FlaggedMessageAndItsReplyCrossEncrypted()
        {
            using (GatewayFixture gateway = new GatewayFixture(new HostSettings { TrustFlag = 'N' }))
            using (TestTerminal terminal = new TestTerminal())
            {
                terminal.SignIn("DEALER11");

                terminal.Send(301, "BUY~1000~99.50~");

                Assert.Equal("BUY~0~", terminal.Next(901).Substring(128));
                GALVILOR.MESSAGES.CallMessage request = gateway.HostReceived(m => Number(m) == "0301");
                // Header character 7 is Y on the flagged 301. The body the host received is
                // sealed, yet the terminal reads the 901 reply in plain text.
                Assert.Equal('Y', request.Header[7]);
                Assert.Matches(Sealed, request.Message);
            }
        }

        /// <summary>
        /// How often the DAP's general log reports a sign-on that failed with the code.
        /// </summary>
        private static int SignonFailures(ErrorCodes code)
        {
            // Picks the most recently written general log. FileShare.ReadWrite lets it be read
            // while the DAP still has it open for writing.
            string log = Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs"), "DAP_General_*.log").OrderBy(File.GetLastWriteTime).Last();
            using (StreamReader reader = new StreamReader(new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                // Counts lines naming the code as its short number between "Signon, " and the next
                // comma.
                return Regex.Matches(reader.ReadToEnd(), "Error Occured in DAP Signon, " + (short)code + ",").Count;
            }
        }

        [Fact]
        public void HostWithAnotherCertificateFailsTheSecureLogin()
        {
            using (GatewayFixture gateway = new GatewayFixture(new HostSettings { TrustFlag = 'N', HostCertificate = "certs/other.pfx" }))
            using (TestTerminal terminal = new TestTerminal())
            {
                // Counted first because the log outlives each fixture and already holds failures
                // from earlier tests.
                int before = SignonFailures(ErrorCodes.DAPSecureConnError);

                Assert.Equal(ErrorCodes.ERROR, terminal.Dap.DAPLogin());

                Assert.NotNull(gateway.HostReceived(m => Number(m) == "0001"));
                // A one-second wait suffices to show the DAP stopped after 0001 and sent no 0002.
                Assert.Null(gateway.HostReceived(m => Number(m) == "0002", 1));
                AssertOneMoreSignonFailure(before);
            }
        }

        private static void AssertOneMoreSignonFailure(int before)
        {
            // The log line may be written after DAPLogin returns. The loop polls up to five
            // seconds, then requires exactly one new failure.
            for (int i = 0; i < 50 && SignonFailures(ErrorCodes.DAPSecureConnError) == before; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(before + 1, SignonFailures(ErrorCodes.DAPSecureConnError));
        }

        [Fact]
        public void DapRefusingTheHostCertificateEndsTheSignOnWithTheSecureError()
        {
            string authority = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "certs", "ca.cer");
            byte[] shipped = File.ReadAllBytes(authority);
            using (GatewayFixture gateway = new GatewayFixture(new HostSettings { TrustFlag = 'N' }))
            using (TestTerminal terminal = new TestTerminal())
            {
                int before = SignonFailures(ErrorCodes.DAPSecureConnError);
                try
                {
                    // an authority that did not issue the host's certificate
                    File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "certs", "dap.cer"), authority, true);

                    Assert.Equal(ErrorCodes.ERROR, terminal.Dap.DAPLogin());
                }
                finally
                {
                    // Restored in finally so a failing assert cannot leave the wrong authority
                    // behind. The login at the end shows the DAP signs on again with the right
                    // file.
                    File.WriteAllBytes(authority, shipped);
                }
                AssertOneMoreSignonFailure(before);
                Assert.Equal(ErrorCodes.SUCCESS, terminal.Dap.DAPLogin());
            }
        }
    }
}

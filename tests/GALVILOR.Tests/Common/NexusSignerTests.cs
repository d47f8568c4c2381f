using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using GALVILOR.COMMON.NexusSigner;
using NexusSigner;
using Xunit;

namespace GALVILOR.Tests.Common
{
    public class NexusSignerTests
    {
        /// <summary>
        /// Signs as the service verifies: the challenge's ASCII bytes, SHA-256, PKCS#1 v1.5
        /// padding, returned as base64.
        /// </summary>
        private static string Sign(string challenge)
        {
            X509Certificate2 user = new X509Certificate2(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "certs", "nexus-user.pfx"), "galvilor");
            using (RSA key = user.GetRSAPrivateKey())
            {
                return Convert.ToBase64String(key.SignData(Encoding.ASCII.GetBytes(challenge), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
        }

        [Fact]
        public void SignatureOverTheChallengeVerifiesOnceAndABadOneDoesNot()
        {
            NexusSignerService signer = new NexusSignerService("http://127.0.0.1:18621/osif/");
            signer.Start();
            try
            {
                Signer.Init("http://127.0.0.1:18621/osif");
                string challenge = Signer.GetChallenge();
                string other = Signer.GetChallenge();

                VerifyResponse good = Signer.ValidateLogin(challenge, Sign(challenge));
                VerifyResponse reused = Signer.ValidateLogin(challenge, Sign(challenge));
                VerifyResponse bad = Signer.ValidateLogin(other, Sign(challenge));

                Assert.True(good.Verified);
                Assert.Contains("GALVILOR Nexus User", good.SignerSubject);
                Assert.False(reused.Verified);
                Assert.Equal("Unknown challenge", reused.Message);
                Assert.False(bad.Verified);
            }
            finally
            {
                // Stopped in finally so the listener releases its port even when an assertion
                // fails.
                signer.Stop();
            }
        }
    }
}

/*
 * Tests GALVILORSecurityManager after loading the SECURITY configuration, with NewSession
 * requiring four certificate details. One test splits the output of
 * ProcessMessageEncryptionWithHash at '~' into base64 cipher and hash, decrypts it, then alters
 * the hash and expects CryptographicException. The other offers a connect response with
 * placeholder fields and expects it refused with null host data.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using GALVILOR.COMMON.Security;
using Xunit;

namespace GALVILOR.Tests.Common
{
    public class SecurityManagerTests
    {
        private static GALVILORSecurityManager NewSession()
        {
            TestConfig.Load("SECURITY", TestConfig.Security);
            GALVILORSecurityManager manager = new GALVILORSecurityManager(null);
            Assert.Equal(4, manager.GetCertDetails().Length);
            return manager;
        }

        [Fact]
        public void MessageEncryptionRoundTripsAndRefusesATamperedHash()
        {
            GALVILORSecurityManager manager = NewSession();

            string[] parts = manager.ProcessMessageEncryptionWithHash(Encoding.ASCII.GetBytes("ORDER~1000~99.5")).Split('~');
            byte[] cipher = Convert.FromBase64String(parts[0]);
            byte[] hash = Convert.FromBase64String(parts[1]);

            Assert.Equal("ORDER~1000~99.5", Encoding.ASCII.GetString(manager.ProcessMessageDecryption(cipher, cipher.Length, hash)));
            // Flipping the lowest bit of the first hash byte is enough for decryption to be
            // refused.
            hash[0] ^= 1;
            Assert.Throws<CryptographicException>(() => manager.ProcessMessageDecryption(cipher, cipher.Length, hash));
        }

        [Fact]
        public void ConnectResponseWithoutTheHostSignatureIsRefused()
        {
            GALVILORSecurityManager manager = NewSession();
            // The third field is 256 zero bytes in base64 in place of a signature.
            string forged = "AAAA~AAAA~" + Convert.ToBase64String(new byte[256]);

            Assert.False(manager.ProcessConnectResponseMessage(Encoding.ASCII.GetBytes(forged), out byte[] hostData));
            Assert.Null(hostData);
        }
    }
}

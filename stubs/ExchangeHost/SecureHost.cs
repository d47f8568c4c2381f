/*
 * The host's side of the secure connection of an untrusted DAP (trust flag N), with the host's key
 * pair (HostCertificate, a PKCS#12 file opened with HostCertificatePassword) and the DAP's
 * certificate (DapCertificate), paths beside ExchangeHost.exe:
 *  1  the DAP's request, base64 of "AES key~IV~HMAC key~secret~signature": the keys are decrypted
 *     with the host's private key and the DAP's signature over the first four parts is checked;
 *  9  answered with base64 of "AES(random)~HMAC(secret)~the host's signature over those two";
 *  2  "AES(random)~HMAC(cipher)" is checked against the random data;
 *  8  answered with "AES(SHA-256(random + secret))~HMAC(cipher)".
 * A check that fails is logged and closes the interactive channel. Afterwards bodies flagged 'Y'
 * travel as base64(AES cipher)~base64(HMAC-SHA256 of the cipher) both ways.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using GALVILOR.MESSAGES;

namespace ExchangeHost
{
    public partial class ExchangeHost
    {
        private byte[] _aesKey;
        private byte[] _aesIV;
        private byte[] _hashKey;
        private byte[] _secret;
        private byte[] _random;

        private bool OnSecure(int number, CallMessage message)
        {
            if (number != 1 && number != 2)
            {
                return false;
            }
            try
            {
                if (number == 1)
                {
                    string[] parts = Encoding.ASCII.GetString(Convert.FromBase64String(message.Message)).Split('~');
                    using (RSA dapKey = new X509Certificate2(Certificate(_settings.DapCertificate)).GetRSAPublicKey())
                    {
                        if (!dapKey.VerifyData(Encoding.ASCII.GetBytes(string.Join("~", parts.Take(4))), Convert.FromBase64String(parts[4]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                        {
                            throw new CryptographicException("the DAP's signature is not verified");
                        }
                    }
                    X509Certificate2 own = new X509Certificate2(Certificate(_settings.HostCertificate), _settings.HostCertificatePassword, X509KeyStorageFlags.Exportable);
                    using (RSA ownKey = own.GetRSAPrivateKey())
                    {
                        byte[][] keys = parts.Take(4).Select(p => ownKey.Decrypt(Convert.FromBase64String(p), RSAEncryptionPadding.OaepSHA1)).ToArray();
                        _aesKey = keys[0];
                        _aesIV = keys[1];
                        _hashKey = keys[2];
                        _secret = keys[3];
                        _random = new byte[32];
                        using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                        {
                            rng.GetBytes(_random);
                        }
                        string proof = Convert.ToBase64String(Crypt(_random, true)) + "~" + Convert.ToBase64String(Hash(_secret));
                        string signature = Convert.ToBase64String(ownKey.SignData(Encoding.ASCII.GetBytes(proof), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
                        SendInteractive(Reply(message.Header, 9), Convert.ToBase64String(Encoding.ASCII.GetBytes(proof + "~" + signature)));
                    }
                }
                else
                {
                    if (!Open(message.Message).SequenceEqual(_random))
                    {
                        throw new CryptographicException("the random data came back changed");
                    }
                    using (SHA256 sha = SHA256.Create())
                    {
                        SendInteractive(Reply(message.Header, 8), Seal(sha.ComputeHash(_random.Concat(_secret).ToArray())));
                    }
                }
            }
            catch (Exception ex)
            {
                Log("Secure handshake message " + number + " refused: " + ex.Message);
                _interactive?.Close();
            }
            return true;
        }

        /// <summary>
        /// The body in clear: opened when the header's encryption flag is 'Y'.
        /// </summary>
        private string Decrypted(CallMessage message)
        {
            return message.Header[7] == 'Y' ? Encoding.ASCII.GetString(Open(message.Message)) : message.Message;
        }

        /// <summary>
        /// The reply body, sealed and its header flagged 'Y' when the request came encrypted.
        /// </summary>
        private string Encrypted(CallMessage request, ref string header, string body)
        {
            if (request.Header[7] != 'Y')
            {
                return body;
            }
            header = Set(header, 7, "Y");
            return Seal(Encoding.ASCII.GetBytes(body));
        }

        private static string Certificate(string path)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
        }

        private string Seal(byte[] plain)
        {
            byte[] cipher = Crypt(plain, true);
            return Convert.ToBase64String(cipher) + "~" + Convert.ToBase64String(Hash(cipher));
        }

        private byte[] Open(string body)
        {
            string[] parts = body.Split('~');
            byte[] cipher = Convert.FromBase64String(parts[0]);
            if (!Hash(cipher).SequenceEqual(Convert.FromBase64String(parts[1])))
            {
                throw new CryptographicException("the message hash is not verified");
            }
            return Crypt(cipher, false);
        }

        private byte[] Crypt(byte[] data, bool encrypt)
        {
            using (Aes aes = Aes.Create())
            {
                ICryptoTransform transform = encrypt ? aes.CreateEncryptor(_aesKey, _aesIV) : aes.CreateDecryptor(_aesKey, _aesIV);
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }

        private byte[] Hash(byte[] data)
        {
            using (HMACSHA256 hmac = new HMACSHA256(_hashKey))
            {
                return hmac.ComputeHash(data);
            }
        }
    }
}

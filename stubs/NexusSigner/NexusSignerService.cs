/*
 * Stand-in for the Nexus signing service that the DAP reaches at APPPARAM NEXUS_URI (a sign-in
 * service, not rebuilt). It listens on 127.0.0.1, hands out random challenges and remembers
 * each until it is used once, and verifies an RSA/SHA-256 signature over a challenge with the
 * test certificate certs/nexus-user.cer (its key pair is certs/nexus-user.pfx, password galvilor).
 * A wrong signature or an unknown challenge is refused.
 *   mono NexusSigner.exe [prefix]     default prefix http://127.0.0.1:18520/osif/
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;
using GALVILOR.COMMON.NexusSigner;

namespace NexusSigner
{
    /// <summary>
    /// Start answers requests one at a time on a background thread until Stop closes the listener.
    /// A path ending in /challenge gets 32 random bytes as Base64, recorded in a concurrent map.
    /// Any other request is read as a form with challenge and signature fields and gets a JSON
    /// VerifyResponse that always carries the certificate's subject, issuer and serial number. The
    /// challenge is removed before the signature is checked, so even a failed attempt uses it up.
    /// </summary>
    public class NexusSignerService
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly X509Certificate2 _certificate;
        private readonly ConcurrentDictionary<string, bool> _challenges = new ConcurrentDictionary<string, bool>();

        public NexusSignerService(string prefix)
        {
            _certificate = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "certs", "nexus-user.cer"));
            _listener.Prefixes.Add(prefix);
        }

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://127.0.0.1:18520/osif/";
            new NexusSignerService(prefix).Start();
            Console.WriteLine("Nexus signer stand-in listening at " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(() =>
            {
                while (_listener.IsListening)
                {
                    try
                    {
                        Answer(_listener.GetContext());
                    }
                    catch (ObjectDisposedException)
                    {
                        // closed by Stop (Mono leaves IsListening set)
                        return;
                    }
                    catch (Exception)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void Answer(HttpListenerContext context)
        {
            byte[] body;
            if (context.Request.Url.AbsolutePath.EndsWith("/challenge"))
            {
                byte[] random = new byte[32];
                using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
                {
                    rng.GetBytes(random);
                }
                string challenge = Convert.ToBase64String(random);
                _challenges[challenge] = true;
                body = Encoding.ASCII.GetBytes(challenge);
            }
            else
            {
                string form = new StreamReader(context.Request.InputStream).ReadToEnd();
                var fields = HttpUtility.ParseQueryString(form);
                MemoryStream json = new MemoryStream();
                new DataContractJsonSerializer(typeof(VerifyResponse)).WriteObject(json, Verify(fields["challenge"], fields["signature"]));
                body = json.ToArray();
            }
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private VerifyResponse Verify(string challenge, string signature)
        {
            VerifyResponse response = new VerifyResponse
            {
                SignerSubject = _certificate.Subject,
                SignerIssuer = _certificate.Issuer,
                SignerSerialNumber = _certificate.SerialNumber
            };
            bool known;
            if (challenge == null || !_challenges.TryRemove(challenge, out known))
            {
                response.Message = "Unknown challenge";
                return response;
            }
            try
            {
                using (RSA key = _certificate.GetRSAPublicKey())
                {
                    response.Verified = key.VerifyData(Encoding.ASCII.GetBytes(challenge), Convert.FromBase64String(signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (FormatException)
            {
                response.Verified = false;
            }
            response.Message = response.Verified ? "Signature verified" : "Signature not verified";
            return response;
        }
    }
}

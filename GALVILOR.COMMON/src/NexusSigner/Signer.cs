/*
 * Client of the signing service at APPPARAM NEXUS_URI: GET <uri>/challenge returns a fresh
 * challenge as text, and POST <uri>/verify with the form fields challenge and signature (base64)
 * returns a VerifyResponse as JSON.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;

namespace GALVILOR.COMMON.NexusSigner
{
    public static class Signer
    {
        private static string _uri;

        public static void Init(string uri)
        {
            _uri = uri.TrimEnd('/');
        }

        public static string GetChallenge()
        {
            using (WebClient client = new WebClient())
            {
                return client.DownloadString(_uri + "/challenge");
            }
        }

        public static VerifyResponse ValidateLogin(string challenge, string signature)
        {
            using (WebClient client = new WebClient())
            {
                byte[] answer = client.UploadValues(_uri + "/verify", new NameValueCollection
                {
                    { "challenge", challenge },
                    { "signature", signature }
                });
                return (VerifyResponse)new DataContractJsonSerializer(typeof(VerifyResponse)).ReadObject(new MemoryStream(answer));
            }
        }
    }
}

using System.Runtime.Serialization;

namespace GALVILOR.COMMON.NexusSigner
{
    /// <summary>
    /// The signer's answer to a login check: whether the signature over the challenge verified,
    /// why not when it did not, and what it reports of the certificate that signed.
    /// </summary>
    [DataContract]
    public class VerifyResponse
    {
        [DataMember]
        public bool Verified { get; set; }

        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string SignerSubject { get; set; }

        [DataMember]
        public string SignerIssuer { get; set; }

        [DataMember]
        public string SignerSerialNumber { get; set; }
    }
}

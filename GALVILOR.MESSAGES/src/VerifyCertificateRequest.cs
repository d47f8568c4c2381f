namespace GALVILOR.MESSAGES
{
    /// <summary>
    /// Body of handshake message 1: the session keys, each encrypted for the host.
    /// </summary>
    public class VerifyCertificateRequest
    {
        public string AESKeyId { get; set; }
        public string AESId { get; set; }
        public string HashKey { get; set; }
        public string SecretMessage { get; set; }
        public MessageHeader Header { get; set; }

        /// <summary>
        /// AESKeyId~AESId~HashKey~SecretMessage
        /// </summary>
        public string GetMessage()
        {
            return AESKeyId + "~" + AESId + "~" + HashKey + "~" + SecretMessage;
        }
    }
}

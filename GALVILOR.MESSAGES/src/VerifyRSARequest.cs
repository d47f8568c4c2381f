namespace GALVILOR.MESSAGES
{
    /// <summary>
    /// Body of handshake message 2: the host's random data under the session keys.
    /// </summary>
    public class VerifyRSARequest
    {
        public string EncryptData { get; set; }
        public string HashEncryptData { get; set; }
        public MessageHeader Header { get; set; }

        /// <summary>
        /// EncryptData~HashEncryptData
        /// </summary>
        public string GetMessage1()
        {
            return EncryptData + "~" + HashEncryptData;
        }
    }
}

namespace GALVILOR.MESSAGES
{
    /// <summary>
    /// One entry of the host's list of message types (message 100): which message numbers may be
    /// sent, with their code and whether their bodies travel encrypted.
    /// </summary>
    public class MGTYMessage
    {
        public char SystemIndicator { get; set; }
        public short MessageNumber { get; set; }
        public short MessageCode { get; set; }
        public char MessageEncryptionFlag { get; set; }
    }
}

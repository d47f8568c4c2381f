namespace GALVILOR.MESSAGES
{
    /// <summary>
    /// Header part of the secure handshake requests; the framing header is built by HeaderCALL, so
    /// it carries nothing of its own.
    /// </summary>
    public class MessageHeader
    {
    }
}

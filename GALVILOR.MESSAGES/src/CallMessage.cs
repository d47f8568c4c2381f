namespace GALVILOR.MESSAGES
{
    /// <summary>
    /// One message as text: the 4-digit total length of the TCP frame (when it travels framed), the
    /// 128-character header and the '~'-separated body.
    /// </summary>
    public class CallMessage
    {
        public string Length { get; set; }
        public string Header { get; set; }
        public string Message { get; set; }
    }
}

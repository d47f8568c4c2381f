namespace GALVILOR.MESSAGES
{
    /// <summary>
    /// Body of message 211, the DAP's own sign-in (SGNN) or sign-off (SGNF) at the host.
    /// </summary>
    public class LuddLoginRequest
    {
        public string ActivityIndicator { get; set; }
        public string LuddNumber { get; set; }
        public string Password { get; set; }
        public string SegmentIndicator { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// ActivityIndicator~LuddNumber~Password~SegmentIndicator~Version~
        /// </summary>
        public string GetMessage()
        {
            return ActivityIndicator + "~" + LuddNumber + "~" + Password + "~" + SegmentIndicator + "~" + Version + "~";
        }
    }
}

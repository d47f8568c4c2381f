/*
 * The 128-character message header. Each field has a fixed place; numeric fields are padded with
 * zeros on the left, text fields with spaces on the right, and a longer value is cut to its width:
 *   0 system indicator, 1-2 environment + instance, 3-6 body length, 7 encryption flag,
 *   8-9 message code, 10-13 message number, 14-18 LUDD, 19-33 IP, 34-37 message type,
 *   38-47 correlation id, 48-55 member number, 56-63 group code, 64-71 user number,
 *   72-95 unused, 96-127 timestamp.
 */
using System.Text;

namespace GALVILOR.MESSAGES
{
    public class HeaderCALL
    {
        public char SystemIndicator { get; set; } = ' ';
        public string EnvironmentIndicator { get; set; } = "";
        public string MessageLength { get; set; } = "";
        public char MessageEncryptionFlag { get; set; } = 'N';
        public string MessageCode { get; set; } = "";
        public string MessageNumber { get; set; } = "";
        public string LuddNumber { get; set; } = "";
        public string IP { get; set; } = "";
        public string MessageType { get; set; } = "";
        public string CorrelationId { get; set; } = "";
        public string MemberNumber { get; set; } = "";
        public string GroupCode { get; set; } = "";
        public string UserNumber { get; set; } = "";
        public string Timestamp { get; set; } = "";

        public string GetHeaderForDAPLogin()
        {
            StringBuilder header = new StringBuilder(128);
            header.Append(SystemIndicator);
            header.Append(Text(EnvironmentIndicator, 2));
            header.Append(Number(MessageLength, 4));
            header.Append(MessageEncryptionFlag);
            header.Append(Number(MessageCode, 2));
            header.Append(Number(MessageNumber, 4));
            header.Append(Text(LuddNumber, 5));
            header.Append(Text(IP, 15));
            header.Append(Text(MessageType, 4));
            header.Append(Number(CorrelationId, 10));
            header.Append(Number(MemberNumber, 8));
            header.Append(Number(GroupCode, 8));
            header.Append(Number(UserNumber, 8));
            header.Append(Text("", 24));
            header.Append(Text(Timestamp, 32));
            return header.ToString();
        }

        private static string Text(string value, int width)
        {
            return (value ?? "").PadRight(width).Substring(0, width);
        }

        private static string Number(string value, int width)
        {
            return (value ?? "").PadLeft(width, '0').Substring(0, width);
        }
    }
}

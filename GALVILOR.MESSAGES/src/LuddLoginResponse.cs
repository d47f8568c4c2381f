/*
 * Parses a login reply body into a new LuddLoginResponse; the instance it is called on is left
 * unchanged.
 */
using System;
using System.Globalization;

namespace GALVILOR.MESSAGES
{
    /// <summary>
    /// Body of message 811, the host's answer to 211:
    /// ActivityIndicator~LuddNumber~LuddTrustFlag~BusinessDate(yyyyMMdd)~CertificateExpiryReminderCount~ExceptionNumber~
    /// The exception number is the second-last field, as in every reply.
    /// </summary>
    public class LuddLoginResponse
    {
        public string ActivityIndicator { get; set; }
        public string LuddNumber { get; set; }
        public char LuddTrustFlag { get; set; }
        public DateTime BusinessDate { get; set; }
        public int CertificateExpiryReminderCount { get; set; }
        public int ExceptionNumber { get; set; }

        public LuddLoginResponse GetLoginResponse(string message)
        {
            // The trailing '~' leaves an empty last element, which is why Length - 2 finds the
            // exception number: "SGNF~7~0~" splits into four fields, and fields[2] is "0".
            string[] fields = message.Split('~');
            LuddLoginResponse response = new LuddLoginResponse
            {
                ActivityIndicator = fields[0],
                LuddNumber = fields[1],
                ExceptionNumber = Convert.ToInt32(fields[fields.Length - 2])
            };
            // The other fields are read only for a successful sign-in; otherwise they keep their
            // defaults ('\0', DateTime.MinValue, 0).
            if (response.ExceptionNumber == 0 && response.ActivityIndicator == "SGNN")
            {
                response.LuddTrustFlag = Convert.ToChar(fields[2]);
                // ParseExact throws a FormatException unless the field matches yyyyMMdd exactly.
                response.BusinessDate = DateTime.ParseExact(fields[3], "yyyyMMdd", CultureInfo.InvariantCulture);
                response.CertificateExpiryReminderCount = Convert.ToInt32(fields[4]);
            }
            return response;
        }
    }
}

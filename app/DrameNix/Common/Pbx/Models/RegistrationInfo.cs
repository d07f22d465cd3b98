/*
 * SIP registration outcome details: extension, domain, warning text and the raw SIP message.
 */
namespace DrameNix.Common.Pbx.Models
{
    public class RegistrationInfo
    {
        public string Extension { get; set; }

        public string Domain { get; set; }

        public string WarningInfo { get; set; }

        public string RawSipMessage { get; set; }
    }
}

/*
 * Plain holder for a registration's extension, domain, warning text and raw SIP message.
 */
namespace C9CallTypes.Pbx.Services.SipServices.Standard
{
    public class RegistrationInfo
    {
        public string Extension { get; set; }

        public string Domain { get; set; }

        public string WarningInfo { get; set; }

        public string RawSipMessage { get; set; }
    }
}

/*
 * Holds login options and credentials as plain properties. Only VoiceDurationDetect gets a
 * constructor default, true; the other flags start false and the strings start null.
 */
namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class LoginSettings
    {
        public string FirmId { get; set; }

        public bool SpInitiatedSsoEnabled { get; set; }
        public string AuthServerWhiteList { get; set; }
        public bool IwaEnabled { get; set; }
        public bool SpInitiatedWindowsAuto { get; set; }
        public string CefProxyBypassList { get; set; }
        public bool AutoLogin { get; set; }
        public bool RememberPassword { get; set; }
        /// <summary>
        /// Held as a SecureString; its lifetime and disposal are left to whoever assigns it.
        /// </summary>
        public System.Security.SecureString Password { get; set; }
        public string UserName { get; set; }
        public bool DevAutoLogin { get; set; }
        public string SsoToken { get; set; }

        public bool VoiceDurationDetect { get; set; }

        public LoginSettings()
        {
            VoiceDurationDetect = true;//set it true by default
        }

    }
}

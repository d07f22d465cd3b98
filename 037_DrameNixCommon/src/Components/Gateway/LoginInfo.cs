/*
 * Carries the login details the server returns for the user: names, firm, ids, tokens, version and
 * feature flags.
 */
using Newtonsoft.Json;

namespace DrameNix.Common.Components.Gateway
{
    public class LoginInfo
    {
        public string LogLevel { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FirmName { get; set; }
        public int FirmId { get; set; }
        public int UserId { get; set; }
        public string Email { get; set; }
        public string LoginTimeout { get; set; }
        /// <summary>
        /// The JSON field AuthToken is read into SoAuthToken.
        /// </summary>
        [JsonProperty(PropertyName = "AuthToken")]
        public string SoAuthToken { get; set; }
        public string SsoToken { get; set; }
        public string SsoUsername { get; set; }
        public int ChgPwd { get; set; }
        public string Version { get; set; }
        /// <summary>
        /// Maps extended200PagesBB; UserInfo.MaxButtonBoardPages reads this flag to choose between
        /// 25 and 200 pages.
        /// </summary>
        [JsonProperty(PropertyName = "extended200PagesBB")]
        public bool Extended200PageBB { get; set; }
        public bool FirmRecordingFailureDisable { get; set; }
        public bool ShowNPSSurvey { get; set; }
    }
}

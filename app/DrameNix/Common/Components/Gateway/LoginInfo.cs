using Newtonsoft.Json;

namespace DrameNix.Common.Components.Gateway
{
    /// <summary>
    /// Login Info Data formerly expose on Login result data Info[];
    /// </summary>
    public class LoginInfo : ILoginInfo
    {
        /// <summary>
        /// Log level
        /// </summary>
        public string LogLevel { get; set; }

        /// <summary>
        /// User first Name
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// User last Name
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// User firm name
        /// </summary>
        public string FirmName { get; set; }

        /// <summary>
        /// User firm Id, ex: 188
        /// </summary>
        public int FirmId { get; set; }

        /// <summary>
        /// User login user Id, ex: 542
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// User email
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Login time out ex: 30
        /// </summary>
        public string LoginTimeout { get; set; }

        /// <summary>
        /// Special SoAuth token
        /// </summary>
        [JsonProperty(PropertyName = "AuthToken")]
        public string SoAuthToken { get; set; }

        /// <summary>
        /// Token to connect to SSO via websocket
        /// </summary>
        public string SsoToken { get; set; }

        /// <summary>
        /// Username used to login
        /// </summary>
        public string SsoUsername { get; set; }

        /// <summary>
        /// Unknown
        /// </summary>
        public int ChgPwd { get; set; }


        /// <summary>
        /// Version
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// The JSON name uses "Pages", so the property name can be changed without breaking
        /// deserialisation.
        /// </summary>
        [JsonProperty(PropertyName = "extended200PagesBB")]
        public bool Extended200PageBB { get; set; }

        /// <summary>
        /// Carries the firm level flag exactly as sent; this class applies no logic to it.
        /// </summary>
        public bool FirmRecordingFailureDisable { get; set; }

        /// <summary>
        /// Determines whether culture and feature survey are shown
        /// </summary>
        public bool ShowNPSSurvey { get; set; }
    }
}

using System;

using DalbeDex.Common.Models;

using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Pbx;
using DrameNix.Contracts;

using MineTra.Components.Gateway;
using C9Logging.Contracts;

namespace DalbeDex.Common.Components.Services.SipServices
{
    /// <summary>
    /// Sip config settings.
    /// </summary>
    public class SipConfigSettings : ISipConfigSettings
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;

        public SipConfigSettings(ILogService logService, IUserPreferenceCacheService userPreferenceCacheService,
            IUserInfoCacheService userInfoCacheService)
        {
            this._logService = logService;
            this._userPreferenceCacheService = userPreferenceCacheService;
            this._userInfoCacheService = userInfoCacheService;

            // Each new instance replaces the static Instance, so the most recently constructed
            // object is the one exposed.
            Instance = this;
        }

        public void Setup(IAesUtilities aesUtilities)
        {
            // The settings are logged before any parsing, so they are still recorded if a later
            // step throws.
            LogSipSettingInfo(_userPreferenceCacheService);
            // The password stored on the user info takes precedence over the one in the PBX
            // preferences. Only the chosen encrypted string is decrypted.
            var sipEncryptedPass = !string.IsNullOrEmpty(_userInfoCacheService.Value.SipEncryptedPassword)
                ? _userInfoCacheService.Value.SipEncryptedPassword
                : _userPreferenceCacheService.Pbx.EncryptedPassword;
            // This logs only whether the value is present, never the value itself. It is written
            // at the Error level.
            _logService.Error($"UserInfo.SipEncrypPass hasValue={!string.IsNullOrEmpty(_userInfoCacheService.Value.SipEncryptedPassword)}");

            AuthId = _userPreferenceCacheService.Pbx.AuthId;
            AuthPassword = aesUtilities.GetSipDecryptedPassword(sipEncryptedPass);
            // This turns an empty or null dial plan name into an empty string, so DialPlanName is
            // never null.
            DialPlanName = String.IsNullOrEmpty(_userPreferenceCacheService.Pbx.DialPlanInfo.dialPlanName)
                ? ""
                : _userPreferenceCacheService.Pbx.DialPlanInfo.dialPlanName;
            // A blank value defaults to 100. Any other value goes to Int32.Parse, which throws on
            // non-numeric text and applies no range check.
            RecordingVolume = string.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx.MicVolume)
                ? 100
                : Int32.Parse(_userPreferenceCacheService.Pbx.MicVolume);
            PlaybackVolume = string.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx.SpkVolume)
                ? 100
                : Int32.Parse(_userPreferenceCacheService.Pbx.SpkVolume);
            NoiseSuppression = _userPreferenceCacheService.Pbx.NoiseSuppression;
            Aec = _userPreferenceCacheService.Pbx.Aec;
            AECDelayMs = _userPreferenceCacheService.Pbx.AECDelayMs;
            Agc = _userPreferenceCacheService.Pbx.Agc;
            CodecProfile = _userPreferenceCacheService.Pbx.CodecProfile;
            OverridePlayingFile = _userPreferenceCacheService.Pbx.OverridePlayingFile;
            RegExpireSec = _userPreferenceCacheService.Pbx.RegExpireSec;

            // With no provider set, Setup returns here, so ProxyDomain, PbxProvider, Username,
            // KeepAliveTimeSip and SignalingTransport keep whatever values they had before, and
            // InstId and SipModel are never set.
            if (string.IsNullOrEmpty(_userPreferenceCacheService.Pbx.Provider))
            {
                return;
            }

            // The proxy is set only when both the domain and the port are non-blank. For example,
            // "proxy.example" and "5060" give "proxy.example:5060". If either is missing,
            // ProxyDomain keeps its earlier value.
            if (!String.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx.OutboundProxyDomain) && !string.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx.OutboundProxyPort))
            {
                ProxyDomain = _userPreferenceCacheService.Pbx.OutboundProxyDomain + ":" +
                              _userPreferenceCacheService.Pbx.OutboundProxyPort;
            }

            // Matching is case-insensitive and exact, so "TCP" selects TCP, while " tcp" or "tcps"
            // stays UDP. Each provider branch below decides whether to use this value or its own
            // default.
            SignallingTransportType defaultSignalingTransport = SignallingTransportType.Udp;
            var protocol = _userPreferenceCacheService.Pbx.Protocol;
            if (!string.IsNullOrEmpty(protocol))
            {
                if (protocol.ToLower().Equals("tcp"))
                {
                    defaultSignalingTransport = SignallingTransportType.Tcp;
                }
                else if (protocol.ToLower().Equals("tls"))
                {
                    defaultSignalingTransport = SignallingTransportType.Tls;
                }
            }

            // The empty provider case already returned above, so any unknown provider name ends up
            // in the Cisco branch.
            switch (_userPreferenceCacheService.Pbx.Provider?.ToLower())
            {
                case "onsip":
                    PbxProvider = PbxProviders.OnSip;
                    Username = _userPreferenceCacheService.Pbx.AuthUsername;
                    // Every provider branch sets the same 30 for KeepAliveTimeSip.
                    KeepAliveTimeSip = 30;
                    // OnSip defaults to TLS only when the protocol is blank or whitespace. A
                    // stored value such as "udp" or "xyz" gives UDP through
                    // defaultSignalingTransport.
                    SignalingTransport = string.IsNullOrWhiteSpace(protocol)
                        ? SignallingTransportType.Tls
                        : defaultSignalingTransport;
                    break;
                case "other":
                    PbxProvider = PbxProviders.Other;
                    Username = string.Empty;
                    KeepAliveTimeSip = 30;
                    SignalingTransport = defaultSignalingTransport;
                    break;
                default:
                    PbxProvider = PbxProviders.Cisco;
                    // Conference support is only set in the Cisco branch, and only when
                    // ConferenceType equals 1. The other branches leave the earlier value
                    // unchanged.
                    IsConferenceSupported = _userPreferenceCacheService.Pbx.ConferenceType == 1;
                    SipModel = "36253";
                    Username = string.Empty;
                    KeepAliveTimeSip = 30;
                    // The Cisco default uses TCP only when no protocol is stored. Any stored
                    // value, even one that is not "tcp" or "tls", falls back to the UDP default
                    // worked out above.
                    SignalingTransport = string.IsNullOrWhiteSpace(protocol)
                        ? SignallingTransportType.Tcp
                        : defaultSignalingTransport;
                    // The stored MAC address is appended to a fixed all-zero UUID prefix. For
                    // example, "001122334455" gives
                    // "<urn:uuid:00000000-0000-0000-0000-001122334455>". The value is not checked
                    // for length or format.
                    InstId = "<urn:uuid:00000000-0000-0000-0000-" +
                             _userPreferenceCacheService.Pbx.CiscoPhoneMacAddress + ">";
                    break;
            }
        }

        private void LogSipSettingInfo(IUserPreferenceCacheService userPreferenceCacheService)
        {
            // String.Join throws if Domains is null. Because this runs first in Setup, that would
            // stop the whole setup.
            _logService.Info($"C2C: Sip setting: ActiveCallsAvailable = {userPreferenceCacheService.Pbx.ActiveCallsAvailable}\r\n" +
                             $"ActiveCallsSortBy = {userPreferenceCacheService.Pbx.ActiveCallsSortBy}\r\n" +
                             $"AuthUsername = {userPreferenceCacheService.Pbx.AuthUsername}\r\n" +
                             $"Domains = {String.Join(",", userPreferenceCacheService.Pbx.Domains)}\r\n" +
                             $"DialPlanName = {userPreferenceCacheService.Pbx.DialPlanInfo.dialPlanName}\r\n" +
                             $"RecordingDeviceName = {userPreferenceCacheService.Pbx.RecordingDeviceName}\r\n" +
                             $"Protocol = {userPreferenceCacheService.Pbx.Protocol}\r\n" +
                             $"NoiseSuppression = {userPreferenceCacheService.Pbx.NoiseSuppression}\r\n" +
                             $"AECDelayMs = {userPreferenceCacheService.Pbx.AECDelayMs}\r\n" +
                             $"CiscoPhoneMacAddress = {userPreferenceCacheService.Pbx.CiscoPhoneMacAddress}\r\n" +
                             $"Provider = {userPreferenceCacheService.Pbx.Provider}\r\n");
        }

        #region ISipConfigSettings

        public PbxProviders PbxProvider { get; private set; }

        /// <summary>
        /// Gets a value indicating whether this instance of <see cref="SipConfigSettings"/> is conference supported.
        /// </summary>
        /// <value><c>true</c> if is conference supported; otherwise, <c>false</c>.</value>
        public bool IsConferenceSupported { get; private set; }

        /// <summary>
        /// Gets the domain.
        /// </summary>
        /// <value>The domain.</value>
        public String Domain { get; set; }

        /// <summary>
        /// Gets the username.
        /// </summary>
        /// <value>The username.</value>
        public String Username { get; private set; }


        /// <summary>
        /// Gets the auth id.
        /// </summary>
        /// <value>The auth id.</value>
        public String AuthId { get; private set; }

        /// <summary>
        /// Gets the auth password.
        /// </summary>
        /// <value>The auth password.</value>
        public String AuthPassword { get; private set; }


        /// <summary>
        /// Gets the playback volume.
        /// </summary>
        /// <value>The playback volume.</value>
        public int PlaybackVolume { get; private set; }

        /// <summary>
        /// Gets the recording volume.
        /// </summary>
        /// <value>The recording volume.</value>
        public int RecordingVolume { get; private set; }


        /// <summary>
        /// Gets the keep alive time sip.
        /// </summary>
        /// <value>The keep alive time sip.</value>
        public int KeepAliveTimeSip { get; private set; }

        /// <summary>
        /// Gets or sets the auto answer.
        /// </summary>
        /// <value>The auto answer.</value>
        public int AutoAnswer { get; set; }

        /// <summary>
        /// Gets or sets the call encryption setting.
        /// </summary>
        /// <value>The call encryption setting.</value>
        public int CallEncryptionEnabled { get; set; }

        /// <summary>
        /// Gets the signaling transport.
        /// </summary>
        /// <value>The signaling transport.</value>
        public SignallingTransportType SignalingTransport { get; private set; }


        public String ProxyDomain { get; private set; }

        /// <summary>
        /// Gets the Inst_id of this current phone
        /// </summary>
        /// <value>The Inst_id.</value>
        public String InstId { get; private set; }

        /// <summary>
        /// Gets the sip model of this current phone
        /// </summary>
        /// <value>The sip model.</value>
        public String SipModel { get; private set; }

        /// <summary>
        /// Gets the codec.
        /// </summary>
        /// <value>The codec.</value>
        public int CodecProfile { get; private set; }

        public int RegExpireSec { get; set; }

        /// <summary>
        /// Gets the log file path.
        /// </summary>
        /// <value>The log file path.</value>
        public String LogFilePath
        {
            get
            {
                // The path is built on each call from the current user's local application data
                // folder. Nothing here creates the folder.
                return System.IO.Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Dalmemex_Technologies\\QuabeVia\\Log");
            }
        }

        /// <summary>
        /// Gets the aec.
        /// </summary>
        /// <value>The aec.</value>
        public int Aec { get; private set; }

        /// <summary>
        /// Gets the agc.
        /// </summary>
        /// <value>The agc.</value>
        public int Agc { get; private set; }

        /// <summary>
        /// Gets the noies suppression.
        /// </summary>
        /// <value>The noies suppression.</value>
        public int NoiseSuppression { get; private set; }
        public int AECDelayMs { get; set; }

        public bool OverridePlayingFile { get; set; }
        public string DialPlanName { get; set; }

        #endregion

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static ISipConfigSettings Instance { get; private set; }
    }
}

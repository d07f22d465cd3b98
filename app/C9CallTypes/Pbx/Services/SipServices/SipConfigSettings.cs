/*
 * Holds the SIP account, audio and transport settings, filled by Setup from the cached user
 * preferences and user info. Setup picks and decrypts the auth password, copies the audio values
 * and applies defaults where values are missing. It stops early when no provider is configured;
 * otherwise it sets the proxy, transport, provider and provider-specific fields. The constructor
 * publishes the newest instance through the static Instance property, so code without injection
 * reads the same object. Setup must run before the account fields are read.
 */
using System;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using DrameNix.Common.Components.UserPreferences;
using C9CallTypes.Pbx.Services.ExtensionServices.Models;
using C9Logging.Contracts;
using MineTra.Components.Gateway;
using SignallingTransportType = DrameNix.Common.Pbx.SignallingTransportType;

namespace C9CallTypes.Pbx.Services.SipServices
{
    public class SipConfigSettings : ISipConfigSettings
    {
        private readonly ILogService _logService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;

        public SipConfigSettings(ILogService logService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IUserInfoCacheService userInfoCacheService)
        {
            _logService = logService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _userInfoCacheService = userInfoCacheService;
            // Each construction replaces the static reference, so Instance always points to the
            // most recently created settings object.
            Instance = this;
        }

        public C9CallTypes.Pbx.Contracts.Services.SipServices.PbxProviders PbxProvider { get; private set; }
        public bool IsConferenceSupported { get; private set; }
        public string Domain { get; set; }
        public string Username { get; private set; }
        public string AuthId { get; private set; }
        public string AuthPassword { get; private set; }
        public int PlaybackVolume { get; private set; }
        public int RecordingVolume { get; private set; }
        public int KeepAliveTimeSip { get; private set; }
        public int AutoAnswer { get; set; }
        public int CallEncryptionEnabled { get; set; }
        public SignallingTransportType SignalingTransport { get; private set; }
        public string ProxyDomain { get; private set; }
        public string InstId { get; private set; }
        public string SipModel { get; private set; }
        public int CodecProfile { get; private set; }
        public int RegExpireSec { get; set; }
        /// <summary>
        /// The path is rebuilt on every read under the current user's local application data
        /// folder.
        /// </summary>
        public string LogFilePath => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Dalmemex_Technologies\\QuabeVia\\Log");
        public int Aec { get; private set; }
        public int Agc { get; private set; }
        public int NoiseSuppression { get; private set; }
        public int AECDelayMs { get; set; }
        public bool OverridePlayingFile { get; set; }
        public string DialPlanName { get; set; }

        public void Setup(IAesUtilities aesUtilities)
        {
            LogSipSettingInfo(_userPreferenceCacheService);
            // The encrypted password from user info wins whenever it is non-empty; otherwise the
            // preference-cache password is used.
            var pwToUse = !string.IsNullOrEmpty(_userInfoCacheService.Value.SipEncryptedPassword) ? _userInfoCacheService.Value.SipEncryptedPassword: _userPreferenceCacheService.Pbx.EncryptedPassword;

            // Only records whether the user-info password is present, never its value.
            _logService.Error($"UserInfo.SipEncrypPass hasValue={!string.IsNullOrEmpty(_userInfoCacheService.Value.SipEncryptedPassword)}");
            AuthId = _userPreferenceCacheService.Pbx.AuthId;
            AuthPassword = SipPasswordExtension.GetSipDecryptedPassword(aesUtilities,pwToUse);
            DialPlanName = string.IsNullOrEmpty(_userPreferenceCacheService.Pbx.DialPlanInfo.dialPlanName) ? "" : _userPreferenceCacheService.Pbx.DialPlanInfo.dialPlanName;
            // A blank or whitespace volume string defaults to 100, and any other value goes
            // through int.Parse. For example, "80" gives 80, while a non-numeric string makes
            // int.Parse throw and stops Setup here.
            RecordingVolume = string.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx.MicVolume) ? 100 : int.Parse(_userPreferenceCacheService.Pbx.MicVolume);
            PlaybackVolume = string.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx.SpkVolume) ? 100 : int.Parse(_userPreferenceCacheService.Pbx.SpkVolume);
            NoiseSuppression = _userPreferenceCacheService.Pbx.NoiseSuppression;
            Aec = _userPreferenceCacheService.Pbx.Aec;
            AECDelayMs = _userPreferenceCacheService.Pbx.AECDelayMs;
            Agc = _userPreferenceCacheService.Pbx.Agc;
            CodecProfile = _userPreferenceCacheService.Pbx.CodecProfile;
            OverridePlayingFile = _userPreferenceCacheService.Pbx.OverridePlayingFile;
            RegExpireSec = _userPreferenceCacheService.Pbx.RegExpireSec;
            // With no provider configured, Setup ends here. PbxProvider, Username, transport,
            // proxy and the Cisco-only fields then keep whatever values they already had.
            if (string.IsNullOrEmpty(_userPreferenceCacheService.Pbx.Provider)) return;
            // The proxy is set only when both parts are present. For example, host "proxy" and
            // port "5060" give "proxy:5060", while a missing port leaves ProxyDomain unchanged.
            if (!string.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx.OutboundProxyDomain) &&
                !string.IsNullOrWhiteSpace(_userPreferenceCacheService.Pbx.OutboundProxyPort))
            {
                ProxyDomain = _userPreferenceCacheService.Pbx.OutboundProxyDomain + ":" + _userPreferenceCacheService.Pbx.OutboundProxyPort;
            }
            // UDP is the fallback, and the protocol text is matched case-insensitively. For
            // example, "TLS" selects TLS, while an unrecognized value such as "ws" stays UDP.
            var transportType = SignallingTransportType.SIP_TRANSPORT_UDP;
            var transport = _userPreferenceCacheService.Pbx.Protocol;
            if (!string.IsNullOrEmpty(transport))
            {
                switch (transport.ToLower())
                {
                    case "udp":
                        // ReSharper disable once RedundantAssignment
                        transportType = SignallingTransportType.SIP_TRANSPORT_UDP;
                        break;
                    case "tcp":
                        transportType = SignallingTransportType.SIP_TRANSPORT_TCP;
                        break;
                    case "tls":
                        transportType = SignallingTransportType.SIP_TRANSPORT_TLS;
                        break;

                }
            }
            // Any provider string other than onsip or other, in any letter case, falls to the
            // default branch and becomes NoPbxProvider.
            switch (_userPreferenceCacheService.Pbx.Provider?.ToLower())
            {
                case "onsip":
                    PbxProvider = PbxProviders.Onsip;
                    Username = _userPreferenceCacheService.Pbx.AuthUsername;
                    KeepAliveTimeSip = 30;
                    // When no protocol is given, this provider uses TLS instead of the UDP
                    // fallback.
                    SignalingTransport = string.IsNullOrWhiteSpace(transport) ? SignallingTransportType.SIP_TRANSPORT_TLS : transportType;
                    break;
                case "other":
                    PbxProvider = PbxProviders.Other;
                    Username = string.Empty;
                    KeepAliveTimeSip = 30;
                    // Any explicit protocol is used here; if none is given, this provider keeps
                    // the UDP fallback.
                    SignalingTransport = transportType;
                    break;
                default:
                    PbxProvider = PbxProviders.NoPbxProvider;
                    // The conference flag is set only in this branch. It is true only when
                    // ConferenceType is 1.
                    IsConferenceSupported = _userPreferenceCacheService.Pbx.ConferenceType == 1;

                    SipModel = "36253";
                    Username = string.Empty;
                    KeepAliveTimeSip = 30;
                    // When no protocol is given, this branch uses TCP instead of the UDP fallback.
                    SignalingTransport = string.IsNullOrWhiteSpace(transport) ? SignallingTransportType.SIP_TRANSPORT_TCP : transportType;

                    // The stored MAC address text is placed unchanged as the last group of a URN
                    // with an otherwise zero UUID.
                    InstId = "<urn:uuid:00000000-0000-0000-0000-" + _userPreferenceCacheService.Pbx.CiscoPhoneMacAddress + ">";
                    break;
            }
        }
        public static ISipConfigSettings Instance { get; private set; }

        /// <summary>
        /// Logs the raw preference values before Setup applies any defaults. No password field is
        /// included.
        /// </summary>
        private void LogSipSettingInfo(IUserPreferenceCacheService userPreferenceCacheService)
        {
            _logService.Info( $"C2C: Sip setting: ActiveCallsAvailable = {userPreferenceCacheService.Pbx.ActiveCallsAvailable}\r\n" +
                             $"ActiveCallsSortBy = {userPreferenceCacheService.Pbx.ActiveCallsSortBy}\r\n" +
                             $"AuthUsername = {userPreferenceCacheService.Pbx.AuthUsername}\r\n" +
                             $"Domains = {string.Join(",", userPreferenceCacheService.Pbx.Domains)}\r\n" +
                             $"DialPlanName = {userPreferenceCacheService.Pbx.DialPlanInfo.dialPlanName}\r\n" +
                             $"RecordingDeviceName = {userPreferenceCacheService.Pbx.RecordingDeviceName}\r\n" +
                             $"Protocol = {userPreferenceCacheService.Pbx.Protocol}\r\n" +
                             $"NoiseSuppression = {userPreferenceCacheService.Pbx.NoiseSuppression}\r\n" +
                             $"AECDelayMs = {userPreferenceCacheService.Pbx.AECDelayMs}\r\n" +
                             $"CiscoPhoneMacAddress = {userPreferenceCacheService.Pbx.CiscoPhoneMacAddress}\r\n" +
                             $"Provider = {userPreferenceCacheService.Pbx.Provider}\r\n");
        }
    }
}

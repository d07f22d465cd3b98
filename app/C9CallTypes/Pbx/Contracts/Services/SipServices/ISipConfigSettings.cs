// Stands in for the SIP configuration contract that SipConfigSettings implements.
using MineTra.Components.Gateway;
using SignallingTransportType = DrameNix.Common.Pbx.SignallingTransportType;

namespace C9CallTypes.Pbx.Contracts.Services.SipServices
{
    /// <summary>
    /// The SIP settings read from the user's PBX preferences.
    /// </summary>
    public interface ISipConfigSettings
    {
        /// <summary>
        /// Reads the settings; the AES utilities decrypt the stored password.
        /// </summary>
        void Setup(IAesUtilities aesUtilities);

        PbxProviders PbxProvider { get; }
        bool IsConferenceSupported { get; }
        string Domain { get; set; }
        string Username { get; }
        string AuthId { get; }
        string AuthPassword { get; }
        int PlaybackVolume { get; }
        int KeepAliveTimeSip { get; }
        int AutoAnswer { get; set; }
        int CallEncryptionEnabled { get; set; }
        SignallingTransportType SignalingTransport { get; }
        string ProxyDomain { get; }
        string InstId { get; }
        string SipModel { get; }
        int CodecProfile { get; }
        int RegExpireSec { get; set; }
        string LogFilePath { get; }
        int Aec { get; }
        int Agc { get; }
        int NoiseSuppression { get; }
        int AECDelayMs { get; set; }
        bool OverridePlayingFile { get; set; }
    }
}

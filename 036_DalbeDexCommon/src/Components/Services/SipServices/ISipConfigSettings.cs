/*
 * Exposes SIP and media configuration: provider and conference support, registration identity and
 * authentication values, transport, proxy, codec and keep-alive settings, volumes, and echo
 * cancellation, gain control and noise suppression levels. Only five settings are writable:
 * Domain, RegExpireSec, AECDelayMs, OverridePlayingFile and DialPlanName. Everything else is
 * read-only.
 */
using System.Diagnostics.CodeAnalysis;
using C9Media;
using DrameNix.Common.Pbx;

namespace DalbeDex.Common.Components.Services.SipServices
{
  /// <summary>
  /// Defines everything TwilightServer would send to Phone Gateway without the username and password
  /// </summary>
  public interface ISipConfigSettings
  {
    /// <summary>
    /// Setup receives the AES utilities through this interface.
    /// </summary>
    void Setup(MineTra.Components.Gateway.IAesUtilities aesUtilities);

    PbxProviders PbxProvider { get; }    
    bool IsConferenceSupported { get; }

    string Domain { get; set; }
    string Username { get; }
    string AuthId { get; }
    string AuthPassword { get; }
    int PlaybackVolume { get; }
    int RecordingVolume { get; }
    int KeepAliveTimeSip { get; }
    int AutoAnswer { get; }
    int CallEncryptionEnabled { get; }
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
    string DialPlanName { get; set; }
  }
}

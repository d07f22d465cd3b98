// Stands in for the SIP engine SDK's COM class CConfig: the engine settings the SIP processors set
// and read back. It only holds the values; nothing applies them.
namespace DrameNix.Common.Pbx
{
    public class CConfig
    {
        public LogLevelType LogLevel { get; set; }
        public string LogPath { get; set; }
        public string UserAgent { get; set; }
        public string LicenseUserId { get; set; }
        public string LicenseKey { get; set; }
        public string RegUser { get; set; }
        public string RegDomain { get; set; }
        public string RegAuthId { get; set; }
        public string RegPass { get; set; }
        public int RegExpire { get; set; }
        public string ProxyDomain { get; set; }
        public string ProxyUser { get; set; }
        public string ProxyPass { get; set; }
        public string InstId { get; set; }
        public string SipModel { get; set; }
        public SignallingTransportType SignallingTransport { get; set; }
        public bool TlsVerifyServerEnabled { get; set; }
        public int ListenPort { get; set; }
        public int RtpStartPort { get; set; }
        public int KeepAliveTimeSIP { get; set; }
        public int SubscriptionExpire { get; set; }
        public int CallInviteTimeout { get; set; }
        public int SamplesPerSecond { get; set; }
        public int AudioQosDscpVal { get; set; }
        public int AECDelayMs { get; set; }
        public int EchoCancelationEnabled { get; set; }
        public int NoiseReductionEnabled { get; set; }
        public int AutoGainControlEnabled { get; set; }
        public int ComfortNoiseOnMutedMicEnabled { get; set; }
        public int AutoAnswerEnabled { get; set; }
        public int EncryptedCallEnabled { get; set; }
        public int DialToneEnabled { get; set; }
        public int VideoCallEnabled { get; set; }
        public int DmpCreateEnabled { get; set; }
        public bool IntenalVolumeImplEnabled { get; set; }
        public bool OverridePlayingFileEnabled { get; set; }
        public bool networkDisconnected { get; set; }

        public void SetCodecOrder(string codecs, int reserved) { }

        public void SetRegisterBody(string body, string contentType) { }
    }
}

/*
 * Wraps a softphone engine behind a SIP processor so the rest of the application can register an
 * extension, place, answer, hold, transfer and hang up calls, and route audio per device.
 * Registration flows from RegisterExtension(extension, domain) through
 * RegisterExtension(extension, username, domain) into Init, which copies SipConfigSettings and
 * user preferences into the engine config and subscribes to engine events once. Engine callbacks
 * (Phone_On...) look up call details through SipExtractor and are turned into this class's events
 * by the Raise/On methods. A single ringback timer and the mapping from AudioDeviceTarget to mixer
 * id are shared by all lines.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Pbx;
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using DalbeDex.Common.Components.CallManager;
using DalbeDex.Common.Models;
using C9Logging.Contracts;
using Timer = System.Timers.Timer;

namespace DalbeDex.Common.Components.Services.SipServices.Standard
{
    /// <summary>
    /// Design by Contract. avoids contract duplications
    /// </summary>
    public class AbToPhoneStandardProcessor : IStandardSipProcessor, IAbtoPhoneCallback, IDisposable
    {
        /// <summary>
        /// Copied into the engine config by Init on every registration.
        /// </summary>
        private const string LicenseUserId = "{YOUR_LICENSE_USER_ID}";
        private const string LicenseKey = "{YOUR_LICENSE_KEY}";
        /// <summary>
        /// Engine wrapper injected by the caller; Init configures it through its Config, while
        /// call-control methods go through its Instance via AtpInstance.
        /// </summary>
        protected readonly ICAbtoPhoneClass AbtoPhoneClass;
        /// <summary>
        /// Turns line and connection ids from engine callbacks into SipCallInfo and registration
        /// details; built over the same wrapper in the constructor.
        /// </summary>
        protected readonly SipMessageExtractor SipExtractor;
        protected readonly ISipConfigSettings SipConfigSettings;
        protected readonly ILogService _logService;
        private const string BusyToneFile = "busy-signal.wav";
        private readonly IAssemblyService _assemblyService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly INetworkConnectivityService _networkConnectivityService;
        private readonly IAudioDeviceManager _deviceManager;
        private readonly ICallStore _callStore;
        /// <summary>
        /// Set by the first Init so event handlers are attached only once; later Init calls only
        /// re-apply config.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Guards Dispose(bool) so handlers are detached at most once.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// One timer shared by all lines, created with 6000; its DataString holds the single line
        /// whose ringback is being replayed, so only one line at a time can have a repeating
        /// ringback.
        /// </summary>
        private readonly DataTimer _ringbackToneTimer = new DataTimer(6000);

        /// <summary>
        /// Value reported by every registration event, whatever extension the engine itself
        /// returns.
        /// </summary>
        public string PrimaryExtension { get; set; }
        public event Action<string> ExtensionRegistered;

        public event Action<string> ExtensionRegistrationFailed;

        public event Action<string> ExtensionUnRegistered;

        public event Action<SipCallInfo> IncomingCall;

        public event Action<SipCallInfo> CallEstablished;

        public event Action<string, int> OutgoingFailed;

        public event Action<string, string, string> CallCleared;

        public event Action<SipCallInfo> OutgoingTrying;

        public event Action<SipCallInfo> TransferFailed;

        public event Action<SipCallInfo> OnCallHeld;

        /// <summary>
        /// Only stores dependencies; nothing is sent to the engine until RegisterExtension runs
        /// Init.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public AbToPhoneStandardProcessor(ILogService logService, ICAbtoPhoneClass abtoPhoneClass, ISipConfigSettings sipConfigSettings, IAssemblyService assemblyService, IUserPreferenceCacheService userPreferenceCacheService, INetworkConnectivityService networkConnectivityService, IAudioDeviceManager deviceManager, ICallStore callStore)
        {
            _logService = logService;
            SipConfigSettings = sipConfigSettings;
            _assemblyService = assemblyService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _networkConnectivityService = networkConnectivityService;
            _deviceManager = deviceManager;
            _callStore = callStore;

            //Use instance as by default the single instance is used
            AbtoPhoneClass = abtoPhoneClass;
            // Both the extractor and AbtoPhoneClass see the same injected wrapper, so call lookups
            // in the event handlers match the calls started here.
            SipExtractor = new SipMessageExtractor(abtoPhoneClass);
        }
        /// <summary>
        /// Builds the registrar URI by provider, records the domain and echo delay in
        /// SipConfigSettings, then runs Init with it.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void RegisterExtension(string extension, string username, string domain)
        {
            // Stored before Init so that any registration callback arriving afterwards reports
            // this extension.
            PrimaryExtension = extension;
            var provider = SipConfigSettings.PbxProvider;
            // Providers not handled by the switch leave the URI empty, which Init passes on as
            // RegDomain.
            var uri = string.Empty;
            switch (provider)
            {
                // For these two providers the PBX port from preferences is appended: domain D with
                // port 5060 gives D:5060.
                case PbxProviders.Cisco:
                    uri = domain + ":" + _userPreferenceCacheService.Pbx.Port;
                    break; //Only with Port
                case PbxProviders.Other:
                    uri = domain + ":" + _userPreferenceCacheService.Pbx.Port;
                    break;
                case PbxProviders.OnSip:
                    // A null domain becomes an empty string rather than null, and no port is
                    // added.
                    uri = domain ?? ""; //Not specified
                    break;
            }
            // The bare domain, without port, is what GetDestination appends to dialed numbers.
            SipConfigSettings.Domain = domain;
            // Copied here so that Init, which reads only SipConfigSettings, applies the preference
            // value.
            SipConfigSettings.AECDelayMs = _userPreferenceCacheService.Pbx.AECDelayMs;
            Init(username, uri);
        }

        /// <summary>
        /// Call-control methods below reach the engine through this property and most of them
        /// return early or skip the call when it is null.
        /// </summary>
        public CAbtoPhoneClass AtpInstance => AbtoPhoneClass.Instance;

        /// <summary>
        /// Writes the complete engine configuration on every call; the first call also attaches
        /// handlers and starts the engine, later calls just re-apply the config.
        /// </summary>
        [ExcludeFromCodeCoverage]
        [HandleProcessCorruptedStateExceptions]
        private void Init(string username, string domain)
        {            
            int rtpStartPort;
            // A missing or non-numeric RtpStartPort setting falls back to 16384; for example "abc"
            // fails TryParse, which sets the out value to 0, and the ternary then picks 16384.
            rtpStartPort = int.TryParse(ConfigurationManager.AppSettings.Get("RtpStartPort"), out rtpStartPort) ? rtpStartPort : 16384;//5000, 19999

            AbtoPhoneClass.Config.LogLevel = LogLevelType.LOG_LEVEL_DETAIL;
            // The user agent ends with the assembly version from IAssemblyService.
            AbtoPhoneClass.Config.UserAgent = "DORBEDEX-C2C-"+_assemblyService.GetAssemblyVersion();
            AbtoPhoneClass.Config.ComfortNoiseOnMutedMicEnabled = 0;
            AbtoPhoneClass.Config.AECDelayMs = SipConfigSettings.AECDelayMs;
            AbtoPhoneClass.Config.SamplesPerSecond = 16000;
            AbtoPhoneClass.Config.AudioQosDscpVal = 46;//(Medium=46, Low=44)

            // CodecProfile picks the codec priority order; the profiles differ in which codec
            // comes first and whether G.729A and G.722 are offered at all (profiles 3 to 5 drop
            // G.729A, profile 5 also drops G.722). Any value outside 0 to 5 leaves the engine's
            // codec order untouched.
            switch (SipConfigSettings.CodecProfile)
            {
                // VoIP Codec Set
                case 0:
                    AbtoPhoneClass.Config.SetCodecOrder("G.729A|G.711 a-law|G.711 mu-law|G.722|G.726 (1600, 2400, 3200, 4000)|iLBC (30ms, 20ms) RFC3951|RFC4733 DTMF tones|Speex NB (5950, 8000, 15000, 24600)|Speex WB(9800, 5750, 20, 600bps, 42200)|Speex UWB(11600, 7550, 22400, 44000)|L16_MONO (8000, 11025, 16000, 22050, 24000, 32000, 44100, 48000)", 0);
                    break;
                // High-Density
                case 1:
                    AbtoPhoneClass.Config.SetCodecOrder("G.711 mu-law|G.711 a-law|G.729A|G.722|G.726 (1600, 2400, 3200, 4000)|iLBC (30ms, 20ms) RFC3951|RFC4733 DTMF tones|Speex NB (5950, 8000, 15000, 24600)|Speex WB(9800, 5750, 20, 600bps, 42200)|Speex UWB(11600, 7550, 22400, 44000)|L16_MONO (8000, 11025, 16000, 22050, 24000, 32000, 44100, 48000)", 0);
                    break;
                // Enhanced WAN
                case 2:
                    AbtoPhoneClass.Config.SetCodecOrder("G.722|G.711 mu-law|G.711 a-law|G.729A|G.726 (1600, 2400, 3200, 4000)|iLBC (30ms, 20ms) RFC3951|RFC4733 DTMF tones|Speex NB (5950, 8000, 15000, 24600)|Speex WB(9800, 5750, 20, 600bps, 42200)|Speex UWB(11600, 7550, 22400, 44000)|L16_MONO (8000, 11025, 16000, 22050, 24000, 32000, 44100, 48000)", 0);
                    break;
                // Enhanced LAN
                case 3:
                    AbtoPhoneClass.Config.SetCodecOrder("G.722|G.711 mu-law|G.711 a-law|G.726 (1600, 2400, 3200, 4000)|iLBC (30ms, 20ms) RFC3951|RFC4733 DTMF tones|Speex NB (5950, 8000, 15000, 24600)|Speex WB(9800, 5750, 20, 600bps, 42200)|Speex UWB(11600, 7550, 22400, 44000)|L16_MONO (8000, 11025, 16000, 22050, 24000, 32000, 44100, 48000)", 0); 
                    break;
                // Har6-Density Set
                case 4:
                    AbtoPhoneClass.Config.SetCodecOrder("G.711 mu-law|G.711 a-law|G.722|G.726 (1600, 2400, 3200, 4000)|iLBC (30ms, 20ms) RFC3951|RFC4733 DTMF tones|Speex NB (5950, 8000, 15000, 24600)|Speex WB(9800, 5750, 20, 600bps, 42200)|Speex UWB(11600, 7550, 22400, 44000)|L16_MONO (8000, 11025, 16000, 22050, 24000, 32000, 44100, 48000)", 0); 
                    break;
                // Ultra High-Density
                case 5:
                    AbtoPhoneClass.Config.SetCodecOrder("G.711 mu-law|G.711 a-law|G.726 (1600, 2400, 3200, 4000)|iLBC (30ms, 20ms) RFC3951|RFC4733 DTMF tones|Speex NB (5950, 8000, 15000, 24600)|Speex WB(9800, 5750, 20, 600bps, 42200)|Speex UWB(11600, 7550, 22400, 44000)|L16_MONO (8000, 11025, 16000, 22050, 24000, 32000, 44100, 48000)", 0); 
                    break;
            }

            // Credentials are written on every Init, before the config is applied.
            AbtoPhoneClass.Config.LicenseUserId = LicenseUserId;
            AbtoPhoneClass.Config.LicenseKey = LicenseKey;

            // Registration expiry comes from settings.
            AbtoPhoneClass.Config.RegExpire = SipConfigSettings.RegExpireSec;
            AbtoPhoneClass.Config.SubscriptionExpire = 30000;
            AbtoPhoneClass.Config.CallInviteTimeout = 300;
            AbtoPhoneClass.Config.RtpStartPort = rtpStartPort;//5000, 19999
            // The same username is used for registration and, below, for the proxy.
            AbtoPhoneClass.Config.RegUser = username;
            AbtoPhoneClass.Config.IntenalVolumeImplEnabled = true;
            AbtoPhoneClass.Config.VideoCallEnabled = 0; //Fails to make calls when enabled
            AbtoPhoneClass.Config.DmpCreateEnabled = 0; //Xlite recomende
            AbtoPhoneClass.Config.DialToneEnabled = 1;
            AbtoPhoneClass.Config.LogPath = SipConfigSettings.LogFilePath;
            // The URI built by RegisterExtension, possibly with a port; Phone_OnRegistered later
            // strips the port from it to match incoming registration reports.
            AbtoPhoneClass.Config.RegDomain = domain;
            AbtoPhoneClass.Config.RegAuthId = SipConfigSettings.AuthId;
            AbtoPhoneClass.Config.RegPass = SipConfigSettings.AuthPassword;
            AbtoPhoneClass.Config.KeepAliveTimeSIP = SipConfigSettings.KeepAliveTimeSip;
            AbtoPhoneClass.Config.AutoAnswerEnabled = SipConfigSettings.AutoAnswer;
            AbtoPhoneClass.Config.OverridePlayingFileEnabled = SipConfigSettings.OverridePlayingFile;
            AbtoPhoneClass.Config.EncryptedCallEnabled = SipConfigSettings.CallEncryptionEnabled;
            AbtoPhoneClass.Config.SignallingTransport = SipConfigSettings.SignalingTransport; //1 = UDP, 2 = TCP, 3 = TLS
            AbtoPhoneClass.Config.ProxyDomain = SipConfigSettings.ProxyDomain;
            AbtoPhoneClass.Config.ProxyUser = username;
            // The proxy reuses the registration password.
            AbtoPhoneClass.Config.ProxyPass = SipConfigSettings.AuthPassword;
            AbtoPhoneClass.Config.TlsVerifyServerEnabled = true;

            AbtoPhoneClass.PlaybackVolume = SipConfigSettings.PlaybackVolume;
            // applyConfig is false because Init applies the whole config itself further down, so
            // this only writes the three audio flags.
            UpdateAudioSettings(SipConfigSettings.Aec, SipConfigSettings.NoiseSuppression, SipConfigSettings.Agc, false);

            // On a repeated Init the new settings are applied and the method returns before
            // re-subscribing, so each engine event reaches one handler.
            if (_isInitialized)
            {
                AbtoPhoneClass.ApplyConfig();
                return;
            }
            _isInitialized = true;

            // Subscribed before ApplyConfigSync and Initialize so no registration or call callback
            // raised during start-up is missed.
            AbtoPhoneClass.OnRegistered += Phone_OnRegistered;
            AbtoPhoneClass.OnUnRegistered += Phone_OnUnRegistered;
            AbtoPhoneClass.OnHoldCall2 += Phone_OnHoldCall;
            AbtoPhoneClass.OnIncomingCall2 += Phone_OnIncomingCall2;
            AbtoPhoneClass.OnEstablishedCall += Phone_OnEstablishedCall;
            AbtoPhoneClass.OnClearedConnection2 += Phone_OnClearedConnection;
            AbtoPhoneClass.OnRemoteAlerting2 += Phone_OnRemoteAlerting;
            
            AbtoPhoneClass.ApplyConfigSync();
            // The wrapper's own Initialized flag is set before Initialize, so the engine is
            // started only once per wrapper.
            if (!AbtoPhoneClass.Initialized)
            {
                AbtoPhoneClass.Initialized = true;
                AbtoPhoneClass.Initialize();
            }
        }
        /// <summary>
        /// Entry point used by callers: picks a random SIP listen port, chooses the username and
        /// delegates to the three-argument overload.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public virtual void RegisterExtension(string extension, string domain)
        {
            // Sometimes the 5060 port is still being used by another application.
            // That will cause (ErrorCode=0X800036B2) so we will change the sip port to (Random between 10000 - 12000).            
            int listenPort = new Random(DateTime.Now.Millisecond).Next(10000, 12000);
            // Random.Next(10000, 12000) excludes the upper bound, so the port lies in 10000 to
            // 11999; the seed is the current millisecond, 0 to 999.
            AtpInstance.Config.ListenPort = listenPort;
            AtpInstance.Config.RegExpire = 360;

            // The configured Username, when non-empty, replaces the extension as the registration
            // user; otherwise the extension itself is used.
            string username = extension;
            if (!string.IsNullOrEmpty(SipConfigSettings.Username))
                username = SipConfigSettings.Username;
            RegisterExtension(extension, username, domain);
        }

        /// <summary>
        /// Stops recording on every mixer whose device is in use, then asks the engine to
        /// deregister by setting the registration expiry to 0 and re-applying the config.
        /// </summary>
        public virtual void UnregisterExtension(string extension)
        {
            if (_deviceManager.Microphone?.IsUsed ?? false)
            {
                AtpInstance.StopRecording_Mixer(GetMixerId(AudioDeviceTarget.Microphone));
            }
            if (_deviceManager.LeftHandset?.IsUsed ?? false)
            {
                AtpInstance.StopRecording_Mixer(GetMixerId(AudioDeviceTarget.Handset1));
            }
            if (_deviceManager.RightHandset?.IsUsed ?? false)
            {
                AtpInstance.StopRecording_Mixer(GetMixerId(AudioDeviceTarget.Handset2));
            }
            AtpInstance.Config.RegExpire = 0;
            // Tells the engine whether the network is currently down, read at the moment of
            // deregistration.
            AtpInstance.Config.networkDisconnected = !_networkConnectivityService.IsNetworkAvailable();
            AtpInstance.ApplyConfig();
        }

        /// <summary>
        /// Builds the SIP target as number@domain; "1001" becomes 1001 followed by @ and
        /// SipConfigSettings.Domain, with no port.
        /// </summary>
        protected string GetDestination(string connectTo)
        {
            return connectTo + "@"+ SipConfigSettings.Domain;
        }

        /// <summary>
        /// Starts an outgoing call on the mixer of the chosen device and returns the engine's
        /// result, or 0 when there is no engine instance.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public virtual int ConnectToLine(string fromExtension, string toExtension, string displayName, AudioDeviceTarget audioDevice)
        {
            var result = 0;
            if (AtpInstance == null) return result;
            // The fromExtension argument is replaced by the configured Username whatever the
            // caller passed.
            fromExtension = SipConfigSettings.Username;            
            var mixerId = GetMixerId(audioDevice);
            // Matches display names made only of 1 to 22 digits; "5551234" matches, "Front Desk"
            // or a 23-digit string does not, and a null displayName makes IsMatch throw.
            var onlyNumbersRegex = new Regex(@"^[0-9]{1,22}$", RegexOptions.Singleline | RegexOptions.Compiled);
            if (onlyNumbersRegex.IsMatch(displayName))
            {
                // Digit-only names are passed to StartCallEx_Mixer as the second argument; other
                // names fall through to StartCall3_Mixer, which gets the username instead.
                result = AtpInstance.StartCallEx_Mixer(GetDestination(toExtension), displayName, mixerId);
                // Previous device is None, so the mixer is set unless the target device is also
                // None.
                SetConnectionMixer(result, AudioDeviceTarget.None, audioDevice);

            }
            else
            {                
                result = AtpInstance.StartCall3_Mixer(GetDestination( toExtension), fromExtension, mixerId);
                SetConnectionMixer(result, AudioDeviceTarget.None, audioDevice);
            }
            return result;
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual int DivertExtension(string fromExtension, string toExtension)
        {           
            return 0;
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void SwitchToLine(int line)
        {
            AtpInstance?.SetCurrentLine(line);

        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void SetCurrentLine(string extension, int line)
        {
            AtpInstance?.SetCurrentLine(line);
        }


        [HandleProcessCorruptedStateExceptions]
        public virtual void HoldRetrieveCurrentCall(string extension)
        {
            AtpInstance?.HoldRetrieveCurrentCall();
        }

        /// <summary>
        /// No null check on AtpInstance here, unlike most call-control methods; the default device
        /// None maps to mixer -1.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public virtual void AcceptIncomingCall(int line, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {            
            var mixerId = GetMixerId(audioDevice);
            AtpInstance.AnswerCallLine(line, mixerId);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void HoldCall(int line)
        {
            AtpInstance?.HoldRetrieveCall(line);
        }

        /// <summary>
        /// Moves the connection to the new device's mixer before the hold toggle, then makes the
        /// line current so later line-based calls act on it.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public virtual void ResumeCall(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            if (AtpInstance == null) return;
            SetConnectionMixer(conn, preAudioDevice, audioDevice);
            // The same HoldRetrieveCall used by HoldCall, so this toggles the line's hold state.
            AtpInstance.HoldRetrieveCall(line);
            AtpInstance.SetCurrentLine(line);
        }

        /// <summary>
        /// Hangs up the whole line and stops any ringback on it.
        /// </summary>
        public virtual void HangUpCall(int line)
        {
            if (AtpInstance == null) return;
            AtpInstance.HangUpCallLine(line);
            StopPlayBackLine(line);
        }

        /// <summary>
        /// Hangs up one connection, then stops ringback on the given line.
        /// </summary>
        public virtual void HangUpCall(int line, int conn)
        {
            if (AtpInstance == null) return;
            AtpInstance.HangUp(conn);
            StopPlayBackLine(line);
        }

        /// <summary>
        /// Sends each character of the tone string in turn and sleeps 300 ms after each; "123"
        /// blocks the calling thread for about 900 ms.
        /// </summary>
        public virtual void SendTone(int line, int connectionId, string tone)
        {
            if (AtpInstance == null) return;
            foreach (var character in tone)
            {
                AtpInstance.SendToneExLine(line, connectionId, character, 200, 1, 1, 0);
                Thread.Sleep(300);
            }
        }

        public virtual void StopTone(int line)
        {
            AtpInstance?.StopToneLine(line);
        }

        public virtual void StopPlayTone(int line)
        {            
            AtpInstance?.StopPlaybackLine(line);
        }

        /// <summary>
        /// Stereo or mono recording is chosen from the general preferences; filePath is passed by
        /// ref to the engine.
        /// </summary>
        public virtual void StartRecording(AudioDeviceTarget deviceTarget, ref string filePath)
        {
            var mixerId = GetMixerId(deviceTarget);
            if (_userPreferenceCacheService.General.VoiceRecordingStereo)
            {
                AtpInstance?.StartRecordingStereo_Mixer(ref filePath, mixerId);
                return;
            }
            AtpInstance?.StartRecording_Mixer(ref filePath, mixerId);
        }

        public virtual void StopRecording(AudioDeviceTarget deviceTarget)
        {
            int mixerId = GetMixerId(deviceTarget);
            AtpInstance?.StopRecording_Mixer(mixerId);
        }

        /// <summary>
        /// Mutes by setting the record volume of the device's mixer to 0, unmutes by setting it to
        /// 100.
        /// </summary>
        public virtual void SetMute(bool on, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            var volume = (on) ? 0 : 100;
            var mixId = GetMixerId(audioDevice);
            // Mixer 1 maps to RecordVolume2 and mixer 2 to RecordVolume3; Microphone (0) and None
            // (-1) both use RecordVolume, so Handset2 gives mixer 2 and changes RecordVolume3.
            switch (mixId)
            {
                case 1: AtpInstance.RecordVolume2 = volume; break;
                case 2: AtpInstance.RecordVolume3 = volume; break;
                default: AtpInstance.RecordVolume = volume; break;
            }           
        }

        /// <summary>
        /// Same hold toggle as HoldCall; separate entry points for transfer and conference.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public virtual void HoldTransfer(int line)
        {
            AtpInstance?.HoldRetrieveCall(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void HoldConference(int line)
        {
            AtpInstance?.HoldRetrieveCall(line);
        }

        /// <summary>
        /// Same steps as ResumeCall: re-mix the connection, toggle hold, make the line current.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public virtual void ResumeTransfer(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            if (AtpInstance == null) return;
            SetConnectionMixer(conn, preAudioDevice, audioDevice);
            AtpInstance.HoldRetrieveCall(line);
            AtpInstance.SetCurrentLine(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void ResumeConference(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            if (AtpInstance == null) return;
            SetConnectionMixer(conn, preAudioDevice, audioDevice);
            AtpInstance.HoldRetrieveCall(line);
            AtpInstance.SetCurrentLine(line);
        }
        
        /// <summary>
        /// Moves a connection to the mixer of deviceTarget; when the device has not changed nothing
        /// is sent to the engine.
        /// </summary>
        public void SetConnectionMixer(int conn, AudioDeviceTarget previousDeviceTarget, AudioDeviceTarget deviceTarget)
        {
            if (AtpInstance == null) return;
            if (previousDeviceTarget == deviceTarget) return;
            var mixerId = GetMixerId(deviceTarget);
            AtpInstance.SetConnectionMixer(conn, mixerId, false);
        }

        /// <summary>
        /// Hangs up the engine's last call and returns to the given line; fromExtension is not used
        /// by this implementation.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public virtual void AttendTransferCallCancel(string fromExtension, int line)
        {
            if (AtpInstance == null) return;
            AtpInstance.HangUpLastCall();
            AtpInstance.SetCurrentLine(line);
        }

       
        [HandleProcessCorruptedStateExceptions]
        public virtual void AttendTransferCall(int fromLine, int toLine)
        {
            AtpInstance?.AttendedTransferCallLine(fromLine, toLine);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void BlindTransferCall(int fromLine, string toNumber)
        {
            // The target number is turned into number@domain before the blind transfer.
            AtpInstance?.TransferCallLine(fromLine, GetDestination(toNumber));
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void ConferenceCall(int lineId, int connectionId)
        {
            // Joins a connection to a line for conferencing by moving it there.
            AtpInstance?.MoveConnectionToLine(lineId, connectionId);
        }

        #region Process Events

        /// <summary>
        /// Remote ringing for an outgoing call; drops the event when the extractor has no matching
        /// call, otherwise makes the line current and raises OutgoingTrying.
        /// </summary>
        internal virtual void Phone_OnRemoteAlerting(int ConnectionId, int LineId, int responseCode, string reasonMsg)
        {
            var establishedInfo = SipExtractor.GetCallMessageByLineAndConnection(LineId, ConnectionId);
            if (establishedInfo == null) return;
            OnOutgoingTrying(establishedInfo);
        }

        /// <summary>
        /// Raises IncomingCall only when the extractor can describe the call; otherwise the engine
        /// event is ignored.
        /// </summary>
        internal virtual void Phone_OnIncomingCall2(string addrfrom, string addrto, int connectionid, int lineid)
        {
            var callMessage = SipExtractor?.GetCallMessageByLineAndConnection(lineid, connectionid);
            if (callMessage == null) return;
            RaiseIncomingCall(callMessage);
        }

        /// <summary>
        /// Ringback is stopped before the lookup, so it stops even when no call details are found
        /// and no event is raised.
        /// </summary>
        internal virtual void Phone_OnClearedConnection(int connectionid, int lineid, int status)
        {
            StopPlayBackLine(lineid);
            var callInfo = SipExtractor?.GetCallMessageByLineAndConnection(lineid, connectionid);
            // Logged before the null check, so a connection without details still leaves a log
            // line with empty fields.
            _logService.Info($"ucID={callInfo?.CallId}, extension={callInfo?.FromNumber}, toNumber={callInfo?.ToExtension}, StatusCode={status}, Reason={callInfo?.Reason}"); 
            if (callInfo == null) return;
            RaiseClearedConnection(callInfo, status, lineid);
        }

        /// <summary>
        /// Reports PrimaryExtension rather than anything from the engine message.
        /// </summary>
        internal virtual void Phone_OnUnRegistered(string msg)
        {
            RaiseExtensionUnregistered(PrimaryExtension);
        }

        /// <summary>
        /// Looks up the call by connection id only and raises OnCallHeld; isPutOnHold and isRemote
        /// are not passed on.
        /// </summary>
        internal virtual void Phone_OnHoldCall(int lineId, int connectionId, bool isPutOnHold, bool isRemote)
        {            
            var establishedInfo = SipExtractor.GetCallEstablishedInfoByConn(connectionId);
            if (establishedInfo == null) return;
            RaiseHoldCall(establishedInfo);
        }

        /// <summary>
        /// Turns engine registration messages into ExtensionRegistered or
        /// ExtensionRegistrationFailed, ignoring removal messages and reports for other domains.
        /// </summary>
        internal virtual void Phone_OnRegistered(string msg)
        {
            if (msg.Contains("Registration removed"))
            {
                return;
            }
            
            var registrationInfo = SipExtractor.GetRegistrationInfo();
            // Both domains are compared without their port and case-insensitively; configured
            // D:5060 matches a report for d, while a report for another host is ignored.
            var rdomain = AbtoPhoneClass.Config.RegDomain.Split(':')[0];
            var uri = registrationInfo.Domain.Split(':');
            var domain = uri[0];
            if (string.Compare(rdomain, domain, StringComparison.OrdinalIgnoreCase) != 0)
                return;

            // Any message without "Registration failure" counts as success and raises
            // ExtensionRegistered with PrimaryExtension.
            if (!msg.Contains("Registration failure"))
            {                
                _logService.Info("Registration Succeeded, Extension=" + registrationInfo.Extension + ", Domain=" + registrationInfo.Domain);
                RaiseExtensionRegistered(PrimaryExtension);
                return;
            }
            
            // Failure details, including the warning header and raw SIP message, are logged before
            // the failure event is raised with PrimaryExtension.
            _logService.Error("Registration Failed, StackMessage=" + msg + ", WarningHeaderValue=" + registrationInfo.WarningInfo + ", Extension=" + registrationInfo.Extension + ", Domain=" + registrationInfo.Domain + ", RawSipMessage=" + registrationInfo.RawSipMessage);
            if (string.Equals(msg, "Registration failure: 503 Transport failure: no transports left to try"))
                ExtensionRegistrationFailed?.Invoke(PrimaryExtension);
            else
                ExtensionRegistrationFailed?.Invoke(PrimaryExtension);
        }

        /// <summary>
        /// The call is answered, so ringback is stopped before the lookup; CallEstablished is
        /// raised only when details are found.
        /// </summary>
        internal virtual void Phone_OnEstablishedCall(string msg, int connectionId, int lineid)
        {
            StopPlayBackLine(lineid);
            var establishedInfo = SipExtractor.GetCallEstablishedInfoByConn(connectionId);
            if (establishedInfo == null)
            {
                return;
            }
            RaiseCallEstablished(establishedInfo);
        }
        
        internal virtual void RaiseCallEstablished(SipCallInfo sipCallInfo)
        {
            CallEstablished?.Invoke(sipCallInfo);
        }

        internal virtual void RaiseHoldCall(SipCallInfo message)
        {
            OnCallHeld?.Invoke(message);
        }

        internal virtual void RaiseIncomingCall(SipCallInfo sipCallInfo)
        {
            IncomingCall?.Invoke(sipCallInfo);
        }

        internal virtual void RaiseTransferFailed(SipCallInfo message)
        {
            TransferFailed?.Invoke(message);
        }

        /// <summary>
        /// Chooses which events follow a cleared connection from the final status; a Reason of "47"
        /// forces status 47 whatever the engine reported.
        /// </summary>
        internal virtual void RaiseClearedConnection(SipCallInfo callInfo, int status, int lineId)
        {
            if (callInfo != null && callInfo.Reason.Equals("47"))
                status = 47;

            switch (status)
            {
                // Listed SIP failure codes raise OutgoingFailed, which stops ringback, then play
                // the busy tone on the call's line through its device's mixer when the call store
                // knows the call; CallCleared is not raised. For example 486 gives
                // OutgoingFailed(callId, 486) plus the tone.
                case 400:
                case 402:
                case 403:
                case 404:
                case 405:
                case 406:
                case 409:
                case 410:
                case 411:
                case 413:
                case 414:
                case 415:
                case 420:
                case 480:
                case 481:
                case 482:
                case 483:
                case 484:
                case 486:
                case 501:
                case 502:
                case 503:
                case 504:
                case 505:
                case 513:
                case 580:
                case 600:
                case 603:
                case 604:
                case 606:
                    OnOutgoingFailed(callInfo.CallId, status);
                    var callModel = _callStore.GetCallModelFromCallId(callInfo.CallId);
                    if (callModel != null)
                    {
                        AbtoPhoneClass.PlayFileLineEx(BusyToneFile, callInfo.Line, GetMixerId(callModel.DeviceTarget));
                    }
                    break;
                // Status 47 raises both OutgoingFailed and CallCleared, with no busy tone.
                case 47:
                    OnOutgoingFailed(callInfo.CallId, status);
                    CallCleared?.Invoke(callInfo?.CallId, callInfo?.RemoteTag, callInfo?.LocalTag);
                    break;
                case 500:
                    // For 500 the line's Allow-Events header decides: empty or any other value is
                    // handled like the failure codes with busy tone, exactly "presence" raises
                    // OutgoingFailed without tone, and "presence, kpml" raises nothing.
                    var allowEvents = AbtoPhoneClass.GetSIPHeaderValueLine("Allow-Events", lineId).Trim();
                    if(string.IsNullOrWhiteSpace(allowEvents) || (!allowEvents.Equals("presence") && !allowEvents.Equals("presence, kpml")))
                    {
                        OnOutgoingFailed(callInfo.CallId, status);
                        callModel = _callStore.GetCallModelFromCallId(callInfo.CallId);
                        if (callModel != null)
                        {
                            AbtoPhoneClass.PlayFileLineEx(BusyToneFile, callInfo.Line, GetMixerId(callModel.DeviceTarget));
                        }
                    }
                    else if(allowEvents.Equals("presence"))
                        OnOutgoingFailed(callInfo.CallId, status);

                    break;// Internal server error
                default:
                    // Every other status, such as a normal hang-up, raises CallCleared with the
                    // call id and both dialog tags.
                    CallCleared?.Invoke(callInfo?.CallId, callInfo?.RemoteTag, callInfo?.LocalTag);
                    break;
            }
        }

        internal virtual void RaiseExtensionRegistered(string primaryExtension)
        {
            ExtensionRegistered?.Invoke(primaryExtension);
        }

        internal virtual void RaiseExtensionUnregistered(string primaryExtension)
        {
            ExtensionUnRegistered?.Invoke(primaryExtension);
        }

        internal virtual void RaiseExtensionRegistrationFailed(string primaryExtension)
        {
            ExtensionRegistrationFailed?.Invoke(primaryExtension);
        }
        #endregion

        #region Timers

        /// <summary>
        /// Plays the ringback file once at once and records the line in the shared timer so each
        /// tick replays it; a second call takes over the timer for the new line.
        /// </summary>
        protected void StartPlayBackLine(int lineId)
        {
            AbtoPhoneClass.PlayFileLine("ringbacktone.wav", lineId);
            _ringbackToneTimer.DataString = lineId.ToString();
            _ringbackToneTimer.Enabled = true;
            // The handler added here is removed again by StopPlayBackLine.
            _ringbackToneTimer.Elapsed += RingbackToneTimerOnElapsed;
            _ringbackToneTimer.Start();
        }

        /// <summary>
        /// Clearing DataString first means a tick already in flight finds no line and plays
        /// nothing; playback is then stopped on the given line even if the timer was tracking
        /// another one.
        /// </summary>
        protected void StopPlayBackLine(int lineId)
        {
            _ringbackToneTimer.DataString = string.Empty;
            _ringbackToneTimer.Enabled = false;
            _ringbackToneTimer.Elapsed -= RingbackToneTimerOnElapsed;
            _ringbackToneTimer.Stop();
            AbtoPhoneClass.StopPlaybackLine(lineId);
        }

        /// <summary>
        /// Replays ringback only when DataString holds a parsable line number; an empty or cleared
        /// value does nothing.
        /// </summary>
        private void RingbackToneTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            var timer = sender as DataTimer;
            if (!string.IsNullOrEmpty(timer?.DataString) && int.TryParse(timer.DataString, out var line))
            {
                AbtoPhoneClass.PlayFileLine("ringbacktone.wav", line);
            }
        }
        #endregion

        #region Audio Settings

        [HandleProcessCorruptedStateExceptions]
        public void ResetInstance()
        {
            AtpInstance.SyncDevicesList();
        }

        /// <summary>
        /// Writes only the flags whose value differs from the engine config and applies the config
        /// only when applyConfig is true and at least one flag changed; for example equal aec and
        /// agc with a new ns writes NoiseReductionEnabled and applies once.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public virtual void UpdateAudioSettings(int aec, int ns, int agc, bool applyConfig = true)
        {
            if (AbtoPhoneClass?.Config == null) return;
            var applyRequired = false;
            if (AbtoPhoneClass.Config.EchoCancelationEnabled != aec)
            {
                applyRequired = true;
                AbtoPhoneClass.Config.EchoCancelationEnabled = aec;
            }

            if (AbtoPhoneClass.Config.NoiseReductionEnabled != ns)
            {
                applyRequired = true;
                AbtoPhoneClass.Config.NoiseReductionEnabled = ns;
            }
            if (AbtoPhoneClass.Config.AutoGainControlEnabled != agc)
            {
                applyRequired = true;
                AbtoPhoneClass.Config.AutoGainControlEnabled = agc;
            }
            if (applyConfig & applyRequired)
            {
                AbtoPhoneClass.ApplyConfig();
            }
        }

        /// <summary>
        /// Returns when the value already matches; any other requested value results in a record
        /// volume of 100.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void UpdateRecordVolume(int volume)
        {
            if (AtpInstance == null || AtpInstance.RecordVolume == volume) return;
            //Soft-X recomnded to set the volume to 100% for the microphone
            AtpInstance.RecordVolume = 100;
        }

        /// <summary>
        /// Playback volumes are written only when they differ from the current value; the 2 and 3
        /// variants below do the same for the other playback channels.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public void UpdatePlaybackVolume(int volume)
        {
            if (AtpInstance == null || AtpInstance.PlaybackVolume == volume) return;
            AtpInstance.PlaybackVolume = volume;
        }

        [HandleProcessCorruptedStateExceptions]
        public void UpdatePlaybackVolume2(int volume)
        {
            if (AtpInstance == null || AtpInstance.PlaybackVolume2 == volume) return;
            AtpInstance.PlaybackVolume2 = volume;
        }

        [HandleProcessCorruptedStateExceptions]
        public void UpdatePlaybackVolume3(int volume)
        {
            if (AtpInstance == null || AtpInstance.PlaybackVolume3 == volume) return;
            AtpInstance.PlaybackVolume3 = volume;
        }

        #endregion

        /// <summary>
        /// Maps devices to engine mixers: Handset1 is 1, Handset2 is 2, Microphone is 0, and None
        /// or any other value is -1.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected int GetMixerId(AudioDeviceTarget audioDevice)
        {
            switch (audioDevice)
            {
                case AudioDeviceTarget.Handset1:
                    return 1;
                case AudioDeviceTarget.Handset2:
                    return 2;
                case AudioDeviceTarget.Microphone:
                    return 0;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Moves a connection to a new device's mixer, passing true as the third argument where
        /// SetConnectionMixer passes false; nothing happens when the device is unchanged.
        /// </summary>
        public virtual void ToggleDevice(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            if (preAudioDevice == audioDevice) return;
            AtpInstance?.SetConnectionMixer(conn, GetMixerId(audioDevice), true);
        }

        /// <summary>
        /// Makes the alerting call's line current before telling listeners the outgoing call is
        /// trying.
        /// </summary>
        protected virtual void OnOutgoingTrying(SipCallInfo establishedInfo)
        {
            AtpInstance?.SetCurrentLine(establishedInfo.Line);
            OutgoingTrying?.Invoke(establishedInfo);
        }


        /// <summary>
        /// Stops ringback on the stored call's line, when the call store knows the call id, before
        /// raising OutgoingFailed.
        /// </summary>
        protected virtual void OnOutgoingFailed(string callid, int status)
        {
            var calModel = _callStore.GetCallModelFromCallId(callid);
            if (calModel != null)
            {
                StopPlayBackLine(calModel.CallExtension.Line);
            }
            OutgoingFailed?.Invoke(callid, status);
        }

        [ExcludeFromCodeCoverage]
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// On first dispose detaches all seven engine handlers attached by Init and stops the
        /// ringback timer; later calls return at once.
        /// </summary>
        [ExcludeFromCodeCoverage]
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
                return;
            if (disposing)
            {
                if (AbtoPhoneClass!=null)
                {
                    AbtoPhoneClass.OnRegistered -= Phone_OnRegistered;
                    AbtoPhoneClass.OnUnRegistered -= Phone_OnUnRegistered;
                    AbtoPhoneClass.OnIncomingCall2 -= Phone_OnIncomingCall2;
                    AbtoPhoneClass.OnEstablishedCall -= Phone_OnEstablishedCall;
                    AbtoPhoneClass.OnClearedConnection2 -= Phone_OnClearedConnection;
                    AbtoPhoneClass.OnRemoteAlerting2 -= Phone_OnRemoteAlerting;
                    AbtoPhoneClass.OnHoldCall2 -= Phone_OnHoldCall;
                }
                if (_ringbackToneTimer != null)
                {
                    _ringbackToneTimer.Enabled = false;
                    _ringbackToneTimer.Elapsed -= RingbackToneTimerOnElapsed;
                    _ringbackToneTimer.Stop();
                }
            }

            _disposed = true;
        }

    }
}

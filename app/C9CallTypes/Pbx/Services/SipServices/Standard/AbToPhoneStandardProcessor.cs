/*
 * Drives a SIP phone engine for one user: it registers an extension, places, answers, holds,
 * transfers and conferences calls, sends DTMF tones, records, and routes audio to device mixers.
 * RegisterExtension works out the registration domain for the PBX provider and then calls Init,
 * which writes the whole engine configuration. Only the first Init subscribes to engine events and
 * initializes the engine; later calls just apply the new configuration. Engine callbacks are
 * turned into SipCallInfo through SipMessageExtractor and raised again as this class's events, and
 * RaiseClearedConnection sorts ended calls by SIP status into failures (sometimes with a busy
 * tone) or plain clears. A single DataTimer replays the ringback tone for one line until
 * StopPlayBackLine clears it, and Dispose detaches every handler that Init attached.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Contracts.Services.SipServices;
using C9CallTypes.Pbx.Contracts.Services.SipServices.Standard;
using C9CallTypes.Pbx.Services.ExtensionServices.Models;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts;
using C9CallTypes.Pbx.Contracts.Services;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using CAbtoPhoneClass = DrameNix.Common.Pbx.CAbtoPhoneClass;
using ICAbtoPhoneClass = DrameNix.Common.Pbx.ICAbtoPhoneClass;
using LogLevelType = DrameNix.Common.Pbx.LogLevelType;

namespace C9CallTypes.Pbx.Services.SipServices.Standard
{
    /// <summary>
    /// One instance holds one engine reference for its whole life; _isInitialized makes event
    /// subscription happen once, even though Init runs on every registration.
    /// </summary>
    public class AbToPhoneStandardProcessor : IStandardSipProcessor, IAbtoPhoneCallback, IDisposable
    {
        /// <summary>
        /// Copied into the engine configuration by every Init call, together with LicenseKey.
        /// </summary>
        private const string LicenseUserId = "{LICENSE_USER_ID}";
        private const string LicenseKey = "{LICENSE_KEY}";
        /// <summary>
        /// Played by RaiseClearedConnection on the failed call's line and mixer, only when the call
        /// store knows the call.
        /// </summary>
        private const string BusyToneFile = "busy-signal.wav";
        protected readonly ILogService _logService;
        protected readonly ICAbtoPhoneClass AbtoPhoneClass;
        /// <summary>
        /// Built in the constructor from the same engine object; turns engine line and connection
        /// ids, or the last registration reply, into SipCallInfo and registration info.
        /// </summary>
        protected readonly SipMessageExtractor SipExtractor;
        private readonly IAssemblyService _assemblyService;
        private readonly IAppSettingsService _appSettingsService;
        protected readonly ISipConfigSettings SipConfigSettings;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly INetworkConnectivityService _networkConnectivityService;
        private readonly IAudioDeviceManager _deviceManager;
        private readonly ICallStore _callStore;
        /// <summary>
        /// Set true by the first Init and never reset here, so later Init calls skip event
        /// subscription and engine initialization.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Replays the ringback tone; DataString carries the line id as text from StartPlayBackLine
        /// to the Elapsed handler, and an empty string means no line, so only one line can ring
        /// back at a time.
        /// </summary>
        private readonly DataTimer _ringbackToneTimer = new DataTimer(6000);
        /// <summary>
        /// Registration, unregistration and failure events report this stored value, not an
        /// extension parsed from the engine's message.
        /// </summary>
        public string PrimaryExtension { get; set; }
        public event Action<string> ExtensionRegistered;
        public event Action<string> ExtensionRegistrationFailed;
        public event Action<string> ExtensionUnRegistered;
        public event Action<ISipCallInfo> IncomingCall;
        public event Action<ISipCallInfo> CallEstablished;
        /// <summary>
        /// Carries the call id and the SIP status, or 47 when the call's Reason forced that value.
        /// </summary>
        public event Action<string, int> OutgoingFailed;
        /// <summary>
        /// Carries the call id, remote tag and local tag of the cleared call.
        /// </summary>
        public event Action<string, string, string> CallCleared;
        public event Action<ISipCallInfo> OutgoingTrying;
        public event Action<ISipCallInfo> TransferFailed;
        public event Action<ISipCallInfo> OnCallHeld;

        [ExcludeFromCodeCoverage]
        public AbToPhoneStandardProcessor(ILogService logService, ICAbtoPhoneClass abtoPhoneClass, ISipConfigSettings sipConfigSettings, IAssemblyService assemblyService, IAppSettingsService appSettingsService, IUserPreferenceCacheService userPreferenceCacheService, INetworkConnectivityService networkConnectivityService, IAudioDeviceManager deviceManager, ICallStore callStore)
        {
            // Only stores dependencies; the engine is not configured or subscribed to until
            // RegisterExtension reaches Init.
            _logService = logService;
            SipConfigSettings = sipConfigSettings;
            _assemblyService = assemblyService;
            _appSettingsService = appSettingsService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _networkConnectivityService = networkConnectivityService;
            _deviceManager = deviceManager;
            _callStore = callStore;
            AbtoPhoneClass = abtoPhoneClass;
            SipExtractor = new SipMessageExtractor(abtoPhoneClass);
        }

        [ExcludeFromCodeCoverage]
        public void RegisterExtension(string extension, string username, string domain)
        {
            // Stored before Init so any registration callback that follows the new configuration
            // reports this extension.
            PrimaryExtension = extension;
            
            // Format domain with port based on PBX provider
            string domainWithPort = string.Empty;
            // Polycom and SwitchVox append the cached PBX port, so domain d with port 5060 gives
            // "d:5060"; Twilio keeps the domain (null becomes empty); any other provider leaves an
            // empty string, which becomes the registration domain.
            switch (SipConfigSettings.PbxProvider)
            {
                case PbxProviders.Polycom:
                    domainWithPort = domain + ":" + _userPreferenceCacheService.Pbx.Port;
                    break;
                case PbxProviders.SwitchVox:
                    domainWithPort = domain + ":" + _userPreferenceCacheService.Pbx.Port;
                    break;
                case PbxProviders.Twilio:
                    domainWithPort = domain ?? "";
                    break;
            }
            // The bare domain, without the port, is what GetDestination appends, so call and
            // transfer URIs never carry the port added above.
            SipConfigSettings.Domain = domain;
            // Copied into the settings because Init reads the AEC delay from SipConfigSettings,
            // not from the preference cache.
            SipConfigSettings.AECDelayMs = _userPreferenceCacheService.Pbx.AECDelayMs;
            Init(username, domainWithPort);
        }

        /// <summary>
        /// Most call-control methods go through this accessor and null-check it, while Init,
        /// UpdateAudioSettings and the callbacks use AbtoPhoneClass and its Config directly.
        /// </summary>
        public CAbtoPhoneClass AtpInstance => AbtoPhoneClass.Instance;

        [ExcludeFromCodeCoverage]
        [HandleProcessCorruptedStateExceptions]
        private void Init(string username, string domain)
        {
            // Falls back to 16384 when the app setting has no value.
            var rtpPortNumber = _appSettingsService.Get(IntegerAppSetting.SipRTPPortNumber) ?? 16384;
            
            // Configuration setup
            AbtoPhoneClass.Config.LogLevel = LogLevelType.AbtoLogLevel_Max;
            // The user agent is a fixed prefix followed by the assembly version.
            AbtoPhoneClass.Config.UserAgent = "DORBEDEX-C2C-" + _assemblyService.GetAssemblyVersion();
            AbtoPhoneClass.Config.ComfortNoiseOnMutedMicEnabled = 0;
            AbtoPhoneClass.Config.AECDelayMs = SipConfigSettings.AECDelayMs;
            AbtoPhoneClass.Config.SamplesPerSecond = 16000;
            // DSCP 46 is the Expedited Forwarding class commonly used to mark voice packets.
            AbtoPhoneClass.Config.AudioQosDscpVal = 46;

            // Configure codec order based on profile
            switch (SipConfigSettings.CodecProfile)
            {
                // Profiles 0 to 5 only change the codec preference order: 0 puts G.729A first, 1
                // mu-law, 2 G.722; profiles 3, 4 and 5 leave out G.729A, and 5 also leaves out
                // G.722. Any other value keeps the engine's existing order.
                case 0:
                    AbtoPhoneClass.Config.SetCodecOrder("G.729A|G.711 a-law|G.711 mu-law|G.722|G.726 (1600, 2400, 3200, 4000)|iLBC (30ms, 20ms) RFC3951|RFC4733 DTMF tones|Speex NB (5950, 8000, 15000, 24600)|Speex WB(9800, 5750, 20, 600bps, 42200)|Speex UWB(11600, 7550, 22400, 44000)|L16_MONO (8000, 11025, 16000, 22050, 24000, 32000, 44100, 48000)", 0);
                    break;
                case 1:
                    AbtoPhoneClass.Config.SetCodecOrder("G.711 mu-law|G.711 a-law|G.729A|G.722|G.726 (1600, 2400, 3200, 4000)|iLBC (30ms, 20ms) RFC3951|RFC4733 DTMF tones|Speex NB (5950, 8000, 15000, 24600)|Speex WB(9800, 5750, 20, 600bps, 42200)|Speex UWB(11600, 7550, 22400, 44000)|L16_MONO (8000, 11025, 16000, 22050, 24000, 32000, 44100, 48000)", 0);
                    break;
                case 2:
                    AbtoPhoneClass.Config.SetCodecOrder("G.722|G.711 mu-law|G.711 a-law|G.729A|G.726 (1600, 2400, 3200, 4000)|iLBC (30ms, 20ms) RFC3951|RFC4733 DTMF tones|Speex NB (5950, 8000, 15000, 24600)|Speex WB(9800, 5750, 20, 600bps, 42200)|Speex UWB(11600, 7550, 22400, 44000)|L16_MONO (8000, 11025, 16000, 22050, 24000, 32000, 44100, 48000)", 0);
                    break;
                case 3:
                    AbtoPhoneClass.Config.SetCodecOrder("G.722|G.711 mu-law|G.711 a-law|G.726 (1600, 2400, 3200, 4000)|iLBC (30ms, 20ms) RFC3951|RFC4733 DTMF tones|Speex NB (5950, 8000, 15000, 24600)|Speex WB(9800, 5750, 20, 600bps, 42200)|Speex UWB(11600, 7550, 22400, 44000)|L16_MONO (8000, 11025, 16000, 22050, 24000, 32000, 44100, 48000)", 0);
                    break;
                case 4:
                    AbtoPhoneClass.Config.SetCodecOrder("G.711 mu-law|G.711 a-law|G.722|G.726 (1600, 2400, 3200, 4000)|iLBC (30ms, 20ms) RFC3951|RFC4733 DTMF tones|Speex NB (5950, 8000, 15000, 24600)|Speex WB(9800, 5750, 20, 600bps, 42200)|Speex UWB(11600, 7550, 22400, 44000)|L16_MONO (8000, 11025, 16000, 22050, 24000, 32000, 44100, 48000)", 0);
                    break;
                case 5:
                    AbtoPhoneClass.Config.SetCodecOrder("G.711 mu-law|G.711 a-law|G.726 (1600, 2400, 3200, 4000)|iLBC (30ms, 20ms) RFC3951|RFC4733 DTMF tones|Speex NB (5950, 8000, 15000, 24600)|Speex WB(9800, 5750, 20, 600bps, 42200)|Speex UWB(11600, 7550, 22400, 44000)|L16_MONO (8000, 11025, 16000, 22050, 24000, 32000, 44100, 48000)", 0);
                    break;
            }

            // Set license information
            AbtoPhoneClass.Config.LicenseUserId = LicenseUserId;
            // Both license values are written on every Init, including re-registrations that only
            // reapply the configuration.
            AbtoPhoneClass.Config.LicenseKey = LicenseKey;

            // Configuration
            AbtoPhoneClass.Config.RegExpire = SipConfigSettings.RegExpireSec;
            AbtoPhoneClass.Config.SubscriptionExpire = 30000;
            AbtoPhoneClass.Config.CallInviteTimeout = 300;
            AbtoPhoneClass.Config.RtpStartPort = rtpPortNumber;
            // The same username serves as registration user and proxy user, and the auth password
            // is reused as the proxy password.
            AbtoPhoneClass.Config.RegUser = username;
            AbtoPhoneClass.Config.IntenalVolumeImplEnabled = true;
            AbtoPhoneClass.Config.VideoCallEnabled = 0;
            AbtoPhoneClass.Config.DmpCreateEnabled = 0;
            AbtoPhoneClass.Config.DialToneEnabled = 1;
            AbtoPhoneClass.Config.LogPath = SipConfigSettings.LogFilePath;
            // Holds the port-qualified domain from RegisterExtension; Phone_OnRegistered drops
            // everything from the first ':' before comparing it with the reply's domain.
            AbtoPhoneClass.Config.RegDomain = domain;
            AbtoPhoneClass.Config.RegAuthId = SipConfigSettings.AuthId;
            AbtoPhoneClass.Config.RegPass = SipConfigSettings.AuthPassword;
            AbtoPhoneClass.Config.KeepAliveTimeSIP = SipConfigSettings.KeepAliveTimeSip;
            AbtoPhoneClass.Config.AutoAnswerEnabled = SipConfigSettings.AutoAnswer;
            AbtoPhoneClass.Config.OverridePlayingFileEnabled = SipConfigSettings.OverridePlayingFile;
            AbtoPhoneClass.Config.EncryptedCallEnabled = SipConfigSettings.CallEncryptionEnabled;
            AbtoPhoneClass.Config.SignallingTransport = SipConfigSettings.SignalingTransport;
            AbtoPhoneClass.Config.ProxyDomain = SipConfigSettings.ProxyDomain;
            AbtoPhoneClass.Config.ProxyUser = username;
            AbtoPhoneClass.Config.ProxyPass = SipConfigSettings.AuthPassword;
            AbtoPhoneClass.Config.TlsVerifyServerEnabled = true;
            AbtoPhoneClass.PlaybackVolume = SipConfigSettings.PlaybackVolume;
            // applyConfig is false because the configuration is applied once below, by either
            // ApplyConfig or ApplyConfigSync.
            UpdateAudioSettings(SipConfigSettings.Aec, SipConfigSettings.NoiseSuppression, SipConfigSettings.Agc, false);

            // Handle initialization
            if (_isInitialized)
            {
                // On a repeat registration the handlers are already attached, so applying the
                // configuration is all that is needed; subscribing again would raise every event
                // twice.
                AbtoPhoneClass.ApplyConfig();
                return;
            }

            // Set before subscribing so that this block runs once per instance.
            _isInitialized = true;
            
            // Setup event handlers
            AbtoPhoneClass.OnRegistered += Phone_OnRegistered;
            AbtoPhoneClass.OnUnRegistered += Phone_OnUnRegistered;
            AbtoPhoneClass.OnHoldCall2 += Phone_OnHoldCall;
            AbtoPhoneClass.OnIncomingCall2 += Phone_OnIncomingCall2;
            AbtoPhoneClass.OnEstablishedCall += Phone_OnEstablishedCall;
            AbtoPhoneClass.OnClearedConnection2 += Phone_OnClearedConnection;
            AbtoPhoneClass.OnRemoteAlerting2 += Phone_OnRemoteAlerting;

            // The first Init applies the configuration with ApplyConfigSync before the engine is
            // initialized; later Init calls use ApplyConfig instead.
            AbtoPhoneClass.ApplyConfigSync();
            
            // Initialize runs only while the engine's own Initialized flag is false. The flag is
            // set before the call, so later Init calls never run Initialize again, whatever the
            // first call did.
            if (!AbtoPhoneClass.Initialized)
            {
                AbtoPhoneClass.Initialized = true;
                AbtoPhoneClass.Initialize();
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void RegisterExtension(string extension, string domain)
        {
            // Random.Next excludes its upper bound, so the listen port falls in 10000–11999; with
            // a millisecond seed there are only 1000 possible starting sequences.
            var listenPort = new Random(DateTime.Now.Millisecond).Next(10000, 12000);
            AtpInstance.Config.ListenPort = listenPort;
            AtpInstance.Config.RegExpire = 360;
            // The configured Username is used when it is set; when it is null or empty, the
            // extension doubles as the username.
            RegisterExtension(extension, string.IsNullOrEmpty(SipConfigSettings.Username) ? extension : SipConfigSettings.Username, domain);
        }

        public virtual void UnregisterExtension(string extension)
        {
            // Recording on each in-use device mixer (microphone 0, left 1, right 2) is stopped
            // before the registration is dropped.
            if (_deviceManager.Microphone?.IsUsed == true) AtpInstance.StopRecording_Mixer(GetMixerId(AudioDeviceTarget.Microphone));
            if (_deviceManager.LeftHandset?.IsUsed == true) AtpInstance.StopRecording_Mixer(GetMixerId(AudioDeviceTarget.LeftHandset));
            if (_deviceManager.RightHandset?.IsUsed == true) AtpInstance.StopRecording_Mixer(GetMixerId(AudioDeviceTarget.RightHandset));

            // A registration expiry of 0 asks the registrar to remove the binding once the
            // configuration is applied; the network flag is set true only when no network is
            // available.
            AtpInstance.Config.RegExpire = 0;
            AtpInstance.Config.networkDisconnected = !_networkConnectivityService.IsNetworkAvailable();
            AtpInstance.ApplyConfig();
        }

        protected string GetDestination(string connectTo)
        {
            // "1001" with domain d gives "1001@d", with no scheme and no port.
            return (connectTo + "@" + SipConfigSettings.Domain);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual int ConnectToLine(string fromExtension, string toExtension, string displayName, AudioDeviceTarget audioDevice)
        {
            // Returns connection 0 when there is no engine instance.
            int conn = 0;
            if (AtpInstance == null) { return conn; }
            // The caller's fromExtension is replaced by the configured username before it is used.
            fromExtension = SipConfigSettings.Username;
            var mixerId = GetMixerId(audioDevice);
            // A display name of 1 to 22 ASCII digits, such as "5551234", goes to StartCallEx_Mixer
            // with that name. Any other name, including an empty string, goes to StartCall3_Mixer
            // with the username.
            Regex digit = new Regex("^[0-9]{1,22}$", RegexOptions.Compiled | RegexOptions.Singleline);
            if (digit.IsMatch(displayName))
            {
                conn = AtpInstance.StartCallEx_Mixer((GetDestination(toExtension)), displayName, mixerId);
                // None is passed as the previous device, so the connection moves to the target
                // mixer unless the target is also None.
                SetConnectionMixer(conn, AudioDeviceTarget.None, audioDevice);
            }
            else
            {
                conn = AtpInstance.StartCall3_Mixer(GetDestination(toExtension), fromExtension, mixerId);
                SetConnectionMixer(conn, AudioDeviceTarget.None, audioDevice);
            }
            return conn;
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual int DivertExtension(string fromExtension, string toExtension)
        {
            return 0;
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void SwitchToLine(int line)
        {
            // Only the line is used.
            AtpInstance?.SetCurrentLine(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void SetCurrentLine(string extension, int line)
        {
            // The extension argument is ignored.
            AtpInstance?.SetCurrentLine(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void HoldRetrieveCurrentCall(string extension)
        {
            // Acts on whichever line the engine treats as current, which SwitchToLine,
            // SetCurrentLine, ResumeCall and the alerting callback set.
            AtpInstance?.HoldRetrieveCurrentCall();
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void AcceptIncomingCall(int line, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            // AudioDeviceTarget.None maps to mixer -1.
            var mixerId = GetMixerId(audioDevice);
            AtpInstance.AnswerCallLine(line, mixerId);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void HoldCall(int line)
        {
            // Hold and resume paths call the same HoldRetrieveCall, so its effect depends on the
            // line's state inside the engine.
            AtpInstance?.HoldRetrieveCall(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void ResumeCall(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            if (AtpInstance == null) { return; }
            // The connection is routed to the new mixer first, then the line is retrieved and made
            // current.
            SetConnectionMixer(conn, preAudioDevice, audioDevice);
            AtpInstance.HoldRetrieveCall(line);
            AtpInstance.SetCurrentLine(line);
        }

        public virtual void HangUpCall(int line)
        {
            if (AtpInstance == null) { return; }
            // The line is hung up first, then the ringback timer and any playback on that line are
            // stopped.
            AtpInstance.HangUpCallLine(line);
            StopPlayBackLine(line);
        }

        public virtual void HangUpCall(int line, int conn)
        {
            if (AtpInstance == null) { return; }
            // Hangs up by connection id, not by line; the line is used only to stop playback.
            AtpInstance.HangUp(conn);
            StopPlayBackLine(line);
        }

        public virtual void SendTone(int line, int connectionId, string tone)
        {
            if (AtpInstance == null) { return; }
            tone.ToCharArray();
            foreach (char t in tone)
            {
                // Each character is sent separately and followed by a 300 ms sleep, so "1234"
                // blocks the caller for about 1.2 seconds; an empty string sends nothing.
                AtpInstance.SendToneExLine(line, connectionId, t, 200, 1, 1, 0);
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

        public virtual void StartRecording(AudioDeviceTarget deviceTarget, ref string filePath)
        {
            var mixerId = GetMixerId(deviceTarget);
            // The stereo recording preference picks the engine method; filePath is passed by ref,
            // so any path the engine writes back reaches the caller.
            if (_userPreferenceCacheService.General.VoiceRecordingStereo)
            {
                AtpInstance?.StartRecordingStereo_Mixer(ref filePath, mixerId);
            }
            else
            {
                AtpInstance?.StartRecording_Mixer(ref filePath, mixerId);
            }
        }

        public virtual void StopRecording(AudioDeviceTarget deviceTarget)
        {
            var mixerId = GetMixerId(deviceTarget);
            AtpInstance?.StopRecording_Mixer(mixerId);
        }

        public virtual void SetMute(bool on, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            // 0 = muted, 100 = full volume
            int recordVolume = on ? 0 : 100;
            // Mixer 1 maps to RecordVolume2 and mixer 2 to RecordVolume3; the microphone (0) and
            // every other device (-1) fall to RecordVolume. For example, muting the left handset
            // sets RecordVolume2 to 0.
            var mixerId = GetMixerId(audioDevice);
            switch (mixerId)
            {
                case 1:
                    AtpInstance.RecordVolume2 = recordVolume;
                    break;
                case 2:
                    AtpInstance.RecordVolume3 = recordVolume;
                    break;
                default:
                    AtpInstance.RecordVolume = recordVolume;
                    break;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void HoldTransfer(int line)
        {
            // Uses the same HoldRetrieveCall as HoldCall and HoldConference.
            AtpInstance?.HoldRetrieveCall(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void HoldConference(int line)
        {
            AtpInstance?.HoldRetrieveCall(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void ResumeTransfer(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            if (AtpInstance == null) { return; }
            // Same order as ResumeCall: reroute the mixer, retrieve the line, then make it
            // current.
            SetConnectionMixer(conn, preAudioDevice, audioDevice);
            AtpInstance.HoldRetrieveCall(line);
            AtpInstance.SetCurrentLine(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void ResumeConference(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            if (AtpInstance == null) { return; }
            SetConnectionMixer(conn, preAudioDevice, audioDevice);
            AtpInstance.HoldRetrieveCall(line);
            AtpInstance.SetCurrentLine(line);
        }

        public void SetConnectionMixer(int conn, AudioDeviceTarget previousDeviceTarget, AudioDeviceTarget deviceTarget)
        {
            if (AtpInstance == null) { return; }
            // No change is made when the device is unchanged; ToggleDevice calls the engine
            // directly and passes true where this passes false.
            if (previousDeviceTarget == deviceTarget) { return; }
            var mixerId = GetMixerId(deviceTarget);
            AtpInstance.SetConnectionMixer(conn, mixerId, false);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void AttendTransferCallCancel(string fromExtension, int line)
        {
            if (AtpInstance == null) { return; }
            // Ends the most recent call, which is the consultation leg of an attended transfer,
            // then restores the given line as current; fromExtension is unused.
            AtpInstance.HangUpLastCall();
            AtpInstance.SetCurrentLine(line);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void AttendTransferCall(int fromLine, int toLine)
        {
            // Connects the call on fromLine to the call on toLine inside the engine.
            AtpInstance?.AttendedTransferCallLine(fromLine, toLine);
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void BlindTransferCall(int fromLine, string toNumber)
        {
            // The target number gets the bare domain through GetDestination, for example "2000@d".
            AtpInstance?.TransferCallLine(fromLine, GetDestination(toNumber));
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void ConferenceCall(int lineId, int connectionId)
        {
            // Joins the connection to the call on lineId, which is how a conference is formed.
            AtpInstance?.MoveConnectionToLine(lineId, connectionId);
        }

        internal virtual void Phone_OnRemoteAlerting(int ConnectionId, int LineId, int responseCode, string reasonMsg)
        {
            // No call found for the line gives no outgoing-trying event.
            SipCallInfo establishedInfo = SipExtractor.GetCallMessageByLineAndConnection(LineId, ConnectionId);
            if (establishedInfo == null) { return; }
            // OnOutgoingTrying also makes the alerting call's line current before raising
            // OutgoingTrying.
            OnOutgoingTrying(establishedInfo);
        }

        internal virtual void Phone_OnIncomingCall2(string addrfrom, string addrto, int connectionid, int lineid)
        {
            // The addresses passed by the engine are not used; every field comes from the
            // extractor's lookup by line and connection.
            var sipCallInfo = SipExtractor?.GetCallMessageByLineAndConnection(lineid, connectionid);
            if (sipCallInfo == null) { return; }
            RaiseIncomingCall(sipCallInfo);
        }

        internal virtual void Phone_OnClearedConnection(int connectionid, int lineid, int status)
        {
            // Ringback stops before the lookup, so the tone ends even when no call info is found.
            StopPlayBackLine(lineid);
            var callInfo = SipExtractor?.GetCallMessageByLineAndConnection(lineid, connectionid);
            // Logged with null-safe access before the null check, so an unknown connection still
            // leaves a log line with empty fields.
            _logService.Info($"ucID={callInfo?.CallId}, extension={callInfo?.FromNumber}, toNumber={callInfo?.ToExtension}, StatusCode={status}, Reason={callInfo?.Reason}");
            if (callInfo == null) { return; }
            RaiseClearedConnection(callInfo, status, lineid);
        }

        internal virtual void Phone_OnUnRegistered(string msg)
        {
            // The engine message is ignored; subscribers receive the stored PrimaryExtension.
            RaiseExtensionUnregistered(PrimaryExtension);
        }

        internal virtual void Phone_OnHoldCall(int lineId, int connectionId, bool isPutOnHold, bool isRemote)
        {
            // Looked up by connection only; the line, hold direction and remote flag are not
            // passed on, so subscribers get the same event for any hold change.
            SipCallInfo message = SipExtractor.GetCallEstablishedInfoByConn(connectionId);
            if (message == null) { return; }
            RaiseHoldCall(message);
        }

        internal virtual void Phone_OnRegistered(string msg)
        {
            // One engine callback reports both success and failure; messages containing
            // "Registration removed" produce no event.
            if (msg.Contains("Registration removed")) { return; }
            var info = SipExtractor.GetRegistrationInfo();
            // Domains are compared without port and without case, so a configured "d:5060" matches
            // a reply domain "D"; a reply for any other domain is ignored.
            var domain = AbtoPhoneClass.Config.RegDomain.Split(':')[0];
            var responseDomain = info.Domain.Split(':')[0];
            if (string.Compare(domain, responseDomain, StringComparison.OrdinalIgnoreCase) != 0) { return; }
            // Any message without "Registration failure" counts as success.
            if (!msg.Contains("Registration failure"))
            {
                _logService.Info($"Registration Succeeded, Extension={info.Extension}, Domain={info.Domain}");
                RaiseExtensionRegistered(PrimaryExtension);
                return;
            }
            _logService.Error($"Registration Failed, StackMessage={msg}, WarningHeaderValue={info.WarningInfo}, Extension={info.Extension}, Domain={info.Domain}, RawSipMessage={info.RawSipMessage}");
            if (string.Equals(msg, "Registration failure: 503 Transport failure: no transports left to try"))
            {
                ExtensionRegistrationFailed?.Invoke(PrimaryExtension);
            }
            else
            {
                ExtensionRegistrationFailed?.Invoke(PrimaryExtension);
            }
        }

        internal virtual void Phone_OnEstablishedCall(string msg, int connectionId, int lineid)
        {
            // Ringback stops when the call connects, before the established info is looked up.
            StopPlayBackLine(lineid);
            SipCallInfo establishedInfo = SipExtractor.GetCallEstablishedInfoByConn(connectionId);
            if (establishedInfo == null) { return; }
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

        internal virtual void RaiseClearedConnection(SipCallInfo callInfo, int status, int lineId)
        {
            // A Reason of exactly "47" replaces the engine status with 47, which sends the call
            // down the branch below.
            if (callInfo != null && callInfo.Reason.Equals("47"))
            {
                status = 47;
            }

            // Statuses in the list raise OutgoingFailed and may play the busy tone. 47 raises both
            // OutgoingFailed and CallCleared. 500 depends on the Allow-Events header. Anything
            // else, for example 487 or 408, only raises CallCleared.
            switch (status)
            {
                case 400: // Bad Request
                case 402: // Payment Required
                case 403: // Forbidden
                case 404: // Not Found
                case 405: // Method Not Allowed
                case 406: // Not Acceptable
                case 409: // Conflict
                case 410: // Gone
                case 411: // Length Required
                case 413: // Request Entity Too Large
                case 414: // Request URI Too Long
                case 415: // Unsupported Media Type
                case 420: // Bad Extension
                case 480: // Temporarily Unavailable
                case 481: // Call/Transaction Does Not Exist
                case 482: // Loop Detected
                case 483: // Too Many Hops
                case 484: // Address Incomplete
                case 486: // Busy Here
                case 501: // Not Implemented
                case 502: // Bad Gateway
                case 503: // Service Unavailable
                case 504: // Server Time-out
                case 505: // Version Not Supported
                case 513: // Message Too Large
                case 580: // Precondition Failure
                case 600: // Busy Everywhere
                case 603: // Decline
                case 604: // Does Not Exist Anywhere
                case 606: // Not Acceptable
                    // OnOutgoingFailed stops ringback for the stored call first; then, if the
                    // store knows the call, the busy tone plays on the cleared line through the
                    // mixer for the call's device.
                    OnOutgoingFailed(callInfo.CallId, status);
                    var callModel = _callStore.GetCallModelFromCallId(callInfo.CallId);
                    if (callModel != null)
                    {
                        AbtoPhoneClass.PlayFileLineEx(BusyToneFile, callInfo.Line, GetMixerId(callModel.DeviceTarget));
                    }

                    break;

                case 47:
                    OnOutgoingFailed(callInfo.CallId, status);
                    CallCleared?.Invoke(callInfo?.CallId, callInfo?.RemoteTag, callInfo?.LocalTag);
                    break;

                case 500: //Server internal error
                    // The trimmed Allow-Events header decides the 500 case. An empty value or any
                    // value other than "presence" or "presence, kpml" fails with a busy tone,
                    // exactly "presence" fails without a tone, and "presence, kpml" raises
                    // nothing. All comparisons are exact and case-sensitive.
                    var allowEvent = AbtoPhoneClass.GetSIPHeaderValueLine("Allow-Events", lineId).Trim();
                    if (string.IsNullOrWhiteSpace(allowEvent) || (!allowEvent.Equals("presence") && !allowEvent.Equals("presence, kpml")))
                    {
                        OnOutgoingFailed(callInfo.CallId, status);
                        callModel = _callStore.GetCallModelFromCallId(callInfo.CallId);
                        if (callModel != null)
                        {
                            AbtoPhoneClass.PlayFileLineEx(BusyToneFile, callInfo.Line, GetMixerId(callModel.DeviceTarget));
                        }
                    }
                    else if (allowEvent.Equals("presence"))
                    {
                        OnOutgoingFailed(callInfo.CallId, status);
                    }

                    break;

                default:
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

        protected void StartPlayBackLine(int lineId)
        {
            // The tone plays at once, then the timer replays it on each Elapsed while DataString
            // still holds this line.
            AbtoPhoneClass.PlayFileLine("ringbacktone.wav", lineId);
            _ringbackToneTimer.DataString = lineId.ToString();
            _ringbackToneTimer.Enabled = true;
            _ringbackToneTimer.Elapsed += RingbackToneTimerOnElapsed;
            _ringbackToneTimer.Start();
        }

        protected void StopPlayBackLine(int lineId)
        {
            // DataString is cleared first, so an Elapsed already running finds it empty and plays
            // nothing; the engine playback is then stopped on the given line, whatever line the
            // timer held.
            _ringbackToneTimer.DataString = string.Empty;
            _ringbackToneTimer.Enabled = false;
            _ringbackToneTimer.Elapsed -= RingbackToneTimerOnElapsed;
            _ringbackToneTimer.Stop();
            AbtoPhoneClass.StopPlaybackLine(lineId);
        }

        private void RingbackToneTimerOnElapsed(object sender, System.Timers.ElapsedEventArgs elapsedEventArgs)
        {
            // Nothing plays when the sender is not a DataTimer or its DataString is empty or not a
            // number.
            var timer = sender as DataTimer;
            if (!string.IsNullOrEmpty(timer?.DataString))
            {
                if (int.TryParse(timer.DataString, out var lineId))
                {
                    AbtoPhoneClass.PlayFileLine("ringbacktone.wav", lineId);
                }
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public void ResetInstance()
        {
            // Only asks the engine to refresh its device list; configuration and registration are
            // left as they are.
            AtpInstance.SyncDevicesList();
        }

        [HandleProcessCorruptedStateExceptions]
        public virtual void UpdateAudioSettings(int aec, int ns, int agc, bool applyConfig = true)
        {
            // Returns without changes when the engine or its Config is null.
            if (AbtoPhoneClass?.Config == null) { return; }
            bool hasChanged = false;
            // Each flag is written only when it differs. For example, aec the same and ns going
            // from 0 to 1 writes only NoiseReductionEnabled and marks a change.
            if (AbtoPhoneClass.Config.EchoCancelationEnabled != aec)
            {
                hasChanged = true;
                AbtoPhoneClass.Config.EchoCancelationEnabled = aec;
            }
            if (AbtoPhoneClass.Config.NoiseReductionEnabled != ns)
            {
                hasChanged = true;
                AbtoPhoneClass.Config.NoiseReductionEnabled = ns;
            }
            if (AbtoPhoneClass.Config.AutoGainControlEnabled != agc)
            {
                hasChanged = true;
                AbtoPhoneClass.Config.AutoGainControlEnabled = agc;
            }
            // ApplyConfig runs only when the caller asked for it and at least one flag changed;
            // Init passes false and applies the configuration itself.
            if (applyConfig & hasChanged)
            {
                AbtoPhoneClass.ApplyConfig();
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public void UpdateRecordVolume(int volume)
        {
            if (AtpInstance == null || AtpInstance.RecordVolume == volume) { return; }
            AtpInstance.RecordVolume = 100;
        }

        [HandleProcessCorruptedStateExceptions]
        public void UpdatePlaybackVolume(int volume)
        {
            // Skips the write when the engine already has this value; the 2 and 3 variants below
            // do the same for their own playback volumes.
            if (AtpInstance == null || AtpInstance.PlaybackVolume == volume) { return; }
            AtpInstance.PlaybackVolume = volume;
        }

        [HandleProcessCorruptedStateExceptions]
        public void UpdatePlaybackVolume2(int volume)
        {
            if (AtpInstance == null || AtpInstance.PlaybackVolume2 == volume) { return; }
            AtpInstance.PlaybackVolume2 = volume;
        }

        [HandleProcessCorruptedStateExceptions]
        public void UpdatePlaybackVolume3(int volume)
        {
            if (AtpInstance == null || AtpInstance.PlaybackVolume3 == volume) { return; }
            AtpInstance.PlaybackVolume3 = volume;
        }

        [HandleProcessCorruptedStateExceptions]
        protected int GetMixerId(AudioDeviceTarget audioDevice)
        {
            // Microphone is 0, LeftHandset 1, RightHandset 2, and every other target, including
            // None, is -1; SetMute treats -1 like 0.
            int mixerId;
            switch (audioDevice)
            {
                case AudioDeviceTarget.LeftHandset:
                    mixerId = 1;
                    break;
                case AudioDeviceTarget.RightHandset:
                    mixerId = 2;
                    break;
                case AudioDeviceTarget.Microphone:
                    mixerId = 0;
                    break;
                default:
                    mixerId = -1;
                    break;
            }

            return mixerId;
        }

        public virtual void ToggleDevice(int line, int conn, AudioDeviceTarget preAudioDevice = AudioDeviceTarget.None, AudioDeviceTarget audioDevice = AudioDeviceTarget.None)
        {
            // Moves a live connection to the new device's mixer, passing true where
            // SetConnectionMixer passes false; nothing happens when the device is unchanged.
            if (preAudioDevice == audioDevice) { return; }
            AtpInstance?.SetConnectionMixer(conn, GetMixerId(audioDevice), true);
        }

        protected virtual void OnOutgoingTrying(SipCallInfo establishedInfo)
        {
            // The alerting call's line becomes the engine's current line before subscribers are
            // told.
            AtpInstance?.SetCurrentLine(establishedInfo.Line);
            OutgoingTrying?.Invoke(establishedInfo);
        }

        protected virtual void OnOutgoingFailed(string callid, int status)
        {
            // Ringback is stopped on the line recorded in the call store; when the store has no
            // model for the call id, the tone is not stopped here, but OutgoingFailed is still
            // raised.
            var callModel = _callStore.GetCallModelFromCallId(callid);
            if (callModel != null)
            {
                StopPlayBackLine(callModel.CallExtension.Line);
            }
            OutgoingFailed?.Invoke(callid, status);
        }

        [ExcludeFromCodeCoverage]
        public void Dispose()
        {
            // Detaches handlers through Dispose(true); no finalizer-only cleanup runs.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed = false;

        [ExcludeFromCodeCoverage]
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call returns here and does nothing.
            if (_disposed)
                return;

            if (disposing)
            {
                // Removes the seven engine handlers that the first Init attached; the engine
                // itself is not unregistered or released.
                if (AbtoPhoneClass != null)
                {
                    AbtoPhoneClass.OnRegistered -= Phone_OnRegistered;
                    AbtoPhoneClass.OnUnRegistered -= Phone_OnUnRegistered;
                    AbtoPhoneClass.OnIncomingCall2 -= Phone_OnIncomingCall2;
                    AbtoPhoneClass.OnEstablishedCall -= Phone_OnEstablishedCall;
                    AbtoPhoneClass.OnClearedConnection2 -= Phone_OnClearedConnection;
                    AbtoPhoneClass.OnRemoteAlerting2 -= Phone_OnRemoteAlerting;
                    AbtoPhoneClass.OnHoldCall2 -= Phone_OnHoldCall;
                }

                // Unsubscribe from event
                if (_ringbackToneTimer != null)
                {
                    // The timer is disabled, its handler detached and the timer stopped, so no
                    // ringback replays after disposal.
                    _ringbackToneTimer.Enabled = false;
                    _ringbackToneTimer.Elapsed -= RingbackToneTimerOnElapsed;
                    _ringbackToneTimer.Stop();
                }
            }
            // Set even when disposing is false, so a later Dispose(true) does not detach handlers.
            _disposed = true;
        }
    }
}

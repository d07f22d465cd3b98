/*
 * Bridges the app's call, audio, recording and HID features to an engine gateway that a factory
 * builds, which is either a local engine or an RPC gateway. StartAudioEngineAsync gets a fresh
 * gateway, Open initializes it and attaches handlers, and the engine is then started and
 * configured from user, application and read-only settings; Login re-attaches handlers to the
 * current gateway and signs in to the shared-object server. Engine callbacks arrive as an event
 * name and a payload string and go onto one priority queue, together with connect, disconnect,
 * mute and DTMF commands. BreakupEvents then parses each payload and raises the matching .NET
 * event or publishes an aggregator event. Opened gateways are tracked in a concurrent map and
 * closed at most once by CloseGateWay, while a static flag keeps the gateway being started from
 * being closed.
 */
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway;
using MineTra.Contracts.Gateway.Models;
using DrariRia;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Performance;
using DrameNix.Common.Components.RecordingIndicator;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Qos;
using DrameNix.Common.Components.WarningTone;
using C9UsbLibrary.Universal;
using DrameNix.Common.SocketObjectMonitor;
using DrameNix.Contracts.Pagination;
using C9Theme;
using QuabeVia.Components.DialBoard.Button;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using Prism.Events;
using Prism.Ioc;
using Prism.Mvvm;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Compliance;
using DrariRia.Dto;
using C9RecButtonType = MineTra.Contracts.C9RecButtonType;

namespace MineTra.Components.Gateway
{
    /// <summary>
    /// Wraps the active IEventGateway (local or RPC) and passes its string-keyed events on as typed
    /// .NET events. Almost every call is null-conditional on _eventGateway, so before
    /// StartAudioEngineAsync sets it, int-returning calls give -1, bool calls give false and
    /// reference calls give null.
    /// </summary>
    public class GatewayService : BindableBase, IGatewayService, IDisposable, IAudioControl
    {
        private readonly ILogService _logService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        /// <summary>
        /// Built once in the constructor under the local application data folder. Open passes it to
        /// gateway initialization, and StartAudioEngineAsync creates the folder, if missing, right
        /// before the engine starts.
        /// </summary>
        private readonly string _logFilePath;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IQosRepository _qosRepository;
        private readonly IProxyAdapter _proxyAdapter;
        private readonly IEnvironmentService _environmentService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ITaskFactory _taskFactory;
        private readonly INotificationService _notificationService;
        private readonly IPerformanceGauge _preformanceGauge;
        private readonly IAesUtilities _aesUtilities;
        private readonly IContainerProvider _containerProvider;
        private readonly ISocketObjectMonitorService _socketObjectMonitor;
        private readonly IEventGatewayFactory _eventGatewayFactory;
        private readonly IAssemblyService _assemblyService;
        private readonly IAudioProfileStore _audioProfileStore;
        private readonly IRecordingIndicatorService _recordingIndicatorService;
        private readonly ICallRecordReconciliationService _callRecordReconciliationService;
        private readonly IComplianceExpectedRecordingService _complianceExpectedRecordingService;
        /// <summary>
        /// The gateway every forwarding member uses. StartAudioEngineAsync replaces it from the
        /// factory each time it runs. Queued lambdas read this field when they run, not when they
        /// are enqueued, so a command enqueued before a swap reaches the new gateway.
        /// </summary>
        private IEventGateway _eventGateway;
        /// <summary>
        /// Second gateway from the factory. It is initialized only on the RPC path of Open, with
        /// the same log path and false as its last argument. It is not put into _gatewayMap, so
        /// CloseGateWay and Dispose do not close it.
        /// </summary>
        private IEventGateway _eventGatewayForVdiRecording;

        private bool _enableQosReport = true;

        // audio level report
        private double _inputBttnMPrimary;

        /// <summary>
        /// Running averages for the input meters, one per device. GetAudioInputLevel updates them
        /// by reference, so each reading is smoothed against that device's previous value instead
        /// of being an instant sample.
        /// </summary>
        private double _inputSpkrMPrimary;
        private double _inputSpkrMSecondary;
        private double _inputSpkrMSecondaryRaw;
        private double _inputSpkrMRaw;
        private double _inputSpkrMRight;// mix of left and right without levelling
        private double _inputSpkrMRightRaw;

        /// <summary>
        /// Running averages for the three output meters that GetAudioOutputLevel tracks. Like the
        /// input fields, each belongs to one device and is updated by reference on each call.
        /// </summary>
        private double _outputBttnM1;
        private double _outputSpkrM1;
        private double _outputRightM1;
        /// <summary>
        /// Sent to SetAudioRecordingSampleRate in StartAudioEngineAsync, and only when the
        /// VoiceRecordingAgc preference is on. It is not reassigned anywhere in this class.
        /// </summary>
        private int _audioRecordingSampleRateHz = 48000;

        //rpc qos report
        private AlarmStatus _alarmObj;
        /// <summary>
        /// Created lazily by StartLoopbackTest. It is rebuilt when there is no gateway, when the
        /// gateway has changed, or when Logoff or Close has marked it closed. BreakupEvents
        /// forwards the three loopback events to whichever instance is current.
        /// </summary>
        private LoopbackTest _loopbackTest;
        /// <summary>
        /// The gateway the current LoopbackTest was built with. StartLoopbackTest compares it by
        /// reference with _eventGateway to detect that StartAudioEngineAsync has swapped gateways
        /// since the test was created.
        /// </summary>
        private IEventGateway _loopbackTestGateway;
        /// <summary>
        /// Guards handler attachment in Open. It is set once and is not reset by Logoff, Close or
        /// Dispose.
        /// </summary>
        private bool _eventGatewayInitialized;
        private bool _eventGatewayLoginComplete;
        /// <summary>
        /// Static, so one starting flag is shared by every GatewayService instance in the process.
        /// It holds 1 while StartAudioEngineAsync runs its engine-start callback and 0 otherwise.
        /// Interlocked reads and writes keep the 64-bit value whole across threads.
        /// </summary>
        private static long _audioEngineStarted = 0L;

        //mulitple event gateway map used for gRpc
        private readonly ConcurrentDictionary<IEventGateway, int> _gatewayMap;
        /// <summary>
        /// Written from the OnMediaServiceReport case and read by ProcessQosServiceReport. That
        /// method logs the value once when it is above 0 and then resets it to -1, so -1 means no
        /// new RTT has arrived since the last log line.
        /// </summary>
        private int _gRpcRttMs = -1; //gRpc round trip time

        /// <summary>
        /// Backing field for Reconnecting. onReconnectSoStart and GRpcRecoveryStart set it to true.
        /// Reconnect success or failure, GRpcRecoveryDone and Logoff clear it.
        /// </summary>
        private bool _reconnecting;
        /// <summary>
        /// One ordered queue shared by outbound commands (connects, disconnects, mute, DTMF,
        /// SwitchDevice) and by every inbound engine event. Keeping both on one queue fixes their
        /// relative order. The constructor creates and starts it.
        /// </summary>
        private readonly IConcurrentActionPriorityQueue _concurrentActionPriorityQueue;
        private readonly IVdiModeService _vdiModeService;

        /// <summary>
        /// Holds the payload of the latest soMessage event. It stays null until the first such
        /// event arrives.
        /// </summary>
        public string SocketId { get; private set; }

        public event Action<string> SoMessage;
        public event Action<string> UpdateSocketId;
        public event Action<Tuple<string, Session>> SoSubscribed;

        public event EventHandler<SoUpdatedEventArgs> SoUpdated;
        public event EventHandler<FakeSoObject> FakeSoUpdated;
        public event EventHandler<Dictionary<string, string>> RecordingFileRotated;
        public event EventHandler<Dictionary<string, string>> ChannelizedRecordingRotated;
        public event EventHandler<SocketObject> RecordingOnDemandUpdated;
        public event Action<string> Exception;
        public event Action<string> ForceLogout;
        public event Action QosReport;
        public event Action WebRtcError;
        public event Action<WebRtcNetworkError> WebRtcNetworkError;
        public event Action<DiagnosticObject> DiagnosticMessage;
        public event Action<PingPongObject> Pong;
        public event Action<PingPongObject> Ping;
        public event Action<InstantMessage> InstantMessage;
        public event Action<string> AudioConnected;
        public event Action<WebRtcEngineDevice> AudioDeviceFailed;
        public event Action<WebRtcEngineDevice> AudioDeviceRecovered;
        public event Action AudioDeviceChanged;
        public event Action gatewayLogOff;
        private string _lastLogMessage;
        public event Action<AudioDeviceStateChange> DeviceStateChange;
        public event Action<string> QosFullReportUpdate;
        /// <summary>
        /// Raised straight from the gateway's OnHidDeviceData callback thread with the device
        /// number and the bytes read. It does not go through the priority queue, so handlers can
        /// run at the same time as queued events.
        /// </summary>
        public event Action<int,byte[]> hidReadEvent;
        /// <summary>
        /// Emits the soName of each onSfuSocketIdRequest event. Subscribers run synchronously on
        /// the queue thread inside OnNext. Dispose completes it, and Rx subjects ignore values
        /// pushed after completion.
        /// </summary>
        private readonly Subject<string> _sfuSocketIdRequestSubject = new Subject<string>();
        public IObservable<string> SfuSocketIdRequest => _sfuSocketIdRequestSubject;

        public event Action<IMediaReportAck> ReportUpdated;
        public event Action<string> ToneEnded;
        public event Action<UsersStatusEvent> UsersStatus;
        /// <summary>
        /// Last socket id written for each channel ref by UpdateSfuSocketId. Entries are
        /// overwritten but never removed in this class.
        /// </summary>
        private Dictionary<string, string> _sfuSocketIdCache = new Dictionary<string, string>();

        public async Task<bool> SetGlobalStunServers(IEnumerable<C9StunServer> servers, int probingIntervalSec, TimeSpan timeout, CancellationToken ct)
        {
            // Completes when the engine raises OnTurnProbingComplete. Success needs both a
            // non-(-1) return from SetGlobalStunServers and that event arriving before the
            // timeout.
            var tcs = new TaskCompletionSource<bool>();
            var result = false;
            // Every other event name is ignored. The same OnTurnProbingComplete event also reaches
            // this class's own OnEvent, if it is attached, and BreakupEvents then logs it again
            // and warns the user when the selection is empty.
            GatewayEvent onTurnProbingComplete = (arg1, arg2) =>
            {
                if (arg1 != "OnTurnProbingComplete")
                    return;
                MineTra.Contracts.Gateway.Models.TurnProbingResult turnProbingResult;
                // A payload that does not parse only skips this log line; tcs is still completed
                // with true, so the wait reports success.
                if (TryParseTurnProbingResult(arg2, out turnProbingResult))
                    _logService.Info($"Stun Servers at login: Selected Servers: {string.Join(",", turnProbingResult.SelectedServers)};RTT: {string.Join(",", turnProbingResult.ServerRtt.Select(o => $"{o.Host},rtt={o.Rtt}"))}");
                // SetResult throws if a second OnTurnProbingComplete arrives before the handler is
                // removed in the finally block. That exception would surface inside the gateway's
                // event dispatch, not here.
                tcs.SetResult(true);
            };
            try
            {
                // The handler is attached before the call that starts probing, so a fast
                // completion event is not missed.
                _eventGateway.OnEvent += onTurnProbingComplete;
                // The delay starts before the engine call, so the timeout covers the
                // SetGlobalStunServers call itself as well as the probing that follows.
                var delayTask = _taskFactory.Delay(timeout, ct);
                result = _eventGateway.SetGlobalStunServers(servers, probingIntervalSec) != -1;
                // Port multiplexing is configured right after the servers are set and before the
                // wait. StartAudioEngineAsync makes the same call only when turn probing is off,
                // so with probing on this is where it happens.
                if (_userPreferenceCacheService.General.TurnPortMultiplex)
                    _eventGateway.ConfigTurnPortMultiplex(_proxyAdapter.ProxyInfo);

                // A -1 return from SetGlobalStunServers ends the wait at once. The finally block
                // still detaches the handler.
                if (!result) return false;

                await _taskFactory.WhenAny(tcs.Task, delayTask);
                // If the delay wins (timeout or cancellation), tcs is still pending and the result
                // is false.
                result = tcs.Task.IsCompleted && tcs.Task.Result;
            }
            catch (Exception e)
            {
                // Any exception, including one thrown by the engine calls, is logged here and not
                // rethrown. result then keeps the value it held when the exception occurred.
                _logService.Error(e, $"Exception while setting global stun servers. Cancelled: {ct.IsCancellationRequested}");
            }
            finally
            {
                _eventGateway.OnEvent -= onTurnProbingComplete;
            }

            return result;
        }

        /// <summary>
        /// Only stores dependencies and prepares shared state; no gateway is created here. The
        /// factory builds gateways later, in StartAudioEngineAsync.
        /// </summary>
        public GatewayService(ILogService logService,
                              IApplicationSettingsCacheService applicationSettingsCacheService,
                              IUserPreferenceCacheService userPreferenceCacheService,
                              IUserInfoCacheService userInfoCacheService,
                              IQosRepository qosRepository,
                              IEventAggregator eventAggregator,
                              ITaskFactory taskFactory,
                              IAesUtilities aesUtilities,
                              INotificationService notificationService,
                              IPerformanceGauge preformanceGauge,
                              IContainerProvider containerProvider,
                              IConcurrentActionQueueFactory concurrentActionQueueFactory,
                              ISocketObjectMonitorService socketObjectMonitor,
                              IEventGatewayFactory eventGatewayFactory,
                              IAssemblyService assemblyService,
                              IVdiModeService vdiModeService,
                              IProxyAdapter proxyAdapter,
                              IEnvironmentService environmentService,
                              IDispatcherProvider dispatcherProvider,
                              IAudioProfileStore audioProfileStore,
                              IRecordingIndicatorService recordingIndicatorService,
                              ICallRecordReconciliationService callRecordReconciliationService,
                              IComplianceExpectedRecordingService complianceExpectedRecordingService)
        {
            _logService = logService;
            // Only the path is built here. StartAudioEngineAsync creates the directory, if it does
            // not exist, just before it starts the engine.
            _logFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Dalmemex_Technologies\QuabeVia\log");
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _proxyAdapter = proxyAdapter;
            _qosRepository = qosRepository;
            _eventAggregator = eventAggregator;
            _taskFactory = taskFactory;
            _notificationService = notificationService;
            _preformanceGauge = preformanceGauge;
            _aesUtilities = aesUtilities;
            _containerProvider = containerProvider;
            _socketObjectMonitor = socketObjectMonitor;
            _eventGatewayFactory = eventGatewayFactory;
            _vdiModeService = vdiModeService;
            _assemblyService = assemblyService;
            _environmentService = environmentService;
            _dispatcherProvider = dispatcherProvider;
            _audioProfileStore = audioProfileStore;
            _recordingIndicatorService = recordingIndicatorService;
            _callRecordReconciliationService = callRecordReconciliationService;
            _complianceExpectedRecordingService = complianceExpectedRecordingService;

            new LogEventBuilder(_logService).Message("Starting Gateway event processing thread.").Info();
            _userInfoCacheService = userInfoCacheService;

            // The queue runs before any gateway exists. Commands enqueued that early reach a null
            // _eventGateway, and their null-conditional calls then do nothing.
            _concurrentActionPriorityQueue = concurrentActionQueueFactory.Create();
            _concurrentActionPriorityQueue.Start();

            // Only the keys are used. Open adds each opened gateway, and CloseGateWay removes it
            // with TryRemove before closing it.
            _gatewayMap = new ConcurrentDictionary<IEventGateway, int>();

            // One AlarmStatus object is reused for every QoS service report.
            // ProcessQosServiceReport overwrites its three fields before handing them to the
            // repository.
            _alarmObj = new AlarmStatus();
        }

        #region Gateway calls
        /// <summary>
        /// Returns the static starting flag: 1 while StartAudioEngineAsync is inside its start
        /// callback, otherwise 0. FetchStaleGateways uses it to spare the current gateway.
        /// </summary>
        public long IsStartingAudioEngine()
        {
            return Interlocked.Read(ref _audioEngineStarted);
        }

        public int GetChannelVolume(ButtonArr buttonArr)
        {
            // Only the gateway is null-checked; buttonArr must be non-null. Gives -1 when no
            // gateway exists.
            return _eventGateway?.GetChOutputLevel(buttonArr.C9RefNum) ?? -1;
        }

        public IEnumerable<string> GetInputAudioDeviceNames()
        {
            // Returns null, not an empty sequence, when no gateway exists. The same holds for the
            // three device lists below, so callers must check for null before enumerating.
            return _eventGateway?.GetAudioInputDeviceNames();
        }

        public IEnumerable<string> GetOutputAudioDeviceNames()
        {
            return _eventGateway?.GetAudioOutputDeviceNames();
        }

        public IEnumerable<WindowsAudioDevice> GetInputAudioDevices()
        {
            return _eventGateway?.GetAudioInputDevices();
        }

        public IEnumerable<WindowsAudioDevice> GetOutputAudioDevices()
        {
            return _eventGateway?.GetAudioOutputDevices();
        }

        /// <summary>
        /// Chooses the gateway entry point by thread. On the dispatcher thread it calls
        /// SetChannelOutputVolume; on any other thread it calls DirectSetChannelOutputVolume.
        /// SetChannelVolumeAsync, in contrast, always uses SetChannelOutputVolume from a
        /// task-factory thread.
        /// </summary>
        public void SetChannelVolume(string c9RefNum, int volume)
        {
            //if the set channel volume is being called from the UI thread, the task used to be executed
            //assynchronously from the gateway task queue. This means that the call done from the UI would atually
            //fire the hold timer on the gateway service. Using the gateway queue would ensure that the command
            //is executed synchronously and
            if (_dispatcherProvider.Dispatcher.CheckAccess())
                _eventGateway?.SetChannelOutputVolume(c9RefNum, volume);
            else
                _eventGateway?.DirectSetChannelOutputVolume(c9RefNum, volume);
        }

        /// <summary>
        /// The whole map, keyed by channel ref, goes to the engine in a single call rather than one
        /// call per channel.
        /// </summary>
        public void SetMultipleChannelOutputVolume(Dictionary<string, int> channelVolumeMap)
        {
            _eventGateway?.SetMultipleChannelOutputVolume(channelVolumeMap);
        }

        /// <summary>
        /// Always uses the direct engine entry point, whatever thread calls it.
        /// </summary>
        public void DirectSetChannelVolume(string c9RefNum, int volume)
        {
            _eventGateway?.DirectSetChannelOutputVolume(c9RefNum, volume);
        }

        public void SetOutputEqFilterGain(int eqPreset, AudioDeviceTarget device)
        {
            _eventGateway?.SetOutputEqFilterGain(eqPreset, device);
        }

        public void SetAudioDevices(AudioDeviceTarget device, string[] parameters)
        {
            _eventGateway?.SetAudioDeviceOptions(device, parameters);
        }

        public int SetOutputVolumePan(string c9RefNum, float left, float right)
        {
            return _eventGateway?.SetOutputVolumePan(c9RefNum, left, right) ?? -1;
        }

        /// <summary>
        /// The third engine argument is fixed at 1.0f. Returns null rather than an empty array when
        /// no gateway exists.
        /// </summary>
        public sbyte[] PlayAudioHistory(PlayAudioHistoryFunc function, int timeInSeconds)
        {
            return _eventGateway?.PlayAudioHistory(function, timeInSeconds, 1.0f);
        }

        /// <summary>
        /// The device enum is cast to its integer value for the engine. Gives -1 when no gateway
        /// exists; otherwise the engine's result is passed through unchanged.
        /// </summary>
        public int PlayFileAsMicrophone(bool start, AudioDeviceTarget device, string filename, bool loop, bool mix, float vol)
        {
            return _eventGateway?.PlayFileAsMicrophone(start, (int)device, filename, loop, mix, vol) ?? -1;
        }

        public int PlayFileLocally(AudioDeviceTarget device, string filename, bool loop, float vol, bool callback = false)
        {
            return _eventGateway?.PlayFileLocallyEx((int)device, filename, loop, vol, callback) ?? -1;
        }

        public int StopPlayFileLocally(int handler)
        {
            return _eventGateway?.StopPlayFileLocallyEx(handler) ?? -1;
        }

        /// <summary>
        /// All five values go to the engine unchanged, with no range checks here. Gives -1 when no
        /// gateway exists.
        /// </summary>
        public int PlayTone(int freq, int levelq15, int duration, int direction, int device)
        {
            return _eventGateway?.PlayTone(freq, levelq15, duration, direction, device) ?? -1;
        }

        /// <summary>
        /// Always passes true as the enable flag, so this method can only turn distortion checking
        /// on. The int filterType is cast to C9FilterType.
        /// </summary>
        public void SetCheckDistortion(int filterType, int fc, int gain, int q, int device)
        {
            _eventGateway?.SetCheckDistortion(true, (C9FilterType)filterType, fc, gain, q, device);
        }

        public void MoveToHandset(string c9RefNum, int device)
        {
            // Runs directly on the caller's thread. SwitchDevice makes the same engine call
            // through the priority queue instead.
            _eventGateway?.MoveToHandset(c9RefNum, device);
        }

        public void SetMicVolume(WebRtcEngineDevice device, int level)
        {
            _eventGateway?.SetMicVolume(level, (int)device);
        }

        public int SetSpeakerVolume(WebRtcEngineDevice device, int level, bool userHardwareVolume = false)
        {
            // retVal is an int? and is null when no gateway exists. In that case its ToString is
            // empty in the log line and the method returns -1. The log also records whether the
            // current gateway is the RPC type.
            var retVal = _eventGateway?.SetSpeakerVolume(level, (int)device, userHardwareVolume);
            new LogEventBuilder(_logService).Message("GatewaySerice.SetSpeakerVolume").Property("RPC", (_eventGateway is RpcEventGateway).ToString()).Property("device", device.ToString()).Property("level", level.ToString()).Property("hardware", userHardwareVolume.ToString()).Property("return", retVal.ToString()).Info();
            return retVal ?? -1;
        }

        public int GetSpeakerVolume(WebRtcEngineDevice device, bool userHardwareVolume = false)
        {
            // Same null handling and logging as SetSpeakerVolume: a missing gateway logs an empty
            // return value and gives -1.
            var retVal = _eventGateway?.GetSpeakerVolume((int)device, userHardwareVolume);
            new LogEventBuilder(_logService).Message("GatewaySerice.GetSpeakerVolume").Property("RPC", (_eventGateway is RpcEventGateway).ToString()).Property("device", device.ToString()).Property("hardware", userHardwareVolume.ToString()).Property("return", retVal.ToString()).Info();
            return retVal ?? -1;
        }

        public int GetAudioInputLevel()
        {
            // The parameterless form always measures the primary speaker input.
            return GetAudioInputLevel(WebRtcEngineDevice.kPrimarySpeaker);
        }

        public int GetAudioInputLevel(WebRtcEngineDevice device)
        {
            if (_eventGateway == null)
                return -1;

            // The engine's raw level is turned into an averaged dBm0 power, using that device's
            // running field, and then back to a linear value. The returned meter level is
            // therefore smoothed over calls.
            var rawLevel = _eventGateway.GetAudioInputLevel((int)device);

            // Each device keeps its own running average in a field passed by ref. Mixing fields
            // between devices would blend their meters. Any unlisted device falls back to
            // _inputSpkrMRaw.
            var mPower = 0.0;
            if (device == WebRtcEngineDevice.kPrimarySpeaker)
                mPower = AudioHelper.CalcAvgPowerdBm0(rawLevel, ref _inputSpkrMPrimary);
            else if (device == WebRtcEngineDevice.kSecondarySpeaker)
                mPower = AudioHelper.CalcAvgPowerdBm0(rawLevel, ref _inputSpkrMSecondary);
            else if (device == WebRtcEngineDevice.kRightHandset)
                mPower = AudioHelper.CalcAvgPowerdBm0(rawLevel, ref _inputSpkrMRight);
            else if (device == WebRtcEngineDevice.kSecondarySpeakerRaw)
                mPower = AudioHelper.CalcAvgPowerdBm0(rawLevel, ref _inputSpkrMSecondaryRaw);
            else if (device == WebRtcEngineDevice.kRightHandsetRaw)
                mPower = AudioHelper.CalcAvgPowerdBm0(rawLevel, ref _inputSpkrMRightRaw);
            else mPower = AudioHelper.CalcAvgPowerdBm0(rawLevel, ref _inputSpkrMRaw);

            // rawLevel is reused to hold the converted linear value that the method returns.
            rawLevel = AudioHelper.ConvertDbToLinScale(mPower);

            return rawLevel;
        }

        public int GetAudioOutputLevel(WebRtcEngineDevice device)
        {
            if (_eventGateway == null)
                return -1;

            var rawLevel = _eventGateway.GetAudioOutputLevel((int)device);

            // Only the three listed devices have smoothing state. For any other device mPower
            // stays 0.0, and that 0 dB value is what gets converted and returned.
            var mPower = 0.0;
            if (device == WebRtcEngineDevice.kPrimarySpeaker)
                mPower = AudioHelper.CalcAvgPowerdBm0(rawLevel, ref _outputBttnM1);
            else if (device == WebRtcEngineDevice.kSecondarySpeaker)
                mPower = AudioHelper.CalcAvgPowerdBm0(rawLevel, ref _outputSpkrM1);
            else if (device == WebRtcEngineDevice.kRightHandset)
                mPower = AudioHelper.CalcAvgPowerdBm0(rawLevel, ref _outputRightM1);

            rawLevel = AudioHelper.ConvertDbToLinScale(mPower);

            return rawLevel;
        }

        public void StartLocalMonitoring()
        {
            // Only the primary speaker can be monitored through this method; no device is chosen
            // by the caller.
            _eventGateway?.SetLocalMonitor(true, (int)WebRtcEngineDevice.kPrimarySpeaker);
        }

        /// <summary>
        /// Both stop methods turn off local monitoring on the primary speaker only, whichever line
        /// type is named.
        /// </summary>
        public void StopShoutdownLocalMonitoring()
        {
            _eventGateway?.SetLocalMonitor(false, (int)WebRtcEngineDevice.kPrimarySpeaker);
        }

        public void StopRingdownLocalMonitoring()
        {
            _eventGateway?.SetLocalMonitor(false, (int)WebRtcEngineDevice.kPrimarySpeaker);
        }

        public bool CheckExclusiveModeSuccess(bool isPlayback, AudioDeviceTarget device)
        {
            // Gives false when no gateway exists, so a caller cannot tell that case from an engine
            // report of failure.
            return _eventGateway?.GetExclusiveMode(isPlayback, device) ?? false;
        }

        public int GetMicVolume(WebRtcEngineDevice device)
        {
            return _eventGateway?.GetMicVolume((int)device) ?? -1;
        }

        public void ConfigureRecording(bool recordingEnabled, string recordingPath, bool isStereo)
        {
            // The fourth engine argument is always true. The caller's enable flag, path and stereo
            // choice are passed through unchanged.
            _eventGateway?.ConfigureRecording(recordingEnabled, recordingPath, isStereo, true);
        }

        public void PlayAudioClip(WebRtcEngineDevice device)
        {
            // Always passes true, so this only starts the clip on the chosen device.
            _eventGateway?.PlayWizardAudioClip(true, (int)device);
        }

        public int SetExtraMicGain(bool enable, int boost, WebRtcEngineDevice device)
        {
            return _eventGateway?.SetExtraMicGain(enable, boost, (int)device) ?? -1;
        }

        public int SetSystemMicInputMute(bool mute, WebRtcEngineDevice device)
        {
            return _eventGateway?.SetSystemMicInputMute(mute, (int)device) ?? -1;
        }

        public void SetPrivacy(IButtonArr button, bool privacy)
        {
            // button must be non-null. Its C9RefNum is the channel key, exactly as in the string
            // overload below.
            _eventGateway?.SetPrivacy(button.C9RefNum, privacy);
        }

        public void SetPrivacy(string c9Ref, bool privacy)
        {
            _eventGateway?.SetPrivacy(c9Ref, privacy);
        }

        public int? UpdateSfuVcSet(string[] sfuList)
        {
            // Returns null rather than -1 when no gateway exists, unlike most int members here.
            // SetRecordingFileRotation below behaves the same way.
            return _eventGateway?.UpdateSfuVcSet(sfuList);
        }

        public int? SetRecordingFileRotation(bool enable, int secondsInterval)
        {
            return _eventGateway?.SetRecordingRotation(enable, secondsInterval);
        }
        public void UpdateSfuSocketId(string c9Ref, string socketId)
        {
            // The cached value is kept even when _eventGateway is null, so ReadSfuSocketId can
            // still answer. This Dictionary is not thread-safe.
            _sfuSocketIdCache[c9Ref] = socketId;
            _eventGateway?.UpdateSfuSocketId(c9Ref, socketId);
        }
        public string ReadSfuSocketId(string c9Ref)
        {
            // An unknown c9Ref gives an empty string, not null.
            return _sfuSocketIdCache.ContainsKey(c9Ref) ? _sfuSocketIdCache[c9Ref] : string.Empty;
        }

        /// <summary>
        /// Handlers are re-attached on the caller's thread, and the engine login then runs on the
        /// task factory so the caller is not blocked. The returned int is the engine's login
        /// result, or -1 when there was no gateway.
        /// </summary>
        public async Task<int> Login(IUserInfo userInfo)
        {
            if (_eventGateway != null)
            {
                // Remove-then-add keeps exactly one subscription when Login runs more than once on
                // the same gateway.
                _eventGateway.OnEvent -= OnEvent;
                _eventGateway.OnEvent += OnEvent;
                _eventGateway.OnHidDeviceData -= OnHidDeviceData;
                _eventGateway.OnHidDeviceData += OnHidDeviceData;

                // RPC recovery is configured only in validated VDI mode, with the
                // EnableVdiReconnect preference as its value.
                if (_vdiModeService.VdiMode == VdiMode.Validated)
                {
                    _eventGateway?.SetEnableRpcRecovery(_userPreferenceCacheService.General.EnableVdiReconnect);
                }
            }

            return await _taskFactory.StartNew(
                () =>
                {
                    // The field is read afresh when the task runs, so it is checked again here; -1
                    // means no gateway.
                    if (_eventGateway == null) return -1;
                    // The application parameter wins when it is non-empty; otherwise the
                    // user-preference SSL primary is used.
                    var soPrimary = string.IsNullOrEmpty(_applicationSettingsCacheService.ApplicationParameters.SoPrimary)
                                        ? _userPreferenceCacheService.Misc.SoPrimarySsl
                                        : _applicationSettingsCacheService.ApplicationParameters.SoPrimary;
                    // The engine takes this flag as the string "1" or "0".
                    var ignoreIcmDoNotDisturb = _userPreferenceCacheService.General.IcmDoNotDisturb ? "1" : "0";

                    // The auth token comes from the cached user info, while the names, ids,
                    // session and firm come from the userInfo argument. The tenth argument is
                    // always false, and the version string is trimmed before it is sent.
                    return _eventGateway.Login(
                        _userInfoCacheService.Value.LoginInfo.SoAuthToken,
                        _proxyAdapter.ProxyInfo,
                        soPrimary,
                        userInfo.LoginInfoIface.LastName,
                        userInfo.LoginInfoIface.FirstName,
                        userInfo.LoginInfoIface.UserId,
                        userInfo.SessionId,
                        userInfo.LoginInfoIface.FirmName,
                        userInfo.LoginInfoIface.FirmId,
                        false,
                        ignoreIcmDoNotDisturb,
                        _assemblyService.GetLoginVersion().Trim());
                });
        }

        /// <summary>
        /// Does nothing when Misc is null or IceDebug is empty. The first engine argument is always
        /// an empty string.
        /// </summary>
        void SetIceDebug(IUserPreferenceCacheService userPreferenceCacheService)
        {
            if (string.IsNullOrEmpty(userPreferenceCacheService.Misc?.IceDebug))
                return;

            _eventGateway?.setIceDebug(string.Empty, userPreferenceCacheService.Misc.IceDebug);
        }

        /// <summary>
        /// Returns false without touching the gateway when the user info or preferences are
        /// missing. Otherwise _eventGateway must already be set, as StartAudioEngineAsync does just
        /// before it calls Open.
        /// </summary>
        public async Task<bool> Open(CancellationTokenSource tokenSource)
        {
            if (_userInfoCacheService?.Value == null || _userPreferenceCacheService == null) return false;
            // An RPC gateway must finish async Initialize with the auth token before anything
            // else. A false result aborts Open. Local gateways use the synchronous overload.
            if (_eventGateway is RpcEventGateway)
            {
                // UseRpcProxy is an int; only the value 1 turns the proxy flag on, and any other
                // value sends false.
                if (!await _eventGateway.Initialize(_userInfoCacheService.Value.LoginInfo.SoAuthToken, tokenSource, _vdiModeService.UseRpcProxy == 1)) return false;

                // The WASAPI output preference is pushed right after RPC initialization succeeds,
                // before the recording gateway is initialized.
                _eventGateway.SetOutputDeviceWasapiForVDI(_userPreferenceCacheService.AudioSpkr.OutputDeviceWasapi);
                _eventGatewayForVdiRecording?.Initialize(5, _logFilePath, false);
            }
            else
            {
                // A local gateway gets the BroadcastOpt preference as its third argument. The
                // first two arguments match those the VDI recording gateway gets on the RPC path.
                _eventGateway.Initialize(5, _logFilePath, _userPreferenceCacheService.General.BroadcastOpt);
            }

            // Every opened gateway is registered in _gatewayMap. Handlers are attached here only on
            // the first Open; a later gateway from StartAudioEngineAsync gets them in Login.
            _gatewayMap.TryAdd(_eventGateway, _eventGateway.GetHashCode());
            if (!_eventGatewayInitialized)
            {
                _eventGatewayInitialized = true;
                _eventGateway.OnEvent += OnEvent;

                _eventGateway.OnHidDeviceData += OnHidDeviceData;
            }

            return true;
        }

        public void Logoff()
        {
            // Reconnecting is cleared and logoff listeners are told before the gateway is closed.
            Reconnecting = false;

            Action handler = gatewayLogOff;
            if (handler != null)
                handler();

            // Marks the loopback test so it stops using a gateway that is about to close.
            if (_loopbackTest != null)
                _loopbackTest.GatewayHasBeenClosed = true;

            // Only the current gateway is closed, with false as its first argument. It stays in
            // _gatewayMap, whereas CloseGateWay removes a gateway and passes true.
            _eventGateway?.Close(false, "logoff");
        }

        public int SubscribeToIntercom(string c9RefNum, int volume, bool icmMute, bool privacyEnabled, bool audioHistoryEnabled, bool enableRecording = true, bool isHootTalker = false)
        {
            // Intercom subscriptions always use group 0, and map mute to kIcmMute rather than
            // kGlobalMute.
            return _eventGateway?.SubscribeToChannel(c9RefNum, 0, volume, icmMute ? C9GlobalMuteType.kIcmMute : C9GlobalMuteType.kUngroup, privacyEnabled, audioHistoryEnabled, enableRecording, isHootTalker) ?? -1;
        }

        /// <summary>
        /// Sends the button's GroupId, while the string overload below always sends group 0. The
        /// globalMute flag picks kGlobalMute, and false picks kUngroup.
        /// </summary>
        public int SubscribeToChannel(IButtonArr button, int volume, bool globalMute, bool privacyEnabled, bool audioHistoryEnabled, bool enableRecording = true, bool isHootTalker = false)
        {
            return _eventGateway?.SubscribeToChannel(button.C9RefNum, button.GroupId, volume, globalMute ? C9GlobalMuteType.kGlobalMute : C9GlobalMuteType.kUngroup, privacyEnabled, audioHistoryEnabled, enableRecording, isHootTalker) ?? -1;
        }

        public int SubscribeToChannel(string c9RefNum, int volume, bool globalMute, bool privacyEnabled, bool audioHistoryEnabled, bool enableRecording = true, bool isHootTalker = false)
        {
            return _eventGateway?.SubscribeToChannel(c9RefNum, 0, volume, globalMute ? C9GlobalMuteType.kGlobalMute : C9GlobalMuteType.kUngroup, privacyEnabled, audioHistoryEnabled, enableRecording, isHootTalker) ?? -1;
        }

        public void UnsubscribeFromChannel(IButtonArr button)
        {
            _eventGateway?.UnSubscribeFromChannel(button.C9RefNum);
        }

        public void UnsubscribeFromChannel(string c9RefNum)
        {
            _eventGateway?.UnSubscribeFromChannel(c9RefNum);
        }

        /// <summary>
        /// Removes the button's shared object through its own engine call. UnsubscribeFromChannel
        /// uses a different call.
        /// </summary>
        public void UnSetChannel(IButtonArr button)
        {
            _eventGateway?.UnSetSharedObject(button.C9RefNum);
        }

        public void RingdownConnect(string c9refNumber, bool pushToTalk, bool privacy, HoldTypeEnum holdType, AudioDeviceTarget deviceTarget)
        {
            new LogEventBuilder(_logService).Message("ringdownConnect").Property("c9RefNumber", c9refNumber).Property("ptt", pushToTalk.ToString()).Property("iface", deviceTarget.ToiFace().ToString()).Debug();

            // Connect and disconnect commands go through the priority queue so they keep their
            // order relative to engine events.
            _concurrentActionPriorityQueue.Enqueue(() => { _eventGateway?.ConnectToChannel(c9refNumber, pushToTalk, privacy, holdType, deviceTarget); });
        }

        /// <summary>
        /// Shoutdown, hoot and intercom connects from a button all end in
        /// ConnectToChannelOnHandset, sending only the ref, push-to-talk and device. The work is
        /// queued, so this method returns before the engine call runs.
        /// </summary>
        public void ShoutdownConnect(IButtonArr buttonArr, bool pushToTalk, AudioDeviceTarget deviceTarget)
        {
            new LogEventBuilder(_logService).Message("shoutdownConnect").Property("c9RefNumber", buttonArr.C9RefNum).Property("ptt", pushToTalk.ToString()).Property("iface", deviceTarget.ToiFace().ToString()).Debug();
            _concurrentActionPriorityQueue.Enqueue(() => { _eventGateway?.ConnectToChannelOnHandset(buttonArr.C9RefNum, pushToTalk, deviceTarget); });
        }

        public void HootConnect(IButtonArr buttonArr, bool pushToTalk, AudioDeviceTarget deviceTarget)
        {
            new LogEventBuilder(_logService).Message("hootConnect").Property("c9RefNumber", buttonArr.C9RefNum).Property("ptt", pushToTalk.ToString()).Property("iface", deviceTarget.ToiFace().ToString()).Debug();
            _concurrentActionPriorityQueue.Enqueue(() => { _eventGateway?.ConnectToChannelOnHandset(buttonArr.C9RefNum, pushToTalk, deviceTarget); });
            new LogEventBuilder(_logService).Message("HootConnect").Property("c9RefNumber", buttonArr.C9RefNum).Debug();
        }

        public void ShoutdownConnect(string c9RefNum, bool pushToTalk, AudioDeviceTarget deviceTarget)
        {
            new LogEventBuilder(_logService).Message("hootConnect").Property("c9RefNumber", c9RefNum).Property("ptt", pushToTalk.ToString()).Property("iface", deviceTarget.ToiFace().ToString()).Debug();
            _concurrentActionPriorityQueue.Enqueue(() => { _eventGateway?.ConnectToChannelOnHandset(c9RefNum, pushToTalk, deviceTarget); });
        }

        /// <summary>
        /// This overload sends no device target and writes no log line, unlike the overload below.
        /// </summary>
        public void ShoutdownConnect(string[] vcnames, bool pushToTalk)
        {
            _concurrentActionPriorityQueue.Enqueue(() => { _eventGateway?.ConnectToChannel(vcnames, pushToTalk); });
        }

        public void ShoutdownConnect(string[] vcnames, bool pushToTalk, AudioDeviceTarget deviceTarget)
        {
            new LogEventBuilder(_logService).Message("shoutdownConnect").Property("vcnames", vcnames.ToString()).Property("ptt", pushToTalk.ToString()).Property("iface", deviceTarget.ToiFace().ToString()).Debug();

            _concurrentActionPriorityQueue.Enqueue(() => { _eventGateway?.ConnectToChannel(vcnames, pushToTalk, deviceTarget); });
        }

        public void IntercomConnect(IButtonArr buttonArr, bool pushToTalk, AudioDeviceTarget deviceTarget)
        {
            new LogEventBuilder(_logService).Message("shoutdownConnect").Property("c9refNumber", buttonArr.C9RefNum).Property("ptt", pushToTalk.ToString()).Property("iface", deviceTarget.ToiFace().ToString()).Debug();
            _concurrentActionPriorityQueue.Enqueue(() => { _eventGateway?.ConnectToChannelOnHandset(buttonArr.C9RefNum, pushToTalk, deviceTarget); });
        }

        public void HootConnect(string[] vcnames, bool pushToTalk, AudioDeviceTarget deviceTarget)
        {
            new LogEventBuilder(_logService).Message("hootConnect").Property("vcnames", vcnames.ToString()).Property("ptt", pushToTalk.ToString()).Property("iface", deviceTarget.ToiFace().ToString()).Debug();
            _concurrentActionPriorityQueue.Enqueue(
                () =>
                {
                    // Each channel is connected in turn inside one queued action, so no other
                    // queued work runs between them.
                    foreach (var vcname in vcnames)
                    {
                        _eventGateway?.ConnectToChannelOnHandset(vcname, pushToTalk, deviceTarget);
                    }
                });
        }

        /// <summary>
        /// The only connect that sends dial digits together with privacy, hold type, mute-mic and
        /// box-on flags. All of them reach ConnectToChannel in one queued action.
        /// </summary>
        public void CloudDialToneDial(string c9refNumber, string dialDigits, bool pushToTalk, bool privacy,
            HoldTypeEnum holdType, AudioDeviceTarget deviceTarget, bool muteMic, bool boxOn)
        {
            new LogEventBuilder(_logService).Message("shoutdownConnect")
                .Property("c9refNumber", c9refNumber)
                .Property("ptt", pushToTalk.ToString())
                .Property("iface", deviceTarget.ToiFace().ToString()).Debug();
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                _eventGateway?.ConnectToChannel(c9refNumber, pushToTalk, privacy, holdType, deviceTarget, dialDigits, muteMic, boxOn);
            });
        }

        /// <summary>
        /// Privacy is fixed off, hold type to eHoldNow, the mic unmuted and box-on off. Only the
        /// ref, digits, push-to-talk flag and device come from the caller.
        /// </summary>
        public void SipIntercomConnect(string c9refNumber, string dialDigits, bool pushToTalk,
            AudioDeviceTarget deviceTarget)
        {
            new LogEventBuilder(_logService).Message("SipIntercomConnect")
                .Property("c9refNumber", c9refNumber)
                .Property("ptt", pushToTalk.ToString())
                .Property("iface", deviceTarget.ToiFace().ToString())
                .Property("digits", dialDigits)
                .Debug();
            _concurrentActionPriorityQueue.Enqueue(() =>
            {
                _eventGateway?.ConnectToChannel(c9refNumber, pushToTalk, false, HoldTypeEnum.eHoldNow, deviceTarget, dialDigits, false, false);
            });
        }

        /// <summary>
        /// Called directly rather than queued, so it can run before connect commands that are still
        /// waiting in the queue.
        /// </summary>
        public void StartStopReportAudioLevel(bool start, AudioDeviceTarget device)
        {
            _eventGateway?.StartStopReportAudioLevel(start, device);
        }

        /// <summary>
        /// A direct engine call that gives -1 when no gateway exists.
        /// </summary>
        public int PushToSignal(string vcname, bool enable)
        {
            return _eventGateway?.PushToSignal(vcname, enable) ?? -1;
        }

        /// <summary>
        /// Queued, so disconnects keep their order with earlier connects. clearHold defaults to
        /// true.
        /// </summary>
        public void DisconnectFromChannel(IButtonArr button, bool clearHold = true)
        {
            _concurrentActionPriorityQueue.Enqueue(() => { _eventGateway?.DisconnectFromChannel(button.C9RefNum, clearHold); });
        }

        public void DisconnectFromChannel(string vcname, bool clearHold = true)
        {
            _concurrentActionPriorityQueue.Enqueue(() => { _eventGateway?.DisconnectFromChannel(vcname, clearHold); });
        }

        /// <summary>
        /// The action receives _eventGateway as it is when the queue runs the action, which can be
        /// null, so the action must handle a null gateway itself.
        /// </summary>
        public void RunOnGatewayQueue(Action<IEventGateway> action)
        {
            _concurrentActionPriorityQueue.Enqueue(() => { action(_eventGateway); });
        }

        /// <summary>
        /// Hands back the queue's task for this action instead of returning as soon as it is
        /// enqueued, as RunOnGatewayQueue does.
        /// </summary>
        public async Task RunOnGatewayQueueAsync(Action<IEventGateway> action)
        {
            await _concurrentActionPriorityQueue.TaskEnqueue(() => { action(_eventGateway); });
        }

        public string SafeReadCallStatistics(string vcname, ReportType reportType, bool printLog)
        {
            try
            {
                return _eventGateway?.ReadCallStatistics(vcname, reportType, printLog);
            }
            catch (Exception e)
            {
                new LogEventBuilder(_logService).Message("Unable to read call statistics.").Exception(e).Error();
            }

            // Reached only after an exception. A null gateway returns null from the try block, not
            // an empty string.
            return string.Empty;
        }

        public void SetUiCallId(string vcName, string id, string ts)
        {
            try
            {
                // A null id or ts is sent as an empty string. Exceptions are logged and not
                // rethrown, so callers see no failure.
                _eventGateway?.SetUiCallId(vcName, id ?? string.Empty, ts ?? string.Empty);
            }
            catch (Exception e)
            {
                new LogEventBuilder(_logService).Message("Unable to set UI call id.").Exception(e).Error();
            }
        }

        /// <summary>
        /// Sent directly and not queued. SendDigits makes the same SendToPeer call through the
        /// queue, with an empty peer id.
        /// </summary>
        public int? SendMessageToPeer(string vcname, string remotePeerId, string remoteSocketId, string message)
        {
            return _eventGateway?.SendToPeer(vcname, remotePeerId, remoteSocketId, message);
        }

        public void MuteChannel(string c9refNumber, bool mute)
        {
            // Mute changes share the queue with connects, so a mute issued after a connect runs
            // after that connect.
            _concurrentActionPriorityQueue.Enqueue(() => { _eventGateway?.SetChannelMicMute(c9refNumber, mute); });
        }

        public void SendDigits(string c9refNumber, string remoteSocketId, string instantMessage, AudioDeviceTarget device, string tones)
        {
            _concurrentActionPriorityQueue.Enqueue(
                () =>
                {
                    _eventGateway?.SendToPeer(c9refNumber, String.Empty, remoteSocketId, instantMessage);
                    new LogEventBuilder(_logService).Message("DTMF is invoked").Property("c9RefNumber", c9refNumber).Property("msg", instantMessage).Info();
                    // Only decimal digit characters produce a local DTMF tone; others such as '*'
                    // or '#' are skipped. The instant message is sent once, before the tones.
                    foreach (var x in tones)
                    {
                        int num;
                        // Each character is parsed on its own. For example, tones "12#" plays 1
                        // then 2 and skips '#', and "10" plays 1 then 0 rather than ten.
                        if (Int32.TryParse(x.ToString(), out num))
                        {
                            // The volume is read from the DtmfTonesVolumeDBm0 preference when the
                            // queued action runs, not when SendDigits was called.
                            _eventGateway?.PlayDtmfTone(num, 0, _userPreferenceCacheService.General.DtmfTonesVolumeDBm0, 100, 0,
                                (int)device);
                        }
                    }
                });
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Marks any loopback test as closed, so it stops using the gateway, and then closes every
        /// stale gateway through CloseGateWay.
        /// </summary>
        private void Close(string message)
        {
            if (_loopbackTest != null)
                _loopbackTest.GatewayHasBeenClosed = true;

            CloseGateWay(message);
        }

        private void CloseGateWay(string message)
        {
            // Removal from the map is the guard: only the caller that wins TryRemove closes and
            // disposes a gateway, so a gateway is never closed twice.
            foreach (var staleGateway in FetchStaleGateways())
            {
                int removeValue;
                if (_gatewayMap.TryRemove(staleGateway, out removeValue))
                {
                    staleGateway.OnEvent -= OnEvent;
                    // Only OnEvent is detached before the close. Close receives true here, whereas
                    // Logoff passes false.
                    staleGateway.Close(true, message);
                    staleGateway.Dispose();
                }
            }
        }

        /// <summary>
        /// Lazily yields map keys. The gateway that is mid-start (flag set) is left out, so
        /// recovery does not close it.
        /// </summary>
        private IEnumerable<IEventGateway> FetchStaleGateways()
        {
            // A ConcurrentDictionary can be enumerated while CloseGateWay removes keys through
            // TryRemove. The enumeration is not a snapshot, so a key removed meanwhile may or may
            // not be seen.
            foreach (var gateway in _gatewayMap)
            {
                //GetStatusForUi can method can be null reference where _eventGateway is not initialized yet
                if (gateway.Key == null) continue;
                //During RPC recovery, IsStartingAudioEngine would set to 1(true) and set back to zero
                //after StartEngine returns. During this time Recovery thread should not Close any gate waYs
                if (IsStartingAudioEngine() != 0 && _eventGateway == gateway.Key)
                    continue;
                yield return gateway.Key;
            }
        }

        private void OnEvent(string arg1, string arg2)
        {
            // Engine callbacks are never handled on the caller's thread; each is queued onto the
            // same priority queue as connect/disconnect commands, so events and commands run in
            // one order and BreakupEvents never runs concurrently with itself.
            _concurrentActionPriorityQueue.Enqueue(() => { BreakupEvents(new Arguments() { ArgString1 = arg1, ArgString2 = arg2 }); });
        }

        /// <summary>
        /// HID data is not queued, unlike OnEvent. Copying the delegate to a local before the null
        /// check keeps an unsubscribe between the check and the call from causing a null
        /// invocation.
        /// </summary>
        private void OnHidDeviceData(int device, byte[] data)
        {
           var handler = hidReadEvent;
           if (handler != null) handler(device, data);
        }

        /// <summary>
        /// Runs on the priority queue, one event at a time, and dispatches on the event name. Only
        /// soUpdated and soSubscribed catch their own exceptions; in the other cases a malformed
        /// payload throws out of the queued action before any listener runs.
        /// </summary>
        private void BreakupEvents(Arguments eventArg)
        {
            switch (eventArg.ArgString1)
            {
                #region To be deprecated

                case "soMessage":
                    // SocketId is updated before listeners run, so a SoMessage handler can already
                    // read the new value.
                    SocketId = eventArg.ArgString2;
                    Action<string> soMessageHandler = SoMessage;
                    if (soMessageHandler != null) soMessageHandler(eventArg.ArgString2);
                    break;
                case "soUpdated":
                    try
                    {
                        // GetSocketObject may return null when the array has fewer than 2 items.
                        // The catch below then logs the NullReferenceException and no SoUpdated is
                        // raised.
                        var so = GetSocketObject(eventArg);
                        // A recorder with reason None is attached to the socket object, and its
                        // message is logged before the indicator update and the SoUpdated event.
                        var recorderReasons = new SocketObjectRecorder(so.SoName, RecorderReason.None);
                        new LogEventBuilder(_logService).Message(recorderReasons.GenerateMessage(so, RecordedWhen.After)).Info(Loggers.Splunk);
                        so.SocketObjectRecorder = recorderReasons;
                        //Only update the UI when recordings occur
                        //Need to display this on the proper indicator
                        _recordingIndicatorService.SetRecordFileFromSo(so.RecordingFileName());

                        var soUpdatedHandler = SoUpdated;
                        if (soUpdatedHandler != null) soUpdatedHandler(this, new SoUpdatedEventArgs { SocketObject = so });
                    }
                    catch (Exception exception)
                    {
                        LogSoUpdatedError(exception);
                    }
                    break;
                case "onPeerTimeoutDisconnected":
                    new LogEventBuilder(_logService).Message("onPeerTimeoutDisconnected").Info();
                    // No try/catch here, so a payload that fails to deserialize throws before
                    // FakeSoUpdated is raised.
                    var obj = JsonConvert.DeserializeObject<FakeSoObject>(eventArg.ArgString2);

                    var fakeHandler = FakeSoUpdated;
                    if (fakeHandler != null) fakeHandler(this, obj);
                    break;
                case "soSubscribed":
                    try
                    {
                        var jsonObject = JArray.Parse(eventArg.ArgString2);
                        // Index 0 of the array is the channel name as a string; that name and the
                        // extracted session go to listeners as one tuple.
                        var channelName = jsonObject[0].Value<string>();
                        // Index 1 is an object keyed by session id. Only its first property is
                        // extracted.
                        var session = ExtractSession(jsonObject[1].First);
                        var soHandler = SoSubscribed;
                        if (soHandler != null) soHandler(new Tuple<string, Session>(channelName, session));
                    }
                    catch (Exception exception)
                    {
                        LogSoSubscribedError(exception);
                    }
                    break;
                #endregion
                #region currently needed

                case "onSendSyslog":
                    new LogEventBuilder(_logService).Message("onSendSyslog").Property("args", eventArg.ArgString2).Info(Loggers.LogFile);
                    // The raw args are always logged to file first. Reconciliation follows only
                    // when the payload carries a filename.
                    ReconcileAndLog(eventArg);
                    break;
                case "onReconnectSoStart":
                    StartReconnect();
                    new LogEventBuilder(_logService).Message("onReconnectSoStart").Info();
                    break;
                case "onReconnectSoSuccess":
                    // Reconnecting is cleared before UpdateSocketId listeners receive the new
                    // socket id from the payload.
                    EndReconnect(true);
                    var uidHandler = UpdateSocketId;
                    if (uidHandler != null) uidHandler(eventArg.ArgString2);
                    new LogEventBuilder(_logService).Message("onReconnectSoSuccess").Info();
                    break;
                case "onReconnectSoFailed":
                // A failed reconnect and a generic exception share handling: reconnect state is
                // cleared and Exception listeners are told.
                case "onException":
                    EndReconnect(false);
                    LogSoException(eventArg.ArgString2);
                    Action<string> exceptionHandler = Exception;
                    if (exceptionHandler != null) exceptionHandler(eventArg.ArgString2);
                    break;
                case "onQosReport":
                    var qosReportHandler = QosReport;
                    if (qosReportHandler != null) qosReportHandler();
                    break;
                case "PeerQosFullReports":
                    if (!_enableQosReport) break;
                    // QoS parsing runs off the queue on a task, so a slow report does not hold
                    // up other events. These handlers may run concurrently with each other.
                    Task.Run(() => SendQosFullReport(eventArg.ArgString2));
                    break;
                case "QosServiceReport":
                    if (!_enableQosReport) break;
                    // Both QoS cases hand their work to Task.Run without awaiting it. Exceptions
                    // in those tasks do not reach the queue or this method.
                    Task.Run(() => ProcessQosServiceReport(eventArg.ArgString2));
                    break;
                case "onWebRtcError":
                    var webRtcErrorHandler = WebRtcError;
                    if (webRtcErrorHandler != null) webRtcErrorHandler();
                    break;
                case "onWebRtcNetworkError":
                    var webRtcError = JsonConvert.DeserializeObject<WebRtcNetworkError>(eventArg.ArgString2, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                    // Only the "noroute" rate gets the extra warning log, but listeners receive
                    // every network error.
                    if (webRtcError.Rate == "noroute")
                    {
                        LogWebRtcNetworkError(webRtcError);
                    }
                    var webRtcNetworkErrorHandler = WebRtcNetworkError;
                    if (webRtcNetworkErrorHandler != null) webRtcNetworkErrorHandler(webRtcError);
                    break;
                case "onDiagnosticMessage":
                    // diagnostic is captured by the delayed continuation below and read again when
                    // that continuation runs.
                    var diagnostic = JsonConvert.DeserializeObject<DiagnosticObject>(eventArg.ArgString2, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });

                    if (!string.IsNullOrWhiteSpace(diagnostic.Value))
                    {
                        // The user notification is delayed 1 s and fire-and-forget.
                        // DiagnosticMessage listeners are invoked straight away, before the
                        // notification shows.
                        _taskFactory.Delay(TimeSpan.FromMilliseconds(1000.0))
                            .ContinueWith(task =>
                            {
                                // A non-blank Error text wins over the composed message. For
                                // example, Type "Mic", blank Property and Value "muted" publish
                                // "Mic: muted", while Property "gain" gives "Mic:  gain muted",
                                // with the double space coming from the two appends.
                                if (!string.IsNullOrWhiteSpace(diagnostic.Error))
                                {
                                    _notificationService.Publish(diagnostic.Error, NotificationLevel.Error, persist: false);
                                }
                                else
                                {
                                    var message = new StringBuilder();

                                    if (!string.IsNullOrWhiteSpace(diagnostic.Type))
                                    {
                                        message.Append(diagnostic.Type + ": ");
                                    }

                                    if (!string.IsNullOrWhiteSpace(diagnostic.Property))
                                    {
                                        message.Append(" " + diagnostic.Property + " ");
                                    }

                                    message.Append(diagnostic.Value);

                                    _notificationService.Publish(message.ToString(), NotificationLevel.Error, persist: false);
                                }
                            });
                    }

                    var diagnosticMessageHandler = DiagnosticMessage;
                    if (diagnosticMessageHandler != null) diagnosticMessageHandler(diagnostic);
                    break;
                // Matched on purpose with no action, so this event does not reach the
                // unknown-event warning.
                case "OnStartSipRecording":
                    break;
                case "onThreadTimeout":
                    new LogEventBuilder(_logService).Message("Media main thread stopped responding. Suggest to re-start trader!").Property("detail", eventArg.ArgString2).Info();
                    break;
                case "onCdtConference":
                // Conference and instant-message payloads share the InstantMessage type and the
                // same listeners.
                case "onInstantMessage":
                    var instanceMessage = JsonConvert.DeserializeObject<InstantMessage>(eventArg.ArgString2, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                    Action<InstantMessage> imeHandler = InstantMessage;
                    if (imeHandler != null) imeHandler(instanceMessage);
                    break;
                case "onPong":
                    var pong = JsonConvert.DeserializeObject<PingPongObject>(eventArg.ArgString2, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                    Action<PingPongObject> potHandler = Pong;
                    if (potHandler != null) potHandler(pong);
                    break;
                case "onPing":
                    var ping = JsonConvert.DeserializeObject<PingPongObject>(eventArg.ArgString2, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                    Action<PingPongObject> pingHandler = Ping;
                    if (pingHandler != null) pingHandler(ping);
                    break;
                //rotated recordings for channelized & non. channelized
                case "onRecordingFileRotated2":
                    new LogEventBuilder(_logService).Message("onRecordingFileRotated2").Property("args", eventArg.ArgString2).Info(Loggers.LogFile);
                    var recordingFilePath = JsonConvert.DeserializeObject<Dictionary<string, string>>(eventArg.ArgString2);
                    //Since the return from fabric can be null invoke the UI simply
                    var recordFile = recordingFilePath.TryGetValue("filename", out var result) ? result : string.Empty;
                    _recordingIndicatorService.SetRecordFileFromSo(recordFile);

                    var history = RecordingFileRotated;
                    if (history != null) history(this, recordingFilePath);
                    break;
                case "onChannelizedRecordingRotated":
                    new LogEventBuilder(_logService).Message("onRecordingFileRotated").Property("args", eventArg.ArgString2).Info(Loggers.LogFile);
                    var channelizedRecordingFilePath = JsonConvert.DeserializeObject<Dictionary<string, string>>(eventArg.ArgString2);
                    // Only keys that are valid call types update the indicator. The full map still
                    // goes to ChannelizedRecordingRotated.
                    foreach (var file in channelizedRecordingFilePath.Where(file => CallButtonTypes.IsValidCallType(file.Key)))
                    {
                        _recordingIndicatorService.SetRecordFileFromSo(file.Value);
                    }
                    //The Logic here is that we want to show most recent recording file path. In-order do so we need to pass the filepaths from core gateway to UI
                    //and then we just show the last value of the filepath in the channelized mode. For non-channelized the filepath is stored in broadcast channelid so we just
                    //update the _recordingIndicatorService there
                    ChannelizedRecordingRotated?.Invoke(this, channelizedRecordingFilePath);
                    break;
                case "startRecUpdated":
                    new LogEventBuilder(_logService).Message("Recording On Demand - StartRecordingUpdated").Info(Loggers.LogFile);
                    // GetSocketObject returns null for an array with fewer than two elements. This
                    // case has no try/catch, unlike soUpdated.
                    var soUpdate = GetSocketObject(eventArg);
                    _recordingIndicatorService.SetRecordFileFromSo(soUpdate.RecordingFileName());
                    var updateTh = RecordingOnDemandUpdated;
                    if (updateTh != null) updateTh(this, soUpdate);
                    break;
                case "stopRecUpdated":
                    new LogEventBuilder(_logService).Message("Recording On Demand - StopRecordingUpdated").Info(Loggers.LogFile);
                    // Stop updates do not touch the recording indicator; listeners only receive
                    // the socket object as parsed.
                    var soStopUpdate = GetSocketObject(eventArg);
                    var stopUpdateTh = RecordingOnDemandUpdated;
                    if (stopUpdateTh != null) stopUpdateTh(this, soStopUpdate);
                    break;
                case "OnAudioConnected":
                    new LogEventBuilder(_logService).Message("-ConfirmationToneLag- BreakupEvents - AudioConnected event invoked").Property("args", eventArg.ArgString2).Warn();
                    var handler = AudioConnected;
                    if (handler != null) handler(eventArg.ArgString2);
                    break;
                case "OnHidDeviceEvent":
                    var dEvent = JsonConvert.DeserializeObject<HidDeviceEvent>(eventArg.ArgString2, new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                    // type 0 means the device was added; any other value is treated as removed.
                    var added = (dEvent.type == 0) ? true : false;
                    new LogEventBuilder(_logService).Message("HID UsbDeviceChanged=USB device").Property("added", added.ToString()).Property("productId", dEvent.pid.ToString()).Property("vendorId", dEvent.vid.ToString()).Info();
                    // Published on the event aggregator as vendor id, product id and the added
                    // flag, in that order.
                    _eventAggregator.GetEvent<UsbDeviceChanged>().Publish(new DeviceInfo(dEvent.vid,dEvent.pid,added));
                    break;
                case "onChannelizedRecordingStopped":
                case "onRecordingFileStopped":
                    new LogEventBuilder(_logService).Message("onRecordingFileStopped")
                        .Property("args", eventArg.ArgString2)
                        .Info(Loggers.LogFile);
                    // The compliance service parses the raw payload itself and adds the resulting
                    // expectations in one range call. The file IO error case below does the same.
                    _complianceExpectedRecordingService.AddRangeRecordingExpectation(
                        _complianceExpectedRecordingService.ProcessCallbackData(eventArg.ArgString2));
                    break;
                case "onFileIOError":
                    new LogEventBuilder(_logService).Message("File IO Error")
                        .Property("args", eventArg.ArgString2)
                        .Warn(Loggers.Default);
                    _complianceExpectedRecordingService.AddRangeRecordingExpectation(
                        _complianceExpectedRecordingService.ProcessCallbackData(eventArg.ArgString2));
                    break;
                case "LoopbackTestConnectionSuccess":
                    // _loopbackTest is null until StartLoopbackTest has run, so loopback events
                    // before that throw inside the queued action.
                    _loopbackTest.OnConnectionSuccess(eventArg.ArgString2);
                    break;
                case "LoopbackTestConnectionFailed":
                    _loopbackTest.OnConnectionFailed();
                    break;
                case "LoopbackTestQosReport":
                    _loopbackTest.OnQosReport(eventArg.ArgString2);
                    break;
                case "OnVirtualChannelConnected":
                    new LogEventBuilder(_logService).Message("OnVirtualChannelConnected").Info(Loggers.LogFile);
                    break;
                case "OnVirtualChannelDisconnected":
                    new LogEventBuilder(_logService).Message("OnVirtualChannelDisconnected").Info(Loggers.LogFile);
                    break;
                case "OnICAConnected":
                    new LogEventBuilder(_logService).Message("OnICAConnected").Info(Loggers.LogFile);
                    break;
                case "OnICADisconnected":
                    new LogEventBuilder(_logService).Message("OnICADisconnected").Info(Loggers.LogFile);
                    break;
                case "OnAuthenticationTimeout":
                    // Authentication timeout and slow response only notify the user and log;
                    // neither changes Reconnecting.
                    _notificationService.Publish("Media Service is disconnecting: Authentication timeout", NotificationLevel.Error, persist: false);
                    new LogEventBuilder(_logService).Message("GRPC service has disconnected: Authentication Timeout").Error();
                    break;
                case "OnSlowResponsive":
                    _notificationService.Publish("Slow connection over media service", NotificationLevel.Warning, persist: false);
                    new LogEventBuilder(_logService).Message("GRPC connection is in slow responsive, potential congestion in network or message queue").Error();
                    break;
                case "GRpcRecoveryDone":
                    // Recovery done clears Reconnecting, notifies the user and forwards the raw
                    // payload to GRpcRecoveryDone subscribers on the aggregator.
                    Reconnecting = false;
                    _notificationService.Publish("GRpc connection regained", NotificationLevel.Info, persist: false);
                    new LogEventBuilder(_logService).Message("GRpc recovery done").Info();
                    _eventAggregator.GetEvent<GRpcRecoveryDone>().Publish(eventArg.ArgString2);
                    break;
                case "GRpcRecoveryFailed":
                    // A failed recovery only logs, so Reconnecting keeps the value
                    // GRpcRecoveryStart set.
                    new LogEventBuilder(_logService).Message("GRpc recovery Failed").Warn();
                    break;
                case "GRpcRecoveryStart":
                    Reconnecting = true;
                    _notificationService.Publish("GRpc connection lost, recovery process starting", NotificationLevel.Error, persist: false);
                    new LogEventBuilder(_logService).Message("GRpc recovery started").Info();
                    break;
                case "AudioDeviceMajorFailureDetailed":
                    // The bool picks the payload format: true expects the JSON failure payload,
                    // and false expects a bare integer.
                    HandleAudioDeviceEvent(true, eventArg.ArgString2);
                    break;
                case "AudioDeviceRecoverFromMajorFailure":
                    HandleAudioDeviceEvent(false, eventArg.ArgString2);
                    break;
                case "ForceLogout":
                    var forceLogoutHandler = ForceLogout;
                    if (forceLogoutHandler != null) forceLogoutHandler(eventArg.ArgString2);
                    break;
                case "RedirectionConnected":
                    // Redirection connect, redirection disconnect and a device change all raise
                    // the same parameterless AudioDeviceChanged, so listeners cannot tell the
                    // three causes apart.
                    var changeHandler = AudioDeviceChanged;
                    if (changeHandler != null) changeHandler();
                    break;
                case "RedirectionDisconnected":
                    var redChangeHandler = AudioDeviceChanged;
                    if (redChangeHandler != null) redChangeHandler();
                    break;
                case "AudioDeviceChange":
                    var devChangeHandler = AudioDeviceChanged;
                    if (devChangeHandler != null) devChangeHandler();
                    break;
                case "OnMediaServiceReport":
                    var report = JsonConvert.DeserializeObject<MediaReportAck>(eventArg.ArgString2,
                        new JsonSerializerSettings
                        { ContractResolver = new CamelCasePropertyNamesContractResolver() });
                    // The ack echoes the report timestamp straight back to the media service. RTT
                    // is stored for the next QoS summary log.
                    _eventGateway.MediaReportAck(report.Ts);
                    _preformanceGauge.SetVdiUsageStats(report.Cpu, report.Mem);
                    _gRpcRttMs = report.Rtt;
                    var handlerRpt = ReportUpdated;
                    if (handlerRpt != null) 
                        handlerRpt(report);
                    break;
                case "OnPlayFileLocalyEnded":
                    var tonehandler = ToneEnded;
                    if (tonehandler != null) tonehandler(eventArg.ArgString2);
                    new LogEventBuilder(_logService).Message("OnPlayFileLocalyEnded").Property("args", eventArg.ArgString2).Info(Loggers.LogFile);
                    break;
                case "OnPlayFileHandlerDestroyed":
                    new LogEventBuilder(_logService).Message("OnPlayFileHandlerDestroyed").Property("args", eventArg.ArgString2).Info(Loggers.LogFile);
                    break;
                case "OnTurnProbingComplete":
                    MineTra.Contracts.Gateway.Models.TurnProbingResult turnProbingResult;
                    // A result that does not parse has already been logged by
                    // TryParseTurnProbingResult, so this case just stops.
                    if (!TryParseTurnProbingResult(eventArg.ArgString2, out turnProbingResult))
                        break;

                    _logService.Info($"Turn Probing Complete. Selected Servers: {string.Join(",", turnProbingResult.SelectedServers)};RTT: {string.Join(",", turnProbingResult.ServerRtt.Select(o => $"{o.Host},rtt={o.Rtt}"))}");

                    // An empty selection means no server could be reached, so the user gets a 15 s
                    // error notification.
                    if (!turnProbingResult.SelectedServers.Any())
                        _notificationService.Publish("Cannot reach audio servers. Please check network connectivity.", NotificationLevel.Error, true, false, false, TimeSpan.FromSeconds(15));
                    break;
                case "onGetUsersStatusRsp":
                    new LogEventBuilder(_logService).Message("onGetUsersStatusRsp args=" + eventArg.ArgString2 + " ").Info(Loggers.LogFile);
                    var usersStatus =
                        JsonConvert.DeserializeObject<UsersStatusEvent>(eventArg.ArgString2);
                    var usersStatusEventHandler = UsersStatus;
                    if (usersStatusEventHandler != null) usersStatusEventHandler(usersStatus);
                    break;
                case "onSfuSocketIdRequest":
                    var dict = JsonConvert.DeserializeObject<Dictionary<string, string>>(eventArg.ArgString2,new JsonSerializerSettings{ContractResolver = new CamelCasePropertyNamesContractResolver()});
                    // An empty dictionary is ignored. A non-empty one without "soName" throws
                    // KeyNotFoundException.
                    if (dict.Count<=0)
                        break;
                    _sfuSocketIdRequestSubject.OnNext(dict["soName"]);
                    break;
                default:
                    // Unknown names are only logged, so their payloads are dropped.
                    _logService.Warn("Unknown Gateway Event: " + eventArg.ArgString1);
                    break;
                    #endregion
            }
        }

        private bool TryParseTurnProbingResult(string response, out MineTra.Contracts.Gateway.Models.TurnProbingResult result)
        {
            result = null;
            JToken root;
            try
            {
                // Parse failures, such as an empty or truncated string, are logged together with
                // the response and give false.
                root = JToken.Parse(response);
            }
            catch (Exception e)
            {
                _logService.Warn("Failed to parse Turn Probing result. Response: " + response + ". Error: " + e.Message);
                return false;
            }
            // Two payload shapes are accepted: an object with SelectedServers (ServerRtt defaults
            // to empty), or a bare array of server names. Anything else, including an object
            // without SelectedServers, is rejected.
            switch (root.Type)
            {
                case JTokenType.Object:
                    // An object whose SelectedServers is missing or null ends at the format
                    // warning below, with result still null.
                    var probingObject = root.ToObject<MineTra.Contracts.Gateway.Models.TurnProbingResult>();
                    if (probingObject?.SelectedServers != null)
                    {
                        if(probingObject.ServerRtt == null)
                            probingObject.ServerRtt = Array.Empty<ServerRtt>();
                        result = probingObject;
                        return true;
                    }
                    break;
                case JTokenType.Array:
                    // For example, ["s1","s2"] gives SelectedServers {s1, s2} and no RTT entries,
                    // and a JSON null array falls back to an empty selection.
                    result = new MineTra.Contracts.Gateway.Models.TurnProbingResult()
                    {
                        SelectedServers = root.ToObject<string[]>() ?? Array.Empty<string>(),
                        ServerRtt = Array.Empty<ServerRtt>()
                    };
                    return true;
            }
            _logService.Warn("Turn Probing result is not in the expected format. Response: " + response);
            return false;
        }

        /// <summary>
        /// Only payloads with a filename key reach reconciliation. The event name, trigger and raw
        /// args form the description, with storage Unknown and three zero values.
        /// </summary>
        private void ReconcileAndLog(Arguments eventArg)
        {
            var logInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(eventArg.ArgString2);
            // A missing key yields a default pair with a null Value, so reconciliation is skipped.
            var file = logInfo.FirstOrDefault(s => s.Key == "filename");

            if (file.Value == null)
            {
                return;
            }

            _callRecordReconciliationService.Reconcile(Event.OnSendSyslog, $"event={Event.OnSendSyslog}, trigger={eventArg.ArgString1}, args={eventArg.ArgString2}", file.Value, DrariRia.Dto.RecordingStorage.Unknown, 0, 0, 0);
        }

        /// <summary>
        /// When the socket-object monitor is enabled, every parsed result goes to it, including
        /// null from a short array.
        /// </summary>
        private SocketObject GetSocketObject(Arguments eventArg)
        {
            var so = Parse(eventArg.ArgString2);
            if (_socketObjectMonitor.IsEnabled) _socketObjectMonitor.ReceivingSocketObject(so);

            return so;
        }

        /// <summary>
        /// Public and static, so it needs no instance. It expects a JSON array whose first element
        /// holds the socket-object fields and whose second element holds a users object keyed by
        /// session id.
        /// </summary>
        public static SocketObject Parse(string value)
        {
            var jsonObject = JArray.Parse(value);
            // Fewer than 2 elements means a subscription with no calls; null is returned and
            // callers must handle it.
            if (jsonObject.Count < 2) //that means the user subscribe to a list, but no calls were received...
            {
                return null;
            }
            var soJsonObj = jsonObject[0];
            var userJson = jsonObject[1]["users"];
            // Both mute lists are read from element 0. A missing list becomes an empty array
            // rather than null.
            var globalMicMuteUsersToken = jsonObject[0]["globalMicMuteUsers"];
            var globalHsMuteUserToken = jsonObject[0]["globalHsMuteUsers"];

            var so = new SocketObject
            {
                RecFilename = ConvertJ<string>(soJsonObj["recFilename"]),
                RecFilenameChannelized = ConvertJ<string>(soJsonObj["recFilenameChannelized"]),
                SoName = ConvertJ<string>(soJsonObj["soName"]),
                Stat = ConvertJ<int>(soJsonObj["stat"]),
                StatMsg = ConvertJ<string>(soJsonObj["statMsg"]),
                // Mask the SO attribute to ignore sip failure.
                DeviceFailureFlag = (DeviceFailureFlag)ConvertJ<int>(soJsonObj["deviceFailureFlag"]) & ~(DeviceFailureFlag.SipRinging | DeviceFailureFlag.SipOk | DeviceFailureFlag.SipOther),
                Sessions = userJson.Select(ExtractSession).Where(session => session != null).ToArray(),
                GlobalMicMuteUsers = globalMicMuteUsersToken != null ? globalMicMuteUsersToken.Select(u => u.ToString()).ToArray() : Array.Empty<string>(),
                GlobalHsMuteUsers = globalHsMuteUserToken != null ? globalHsMuteUserToken.Select(u => u.ToString()).ToArray() : Array.Empty<string>()
            };

            return so;
        }

        /// <summary>
        /// Stores the full report string as received; any parsing is left to the repository.
        /// </summary>
        private void SendQosFullReport(string report)
        {
            _qosRepository.AddQosData(report);
        }

        /// <summary>
        /// Runs on a pool task started from BreakupEvents. When FailedPeers is present, each of its
        /// properties becomes a PeerStats whose remote peer id is the property name, and the whole
        /// list is serialized into the alarm detail. The summary log line then follows, built from
        /// the two peer counts.
        /// </summary>
        private void ProcessQosServiceReport(string report)
        {
            dynamic json = JsonConvert.DeserializeObject(report);

            if (json["FailedPeers"] != null)
            {
                var failedPeersObject = new List<PeerStats>();
                foreach (JProperty failedPeer in json["FailedPeers"])
                {
                    dynamic peerKey = failedPeer.Name;
                    dynamic peerValue = failedPeer.Value;
                    PeerStats peerStatObject = new PeerStats();
                    // For example, iceState 2 or 3 gives iceConnStateFailed false, while 1 or 4
                    // gives true.
                    peerStatObject.ice_conn_state = peerValue["iceState"].ToObject<int>();
                    // Only ICE states 2 and 3 count as not failed; every other state value marks
                    // the peer as failed.
                    peerStatObject.iceConnStateFailed = peerStatObject.ice_conn_state == 2 || peerStatObject.ice_conn_state == 3 ? false : true;
                    peerStatObject.vcname = peerValue["vcName"].ToString();
                    peerStatObject.my_peer_id = peerValue["myPid"].ToString();
                    peerStatObject.rmt_peer_id = peerKey;
                    peerStatObject.txPacketsFailed = peerValue["txFailed"].ToObject<Boolean>();
                    peerStatObject.rxPacketsFailed = peerValue["rxFailed"].ToObject<Boolean>();
                    peerStatObject.timeToLog = true;
                    // Local time is used for these two stamps, while the status sent to the
                    // repository below uses UTC.
                    peerStatObject.logTime = DateTime.Now;
                    peerStatObject.updateTime = DateTime.Now;
                    failedPeersObject.Add(peerStatObject);
                }
                // Any FailedPeers entry, even an empty object, raises PeerConnectionFailure
                // status.
                _alarmObj.status = (int)UserQosStatus.PeerConnectionFailure;
                _alarmObj.statusMsg = "User voice connections failed";
                _alarmObj.statusMsgDetail = JsonConvert.SerializeObject(failedPeersObject);

                _qosRepository.SetUserStatus(_alarmObj.status, _alarmObj.statusMsg, _alarmObj.statusMsgDetail, DateTime.UtcNow);
            }

            dynamic peerCountToken = json["ToalNumberOfPeers"];
            dynamic reconnectingPeerConnectionToken = json["ToalNumberOfReconnectingPeers"];
            // For example, 5 peers, 1 reconnecting and firm line on give "PeerConnectionSummary
            // totalConnections=5 totalFailed=1 firmLineEnabled=True ". The next report with the
            // same values matches _lastLogMessage and is not logged.
            var id = string.Format("PeerConnectionSummary totalConnections={0} totalFailed={1} firmLineEnabled={2} ", peerCountToken, reconnectingPeerConnectionToken, _userPreferenceCacheService.General.EnableFirmLine);
            // The summary is logged only when the counts or firm-line flag change, which
            // suppresses repeats on a periodic report.
            if (!string.Equals(id, _lastLogMessage, StringComparison.InvariantCultureIgnoreCase))
                new LogEventBuilder(_logService).Message("PeerConnectionSummary").Property("totalConnections", peerCountToken.ToString()).Property("totalFailed", reconnectingPeerConnectionToken.ToString()).Property("firmLineEnabled", _userPreferenceCacheService.General.EnableFirmLine.ToString()).Info();
            _lastLogMessage = id;

            // Print report here since peer report is not called in UI. 
            if (_vdiModeService.VdiMode == VdiMode.Validated && _gRpcRttMs > 0)
            {
                new LogEventBuilder(_logService).Message("GRpc").Property("rtt", _gRpcRttMs.ToString()).Info();
                // Reset to -1 so the same RTT is not logged again until OnMediaServiceReport
                // writes a new value.
                _gRpcRttMs = -1;
            }
        }

        /// <summary>
        /// Reads the device from the payload and looks up the selected audio profile's input and
        /// output device names for logging. It then raises DeviceStateChange and either
        /// AudioDeviceFailed or AudioDeviceRecovered.
        /// </summary>
        private void HandleAudioDeviceEvent(bool isFailed, String arg)
        {
            WebRtcEngineDevice device;
            String firmTransStr = "";

            if (isFailed)
            {
                // A failure payload is JSON with deviceSet and device ("mic", "spk" or "both"). A
                // recovery payload is a bare integer, and firmTransStr stays "".
                dynamic json = JsonConvert.DeserializeObject(arg);
                // deviceSet is cast straight to WebRtcEngineDevice. A value other than the three
                // devices in the switch below leaves both logged names as "unknown".
                device = (WebRtcEngineDevice)json["deviceSet"].ToObject<int>();
                firmTransStr = ConvertJ<String>(json["device"]);
            }
            else
            {
                // Int32.Parse throws on a non-numeric recovery payload, which ends the queued
                // action before any listener is told.
                device = (WebRtcEngineDevice)Int32.Parse(arg);

            }

            var eventName = isFailed ? "AudioDeviceFailed" : "AudioDeviceRecovered";

            var inputDeviceUsed = "unknown";
            var outputDeviceUsed = "unknown";

            // For example, a failure on kSecondarySpeaker with device "spk" logs the profile's
            // HandsetOutputDevice in quotes, and "both" logs the input and output names joined by
            // a pipe.
            switch (device)
            {
                case WebRtcEngineDevice.kPrimarySpeaker:
                    inputDeviceUsed = _audioProfileStore.SelectedAudioProfile.SpeakerInputDevice;
                    outputDeviceUsed = _audioProfileStore.SelectedAudioProfile.SpeakerOutputDevice;
                    break;
                case WebRtcEngineDevice.kSecondarySpeaker:
                    inputDeviceUsed = _audioProfileStore.SelectedAudioProfile.HandsetInputDevice;
                    outputDeviceUsed = _audioProfileStore.SelectedAudioProfile.HandsetOutputDevice;
                    break;
                case WebRtcEngineDevice.kRightHandset:
                    inputDeviceUsed = _audioProfileStore.SelectedAudioProfile.HandsetRightInputDevice;
                    outputDeviceUsed = _audioProfileStore.SelectedAudioProfile.HandsetRightOutputDevice;
                    break;
            }

            if (isFailed)
            {
                // A failure with any other device string is not logged, but listeners are still
                // notified below.
                if (firmTransStr == "mic")
                {
                    new LogEventBuilder(_logService).Message("Audio Device Event").Property("eventName", eventName)
                        .Property("device", $"\"{inputDeviceUsed}\"").Warn();

                }

                if (firmTransStr == "spk")
                {
                    new LogEventBuilder(_logService).Message("Audio Device Event").Property("eventName", eventName)
                        .Property("device", $"\"{outputDeviceUsed}\"").Warn();
                }

                if (firmTransStr == "both")
                {
                    new LogEventBuilder(_logService).Message("Audio Device Event").Property("eventName", eventName)
                        .Property("device", $"\"{inputDeviceUsed}\"|\"{outputDeviceUsed}\"").Warn();
                }
            }
            else
            {
                new LogEventBuilder(_logService).Message("Audio Device Event").Property("eventName", eventName)
                    .Property("device", $"\"{inputDeviceUsed}\"|\"{outputDeviceUsed}\"").Info();
            }

            // AudioDeviceStateChange gets the device string as parsed, which is empty for
            // recoveries.
            AudioDeviceStateChange audioDeviceStateChange = new AudioDeviceStateChange(device, firmTransStr);
            DeviceStateChange?.Invoke(audioDeviceStateChange);

            if (isFailed)
                AudioDeviceFailed?.Invoke(device);
            else
                AudioDeviceRecovered?.Invoke(device);
        }

        /// <summary>
        /// Each subscriber adds its own SoUpdated handler on subscribe and removes it on dispose.
        /// Values are emitted on whatever thread raises SoUpdated, which is the queue thread in
        /// BreakupEvents.
        /// </summary>
        public IObservable<SocketObject> WhenSoUpdated =>
            Observable.FromEventPattern<SoUpdatedEventArgs>(h => SoUpdated += h, h => SoUpdated -= h)
                .Select(x => x.EventArgs.SocketObject);

        private void SubscribeSoUpdated(SocketObject so)
        {
            var session = so.Sessions.FirstOrDefault(x => x.Unamef.Equals(_userInfoCacheService.Value.UserName, StringComparison.InvariantCultureIgnoreCase)
                && x.Id.Equals(_userInfoCacheService.Value.SessionId));
            if (session == null)
            {
                return;
            }
            new LogEventBuilder(_logService).Message("So Debug Message").Property("soName", so.SoName).Property("ptt", (session.Mic == "on").ToString()).Property("dev", session.Dev).Debug();
        }

        private void LogWebRtcNetworkError(WebRtcNetworkError webRtcError)
        {
            new LogEventBuilder(_logService).Message("Could not find udp route").Property("c9RefNum", webRtcError.SoName).Property("remotepid", webRtcError.Pid).Warn();
        }

        private void LogSoException(string result)
        {
            new LogEventBuilder(_logService).Message("Failed response from Shared Object server").Property("result", result).Error();
        }

        private void LogSoUpdatedError(Exception exception)
        {
            new LogEventBuilder(_logService).Message("SO Updated exception").Exception(exception).Error();
        }

        private void LogSoSubscribedError(Exception exception)
        {
            new LogEventBuilder(_logService).Message("SO Subscribed exception").Exception(exception).Error();
        }

        /// <summary>
        /// Expects a JProperty whose name is the session id and whose value is the session object;
        /// a token of another kind makes the cast throw. Because the method is static, it logs
        /// through the LogService singleton instead of _logService.
        /// </summary>
        private static Session ExtractSession(JToken iUser)
        {
            //if this is null then there is an error
            JToken jsonObject = ((JProperty)iUser).First;
            if (jsonObject.Type == JTokenType.Null)
            {
                new LogEventBuilder(DrameNix.Common.Components.Logging.LogService.Instance).Message("Received null user session from Shared Object server").Property("iUser", iUser.ToString()).Warn();
                return null;
            }
            var session = new Session
            {
                Id = ((JProperty)iUser).Name,
                Ch = ConvertJ<string>(jsonObject["ch"]),
                BoxOn = ConvertJ<bool>(jsonObject["boxon"]),
                Fname = ConvertJ<string>(jsonObject["fname"]),
                Gblmute = ConvertJ<string>(jsonObject["gblmute"]),
                Gid = ConvertJ<string>(jsonObject["gid"]),
                Uid = ConvertJ<int>(jsonObject["uid"]),
                Mic = ConvertJ<string>(jsonObject["mic"]),
                Pid = ConvertJ<string>(jsonObject["pid"]),
                Pri = ConvertJ<string>(jsonObject["pri"]),
                SocketId = ConvertJ<string>(jsonObject["socketID"]),
                Uname = ConvertJ<string>(jsonObject["uname"]),
                Unamef = ConvertJ<string>(jsonObject["unamef"]),
                Hdst = ConvertJ<string>(jsonObject["hdst"]),
                Remote = ConvertJ<string>(jsonObject["remote"]),
                Sig = ConvertJ<string>(jsonObject["sig"]),
                Dev = ConvertJ<string>(jsonObject["dev"]),
                BeepLvl = ConvertJ<int>(jsonObject["beeplvl"]),
                BeepLocal = ConvertJ<string>(jsonObject["beeplocal"]),
                Hold = ConvertJ<string>(jsonObject["hold"]),
                Cname = ConvertJ<string>(jsonObject["cname"]),
                Statusmsg = ConvertJ<string>(jsonObject["statusmsg"]),
                Statustype = ConvertJ<string>(jsonObject["statustype"]),
                CType = ConvertJ<int>(jsonObject["ctype"]),
                FirstName = ConvertJ<string>(jsonObject["firstn"]),
                CId = ConvertJ<string>(jsonObject["cid"]),
                Reg = ConvertJ<string>(jsonObject["reg"]),
                Est = ConvertJ<string>(jsonObject["est"]),
                DialedNumber = ConvertJ<string>(jsonObject["dialed"]),
                Mute = ConvertJ<string>(jsonObject["mute"]),
                FarendMute = ConvertJ<string>(jsonObject["farendmute"]),
                ConfId = ConvertJ<string>(jsonObject["confid"]),
                InConf = ConvertJ<string>(jsonObject["inconf"]),
                Supervisor = ConvertJ<string>(jsonObject["supervisor"]),
                Base = ConvertJ<string>(jsonObject["base"]),
                AUserInConf = ConvertJ<string>(jsonObject["auserinconf"]),
                MeetingId = ConvertJ<string>(jsonObject["meetingid"]),
                UserInMeeting = ConvertJ<string>(jsonObject["userinmeeting"]),
                Rinfo = ConvertJ<string>(jsonObject["rinfo"])
            };

            // A missing beeplvl would otherwise be 0 through ConvertJ; the minimum warning-tone
            // level is used instead.
            if (jsonObject["beeplvl"] == null)
            {
                session.BeepLvl = WarningToneService.WARNING_TONE_MIN_LEVEL;
            }

            return session;
        }

        private static T ConvertJ<T>(JToken token)
        {
            // A missing JSON field gives default(T): null, 0 or false.
            if (token == null)
                return default(T);
            return token.Value<T>();
        }

        /// <summary>
        /// Runs on the caller's thread. Results arrive later through the loopback events that
        /// BreakupEvents forwards, and through OnComplete, which publishes LoopbackTestCompleted.
        /// </summary>
        public void StartLoopbackTest(string stunUrl, int lengthMs, bool connectOnly)
        {
            if (_userInfoCacheService?.Value == null) return;
            // A new LoopbackTest is created when none exists, when there is no gateway, when the
            // existing test was marked closed by a logoff, or when the current gateway differs from
            // the one the existing test was built with.
            if (_loopbackTest == null || (_eventGateway == null) || _loopbackTest.GatewayHasBeenClosed || _loopbackTestGateway != _eventGateway)
            {
                if (_loopbackTest != null)
                    _loopbackTest.OnComplete -= OnComplete;
                // The old test's completion handler is removed before the test is replaced, so
                // only the newest test publishes a result.
                _loopbackTestGateway = _eventGateway;
                _loopbackTest = new LoopbackTest(_logService, _eventGateway);
                _loopbackTest.OnComplete += OnComplete;
            }

            try
            {
                // First() throws when the user has no STUN servers; the catch logs it as fatal.
                var stunServer = _userInfoCacheService.Value.StunServers.First();
                // A non-blank stunUrl replaces the host of the first server, but the username and
                // password still come from that first server.
                var url = !string.IsNullOrWhiteSpace(stunUrl) ? stunUrl : stunServer.Hostname;
                // The stored password is passed together with _aesUtilities.
                // StartAudioEngineAsync, by contrast, decrypts passwords itself before it adds
                // servers.
                _loopbackTest.Initialize(_aesUtilities, url, stunServer.Username, stunServer.Password);
                _loopbackTest.StartLoopbackTest(lengthMs, connectOnly);
            }
            catch (Exception e)
            {
                new LogEventBuilder(_logService).Message("Error running loopback test on Stun Server").Exception(e).Fatal();
            }
        }

        //switch device by send command to core gateway
        //this command currently only switch audio output device
        public void SwitchDevice(string c9ref, AudioDeviceTarget audioDeviceTarget)
        {
            new LogEventBuilder(_logService).Message("SwitchDevice").Property("c9RefNum", c9ref).Property("iface", audioDeviceTarget.ToiFace().ToString()).Debug();

            // Queues MoveToHandset with the integer value of the target enum. The public
            // MoveToHandset sends a caller-given int directly.
            _concurrentActionPriorityQueue.Enqueue(() => { _eventGateway?.MoveToHandset(c9ref, (int)audioDeviceTarget); });
        }

        public async Task StartLoopbackTestAsync(string stunUrl, int lengthMs, bool connectOnly)
        {
            // StartLoopbackTest runs on the task factory. Errors from its STUN setup and start are
            // caught and logged inside it.
            await _taskFactory.StartNew(() => StartLoopbackTest(stunUrl, lengthMs, connectOnly));
        }

        private void OnComplete(bool passed)
        {
            // Publishes the pass or fail flag on the aggregator to every LoopbackTestCompleted
            // subscriber.
            _eventAggregator.GetEvent<LoopbackTestCompleted>().Publish(passed);
        }

        /// <summary>
        /// Requires a gateway, because _eventGateway is dereferenced once per client. An empty
        /// client list returns true.
        /// </summary>
        public bool DisconnectAllBroadcastChannels(IEnumerable<IMediaMulticastClient> clients)
        {
            bool res = true;
            // The engine returns 0 for success here, so res only stays true when every call
            // returns 0. ForEach runs every client, even after one fails.
            clients.ForEach(client => { res &= _eventGateway.DisconnectFromListenOnlyMulticastCh(client.VcName) == 0; });

            return res;
        }

        public bool ConnectAllBroadcastChannels(IEnumerable<IMediaMulticastClient> clients)
        {
            bool res = true;
            // Here res stays true only when every ConnectToMulticastCh call returns a non-zero
            // value. Each client uses its own volume, codec and device target.
            clients.ForEach(
                client =>
                {
                    res &= _eventGateway.ConnectToMulticastCh(
                        client.VcName,
                        client.Ip,
                        client.Port,
                        client.Volume,
                        client.Codec,
                        false,
                        new Dictionary<int, string>(),
                        true,
                        (int)client.AudioDeviceTarget) != 0;
                });

            return res;
        }

        /// <summary>
        /// outputSpeaker is the caller's running average and is updated by reference. Returns 0,
        /// not -1, when no gateway exists.
        /// </summary>
        public int GetBroadcastChannelOutputVolume(IMediaMulticastClient client, ref double outputSpeaker)
        {
            if (_eventGateway == null)
                return 0;

            return AudioHelper.ConvertDbToLinScale(
                                AudioHelper.CalcAvgPowerdBm0(
                                    _eventGateway.GetChOutputLevel(
                                        client.VcName), ref outputSpeaker));
        }

        public bool ConnectListenOnlyMulticastCh(IMediaMulticastClient client, AudioDeviceTarget audioDeviceTarget)
        {
            // Listen-only connects pass false as the last flag before the device, while
            // ConnectAllBroadcastChannels passes true. The device target comes from the caller,
            // not from the client.
            var retVal = _eventGateway?.ConnectToMulticastCh(client.VcName, client.Ip, client.Port,
                client.Volume, client.Codec, false, new Dictionary<int, string>(), false,
                (int)audioDeviceTarget);
            // A null gateway gives a null retVal; null != 0 is true, so it is logged as an error
            // and false is returned.
            if (retVal != 0)
            {
                new LogEventBuilder(_logService).Message("Subscribing to multicast channel ID").Property("id", client.VcName).Property("ip", $"{client.Ip}:{client.Port}").Property("errorCode", retVal.ToString()).Error();
            }
            return retVal == 0;
        }

        public async Task<bool> ConnectListenOnlyMulticastChAsync(IMediaMulticastClient client, AudioDeviceTarget audioDeviceTarget)
        {
            return await _taskFactory.StartNew(() => ConnectListenOnlyMulticastCh(client, audioDeviceTarget));
        }

        public bool ConnectMulticastCh(ButtonArr button, int volume, bool recorded, AudioDeviceTarget device)
        {
            // Convert.ToInt32 throws on non-numeric user ids. Duplicate ids throw in ToDictionary.
            var talkers = button.Talkers.ToDictionary(x => Convert.ToInt32(x.UserId), x => x.UserName);
            // The button's address, codec and IsTalker flag go with the talker map and the
            // recorded flag. A null gateway gives a null retVal, which is logged and returned as
            // false.
            var retVal = _eventGateway?.ConnectToMulticastCh(button.C9RefNum, button.Ip, button.Port, volume,
                button.Codec, button.IsTalker, talkers, recorded, ((int)device));
            if (retVal != 0)
            {
                new LogEventBuilder(_logService).Message("Subscribing to multicast channel ID").Property("id", button.C9RefNum).Property("ip", $"{button.Ip}:{button.Port}").Property("errorCode", retVal.ToString()).Error();
            }
            return retVal == 0;
        }

        public bool DisconnectFromListenOnlyMulticastCh(IMediaMulticastClient client)
        {
            // A null gateway compares as false.
            return _eventGateway?.DisconnectFromMulticastCh(client.VcName) >= 0;
        }

        public async Task<bool> DisconnectFromListenOnlyMulticastChAsync(IMediaMulticastClient client)
        {
            return await _taskFactory.StartNew(() => DisconnectFromListenOnlyMulticastCh(client));
        }

        public async Task<bool> DisconnectAllBroadcastChannelsAsync(IEnumerable<IMediaMulticastClient> clients)
        {
            return await _taskFactory.StartNew(() => DisconnectAllBroadcastChannels(clients));
        }

        public async Task<bool> ConnectAllBroadcastChannelsAsync(IEnumerable<IMediaMulticastClient> clients)
        {
            return await _taskFactory.StartNew(() => ConnectAllBroadcastChannels(clients));
        }

        /// <summary>
        /// A ref value cannot be kept across an await, so the running average is copied in and the
        /// updated value is returned as Item2, for the caller to pass back on its next call.
        /// </summary>
        public async Task<Tuple<int, double>> GetBroadcastChannelOutputVolumeAsync(IMediaMulticastClient client, double outputSpeaker)
        {
            return await _taskFactory.StartNew(() =>
            {
                var output = outputSpeaker;
                return new Tuple<int, double>(GetBroadcastChannelOutputVolume(client, ref output), output);
            });
        }

        public async Task SetChannelVolumeAsync(string c9RefNum, int volume)
        {
            // Always uses SetChannelOutputVolume, from a task-factory thread, whatever thread
            // called it.
            await _taskFactory.StartNew(() => _eventGateway?.SetChannelOutputVolume(c9RefNum, volume));
        }
        #endregion

        #region Beep Tone

        /// <summary>
        /// Any non-negative engine result counts as success. Gives false when no gateway exists.
        /// </summary>
        public bool EnableBeepTone(int level, bool enableLocalBeep, int typeMask)
        {
            if (_eventGateway == null) return false;
            return _eventGateway.EnableBeepTone(level, enableLocalBeep, typeMask) >= 0;
        }

        public bool StartBeepTone(int duration, int frequency, int level, int interval,
            long serverTime, AudioDeviceTarget deviceTarget, bool recordOnly)
        {
            // A lifted comparison with a null gateway gives false, which is logged and returned.
            var result = _eventGateway?.StartBeepToneService(duration, frequency, level, interval, serverTime, deviceTarget, recordOnly) >= 0;
            new LogEventBuilder(_logService).Message("Start warning tone").Property("device", deviceTarget.ToString()).Property("level", level.ToString()).Property("recordOnly", recordOnly.ToString()).Property("result", result.ToString()).Info();
            return result;
        }
        
        public bool StopBeepTone(AudioDeviceTarget device)
        {
            var result = _eventGateway?.StopBeepToneService(device) >= 0;
            new LogEventBuilder(_logService).Message("Stop warning tone").Property("device", device.ToString()).Property("result", result.ToString()).Info();
            return result;
        }

        public bool StartChannelTone(string c9Ref, string fileName, int level, int interval, long serverTime)
        {
            var result = _eventGateway?.StartChToneService(c9Ref, fileName, level, interval, serverTime) >= 0;
            new LogEventBuilder(_logService).Message("Start channel tone").Property("c9Ref", c9Ref).Property("fileName", fileName).Property("level", level.ToString()).Property("result", result.ToString()).Debug();
            return result;
        }

        public bool StopChannelTone(string c9Ref)
        {
            var result = _eventGateway?.StopChToneService(c9Ref) >= 0;
            new LogEventBuilder(_logService).Message("Stop channel tone").Property("c9Ref", c9Ref).Property("result", result.ToString()).Debug();
            return result;
        }

        public void UpdateBeepToneSysTime(long time)
        {
            _eventGateway?.UpdateNTPTime(time);
        }

        /// <summary>
        /// SubscribeToMultipleChannels takes the items, button type, mute type, channel-active
        /// flag, mic-on flag, device and recording flag, as the adhoc overload's parameter names
        /// show. CDTs are subscribed with both flags false and device 0.
        /// </summary>
        public int SubscribeMultipleCdts(IList<SubscribeItem> items, bool enableRecording)
        {
            return _eventGateway.SubscribeToMultipleChannels(items, C9ButtonType.kCdt, C9GlobalMuteType.kUngroup, false,
                false,
                0, enableRecording);
        }

        public int SubscribeMultipleRingdowns(IList<SubscribeItem> items, bool recording)
        {
            return _eventGateway.SubscribeToMultipleChannels(items, C9ButtonType.kPhone, C9GlobalMuteType.kUngroup, false,
                false, 0, recording);
        }

        public int SubscribeMultipleIntercoms(IList<SubscribeItem> items, bool icmMute, bool recording)
        {
            // Intercom batches pick the mute type from icmMute and use device 0. The adhoc variant
            // below takes the active flag, mic flag and device from the caller instead.
            return _eventGateway.SubscribeToMultipleChannels(items, C9ButtonType.kIntercom,
                icmMute ? C9GlobalMuteType.kIcmMute : C9GlobalMuteType
                    .kUngroup, false, false, 0, recording);
        }

        public int SubscribeMultipleTvAudios(IList<SubscribeItem> items, AudioDeviceTarget audioDeviceTarget)
        {
            // TV audio is subscribed as active on the caller's device and is never recorded.
            return _eventGateway.SubscribeToMultipleChannels(items, C9ButtonType.kTvAudio, C9GlobalMuteType.kUngroup, true,
                false,
                (int)audioDeviceTarget, false);
        }

        public int SubscribeMultipleAdhocIntercoms(IList<SubscribeItem> items, bool icmMute, bool channelActive,
                                                   bool micOn, int device, bool recording)
        {
            return _eventGateway.SubscribeToMultipleChannels(items, C9ButtonType.kIntercom,
                icmMute ? C9GlobalMuteType.kIcmMute : C9GlobalMuteType
                    .kUngroup, channelActive, micOn, device, recording);
        }

        public int SubscribeMultipleShoutdowns(IList<SubscribeItem> items, bool globalMute, int device, bool recording)
        {
            // Shoutdowns are subscribed as active with the mic off, on the caller's device.
            return _eventGateway.SubscribeToMultipleChannels(items, C9ButtonType.kShoutdown,
                globalMute ? C9GlobalMuteType.kGlobalMute : C9GlobalMuteType
                    .kUngroup, true, false, device, recording);
        }

        public void UpdateLocalUsers(Dictionary<string, int> users)
        {
            _eventGateway.UpdateLocalUsers(users);
        }
        #endregion

        #region Netural Stuff

        /// <summary>
        /// Completes the socket-id request stream first, then closes and disposes every gateway
        /// still in the map, except one that is mid-start.
        /// </summary>
        public void Dispose()
        {
            _sfuSocketIdRequestSubject.OnCompleted();
            CloseGateWay("dispose close gateway");
        }

        #region dalmemex internal usage

        public bool Reconnecting
        {
            get { return _reconnecting; }
            // BindableBase.SetProperty raises PropertyChanged only when the value actually
            // changes, so repeated writes of the same value do not notify.
            private set { SetProperty(ref _reconnecting, value); }
        }

        private void StartReconnect()
        {
            Reconnecting = true;
        }

        private void EndReconnect(bool succeed)
        {
            // Logged as a warning for both outcomes, with the success flag as a property.
            new LogEventBuilder(_logService).Message("Controller reconnect finished").Property("success", succeed.ToString()).Warn();
            Reconnecting = false;
        }

        #endregion

        /// <summary>
        /// Carries one engine callback's event name and payload while it waits on the queue.
        /// </summary>
        private class Arguments
        {
            public string ArgString1 { get; set; }
            public string ArgString2 { get; set; }
        }

        #region gRPC supporting calls

        /// <summary>
        /// The login step's gRPC sign-in: starts the audio engine for the cached user on a token
        /// source that follows the step's cancellation. The source is not disposed here, as the RPC
        /// gateway keeps it for its stream.
        /// </summary>
        public Task<GrpcLoginCode> GrpcLogin(int userId, string userName, string sessionId, string clientName, string clientVersion, TimeSpan timeout, CancellationToken cancellationToken)
        {
            new LogEventBuilder(_logService).Message("GrpcLogin").Property("userId", userId.ToString()).Property("userName", userName).Property("sessionId", sessionId).Property("client", clientName).Property("version", clientVersion).Property("timeout", timeout.ToString()).Info();
            // The token is linked into a new source that Open hands to the RPC gateway's
            // Initialize. The user comes from the cache; the userId and userName arguments only
            // appear in the log line.
            return StartAudioEngineAsync(_userInfoCacheService.Value, _eventGateway, _taskFactory.StartNew, CancellationTokenSource.CreateLinkedTokenSource(cancellationToken));
        }

        /// <summary>
        /// Builds and opens a fresh gateway, then starts the engine and pushes every
        /// settings-driven option inside one callback run by taskFactory. Returns OtherError for a
        /// user that is not a UserInfo, RpcOpenStreamError when Open fails, OtherError for a failed
        /// engine start, and otherwise OK, including when cancellation skipped the configuration.
        /// </summary>
        public async Task<GrpcLoginCode> StartAudioEngineAsync(IUserInfo userInfo,
                                                                IEventGateway eventGateway,
                                                                Func<Action, Task> taskFactory,
                                                                CancellationTokenSource cancellationTokenSource)
        {
            var userInfoImpl = userInfo as UserInfo;
            // Only the concrete UserInfo is accepted, because STUN servers, HootInfo and buttons
            // are read from it.
            if (userInfoImpl == null) return GrpcLoginCode.OtherError;
            var userPreferenceCacheService = _userPreferenceCacheService;
            // Every start builds new gateways from the factory and replaces the current
            // references.
            _eventGatewayFactory.Initialize();
            // The previous gateway stays in _gatewayMap until CloseGateWay removes it; Open adds
            // the new gateway.
            _eventGateway = _eventGatewayFactory.EventGateway;
            _eventGatewayForVdiRecording = _eventGatewayFactory.EventGatewayForVdiRec;
            var result = await Open(cancellationTokenSource);
            if (!result) return GrpcLoginCode.RpcOpenStreamError;
            var engineStartFailed = false;
            // An exception thrown inside the callback comes out of this await to the caller, after
            // the finally block has cleared the flag.
            await taskFactory(() =>
            {
                try
                {
                    // Marks "engine starting" so FetchStaleGateways skips the current gateway
                    // while StartAudioEngine runs. CompareExchange only sets it from 0, so an
                    // overlapping start leaves the flag unchanged.
                    Interlocked.CompareExchange(ref _audioEngineStarted, 1, 0);

                    // The log folder is created just before the engine starts, on any start where
                    // it is missing.
                    if (!Directory.Exists(_logFilePath))
                        Directory.CreateDirectory(_logFilePath);

                    if (_eventGateway.StartAudioEngine(false, true) < 0)
                    {
                        // Start failure: the flag is cleared and the lambda returns. The method
                        // then reports GrpcLoginCode.OtherError below.
                        engineStartFailed = true;
                        Interlocked.CompareExchange(ref _audioEngineStarted, 0, 1);
                        return;
                    }
                    // On cancellation after the engine has started, every later configuration step
                    // (STUN, filters, flags, EQ) is skipped.
                    if (cancellationTokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    // With turn probing enabled, STUN/TURN servers are not added here;
                    // SetGlobalStunServers supplies them instead.
                    if (!userPreferenceCacheService.Misc.EnableTurnProbing)
                    {
                        var enableSecureTurn = false;
                        if (userPreferenceCacheService.Misc != null)
                            enableSecureTurn = userPreferenceCacheService.Misc.EnableSecureTurn;
                        // Servers are added in StunServers order, each with its password
                        // decrypted. The secure-TURN preference picks AddSecureStunServer for all
                        // of them or for none.
                        foreach (var server in userInfoImpl.StunServers)
                        {
                            if (enableSecureTurn)
                            {
                                _eventGateway.AddSecureStunServer(server.Hostname, server.Username,
                                                                  _aesUtilities.Decrypt(server.Password));
                            }
                            else
                            {
                                _eventGateway.AddStunServer(server.Hostname, server.Username,
                                                            _aesUtilities.Decrypt(server.Password));
                            }
                        }

                        if (userPreferenceCacheService.General.TurnPortMultiplex)
                            _eventGateway.ConfigTurnPortMultiplex(_proxyAdapter.ProxyInfo);
                    }

                    //setup loudness control here
                    if (userPreferenceCacheService.General.TransmitFilterEnable)
                        _eventGateway.SetLoudnessFilter(true,
                            C9FilterType.kLoudnessEqualizer,
                            TransmitFilterType.Equalizer,
                            1800.0,
                            6.0,
                            1);

                    // The noise filter takes its frequency from TransmitFilterNoiseFreqHz. It is
                    // independent of the equalizer, so both can be on.
                    if (userPreferenceCacheService.General.TransmitFilterNoiseEnable)
                        _eventGateway.SetLoudnessFilter(true, C9FilterType.NotchFilter, TransmitFilterType.NoiseReduction,
                            userPreferenceCacheService.General.TransmitFilterNoiseFreqHz, -28, 100);

                    // For example, 0 turns bitrate control off and NACK off, 1 sets min-max
                    // bitrate only, 2 enables NACK only, and 3 sets both min-max bitrate and NACK.
                    // A negative value or one above 3 makes no congestion call.
                    if (userPreferenceCacheService.Misc.CongestionControl >= 0)
                    {
                        if (userPreferenceCacheService.Misc.CongestionControl == 0)
                        {
                            _eventGateway.SetBitrateControl("", C9BitrateCtrlMode.kBitrateCtrlOff,
                                48000);
                            _eventGateway.SetEnableNack("", false);
                        }
                        if (userPreferenceCacheService.Misc.CongestionControl == 1)
                        {
                            _eventGateway.SetBitrateControl("", C9BitrateCtrlMode.kBitrateCtrlMinMax,
                                48000);
                        }
                        if (userPreferenceCacheService.Misc.CongestionControl == 2)
                        {
                            _eventGateway.SetEnableNack("", true);
                        }
                        if (userPreferenceCacheService.Misc.CongestionControl == 3)
                        {
                            _eventGateway.SetBitrateControl("", C9BitrateCtrlMode.kBitrateCtrlMinMax, 48000);
                            _eventGateway.SetEnableNack("", true);
                        }
                    }

                    SetIceDebug(userPreferenceCacheService);
                    _eventGateway.SetMinimumPlayoutDelay("", "", userPreferenceCacheService.AudioSpkr.PlayoutDeviceMinDelayMs);
                    // The device policies are indexed 0, 1 and 2 for the primary, left handset and
                    // right handset, matching the targets kBttn, kSpeaker and kSpeakerRight.
                    _eventGateway.SetAudioDevicePolicy(0, AudioHelper.GetAudioDevicePolicy(AudioDeviceTarget.kBttn, _userPreferenceCacheService.General.AudioDevicePolicyPrimary));
                    _eventGateway.SetAudioDevicePolicy(1, AudioHelper.GetAudioDevicePolicy(AudioDeviceTarget.kSpeaker, _userPreferenceCacheService.General.AudioDevicePolicyLeftHandset));
                    _eventGateway.SetAudioDevicePolicy(2, AudioHelper.GetAudioDevicePolicy(AudioDeviceTarget.kSpeakerRight, _userPreferenceCacheService.General.AudioDevicePolicyRightHandset));

                    // The pre-configuration bit mask is built from preferences and sent in one
                    // call. The three crash-dump and fast-failure bits below are always set
                    // whatever the preferences say.
                    ulong config = 0;
                    // For example, with only the SFU and DTLS preferences on, config ends as
                    // kEnableSfuMask | kEnableDTLSMask plus the three fixed bits set below.
                    if (_userPreferenceCacheService.General?.SfuEnabled == true) config |= EventGatewayConsts.kEnableSfuMask;
                    if (userPreferenceCacheService.General.EnableSoReconnect) config |= EventGatewayConsts.kEnableSoReconnectMask;
                    // The firm-line bit needs both the preference and the button-count limit that
                    // FirmLineEnableAndShoutDownCountCheck applies.
                    if (FirmLineEnableAndShoutDownCountCheck(userInfoImpl)) config |= EventGatewayConsts.kEnableFirmLineMask;
                    if (userPreferenceCacheService.Misc.EnableDtls) config |= EventGatewayConsts.kEnableDTLSMask;
                    if (userPreferenceCacheService.Misc.Enable256Srtp) config |= EventGatewayConsts.kEnable256GCMMask;
                    if (userPreferenceCacheService.Misc.EnableRelayOpt) config |= EventGatewayConsts.kEnableRelayOptimizeMask;
                    if (userPreferenceCacheService.Misc.GlobalMuteByGroup) config |= EventGatewayConsts.kEnableGlobalMuteByGroupIDMask;
                    if (userPreferenceCacheService.AudioSpkr.EnableAggressiveJitterBuffer) config |= EventGatewayConsts.kEnableAggressiveJitterBufferMask;
                    if (userPreferenceCacheService.Misc.EnableForceWebsocket) config |= EventGatewayConsts.kEnableForceWebsocketMask;
                    if (userPreferenceCacheService.Misc.EnableLowLatancyLocalAudio) config |= EventGatewayConsts.kEnableLowLatancyLocalAudioMask;
                    if (userPreferenceCacheService.General.ChannelizedRecording) config |= EventGatewayConsts.kEnableChannelizedRecordingMask;
                    if (userPreferenceCacheService.Misc.DisableChannelAgcForCloseField) config |= EventGatewayConsts.kDisableChannelAgcForCloseFieldMask;
                    if (userPreferenceCacheService.Misc.EnablePrivateIpFilter) config |= EventGatewayConsts.kEnablePrivateIpFilterMask;
                    if (userPreferenceCacheService.Misc.IgnoreSoftwareNetworkAdapter) config |= EventGatewayConsts.kIgnoreSoftwareNetworkAdapterMask;
                    if (userPreferenceCacheService.Misc.SSLIgnoreBadHostName) config |= EventGatewayConsts.kEnableSSLIgnoreBadHostNameMask;
                    if (userPreferenceCacheService.Misc.SSLLoadSystemCertificate) config |= EventGatewayConsts.kEnableSSLLoadSystemCAMask;
                    if (userInfoImpl.HootInfo != null && userInfoImpl.HootInfo.ForceRecorded) config |= EventGatewayConsts.kEnableRecordingForHootListenerMask;
                    if (userPreferenceCacheService.Misc.RequireRtcpMux) config |= EventGatewayConsts.kRequireRtcpMuxMask;
                    if (userPreferenceCacheService.Misc.DisableDiffFirmLocalTrans) config |= EventGatewayConsts.kDisableDiffFirmLocalTransMask;
                    if (userPreferenceCacheService.Misc.MuteAudioBeforeConnected) config |= EventGatewayConsts.kMuteAudioBeforeConnected;
                    if (userPreferenceCacheService.General.EnableAudioLvlExtForSfu) config |= EventGatewayConsts.kEnableAudioLevelExtForSfu;
                    if (_userInfoCacheService.Value.ReadOnlySettings.DisableNeighborsForHandsets)
                        config |= EventGatewayConsts.kDisableNeighborOnHandset;
                    if (_applicationSettingsCacheService.EnableFileIOLogging)
                        config |= EventGatewayConsts.kEnableFileIOLogging;
                    // Neighbor recording enabled in either the read-only user settings or the
                    // application settings sets the neighbor-mute mask.
                    if (_userInfoCacheService.Value.ReadOnlySettings.EnableNeighborRec || _applicationSettingsCacheService.EnableNeighborRec)
                        config |= EventGatewayConsts.kEnableNeighborMuteMask;

                    config |= EventGatewayConsts.kEnableCrashDumpMask;
                    config |= EventGatewayConsts.kEnableCrashDumpGuiMask;
                    config |= EventGatewayConsts.kEnableFastDeviceFailureReportMask;

                    // All flags go to the engine in one call once the mask is complete. The calls
                    // after it only set jitter, heartbeat, EQ, network prefixes, sample rate and
                    // QoS.
                    _eventGateway.SetPreConfigurationFlag(config);
                    _eventGateway.SetJitterCapacity(userPreferenceCacheService.Misc.JitterCapacity);
                    _eventGateway.SetWebsocketHeartbeatSec(userPreferenceCacheService.Misc.SetWebsocketHeartbeatSec);

                    _eventGateway.SetOutputEqFilterGain(userPreferenceCacheService.AudioSpkr.SpeakerEq, AudioDeviceTarget.kBttn);
                    _eventGateway.SetOutputEqFilterGain(userPreferenceCacheService.AudioSpkr.LeftHandsetEq, AudioDeviceTarget.kSpeaker);
                    _eventGateway.SetOutputEqFilterGain(userPreferenceCacheService.AudioSpkr.RightHandsetEq, AudioDeviceTarget.kSpeakerRight);

                    //Network Ignores

                    // This to reduce peer connection time when system has VPN/Software adapters
                    if (userPreferenceCacheService.Misc.NetworkIgnorePrefixs.Length > 0)
                    {
                        // Sent only when at least one prefix exists; with an empty array no call
                        // is made.
                        _eventGateway.SetNetworkIgnorePrefixs(userPreferenceCacheService.Misc.NetworkIgnorePrefixs);
                    }

                    if (userPreferenceCacheService.General.VoiceRecordingAgc)
                    {
                        // Only the VoiceRecordingAgc preference triggers this call, and it always
                        // sends 48000 Hz.
                        _eventGateway.SetAudioRecordingSampleRate(_audioRecordingSampleRateHz);
                    }

                    // QoS service is configured last, after all other engine settings have been
                    // pushed.
                    _eventGateway.ConfigureQosService(10, _userPreferenceCacheService.Misc.MaxQosReconnect, false);
                }
                catch (Exception)
                {
                    // SetIceDebug is retried here before rethrowing, so the ICE debug setting is
                    // still applied when a step before it fails.
                    SetIceDebug(userPreferenceCacheService);
                    throw;
                }
                finally
                {
                    // The finally block always clears the flag, on success, cancellation or
                    // exception. The explicit reset on the failed-start path above is therefore
                    // redundant but harmless.
                    Interlocked.CompareExchange(ref _audioEngineStarted, 0, 1);
                }
            });

            // engineStartFailed is set inside the callback and read here after the await, so it
            // reflects only this start.
            return engineStartFailed ? GrpcLoginCode.OtherError : GrpcLoginCode.OK;
        }

        /// <summary>
        /// Requires a gateway; this call is not null-conditional.
        /// </summary>
        public bool IsAnyAudioConnected(string c9ref) => _eventGateway.IsAnyAudioConnected(c9ref);

        public void UpdateAuthToken(string token)
        {
            new LogEventBuilder(_logService).Message("UpdateAuthToken started from SoftLoginService").Info();
            // Only RPC gateways take a new auth token. For a local gateway nothing is sent and
            // only the start line is logged.
            if (_eventGateway is RpcEventGateway)
            {
                _eventGateway.UpdateAuthToken(token);
                new LogEventBuilder(_logService).Message("UpdateAuthToken completed.").Info();
            }
        }

        #endregion

        #region Additional functions added from other gateway services

        public string RotateRecordingFile(C9RecButtonType type, int device)
        {
            // Requires a gateway and returns the engine's string result directly. The channelized
            // variant below works the same way, keyed by channel ref.
            return _eventGateway.RotateRecording(type, device);
        }

        public string RotateChannelizedRecordingFile(string c9RefNum, int device)
        {
            return _eventGateway.RotateRecordingChannelized(c9RefNum, device);
        }

        public void StartPlayToneOnVDI(int tone, int repeat, AudioDeviceTarget device)
        {
            _eventGateway?.StartPlayToneOnVDI(tone, repeat, device);
        }

        public void StopPlayToneOnVDI(AudioDeviceTarget device)
        {
            _eventGateway?.StopPlayToneOnVDI(device);
        }

        /// <summary>
        /// The checks run in order, authentication first, then the RPC link, then the signaling
        /// fallback, and the first failing check picks the message. Requires a gateway.
        /// </summary>
        public string GetVdiConnectionTimoutMessage()
        {
            if (!_eventGateway.IsCitrixAuthenticated())
                return "Citrix authentication timed out, please verify your Citrix connection!";       
            if (!_eventGateway.IsRpcConnected())
                return "Rpc connection timed out, please make sure Dalmemex media service is running in thin client and try again!";
            return "Connect to Dalmemex signaling server timed out...";
        }

        public Task FetchThinClientLog()
        {
           // Returns null when no gateway exists, and awaiting that null then throws.
           return _eventGateway?.FetchThinClientLogFiles();
        }

        public void RestartMediaService()
        {
            // Uses the virtual channel singleton and does not depend on _eventGateway.
            VdiVirtualChannel.Instance.Restart(false);
        }

        public string GetDefaultAudioDevice(bool input)
        {
            return _eventGateway?.GetDefaultAudioDevice(input);
        }

        private bool FirmLineEnableAndShoutDownCountCheck(UserInfo userInfo)
        {
            if (_userPreferenceCacheService.General.EnableFirmLine)
            {
                // The pagination service is resolved from the container only when the firm-line
                // preference is on.
                var paginationServiceLazy = new Lazy<IPaginationService>(() => _containerProvider.Resolve<IPaginationService>());
                var shoutdownHooteCount = paginationServiceLazy.Value.PendingButtonCount(CallType.Shoutdown);
                // Firm-line buttons are counted by the exact VcType "sPK", so the comparison is
                // case-sensitive.
                var firmLineShoutdownCount = userInfo.ButtonArr.Where(x => x.VcType == "sPK").ToList().Count;
                // The firm-line flag is allowed only while pending shoutdowns plus firm-line "sPK"
                // buttons total 128 or fewer; for example 100 + 28 passes and 100 + 29 fails.
                return (firmLineShoutdownCount + shoutdownHooteCount) <= 128;
            }

            return false;
        }

        #region HID

        /// <summary>
        /// The HID members below dereference _eventGateway directly and pass values through
        /// unchanged. Data the gateway reports through OnHidDeviceData reaches listeners through
        /// hidReadEvent.
        /// </summary>
        public int OpenHidDevice(int pid, int vid)
        {
            return _eventGateway.OpenHidDevice(pid, vid);
        }

        public void CloseHidDevice(int device)
        {
             _eventGateway.CloseHidDevice(device);
        }

        public void StartHidDeviceRead(int device)
        {
            _eventGateway.StartHidDeviceRead(device);
        }

        public void WriteToHidDevice(int device, byte[] data)
        {
            _eventGateway.WriteToHidDevice(device, data);
        }

        public bool StartStopHidDeviceEvent(bool start)
        {
            return _eventGateway.StartStopHidDeviceEvent(start);
        }
        #endregion
        public void StartClientLogRotation(int fileSizeLimitInKb, int rotationTimeHr, int storeTimeDay)
        {
            _eventGateway.StartClientLogRotation( fileSizeLimitInKb,  rotationTimeHr,  storeTimeDay);
        }

        public void StartHidKeepAlive(int device, int intervalSec)
        {
            // A false result is only logged as a warning; the caller gets no status.
            // StopHidKeepAlive below behaves the same way.
            if (!_eventGateway.StartHidKeepAlive(device, intervalSec))
            {
                new LogEventBuilder(_logService).Message("StartHidKeepAlive failed, could not find device").Property("device", device.ToString()).Warn();
            }
        }

        public void StopHidKeepAlive(int device)
        {
            if (!_eventGateway.StopHidKeepAlive(device))
            {
                new LogEventBuilder(_logService).Message("StopHidKeepAlive failed, could not find device").Property("device", device.ToString()).Warn();
            }
        }

        public void SetTalkersForHoot(IButtonArr button, Dictionary<int, string> talkers)
        {
            _eventGateway.SetTalkersForHoot(button.C9RefNum, talkers);
        }

        /// <summary>
        /// Returns null when no gateway exists; otherwise returns the gateway's streaming call
        /// object.
        /// </summary>
        public Grpc.Core.AsyncServerStreamingCall<Dalmemex.String> StartRpcFirmwareUpgrade()
        {
            return _eventGateway?.StartRpcFirmwareUpgrade();
        }

        public Dalmemex.String GetCloudHubFirmwareVersion()
        {
            return _eventGateway?.GetCloudHubFirmwareVersion();
        }

        public async Task<bool> PushCpuHexFile(string fileLocation)
        {
            // Awaiting a null Task throws NullReferenceException when there is no gateway.
            return await _eventGateway?.PushCpuHexFile(fileLocation);
        }

        public async Task<bool> PushLcdHexFile(string fileLocation)
        {
           return await _eventGateway?.PushLcdHexFile(fileLocation);
        }

        public void LoginSucceeded()
        {
            _eventGatewayLoginComplete = true;
        }

        public void EnableRecordingForChannel(string c9ref, bool enable)
        {
            _eventGateway.EnableRecordingForChannel(c9ref, enable);
        }


        public int GetUsersStatus(string @ref, string[] userIds)
        {
            return _eventGateway.GetUsersStatus(@ref, userIds);
        }

        public int SetUserStatus(string status)
        {
            return _eventGateway.SetUserStatus(status);

        }

        public int SetFirmLineDefaultAudioDevice(int device)
        {
            return _eventGateway.SetFirmLineDefaultAudioDevice(device);
        }
        #endregion
        #endregion
    }
}

/*
 * Turns SIP service events into call models kept in the shared call store, and raises events so
 * the rest of the app sees each change. The constructor stores its dependencies, hooks every SIP
 * and gateway event to a handler, and reads the hold time, recording rotation delay and conference
 * type once. An incoming INVITE is filtered, built into a waiting CallModel, rung, added to the
 * store and announced through CallUpdate and a Prism event. A locally placed call is matched by
 * connection id when the SIP trying response arrives, and then gets its SIP ids, state and
 * activation. Accepting a call, recording file rotation and hold notices each update the stored
 * model or hand off to the SIP, history and reconciliation services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;

using C9CallTypes.Pbx.Services.ExtensionServices;
using C9CallTypes.Pbx.Services.ExtensionServices.Models;

using C9CallTypes.Pbx.ActivityRecord;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.CallManager.LineManager;
using C9CallTypes.Pbx.Contracts.Services.CallManager.QosStats;
using C9CallTypes.Pbx.Contracts.Services.DialPadService;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using C9CallTypes.Pbx.Contracts.Services.SipServices;

using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Components;
using MineTra.Components.Gateway;

using DalbeDex.Common.Components.Services.DirectoryServices;


using DrariRia.Dto;

using DrameNix.Common;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using DrameNix.Common.Events;
using DrameNix.Contracts;

using System.IO;

using Microsoft.Win32;

using Newtonsoft.Json;

using Prism.Events;

using File = System.IO.File;
using System.Diagnostics.CodeAnalysis;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using DalbeDex.Common.Components.Services.DialPlanServices;
using C9CloudHub.Contracts.Services;
using Extension = C9CallTypes.Pbx.Services.ExtensionServices.Extension;
using RecordingStorage = DrariRia.Dto.RecordingStorage;

namespace C9CallTypes.Pbx.Services.CallManager
{
    public partial class CallManager : ICallManager
    {
        private readonly ISoundPlayer _soundPlayer;
        private readonly ISipService _sipService;
        private readonly IContactsRepository _contactsRepository;
        private readonly ILineManager _lineManager;
        private readonly IPbxRecordingService _pbxRecordingService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IExtensionService _extensionsService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        private readonly IRefreshLoginService _refreshLoginService;
        private readonly IQosStatsService _qosStatsService;
        private readonly ILineAttributeService _lineAttributeService;
        private const string ConferenceText = "€4";
        private const string ConferenceName = "Conference";
        private const string NoAvailableExtMessage = "No available extension(s).";
        private const string OutgoingCallFailedMessage = "Outgoing call failed.";
        private const string TransferFailedMessage = "Transfer failed.";
        private readonly ILogService _logService;
        private readonly ITaskFactory _taskFactory;
        private readonly ICallHistoryService _callHistory;
        private readonly IDispatcherProvider _dispatcherProvider;
        /// <summary>
        /// Hold time in seconds, read once in the constructor; it is 15 when the HoldTimeInSecs
        /// setting returns null.
        /// </summary>
        private readonly int _holdTimeSpan;
        private readonly ISipConfigSettings _sipConfigSettings;
        private readonly IRingtoneService _ringtoneService;
        private readonly IDialPlanService _dialPlanService;
        private readonly IPbxErrorService _pbxErrorService;
        private readonly ICallProgressService _callProgressService;
        private readonly ICallStore _callStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IDialPadService _dialPadService;
        /// <summary>
        /// Recording file expiry converted to milliseconds, passed to every CallModel created here;
        /// for example an expiry of 30 seconds gives 30000.
        /// </summary>
        private readonly int _recordingRotationDelay;
        private readonly IRecordingLocationService _recordingLocationService;
        private readonly INotificationService _notificationService;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;
        private readonly IButtonStore _buttonStore;
        private readonly ICloudHubService _cloudHubService;
        private readonly IDndService _dndService;
        private readonly IGatewayService _gatewayService;
        private CancellationTokenSource _callendedDelayTokenSource;
        private readonly IVdiModeService _vdiModeService;
        private readonly ICallRecordReconciliationService _callRecordReconciliationService;

        private const string DivertExtensionFailedMessage = "Invalid number provisioned as divert target, please update.";
        /// <summary>
        /// Fixed at construction from the PBX conference type preference, so a later change to that
        /// preference does not change this value for this instance.
        /// </summary>
        public bool LargeConferenceEnabled { get; }

        /// <summary>
        /// Holds the characters comma, p, P, w and W as an array so they can be used together as
        /// one character set.
        /// </summary>
        private readonly char[] _anyPause = ",pPwW".ToCharArray();

        /// <summary>
        /// Stores every dependency, then subscribes the handlers, so each service must be non-null.
        /// The gateway event is subscribed right after _gatewayService is assigned, because the
        /// handler is attached through that field.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public CallManager(
            ILogService logService,
            ITaskFactory taskFactory,
            ISipConfigSettings sipConfigSettings,
            ILineManager lineManager,
            IContactsRepository contactsRepository,
            ISipService sipService,
            ISoundPlayer soundPlayer,
            IPbxRecordingService pbxRecordingService,
            IRefreshLoginService refreshLoginService,
            IEventAggregator eventAggregator,
            IExtensionService extensionsService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IApplicationSettingsCacheService applicationSettingsCacheService,
            IAppSettingsService appSettingsService,
            IDispatcherProvider dispatcherProvider,
            IQosStatsService qosStatsService,
            IRingtoneService ringtoneService,
            IDialPlanService dialPlanService,
            IPbxErrorService pbxErrorService,
            ICallProgressService callProgressService,
            ICallStore callStore,
            ICallHistoryService callHistory,
            IAudioDeviceManager audioDeviceManager,
            IDialPadService dialPadService,
            ILineAttributeService lineAttributeService,
            IGatewayService gatewayService,
            IRecordingLocationService recordingLocationService,
            INotificationService notificationService,
            IExtensionInfoCacheService extensionInfoCacheService,
            IButtonStore buttonStore,
            ICloudHubService cloudHubService,
            IDndService dndService,
            IVdiModeService vdiModeService,
            ICallRecordReconciliationService callRecordReconciliationService)
        {
            _logService = logService;
            _taskFactory = taskFactory;
            _sipConfigSettings = sipConfigSettings;
            _contactsRepository = contactsRepository;
            _sipService = sipService;
            _soundPlayer = soundPlayer;
            _pbxRecordingService = pbxRecordingService;
            _eventAggregator = eventAggregator;
            _extensionsService = extensionsService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _recordingLocationService = recordingLocationService;
            _notificationService = notificationService;
            _extensionInfoCacheService = extensionInfoCacheService;
            _buttonStore = buttonStore;
            _cloudHubService = cloudHubService;
            _dndService = dndService;
            _refreshLoginService = refreshLoginService;
            _ringtoneService = ringtoneService;
            _dialPlanService = dialPlanService;
            _pbxErrorService = pbxErrorService;
            _callProgressService = callProgressService;
            _callStore = callStore;
            _callHistory = callHistory;
            _audioDeviceManager = audioDeviceManager;
            _dialPadService = dialPadService;
            _qosStatsService = qosStatsService;
            _lineAttributeService = lineAttributeService;
            _vdiModeService = vdiModeService;
            _callRecordReconciliationService = callRecordReconciliationService;
            _gatewayService = gatewayService;
            _gatewayService.RecordingFileRotated += OnRecordingFileRotated;

            _sipService.IncomingCall += OnIncomingCall;
            _sipService.OutgoingTrying += OnOutgoingTrying;
            _sipService.CallEstablished += OnCallEstablished;
            _sipService.OutgoingFailed += OnOutgoingFailed;
            _sipService.FailedRefer += OnFailedRefer;
            _sipService.FailedDivert += OnFailedDivert;
            _sipService.CallCleared += CallCleared;
            _sipService.CallCompletedElsewhere += OnCallCompletedElsewhere;
            _sipService.SharedLineActive += OnSharedLineActive;
            _sipService.SharedLineHeld += OnSharedLineHeld;
            _sipService.SharedLineEnded += OnSharedLineEnded;
            _sipService.TransferFailed += OnTransferFailed;
            _sipService.ProcessUpdateMessage += OnProcessUpdateCall;
            // Event args carry only a device, so the lambda looks up the active call for that
            // device in the call store at the moment the event fires, not when it is subscribed.
            _sipService.ReleaseActiveCall += (device, reason) => OnReleaseActiveCall(_callStore.GetActiveCallWithDevice(device), reason);
            _sipService.PrivacyRefer += OnPrivacy;
            _sipService.HoldRetrieveRefer += OnHoldRetrieve;
            _sipService.CallHeld += OnCallHeld;
            // Uses the same device-to-active-call lookup as ReleaseActiveCall before the auto-hold
            // handling runs.
            _sipService.OnAutoHold += (device, reason) => OnAutoHold(_callStore.GetActiveCallWithDevice(device), reason);

            _lineManager = lineManager;
            _dispatcherProvider = dispatcherProvider;
            // The setting may be absent and come back null, in which case 15 seconds is used.
            _holdTimeSpan = appSettingsService.Get(IntegerAppSetting.HoldTimeInSecs) ?? 15;
            // GetRecordingFileExpiryInSecs returns seconds; multiplying by 1000 gives the
            // millisecond delay each CallModel receives.
            _recordingRotationDelay = _recordingLocationService.GetRecordingFileExpiryInSecs() * 1000;

            // True only when the user's PBX conference type is PbxLargeConference.
            LargeConferenceEnabled = _userPreferenceCacheService.Pbx.ConferenceType == ConferenceType.PbxLargeConference;
        }

        public event Action CallMissed;
        /// <summary>
        /// Raised by the handlers after a call model has been added to the store or its state has
        /// changed, with that model as the argument.
        /// </summary>
        public event Action<ICallModel> CallUpdate;
        public event Action<ICallModel> CallConnected;
        public event Action<ICallModel> EndCall;
        public event Action<ICallModel> OnSharedLineUpdated;
        public event Action<ICallModel, string> CallFailed;
        public event Action<bool> PrivacyUpdate;
        public event Action<bool> DefaultPrivacyUpdate;

        /// <summary>
        /// Passes the echo cancellation, noise suppression and gain control values straight to the
        /// SIP service.
        /// </summary>
        public void UpdateAudioSettings(int aec, int noiseSuppression, int agc) =>
            _sipService.UpdateAudioSettings(aec, noiseSuppression, agc);

        /// <summary>
        /// Builds and registers a model for a new inbound call. Any exception is logged with the
        /// SIP call id and not rethrown, so a bad INVITE does not escape into the SIP service event
        /// that raised it.
        /// </summary>
        internal void OnIncomingCall(ISipCallInfo sipCallInfo)
        {
            try
            {
                // Drops the INVITE when it is null or has no global call id, when no extension is
                // registered, or when the store already holds a call with this CallId, so a
                // repeated INVITE never creates a second model.
                if (string.IsNullOrEmpty(sipCallInfo?.GlobalCallId) || !_extensionsService.HasExtensionsRegistered() ||
                    _callStore.Calls.Any(c => string.Equals(c.CallId, sipCallInfo.CallId))) return;

                // Finds which registered line the call was dialled to.
                var registeredExtension =
                    _lineManager.GetRegisteredExtensionFromNumber(sipCallInfo.ToExtension);

                if (registeredExtension == null)
                {
                    // With no registered extension, the call is kept only if it was sent to a hunt
                    // pilot equal to ToExtension; for example a hunt pilot of 500 with ToExtension
                    // 500 passes, and 500 with 501 is dropped.
                    if (string.IsNullOrEmpty(sipCallInfo.HuntPilotExtension) ||
                        !string.Equals(sipCallInfo.HuntPilotExtension, sipCallInfo.ToExtension)) return;
                }

                // Zeacom PBXs identify the target extension by InviteNumber, and all other
                // providers by ToExtension.
                var callExtension = Extension.GetExtension(_sipConfigSettings.PbxProvider == PbxProviders.Zeacom
                    ? sipCallInfo.InviteNumber
                    : sipCallInfo.ToExtension, _extensionsService, _lineAttributeService);
                // When the extension has no display name, the hunt pilot number is shown in its
                // place.
                callExtension.DisplayName = callExtension?.DisplayName ?? sipCallInfo.HuntPilotExtension;
                callExtension.Line = sipCallInfo.Line;

                // New calls start in the Waiting state, timestamped now, with privacy taken from
                // the SIP service and audio routed to the default PBX device of the selected audio
                // profile, cast to AudioDeviceTarget.
                var newCallModel = new CallModel(_userPreferenceCacheService, _taskFactory, _dispatcherProvider, this, _audioDeviceManager, _recordingRotationDelay, _extensionInfoCacheService, _logService)
                {
                    GlobalCallId = sipCallInfo.GlobalCallId,
                    CallId = sipCallInfo.CallId,
                    UcId = sipCallInfo.CallId,
                    ConnectionId = sipCallInfo.ConnectionId,
                    CallExtension = callExtension,
                    CallState = CallUiStates.Waiting,
                    CallStartTime = _refreshLoginService.GetDateTimeNow(),
                    Ts = _refreshLoginService.GenerateTimeStampString(0),
                    IsPrivacyOn = _sipService.GetPrivacy(),
                    DeviceTarget = (AudioDeviceTarget)_audioDeviceManager.AudioProfileService.AudioProfileStore
                        .SelectedAudioProfile.DefaultPbxDevice,
                    Volume = callExtension.Volume
                };

                // The model is logged here on creation and again at the end, so both the initial
                // and the final state appear in the log.
                Log(nameof(OnIncomingCall), newCallModel);

                var extendedSipInstance = new ExtendedSipInstance()
                {
                    RemoteTag = sipCallInfo.RemoteTag,
                    LocalTag = sipCallInfo.LocalTag,
                    CallInstanceId = sipCallInfo.CallInstanceId
                };
                // Adds this dialog's tags and instance id to the model's SIP instances; Union
                // leaves out an entry that compares equal to one already present.
                newCallModel.ExtendedSipInstances = newCallModel.ExtendedSipInstances.Union(
                        new List<ExtendedSipInstance>() { extendedSipInstance }).ToList<IExtendedSipInstance>();

                // Both calls run before the model is added to the store or announced, so the
                // ringing and the published event below use the completed model.
                SetContactInfo(newCallModel, sipCallInfo.FromNumber, sipCallInfo.Cli);
                SetConferenceAndBargedState(sipCallInfo.Cli, newCallModel);

                // Rings with the extension's ringtone, cadence, volume and priority, keyed by
                // CallId so that AcceptIncomingCall can stop this ring with the same id.
                _soundPlayer.PlayNotification(new DialToneURingTone(newCallModel.CallExtension.Ringtone,
                  newCallModel.CallExtension.RingCadence.Cadence(),
                  newCallModel.CallExtension.RingVolume, newCallModel.CallId,
                  newCallModel.CallExtension.Priority, false));

                // The model is stored before CallUpdate fires, so handlers can already find it in
                // _callStore.Calls.
                _callStore.Calls.Add(newCallModel);
                CallUpdate?.Invoke(newCallModel);

                // The published label is the extension's button label, or its display name when
                // the label is empty, along with whether toast messages are enabled for the
                // extension.
                _eventAggregator.GetEvent<DtIncomingCall>().Publish(
                  new DialToneIncomingCallInfo(
                  newCallModel.CallId, callExtension.Number, newCallModel.FarEndContactName, newCallModel.ConnectedNumber,
                  string.IsNullOrEmpty(callExtension.ButtonLabel) ? callExtension.DisplayName : callExtension.ButtonLabel, callExtension.ToastMessageEnabled));

                Log(nameof(OnIncomingCall), newCallModel);
            }
            catch (Exception ex)
            {
                _logService.Error(ex, $"CallManager method={nameof(OnIncomingCall)} ucId={sipCallInfo?.CallId}");
            }
        }

        /// <summary>
        /// For SIP 'INVITE', invite response Status 100
        /// </summary>
        private void OnOutgoingTrying(ISipCallInfo sipCallInfo)
        {
            // As in OnIncomingCall, any exception is logged with the SIP call id and swallowed.
            try
            {
                // An outgoing model is found by ConnectionId because its SIP CallId is not known
                // yet; only calls not yet stopped, or stopped with AlternateCall, qualify.
                var activeCallModel = _callStore.Calls.FirstOrDefault(cl => cl.ConnectionId == sipCallInfo.ConnectionId
                    && (cl.CallStopReasons == CallStopReasons.None || cl.CallStopReasons == CallStopReasons.AlternateCall));

                if (activeCallModel == null) return;

                Log(nameof(OnOutgoingTrying), activeCallModel);

                // Clears an AlternateCall stop reason now that the SIP stack has confirmed the
                // attempt.
                activeCallModel.CallStopReasons = CallStopReasons.None;

                // CallId and UcId both take the SIP call id from this response, so later lookups
                // by CallId find this model.
                activeCallModel.CallId = activeCallModel.UcId = sipCallInfo.CallId;
                activeCallModel.CallExtension.Line = sipCallInfo.Line;
                // Contact and conference state are recomputed from the model's own number and name
                // after the ids are set.
                SetContactInfo(activeCallModel, activeCallModel.ConnectedNumber, activeCallModel.FarEndContactName);
                SetConferenceAndBargedState(activeCallModel.FarEndContactName, activeCallModel);

                // Calls started as Conversation or Conferenced stop here: their state, SIP
                // instances and activation are left as they are, and no CallUpdate is raised.
                if (activeCallModel.CallStartAction == CallStartAction.Conversation ||
                    activeCallModel.CallStartAction == CallStartAction.Conferenced)
                    return;

                // When this is the second leg of a transfer, the transfer hold timer is stopped
                // because that leg is now progressing.
                if (activeCallModel == _callStore.TransferLeg2)
                    _callStore.StopTransferHoldTimer();

                // A global call id in the response moves the call to Connected; without one it
                // stays in Inviting.
                if (!string.IsNullOrEmpty(sipCallInfo.GlobalCallId))
                {
                    activeCallModel.GlobalCallId = sipCallInfo.GlobalCallId;
                    activeCallModel.CallState = CallUiStates.Connected;
                }                
                else
                    activeCallModel.CallState = CallUiStates.Inviting;

                // Any reason other than empty or "0" marks the call as failed; for example a
                // reason of "486" sets CallFailedStatus to 1, while "0" leaves it unchanged.
                if (!string.IsNullOrEmpty(sipCallInfo.Reason) && sipCallInfo.Reason != "0")
                    activeCallModel.CallFailedStatus = 1;

                // Records this dialog's instance id and tags on the model before it is activated.
                AddSipInstanceToCallModel(activeCallModel, sipCallInfo.CallInstanceId, sipCallInfo.LocalTag, sipCallInfo.RemoteTag);

                ActivateCall(activeCallModel, ReleaseReason.OutgoingTrying);

                CallUpdate?.Invoke(activeCallModel);
                Log(nameof(OnOutgoingTrying), activeCallModel);
            }
            catch (Exception ex)
            {
                _logService.Error(ex, $"CallManager method={nameof(OnOutgoingTrying)} ucId={sipCallInfo?.CallId}");
            }
        }

        /// <summary>
        /// Answers a ringing call. A null model is ignored.
        /// </summary>
        public void AcceptIncomingCall(ICallModel callModel, InvokeSource invokeSource)
        {
            if (callModel == null) return;
            Log(nameof(AcceptIncomingCall), callModel);

            // Refuses to answer when a three-way conference on the current audio device could not
            // be put on auto-hold; the failure is logged and passed to Error, and the call keeps
            // ringing.
            if (_callStore.IsMakingCallOnThreeWayConferenceCallDeviceWhenAutoHold(GetAudioDeviceTarget()))
            {
                _logService.Error("Cannot accept the call: Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
                Error("Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
                return;
            }

            // Order matters: the call is marked Accepted and written to history, its ring is
            // stopped by CallId, and the SIP stack is switched to the call's line before the
            // accept is sent.
            callModel.CallStartAction = CallStartAction.Accepted;
            _callHistory.StartCall(callModel.ToCallHistory(CallHistoryStates.Accepted, true));
            _soundPlayer.StopNotification(callModel.CallId);
            _sipService.SwitchToLine(callModel.CallExtension.Line);
            _sipService.AcceptIncomingCall(callModel, invokeSource);
            Log(nameof(AcceptIncomingCall), callModel);
        }

        /// <summary>
        /// Handles a gateway notice that a recording file was rotated. Nothing happens unless the
        /// dictionary has both the "filename" and "dev" keys.
        /// </summary>
        public void OnRecordingFileRotated(object sender, Dictionary<string, string> fileDeviceDict)
        {
            if (fileDeviceDict.ContainsKey("filename") && fileDeviceDict.ContainsKey("dev"))
            {
                // Only the file name part is used; for example a path ending in cDt123.wav becomes
                // cDt123.wav.
                string fileName = Path.GetFileName(fileDeviceDict["filename"]);
                AudioDeviceTarget deviceTarget = fileDeviceDict["dev"].ToAudioDeviceTarget();

                // Only names starting with "cDt" are rotated for the device, but every notice with
                // both keys is reconciled for cloud and local storage below.
                if (fileName?.StartsWith("cDt") == true)
                {
                    RotateAudioRecordingFileByDevice(deviceTarget, fileName);
                }

                _callRecordReconciliationService.Reconcile(Event.Update, $"event={Event.Update}, trigger={nameof(CallManager)}, args={fileName}", fileName, RecordingStorage.CloudAndLocal);
            }
        }
        /// <summary>
        /// A hold notice for a call still waiting on its INVITE clears that pending flag. The call
        /// is logged even when no model matches the CallId, in which case null is logged.
        /// </summary>
        internal void OnCallHeld(ISipCallInfo sipCallInfo)
        {
            var callModel = _callStore.GetCallModelFromCallId(sipCallInfo.CallId);

            if (callModel != null && callModel.IsPendingInvite)
            {
                callModel.IsPendingInvite = false;
            }

            Log(nameof(OnCallHeld), callModel);
        }
    }
}

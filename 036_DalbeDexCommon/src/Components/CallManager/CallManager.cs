/*
 * Tracks every PBX call from the first SIP event to its end. It turns SIP service events
 * (incoming, trying, established, cleared, shared-line active/held/ended, failures) and user
 * commands (dial, accept, hold, resume, toggle device, transfer, conference, barge) into changes
 * on CallModel objects. All shared call state lives in ICallStore: the Calls list, the expanded
 * and two collapsed active slots, and the transfer and conference leg references. Nearly every
 * method reads and rewrites that state before calling ISipService. Changes are announced through
 * CallUpdate, CallConnected, EndCall and the other events, with side effects on the sound player,
 * the recording service and call history. Transfers and conferences run in two steps: a hold
 * method sets leg 1, a later dial fills leg 2, and a complete, cancel or resume method clears both
 * references again.
 */
using MineTra.Components.Gateway;
using MineTra.Contracts;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DalbeDex.Common.Components.CallManager.LineManager;
using DalbeDex.Common.Components.CallManager.PbxRecording;
using DalbeDex.Common.Components.Services.DialPlanServices;
using DalbeDex.Common.Components.Services.ExtensionServices;
using DalbeDex.Common.Components.Services.PbxServices;
using DalbeDex.Common.Components.Services.SipServices;
using DalbeDex.Common.Events;
using DalbeDex.Common.Models;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.Events;
using DrameNix.Common.Pbx.Models;
using DrameNix.Common.Services;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using DrameNix.Contracts;
using DalbeDex.Common.Components.CallManager.QosStats;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Components.Extension;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrameNix.Common.Components.Audio;
using DalbeDex.Common.Components.Services.DialPadService;
using System.Collections.Concurrent;
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using PbxConnectType = C9CallTypes.Pbx.Contracts.Services.PbxServices.Models.PbxConnectType;

namespace DalbeDex.Common.Components.CallManager
{
	/// <summary>
	/// Central call-state coordinator. Handlers for the SIP service events are attached in the
	/// constructor, so the instance starts reacting to SIP traffic as soon as it is built. The
	/// public methods are the user-facing commands; private helpers such as ActivateCall,
	/// CallEnded, CancelTransferHold and CancelConferenceHold hold the shared transition rules.
	/// </summary>
	public class CallManager : ICallManager
	{
		/// <summary>
		/// Stores every dependency, subscribes to gateway recording rotation and to all SIP service
		/// events, then reads two numeric settings. The order matters only for the last lines:
		/// _recordingLocationService and _userPreferenceCacheService must already be assigned
		/// before they are queried for the recording expiry and the conference type.
		/// </summary>
		[ExcludeFromCodeCoverage]
		public CallManager(ILogService logService, 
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
                           IVdiModeService vdiModeService)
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
            _dndService  = dndService;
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

            _gatewayService = gatewayService;
            // Recording file rotation comes from the gateway as a key/value dictionary and is
            // routed to the call that owns the rotated device (see OnRecordingFileRotated).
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
            // The SIP service reports the release by device only. The lambda maps the device to
            // the call currently active on it, which can be null when nothing is active there;
            // OnReleaseActiveCall ignores a null call.
            _sipService.ReleaseActiveCall += (device, reason) => OnReleaseActiveCall(_callStore.GetActiveCallWithDevice(device), reason);
            _sipService.PrivacyRefer += OnPrivacy;
            _sipService.HoldRetrieveRefer += OnHoldRetrieve;
            _sipService.CallHeld += OnCallHeld;
            // Same device-to-call mapping as the release handler above; OnAutoHold also accepts
            // null and then does nothing.
            _sipService.OnAutoHold += (device, reason) => OnAutoHold(_callStore.GetActiveCallWithDevice(device), reason);

		    _lineManager = lineManager;
		    _dispatcherProvider = dispatcherProvider;
		    // Reads the transfer hold timeout in seconds from app settings. A missing or
		    // non-numeric value makes TryParse fail, so 15 is used. For example "20" gives 20 and
		    // "abc" gives 15. CreateLeg2PlaceHolder passes this value to StartTransferHoldTimer.
		    _holdTimeSpan = int.TryParse(ConfigurationManager.AppSettings.Get("TransferHoldToHoldInSeconds"), out _holdTimeSpan) ? _holdTimeSpan : 15;

		    // Converts the expiry from seconds to milliseconds, e.g. 30 becomes 30000. The value
		    // is handed to every CallModel created here as its recording rotation delay.
		    _recordingRotationDelay = _recordingLocationService.GetRecordingFileExpiryInSecs() * 1000;
			// Read once at construction, with ConferenceType 1 meaning large conference. Because
			// the property has only a getter and is set here, a preference change made later is
			// not seen by this instance. The value selects CompleteLargeConference over
			// Complete3WayConference and picks the KPI texts.
			LargeConferenceEnabled = _userPreferenceCacheService.Pbx.ConferenceType == 1;
		}

		/// <summary>
		/// Raised after a missed call is logged in CallCleared, and when a ringing call is answered
		/// on another device in OnCallCompletedElsewhere.
		/// </summary>
		public event Action CallMissed;
		/// <summary>
		/// Raised on almost every state change, often several times for one call in a single
		/// operation, so listeners must tolerate repeated updates for the same model.
		/// </summary>
		public event Action<CallModel> CallUpdate;
		/// <summary>
		/// Raised only from OnCallEstablished, right after the CallUpdate that moves the call to
		/// C2C.
		/// </summary>
		public event Action<CallModel> CallConnected;
		/// <summary>
		/// Raised from CallEnded after IsEnded is set, and directly for the transfer placeholder, a
		/// blind-transferred leg 1, a failed barge with status 481, and calls completed elsewhere.
		/// </summary>
		public event Action<CallModel> EndCall;
		public event Action<CallModel> OnSharedLineUpdated;
        /// <summary>
        /// Carries a short reason text, one of "Max Party", "Key not active", "Barge failed" or
        /// "Resource Failure", from OnOutgoingFailed.
        /// </summary>
        public event Action<CallModel, string> CallFailed;
        /// <summary>
        /// Raised by OnPrivacy when the SIP service reports a privacy toggle.
        /// </summary>
        public event Action<bool> PrivacyUpdate;
        public event Action<bool> DefaultPrivacyUpdate;

        ///<iprop name="LargeConferenceEnabled" type="bool" default="false" cat="Read Only" desc="This value is read from user preferences service" />
        public bool LargeConferenceEnabled { get; }
		#region Dependency Injection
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
		private readonly ILogService _logService;
		private readonly ITaskFactory _taskFactory;
	    private readonly ICallHistoryService _callHistory;
		private readonly IDispatcherProvider _dispatcherProvider;
		/// <summary>
		/// Transfer hold timeout in seconds (default 15), used by the transfer placeholder timer.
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
		/// Recording expiry in milliseconds, passed into each new CallModel.
		/// </summary>
		private readonly int _recordingRotationDelay;
	    private readonly IRecordingLocationService _recordingLocationService;
		private readonly INotificationService _notificationService;
	    private readonly IExtensionInfoCacheService _extensionInfoCacheService;
		private readonly IButtonStore _buttonStore;
		private readonly ICloudHubService _cloudHubService;
        private readonly IDndService _dndService;
		private readonly IGatewayService _gatewayService;
		private readonly IVdiModeService _vdiModeService;
        #endregion

        #region ICallManager Interface
        /// <summary>
        /// Pure pass-through of the echo cancellation, noise suppression and gain values to the SIP
        /// service; no call state changes.
        /// </summary>
        public void UpdateAudioSettings(int aec, int noiseSuppression, int agc)
        {
			_sipService.UpdateAudioSettings(aec, noiseSuppression, agc);
        }
        #endregion

        #region SipService Events
        /// <summary>
        /// Renewed on each general outgoing failure in OnOutgoingFailed: the previous source is
        /// cancelled and disposed before a new one is created.
        /// </summary>
        private CancellationTokenSource _callendedDelayTokenSource;

        /// <summary>
        /// Builds a ringing CallModel for a new inbound INVITE, starts the ringtone, stores the
        /// call and publishes the incoming call event for the toast.
        /// </summary>
        internal void OnIncomingCall(SipCallInfo sipCallInfo)
		{
			try
			{
				// Ignores the event when there is no GlobalCallId, when no extension is
				// registered, or when a call with the same CallId already exists. A repeated
				// notification for the same call therefore never creates a second model.
				if (string.IsNullOrEmpty(sipCallInfo?.GlobalCallId) || !_extensionsService.HasExtensionsRegistered() || _callStore.Calls.Any(c => string.Equals(c.CallId, sipCallInfo.CallId)))
				{
					return;
				}
				// Accepts the call only if the target number is a registered extension, or if it
				// came through a hunt pilot whose number equals ToExtension. Any other
				// unregistered target is dropped silently.
				if (_lineManager.GetRegisteredExtensionFromNumber(sipCallInfo.ToExtension) == null)
				{
					if (string.IsNullOrEmpty(sipCallInfo.HuntPilotExtension) || !string.Equals(sipCallInfo.HuntPilotExtension, sipCallInfo.ToExtension))
					{
						return;
					}
				}
				// The extension is looked up by InviteNumber on the special-cased PBX provider and
				// by ToExtension on all others.
				var extension = Extension.GetExtension(_sipConfigSettings.PbxProvider == PbxProviderType.CiscoCallManager ? sipCallInfo.InviteNumber : sipCallInfo.ToExtension, _extensionsService, _lineAttributeService);
				// The display name falls back to the hunt pilot number when the extension has
				// none.
				extension.DisplayName = extension?.DisplayName ?? sipCallInfo.HuntPilotExtension;
				extension.Line = sipCallInfo.Line;
				// A new model starts in Ringing with CallStartAction left at its default.
				// CallCleared relies on that untouched start action to log the call as missed if
				// it is cleared before being answered. The device comes from the selected audio
				// profile's default PBX device.
				var callModel = new CallModel(_userPreferenceCacheService, _taskFactory, _dispatcherProvider, this, _audioDeviceManager, _recordingRotationDelay, _extensionInfoCacheService)
				{
					GlobalCallId = sipCallInfo.GlobalCallId,
					CallId = sipCallInfo.CallId,
					UcId = sipCallInfo.CallId,
					ConnectionId = sipCallInfo.ConnectionId,
					CallExtension = extension,
					CallState = CallUiStates.Ringing,
					CallStartTime = _refreshLoginService.GetDateTimeNow(),
					Ts = _refreshLoginService.GenerateTimeStampString(0),
					IsPrivacyOn = _sipService.GetPrivacy(),
                    DeviceTarget = (AudioDeviceTarget)_audioDeviceManager.AudioProfileService.AudioProfileStore.SelectedAudioProfile.DefaultPbxDevice,
                    Volume = extension.Volume
                };
				Log("OnIncomingCall", callModel);


				// Stores the dialog tags and call instance id as the first SIP instance. Later
				// lookups by remote tag (CallCleared, AddUpdateInstance, OnSharedLineEnded) depend
				// on this entry.
				var extendedSpInstance = new ExtendedSipInstance()
				{RemoteTag = sipCallInfo.RemoteTag, LocalTag = sipCallInfo.LocalTag, CallInstanceId = sipCallInfo.CallInstanceId};
                callModel.ExtendedSipInstances = callModel.ExtendedSipInstances.Union(new List<ExtendedSipInstance> {extendedSpInstance}).ToList();
				// Contact resolution uses the caller number and caller id text. The same caller id
				// text then decides whether the call is flagged as a far-end conference or barge.
				SetContactInfo(callModel, sipCallInfo.FromNumber, sipCallInfo.Cli);
				SetConferenceAndBargedState(sipCallInfo.Cli, callModel);
				// The ringtone is keyed by CallId, so every later
				// StopNotification(callModel.CallId) (accept, establish, completed elsewhere, end)
				// stops this exact tone.
				_soundPlayer.PlayNotification(new DialToneURingTone(callModel.CallExtension.Ringtone, callModel.CallExtension.RingCadence.Cadence(), callModel.CallExtension.RingVolume, callModel.CallId, callModel.CallExtension.Priority));
				// The call is added to the store before CallUpdate, so listeners that query the
				// store during the update already find it.
				_callStore.Calls.Add(callModel);
				CallUpdate?.Invoke(callModel);

				// The toast label prefers the extension's button label and falls back to its
				// display name.
				_eventAggregator.GetEvent<DtIncomingCall>().Publish(new DialToneIncomingCallInfo(callModel.CallId, extension.Number, callModel.FarEndContactName, callModel.ConnectedNumber, string.IsNullOrEmpty(extension.ButtonLabel) ? extension.DisplayName : extension.ButtonLabel, extension.ToastMessageEnabled));

				Log("OnIncomingCall", callModel);
			}
			catch (Exception e)
			{
				_logService.Error(e, "CallManager method=OnIncomingCall ucId=" + sipCallInfo?.CallId);
			}
		}

        /// <summary>
        /// Binds the SIP "trying" notification to the outgoing CallModel created earlier by
        /// ConnectToContactOnLine, AcceptSharedLine or BargeLine, and moves it into an inviting
        /// state.
        /// </summary>
        private void OnOutgoingTrying(SipCallInfo sipCallInfo)
        {
            try
            {
                // The match uses ConnectionId, which the SIP service assigned when the call was
                // placed. A model marked CompletedElsewhere is also accepted, so a call answered
                // elsewhere can be reclaimed; its stop reason is reset to None just below.
                var callModel = _callStore.Calls.FirstOrDefault(cl => cl.ConnectionId == sipCallInfo.ConnectionId && (cl.CallStopReasons == CallStopReasons.None || cl.CallStopReasons == CallStopReasons.CompletedElsewhere));
                if (callModel == null)
                {
                    return;
                }
                Log("OnOutgoingTrying", callModel);

                callModel.CallStopReasons = CallStopReasons.None;
                // From here on the model carries the SIP CallId, so later events that look calls
                // up by CallId (established, cleared, failed) can find it.
                callModel.CallId = callModel.UcId = sipCallInfo.CallId;
                callModel.CallExtension.Line = sipCallInfo.Line;
                SetContactInfo(callModel, callModel.ConnectedNumber, callModel.FarEndContactName);
                SetConferenceAndBargedState(callModel.FarEndContactName, callModel);
                // Barge and accept-held calls stop here without changing state or activating;
                // OnCallEstablished completes them.
                if (callModel.CallStartAction == CallStartAction.BargeIn || callModel.CallStartAction == CallStartAction.AcceptUHold)
                {
                    return;
                }
                // The second transfer leg is now trying, so the transfer hold timer is stopped;
                // otherwise it would fire CancelTransferHold while leg 2 is still connecting.
                if (callModel == _callStore.TransferLeg2)
                {
                    _callStore.StopTransferHoldTimer();
                }
                // Without a GlobalCallId the call is a plain outbound call and goes to Inviting.
                // With one, it joins an existing shared-line call and goes to AcceptSharedLine.
                if (string.IsNullOrEmpty(sipCallInfo.GlobalCallId))
                {
                    callModel.CallState = CallUiStates.Inviting; // This is a c2c call else its conference
                }
                else
                {
                    callModel.GlobalCallId = sipCallInfo.GlobalCallId;
                    callModel.CallState = CallUiStates.AcceptSharedLine;
                }
                // Any reason other than empty or "0" sets CallFailedStatus to 1. CompleteTransfer
                // takes the attended-transfer branch only when CallFailedStatus is 0.
                if (!string.IsNullOrEmpty(sipCallInfo.Reason) && sipCallInfo.Reason != "0")
                {
                    callModel.CallFailedStatus = 1;
                }
                AddSipInstanceToCallModel(callModel, sipCallInfo.CallInstanceId, sipCallInfo.LocalTag, sipCallInfo.RemoteTag);
				// Activation uses the C2C release reason, so a call already on the same device is
				// held (auto hold) or released with that reason.
				ActivateCall(callModel, ReleaseReason.C2C);
                CallUpdate?.Invoke(callModel);

                Log("OnOutgoingTrying", callModel);
            }
            catch (Exception e)
            {
                _logService.Error(e, "CallManager method=OnOutgoingTrying ucId=" + sipCallInfo?.CallId);
            }
        }

        /// <summary>
        /// Answers a ringing call, unless doing so would require auto-holding a local three-way
        /// conference on the target device.
        /// </summary>
        public void AcceptIncomingCall(CallModel callModel, InvokeSource invokeSource)
        {
            if (callModel == null)
			{
				return;
			}
			Log("AcceptIncomingCall", callModel);

			// The audio device checked is the one GetAudioDeviceTarget would use, which may be a
			// transfer or conference leg 1 device rather than the current default.
			if (_callStore.IsMakingCallOnThreeWayConferenceCallDeviceWhenAutoHold(GetAudioDeviceTarget()))
			{
				_logService.Error("Cannot accept the call: Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
				Error("Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
				return;
			}

			// Answered is what OnCallEstablished later checks to swap dialog tags and to pick the
			// C2CIn release reason, so it must be set before the SIP accept is sent.
			callModel.CallStartAction = CallStartAction.Answered;
			_callHistory.StartCall(callModel.ToCallHistory(CallHistoryStates.Incoming));
			_soundPlayer.StopNotification(callModel.CallId);
			// The SIP line is switched to the call's line before accepting, so the answer is sent
			// on the line the call arrived on.
			_sipService.SwitchToLine(callModel.CallExtension.Line);
			_sipService.AcceptIncomingCall(callModel, invokeSource);
			Log("AcceptIncomingCall", callModel);
		}

		/// <summary>
		/// Handles a gateway notice that a recording file was rotated. The "filename" entry is
		/// reduced to its file name, and the "dev" entry is converted to an audio device target.
		/// </summary>
		public void OnRecordingFileRotated(object sender, Dictionary<string, string> fileDeviceDict)
		{
			// Both keys must be present; otherwise nothing happens.
			if (fileDeviceDict.ContainsKey("filename") && fileDeviceDict.ContainsKey("dev"))
			{
				var recordingFile = Path.GetFileName(fileDeviceDict["filename"]);
				var device = fileDeviceDict["dev"].ToAudioDeviceTarget();
				// Only file names starting with "cDt" are passed on. For example
				// "C:\rec\cDt_01.wav" becomes "cDt_01.wav" and is rotated, while "x_01.wav" is
				// ignored.
				if (recordingFile?.StartsWith("cDt") == true)
				{
					RotateAudioRecordingFileByDevice(device, recordingFile);
				}
			}
		}

	    /// <summary>
	    /// Confirms a hold or resume request. HoldCall and ResumeHeldCall set IsPendingInvite to
	    /// block repeated requests until this event clears it.
	    /// </summary>
	    internal void OnCallHeld(SipCallInfo sipCallInfo)
	    {
	        var callModel = _callStore.GetCallModelFromCallId(sipCallInfo.CallId);
	        if (callModel != null && callModel.IsPendingInvite)
	        {
	            callModel.IsPendingInvite = false;
	        }
            Log("OnCallHeld", callModel);
	    }

        /// <summary>
        /// Moves a call to the connected (C2C) state once SIP reports the dialog established. Along
        /// the way it activates the call on its device, records the dialog tags, starts recording
        /// and call history, and sends any post-dial digits.
        /// </summary>
        internal void OnCallEstablished(SipCallInfo sipCallInfo)
        {
            try
            {
                var callModel = _callStore.GetCallModelFromCallId(sipCallInfo.CallId);
                // Calls already merged into a three- or four-way conference are left alone; their
                // state is managed by the conference code.
                if (callModel == null || callModel.Is3WayConference || callModel.Is4WayConference)
                {
                    return;
                }

                // Models created from shared-line notifications get a button store connection when
                // they become established.
                if (callModel.IsSharedLineGenerated)
                {
                    _sipService.CreateButtonStoreConnection(callModel);
                }

                _eventAggregator.GetEvent<DialToneCloseBalloon>().Publish(callModel.CallId);
                    
                // The reason is used if ActivateCall must release another call on the same device:
                // barge gives Barge, accepting a held shared line gives AcceptSharedLine, an
                // answered inbound call gives C2CIn, and anything else gives C2C.
                ReleaseReason hungUpReason;
                switch (callModel.CallStartAction)
                {
                    case CallStartAction.BargeIn:
                        hungUpReason = ReleaseReason.Barge;
                        break;
                    case CallStartAction.AcceptUHold:
						hungUpReason = ReleaseReason.AcceptSharedLine;
						break;
					default:
                        hungUpReason = callModel.CallStartAction == CallStartAction.Answered ? ReleaseReason.C2CIn : ReleaseReason.C2C;
                        break;
                }
                Log("AcceptIncomingCall", callModel);
                ActivateCall(callModel, hungUpReason);
                // CallId and UcId are overwritten with the SIP id only after activation.
                callModel.CallId = callModel.UcId = sipCallInfo.CallId;
                // Barge and accept-held calls take the GlobalCallId of the call they joined, which
                // AcceptSharedLine and BargeLine later compare to reject joining the same call
                // twice.
                if (callModel.CallStartAction == CallStartAction.AcceptUHold || callModel.CallStartAction == CallStartAction.BargeIn)
                {
                    callModel.GlobalCallId = sipCallInfo.GlobalCallId;
                }
                var localTag = sipCallInfo.LocalTag;
                var remoteTag = sipCallInfo.RemoteTag;
                // For answered inbound calls the local and remote tags are stored swapped relative
                // to the SipCallInfo fields. CallCleared later removes instances by matching one
                // of these stored tags.
                if (callModel.CallStartAction == CallStartAction.Answered)
                {
                    localTag = sipCallInfo.RemoteTag;
                    remoteTag = sipCallInfo.LocalTag;
                }
                AddSipInstanceToCallModel(callModel, sipCallInfo.CallInstanceId, localTag, remoteTag);
                _pbxRecordingService.SendStartActivityRecord(callModel);
                // The history entry uses the Outgoing state and the far-end contact name as its
                // button label.
                var callHistoryEntry = callModel.ToCallHistory(CallHistoryStates.Outgoing);
                callHistoryEntry.ButtonLabel = callModel.FarEndContactName;
                _callHistory.StartCall(callHistoryEntry);
				
                // Contact and conference flags are refreshed from the SIP data only the first
                // time; a call that is already C2C keeps its current contact.
                if (callModel.CallState != CallUiStates.C2C)
                {
                    SetContactInfo(callModel, sipCallInfo.ToExtension, sipCallInfo.Cli);
                    SetConferenceAndBargedState(sipCallInfo.Cli, callModel);
                }				

                // On the special-cased PBX provider, the instance that belongs to this client is
                // marked IsSelf. For calls not answered here that is the instance with the
                // matching CallInstanceId; for answered calls it is the first one. HoldCall,
                // ResumeHeldCall, CancelTransferHold and CancelConferenceHold all pick the IsSelf
                // instance to address their SIP requests.
                if (_sipConfigSettings.PbxProvider == PbxProviderType.CiscoCallManager)
                {
                    var accpetCmi = callModel?.CallStartAction != CallStartAction.Answered
                        ? callModel?.ExtendedSipInstances?.FirstOrDefault(cmi => cmi.CallInstanceId.Equals(sipCallInfo.CallInstanceId))
                        : callModel?.ExtendedSipInstances?.FirstOrDefault();
                    if (accpetCmi != null)
                    {
                        accpetCmi.IsSelf = true;
                    }
                    UpdateInstanceHold(callModel, sipCallInfo.CallInstanceId, false);
                }

                callModel.CallState = CallUiStates.C2C;
                callModel.CallStopReasons = CallStopReasons.None;
                callModel.IsPrivacyOn = _sipService.GetPrivacy();
                _soundPlayer.StopNotification(callModel.CallId);
                CallUpdate?.Invoke(callModel);
                CallConnected?.Invoke(callModel);
                // When this call is transfer leg 2, leg 1 is refreshed too, so its view can react
                // to leg 2 being connected.
                if (_callStore.TransferLeg1 != null && _callStore.TransferLeg2 == callModel)
                {
                    CallUpdate?.Invoke(_callStore.TransferLeg1);
                }

                // Post-dial digits are sent only for calls this client placed (plain, conference
                // or transfer legs). GenerateTone's task is not awaited here, so the handler
                // returns while the digits are still being sent.
                if ((callModel.CallStartAction == CallStartAction.Initiated ||
                     callModel.CallStartAction == CallStartAction.InitiatedConference ||
                     callModel.CallStartAction == CallStartAction.InitiatedTransfer) && callModel.PostDial != null)
                {
                    GenerateTone(callModel);
                }
                Log("OnCallEstablished", callModel);
            }
            catch (Exception e)
            {
                _logService.Error(e, "CallManager method=OnCallEstablished ucId=" + sipCallInfo?.CallId);
            }
        }

		/// <summary>
		/// Gives the rotated file name to the first active slot whose device matches, checked in
		/// the order collapsed 1, collapsed 2, expanded. Only one call receives it; when no slot
		/// matches, nothing changes.
		/// </summary>
		private void RotateAudioRecordingFileByDevice(AudioDeviceTarget device, string recordingFile)
		{
			if (_callStore.CollapsedActiveCall1?.DeviceTarget == device)
			{
				_callStore.CollapsedActiveCall1.RecordingFile = recordingFile;
				_pbxRecordingService.RotateRecordingFile(_callStore.CollapsedActiveCall1, recordingFile);
			}
			else if (_callStore.CollapsedActiveCall2?.DeviceTarget == device)
			{
				_callStore.CollapsedActiveCall2.RecordingFile = recordingFile;
				_pbxRecordingService.RotateRecordingFile(_callStore.CollapsedActiveCall2, recordingFile);
			}
			else if (_callStore.ExpandedActiveCall?.DeviceTarget == device)
			{
				_callStore.ExpandedActiveCall.RecordingFile = recordingFile;
				_pbxRecordingService.RotateRecordingFile(_callStore.ExpandedActiveCall, recordingFile);
			}
		}
        #endregion

        #region Transfer, Three-Way Conference
        /// <summary>
        /// Puts a connected call on transfer hold and makes it TransferLeg1, ready for a second leg
        /// to be dialed. Only one transfer can be in progress: an earlier leg 1 is cancelled and
        /// removed first.
        /// </summary>
        public void TransferHold(CallModel callModel, InvokeSource invokeSource, bool fromCloudHub = false)
        {
            Log("TransferHold", callModel);
            // Captured at hold time, so the preference that applied when the call was held decides
            // later whether its device is reused on resume.
            callModel.ShouldRememberDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls;

            if (_callStore.TransferLeg1 != null)
            {
                // The old leg must be kept in a local, because CancelTransferHold sets
                // TransferLeg1 to null.
                CallModel oldTransferCall = _callStore.TransferLeg1;
                CancelTransferHold();
                oldTransferCall.IsActiveOnUi = false;
                _callStore.RemoveActiveCall(oldTransferCall);
                CallUpdate?.Invoke(oldTransferCall);
            }
            _sipService.HoldTransfer(callModel.CallExtension.Line, callModel, invokeSource, fromCloudHub);

            // The store is updated after the SIP hold request. The placeholder leg 2
            // (special-cased provider only) is created from this new leg 1.
            _callStore.TransferLeg1 = callModel;
            CreateLeg2PlaceHolder(callModel);
            callModel.CallState = CallUiStates.TransferHold;
            callModel.CallStopReasons = CallStopReasons.TransferHold;
            _pbxRecordingService.SendStopActivityRecord(callModel);
            // The held leg is swapped into the expanded slot so the transfer is shown as the main
            // call. The "Transfer Completed" KPI is logged only in this swap case.
            if (_callStore.ExpandedActiveCall != callModel)
            {
                _callStore.Swap(callModel);
                _logService.Kpi("Transfer Completed");
            }
            CallUpdate?.Invoke(callModel);
            Log("TransferHold", callModel);
        }

        private void CreateLeg2PlaceHolder(CallModel callModel)
        {
            if (_sipConfigSettings.PbxProvider == PbxProviderType.CiscoCallManager)
            {
                // Two fresh GUIDs: one becomes the placeholder's CallId, the other its single SIP
                // instance's local tag, and both are sent in the transfer-trying notice.
                var cucmTransferCallId = Guid.NewGuid().ToString();
                var cmiForCisco = Guid.NewGuid().ToString();
                _callStore.CiscoTransferLeg2PlaceHolder = new CallModel(_userPreferenceCacheService, _taskFactory, _dispatcherProvider, this, _audioDeviceManager, _recordingRotationDelay, _extensionInfoCacheService)
                {
                    CallId = cucmTransferCallId,
                    CallStartAction = CallStartAction.InitiatedTransfer,
                    CallState = CallUiStates.TransferCompleting,
                    CallStartTime = _refreshLoginService.GetDateTimeNow(),
                    Volume = callModel.CallExtension.Volume
                };
                // After _holdTimeSpan seconds (15 by default) the timer calls CancelTransferHold,
                // unless StopTransferHoldTimer runs first (leg 2 trying, resume, completion, or
                // leg 1 cleared).
                _callStore.StartTransferHoldTimer(_holdTimeSpan, CancelTransferHold);
                // The argument order puts the generated id in the local tag slot with empty
                // instance id and remote tag. Because a local tag is present,
                // AddSipInstanceToCallModel does add the instance.
                AddSipInstanceToCallModel(_callStore.CiscoTransferLeg2PlaceHolder, "", cmiForCisco, "");

                var extendedSipInstance = callModel.ExtendedSipInstances.FirstOrDefault();
                // Uses leg 1's first SIP instance tags. A call with no instances sends null tags.
                _sipService.NotifyCiscoTransferTrying(callModel.CallExtension.Number, cucmTransferCallId, cmiForCisco, callModel.CallId, extendedSipInstance?.LocalTag, extendedSipInstance?.RemoteTag);
            }
        }

		/// <summary>
		/// Undoes a pending transfer: ends leg 2 (or its placeholder) where needed, then puts leg 1
		/// back on ordinary hold and clears both transfer references. It is also the timer callback
		/// for an expired transfer hold.
		/// </summary>
		private void CancelTransferHold()
		{
			// When no real leg 2 exists on the special-cased provider, the placeholder stands in
			// for leg 2 throughout this method.
			var leg2 = _callStore.TransferLeg2 == null && _sipConfigSettings.PbxProvider == PbxProviderType.CiscoCallManager ? _callStore.CiscoTransferLeg2PlaceHolder : _callStore.TransferLeg2;
			// The KPI separates a leg 2 that was connected while leg 1 sat on transfer hold from
			// every other cancellation.
			if (_callStore.TransferLeg1?.CallState == CallUiStates.TransferHold && leg2 != null && leg2.CallState == CallUiStates.C2C)
			{
				_logService.Kpi("Leg2 Rejected Attended Transfer");
			}
			else
			{
				_logService.Kpi("Transfer Cancelled");
			}
			if (leg2 != null)
			{
                // An already ended leg 2 returns here. Leg 1 then keeps its TransferHold state and
                // both transfer references stay set.
                if (leg2.IsEnded)
                {
                    return;
                }
                // On the special-cased provider the cancel is addressed with leg 1's IsSelf
                // instance tags and leg 2's first local tag, and is skipped when leg 1 has no
                // IsSelf instance. The transfer-done notice is sent either way.
                if (_sipConfigSettings.PbxProvider == PbxProviderType.CiscoCallManager)
                {
                    var extendedSipInst = _callStore.TransferLeg1.ExtendedSipInstances?.FirstOrDefault(cmi => cmi.IsSelf);
					if (extendedSipInst != null)
					    _sipService.CancelTransfer(_callStore.TransferLeg1.CallExtension.Line, _callStore.TransferLeg1.CallId, extendedSipInst.LocalTag, extendedSipInst.RemoteTag, leg2.CallId, leg2.ExtendedSipInstances?.FirstOrDefault()?.LocalTag, "");
					_sipService.NotifyCiscoTransferDone(_callStore.TransferLeg1?.CallExtension.Number, leg2.CallId, leg2.ExtendedSipInstances?.FirstOrDefault()?.LocalTag);
                }
                // The placeholder is marked ended and announced through EndCall directly, without
                // going through CallEnded.
                if (_callStore.CiscoTransferLeg2PlaceHolder != null)
				{
					_callStore.CiscoTransferLeg2PlaceHolder.IsEnded = true;
					EndCall?.Invoke(_callStore.CiscoTransferLeg2PlaceHolder);
				}
			}
			if (_callStore.TransferLeg1 != null)
			{
				// Leg 1 is returned to Held and the SIP service turns the transfer hold into an
				// ordinary hold. Its device is cleared unless the user keeps devices on held
				// calls.
				_callStore.TransferLeg1.CallState = CallUiStates.Held;
				_sipService.TransferConferenceHoldToHold(_callStore.TransferLeg1);
				if (!_userPreferenceCacheService.General.RememberDeviceOnHeldCalls)
				{
					_callStore.TransferLeg1.DeviceTarget = AudioDeviceTarget.None;
				}
				// TransferLeg2 is cleared before the CallUpdate and TransferLeg1 after it, so
				// listeners running during the update still see leg 1 as the transfer leg.
				_callStore.TransferLeg2 = null;
				CallUpdate?.Invoke(_callStore.TransferLeg1);
				_callStore.TransferLeg1 = null;
			}
		}

		/// <summary>
		/// Conference counterpart of TransferHold: holds the call for a conference and registers it
		/// as ConferenceLeg1. It returns the same model it was given.
		/// </summary>
		public CallModel ConferenceHold(CallModel conferenceLeg1, InvokeSource invokeSource, bool fromCloudHub = false)
		{
			Log("ConferenceHold", conferenceLeg1);

			_sipService.HoldConference(conferenceLeg1.CallExtension.Line, conferenceLeg1, fromCloudHub, invokeSource);
			conferenceLeg1.CallState = CallUiStates.ConferenceHold;
			conferenceLeg1.CallStopReasons = CallStopReasons.ConferenceHold;
			_pbxRecordingService.SendStopActivityRecord(conferenceLeg1);
			if (_callStore.ExpandedActiveCall != conferenceLeg1)
			{
				_callStore.Swap(conferenceLeg1);
			}
            conferenceLeg1.ShouldRememberDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls;
			CallUpdate?.Invoke(conferenceLeg1);
			// The store is told about leg 1 only after CallUpdate, so during that update
			// ConferenceLeg1 may still hold its earlier value.
			_callStore.SetConferenceLeg1(conferenceLeg1);
			Log("ConferenceHold", conferenceLeg1);
			return conferenceLeg1;
		}

		/// <summary>
		/// Cancels a transfer by resuming leg 1 itself. Success ends any leg 2 or placeholder and
		/// clears both transfer references. Failure is only logged and leaves all state unchanged.
		/// </summary>
		private void ResumeTransferHold(CallModel leg1, InvokeSource invokeSource)
        {
            Log("ResumeTransferHold", leg1);
            // A device is passed to the SIP service only when no device is preselected and the
            // call should remember its device. Otherwise null lets the SIP service choose one.
            AudioDeviceTarget ? devUsedForHeldCall = null; 
            if (_audioDeviceManager.PreSelectedDevice == AudioDeviceTarget.None && leg1.ShouldRememberDevice)
            {
                devUsedForHeldCall = leg1.DeviceTarget;
            }

            if (!_sipService.ResumeTransfer(leg1, invokeSource, devUsedForHeldCall))
            {
                _logService.Error("Unable to resume transfer call, " + leg1.ToLog());
            }
            else
            {
                _logService.Kpi("Transfer Cancelled");
                _callStore.StopTransferHoldTimer();

                // The near-end variant is used: another connected call on the same device is held
                // (auto hold) or hung up as a system release, never left connected.
                ActivateCallWithNearEndRelease(leg1);
                leg1.CallState = CallUiStates.C2C;
                leg1.CallStartAction = CallStartAction.Resume;
                leg1.CallStopReasons = CallStopReasons.None;

                var leg2 = _callStore.TransferLeg2;
                // On the special-cased provider the placeholder is preferred over the real leg 2
                // when both exist. The chosen leg gets a transfer-done notice and is marked ended.
                if (_sipConfigSettings.PbxProvider == PbxProviderType.CiscoCallManager)
                {
                    leg2 = _callStore.CiscoTransferLeg2PlaceHolder ?? _callStore.TransferLeg2;
                    if (leg2 != null)
                    {
                        _sipService.NotifyCiscoTransferDone(leg1.CallExtension.Number, leg2.CallId, leg2.ExtendedSipInstances?.FirstOrDefault()?.LocalTag);
                        leg2.IsEnded = true;
                    }
                }

                // The recording start is sent 50 ms after the state change, blocking the calling
                // thread for that time.
                Thread.Sleep(50);
                _pbxRecordingService.SendStartActivityRecord(leg1);
                _callStore.TransferLeg1 = null;
                _callStore.TransferLeg2 = null;
                Log("ResumeTransferHold", leg1);
                CallUpdate?.Invoke(leg1);
            }
        }

        /// <summary>
        /// Cancels a pending conference: sends a SIP cancel for leg 1's own dialog, puts leg 1 back
        /// on ordinary hold and clears the conference. Without a leg 1 it does nothing.
        /// </summary>
        private void CancelConferenceHold()
        {
            if (_callStore.ConferenceLeg1 == null)
			{
				return;
			}
			// The KPI separates a leg 2 that was connected and then ended by the far end from
			// every other cancellation.
			if (_callStore.ConferenceLeg2?.CallStopReasons == CallStopReasons.FarEnded && _callStore.ConferenceLeg2?.CallState == CallUiStates.C2C)
			{
				_logService.Kpi(LargeConferenceEnabled ? "Leg2 Rejected Large Conference" : "Leg2 Rejected 3Way Conference");
			}
			else
			{
				_logService.Kpi(LargeConferenceEnabled ? "Large Conference Cancelled" : "3Way Conference Cancelled");
			}

            var conferenceLeg1 = _callStore.ConferenceLeg1;
			Log("CancelConferenceHold", conferenceLeg1);
            // The cancel uses leg 1's IsSelf instance tags and its UniqueCallIdentifier as dialog
            // id. With no IsSelf instance (e.g. on providers that never set it) no SIP cancel is
            // sent, but the local state is still reset below.
            var extendedSipInst = conferenceLeg1.ExtendedSipInstances?.FirstOrDefault(cmi => cmi.IsSelf);
            if (extendedSipInst != null)
            {
                var localTag = extendedSipInst.LocalTag;
                var remoteTag = extendedSipInst.RemoteTag;
				var confDlgId = conferenceLeg1.UniqueCallIdentifier;
                _sipService.CancelConferenceN(conferenceLeg1.CallExtension.Line, confDlgId, localTag, remoteTag,
                    string.Empty, string.Empty, string.Empty);
            }
			conferenceLeg1.CallState = CallUiStates.Held;
			_sipService.TransferConferenceHoldToHold(conferenceLeg1);
            _callStore.ClearConference();
            CallUpdate?.Invoke(conferenceLeg1);
			Log("CancelConferenceHold", conferenceLeg1);
		}

		/// <summary>
		/// Cancels a conference by resuming leg 1, then clears the conference. Failure is only
		/// logged and leaves the conference state unchanged.
		/// </summary>
		private void ResumeConferenceHold(CallModel leg1, InvokeSource invokeSource)
        {
            Log("ResumeConferenceHold", leg1);

            var establishAudio = false;
            // && binds tighter than ||, so the flag is true when (not active on UI, not joining,
            // has a start action, state ConferenceHold) or (active on UI and not joining). For
            // example, an active-on-UI leg with IsInJoinConference false qualifies whatever its
            // state. A leg in a large-conference join never qualifies. Only when the flag is set
            // is a recording start sent after a successful resume.
            if (!leg1.IsActiveOnUi && !leg1.IsInJoinConference && leg1.CallStartAction != CallStartAction.None
                && leg1.CallState == CallUiStates.ConferenceHold || leg1.IsActiveOnUi && !leg1.IsInJoinConference)
            {
                establishAudio = true;
            }
            AudioDeviceTarget ? devUsedForHeldCall = null; 
            if (_audioDeviceManager.PreSelectedDevice == AudioDeviceTarget.None && leg1.ShouldRememberDevice)
            {
                devUsedForHeldCall = leg1.DeviceTarget;
            }

            if (!_sipService.ResumeConference(leg1, invokeSource, devUsedForHeldCall))
            {
                _logService.Error("Unable to resume conference, " + leg1.ToLog());
            }
            else
            {
                _logService.Kpi(LargeConferenceEnabled ? "Large Conference Cancelled" : "3Way Conference Cancelled");

                ActivateCallWithNearEndRelease(leg1);
                leg1.CallState = CallUiStates.C2C;
                leg1.CallStartAction = CallStartAction.Resume;
                leg1.CallStopReasons = CallStopReasons.None;
                
                if(establishAudio)
                {
                    Thread.Sleep(50);
                    _pbxRecordingService.SendStartActivityRecord(leg1);
                }

                // Both legs leave the join state before the conference is cleared, so
                // OnHoldRetrieve no longer treats leg 1 as a pending join.
                leg1.IsInJoinConference = false;
                if (_callStore.ConferenceLeg2 != null)
                {
                    _callStore.ConferenceLeg2.IsInJoinConference = false;
                }
                _callStore.ClearConference();
                CallUpdate?.Invoke(leg1);
                Log("ResumeConferenceHold", leg1);
            }
        }
        #endregion

        #region Tone Generation
        /// <summary>
        /// Sends the post-dial digits one by one: a pause character waits one second, and every
        /// other character is sent and followed by 200 ms. For example "1,2" sends 1, waits 200 ms,
        /// waits 1 s, sends 2 and waits 200 ms.
        /// </summary>
        private async Task GenerateTone(CallModel callModel)
        {
            var postDialTokens = callModel.PostDial;

            // Null, empty or blank strings send nothing and leave PostDial unchanged.
            if (string.IsNullOrWhiteSpace(postDialTokens))
            {
                return;
            }

            string tokenString = postDialTokens;
            
            for (int index = 0; index < tokenString.Length; index++)
            {
                var digit = tokenString[index];
                // Checked before each character, so ending the call or moving it out of C2C stops
                // the sequence partway through.
                if (callModel.IsEnded || callModel.CallState != CallUiStates.C2C)
                {
                    break;
                }
                if (_anyPause.Any(d => d == digit))
                {
                    await _taskFactory.Delay(TimeSpan.FromSeconds(1));
                    continue;
                }

                // Each character is converted with GetPhoneNumber before sending, on the call's
                // line and connection.
                _sipService.SendTone(callModel.CallExtension.Line, callModel.ConnectionId, digit.ToString().GetPhoneNumber());
                await _taskFactory.Delay(TimeSpan.FromMilliseconds(200));
            }
            // Cleared after the loop even when it stopped early, so the remaining digits are
            // dropped rather than resent later.
            callModel.PostDial = null;
        }
        #endregion

        #region CallModel State Transitions
        /// <summary>
        /// Puts a call on hold and returns it, or returns null when a hold or resume is already
        /// pending. Callers that must continue use "HoldCall(...) ?? call" so a null does not break
        /// them.
        /// </summary>
        public CallModel HoldCall(CallModel callModel, bool removeCall, InvokeSource invokeSource)
        {
            if (callModel.IsPendingInvite)
            {
                return null;
            }
            Log("HoldCall", callModel);

            // Set before the SIP request and cleared by OnCallHeld. Until then, repeated HoldCall
            // and ResumeHeldCall calls on this model return immediately.
            callModel.IsPendingInvite = true;
            _sipService.HoldCall(callModel.CallExtension.Line, callModel, invokeSource);

            // Only the IsSelf instance is flagged held; UpdateInstanceHold itself does nothing
            // except on the special-cased provider.
            var extendedSipInstance = callModel.ExtendedSipInstances?.FirstOrDefault(cmi => cmi.IsSelf);
            if (extendedSipInstance != null)
            {
                UpdateInstanceHold(callModel, extendedSipInstance.CallInstanceId, true);
            }
            callModel.CallStopReasons = CallStopReasons.Hold;
            callModel.CallState = CallUiStates.Held;
            callModel.ShouldRememberDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls;
            // With removeCall, the call is taken out of the collapsed area. It is marked inactive
            // on the UI only if the store actually removed it.
            if (removeCall && _callStore.DeactivateCallFromCollapsedArea(callModel) != null)
            {
                callModel.IsActiveOnUi = false;
            }
            _pbxRecordingService.SendStopActivityRecord(callModel);
            CallUpdate?.Invoke(callModel);
            Log("HoldCall", callModel);
            return callModel;
        }

        /// <summary>
        /// Resumes a call according to how it was held: transfer hold, conference hold, shared-line
        /// hold or ordinary hold. Any other state does nothing. A null call is ignored.
        /// </summary>
        public void ResumeCall(CallModel callModel, InvokeSource invokeSource)
        {
            if (callModel == null)
            {
                return;
            }
            Log("ResumeCall", callModel);

            // Mute is reapplied first, so the SIP mute and playback volume on the call's device
            // match the model before the resume.
            SetMute(callModel, callModel.IsMuted);

            switch (callModel.CallState)
            {
                case CallUiStates.TransferHold:
                    ResumeTransferHold(callModel, invokeSource);
                    break;
                case CallUiStates.ConferenceHold:
                    ResumeConferenceHold(callModel, invokeSource);
                    break;
                case CallUiStates.SharedLineHeld:
                    // A shared-line held call is rejoined rather than resumed, with its recording
                    // file counter reset first.
                    _pbxRecordingService.ResetFileCounter(callModel);
                    AcceptSharedLine(callModel, invokeSource);
                    break;
                case CallUiStates.Held:
                    ResumeHeldCall(callModel, invokeSource);
                    break;
            }

            Log("ResumeCall", callModel);
        }

        /// <summary>
        /// Tones go only to live connected calls. Null, ended or non-C2C calls are ignored without
        /// an error.
        /// </summary>
        public void SendTone(CallModel callModel, string tone)
        {
            if (callModel == null || callModel.IsEnded || callModel.CallState != CallUiStates.C2C)
            {
                return;
            }
            Log("SendTone", callModel);

            _sipService.SendTone(callModel.CallExtension.Line, callModel.ConnectionId, tone);
        }

        public void DndToggled(bool on)
        {
            _soundPlayer.SetDialToneDoNotDisturb(on);
        }

		/// <returns>true if the button board float was changed</returns>
		public bool UpdateButtonBoardFloat(DrariRia.Dto.ExtensionInfo extension, bool buttonBoardFloatEnabled)
		{
			// An unchanged value returns false and touches no call.
			if (extension.ButtonBoardFloatEnabled == buttonBoardFloatEnabled)
			{
				return false;
			}

			// Updates internal CallModel floating state
			var _ = _callStore.Calls;
			// Every call on the same extension number gets the new flag. The ExtensionInfo passed
			// in is not modified here.
			foreach (var call in _callStore.Calls.Where(c => c.CallExtension.Number == extension.Extension))
			{
				call.CallExtension.ButtonBoardFloatEnabled = buttonBoardFloatEnabled;
			}
			return true;
		}

		/// <summary>
		/// Toggles mute when the call's state allows it. A KPI is logged when the expanded call
		/// coexists with at least one collapsed call.
		/// </summary>
		public void TryToggleMute(CallModel callModel)
		{
		    if (_callStore.ExpandedActiveCall != null)
		    {
                if (_callStore.CollapsedActiveCall1 != null || _callStore.CollapsedActiveCall2 != null)
                {
					_logService.Kpi("Mute with Multiple active calls");
                }
            }
            Log("TryToggleMute", callModel);

			if (callModel.CallState.CanMute())
			{
				SetMute(callModel, !callModel.IsMuted);
				CallUpdate?.Invoke(callModel);
			}
		}

		/// <summary>
		/// Applies mute to the call's device and reapplies its playback volume. The flag is
		/// mirrored onto the linked conference leg so both legs show the same mute state.
		/// </summary>
		public void SetMute(CallModel callModel, bool on)
		{
			if (callModel == null)
			{
				return;
			}
			Log("SetMute", callModel);

			_sipService.SetMute(on, callModel.DeviceTarget);
            _sipService.UpdatePlaybackVolumeForDevice(callModel.DeviceTarget, callModel.Volume);
            callModel.IsMuted = on;
		    if (callModel.OtherConferenceCall != null)
		    {
		        callModel.OtherConferenceCall.IsMuted = on;
		    }
			CallUpdate?.Invoke(callModel);
		}

		/// <summary>
		/// Places an outbound call after checks on the device, conference auto hold, the number and
		/// the extension. Each failed check logs and shows an error and returns without placing the
		/// call. Errors may appear as a toast only for a redial started from the dial pad.
		/// </summary>
		public void ConnectToContact(string connectToNumber,
				string farEndContactName,
				long contactId,
				PhoneNumberType phoneNumberType,
				PbxConnectType connectType,
				InvokeSource invokeSource,
				IExtension extensionToUse = null,
				ICallHistoryEntry redialFrom = null)
		{
			// Resolved once and reused for all checks. During a pending transfer or conference
			// this is leg 1's device, not the current default.
			AudioDeviceTarget AudioDeviceTarget = GetAudioDeviceTarget();

			// In VDI mode the selected profile must name an input and an output device for the
			// target, and both must be present in the gateway's device lists. Targets other than
			// Mic, LeftHandset and RightHandset leave both ids null and so fail.
			if (_vdiModeService.VdiMode == VdiMode.Enabled)
			{
				string inputDeviceGuid = null;
				string outputDeviceGuid = null;
				var audioProfile = _audioDeviceManager.AudioProfileService.AudioProfileStore.SelectedAudioProfile;
				switch (AudioDeviceTarget.ToString())
				{
					case "Mic":
						inputDeviceGuid = audioProfile.SpeakerInputDeviceGuid;
						outputDeviceGuid = audioProfile.SpeakerOutputDeviceGuid;
						break;
					case "LeftHandset":
						inputDeviceGuid = audioProfile.HandsetInputDeviceGuid;
						outputDeviceGuid = audioProfile.HandsetOutputDeviceGuid;
						break;
					case "RightHandset":
						inputDeviceGuid = audioProfile.HandsetRightInputDeviceGuid;
						outputDeviceGuid = audioProfile.HandsetRightOutputDeviceGuid;
						break;
				}

				
				if (string.IsNullOrEmpty(inputDeviceGuid) || string.IsNullOrEmpty(outputDeviceGuid) || _gatewayService.GetInputAudioDevices().All(i => i.Guid != inputDeviceGuid) || _gatewayService.GetOutputAudioDevices().All(i => i.Guid != outputDeviceGuid))
				{
					_logService.Error("Cannot make the call: The selected audio device is not available.");
				    Error("The selected audio device is not available.", redialFrom != null && invokeSource == InvokeSource.DialPad,  redialFrom?.ButtonLabel);
					return;
				}
			}

			// The same conference auto-hold guard as in AcceptIncomingCall, checked against the
			// resolved device.
			if (_callStore.IsMakingCallOnThreeWayConferenceCallDeviceWhenAutoHold(AudioDeviceTarget))
			{
				_logService.Error("Cannot make the call: Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
				Error("Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.", redialFrom != null && invokeSource == InvokeSource.DialPad, redialFrom?.ButtonLabel);
				return;
			}

			// The post-dial part is extracted before the number is reduced to its dial part. A
			// number whose dial part is blank is rejected.
			var postDial = connectToNumber.PostConnectNumber();
			connectToNumber = connectToNumber.PreConnectNumber();

			if (string.IsNullOrWhiteSpace(connectToNumber))
			{
				_logService.Error("Cannot make the call: Bad contact number, check configuration.");
				Error("Bad contact number, check configuration.", redialFrom != null && invokeSource == InvokeSource.DialPad, redialFrom?.ButtonLabel);
				return;
			}
			var preferredExtensionNumber = _contactsRepository.GetContact(contactId)?.DefaultOutboundExtension;

			// Extension priority: the explicit one, then the contact's default outbound extension
			// if it is registered, then the registered default. When none exists the "No available
			// extension(s)." error is shown.
			var outboundExt = extensionToUse ?? _lineManager.GetRegisteredExtensionFromNumber(preferredExtensionNumber) ?? _lineManager.GetRegisteredDefaultOutboundExtension();

			if (outboundExt != null)
			{
				CallModel callModel = ConnectToContactOnLine(connectToNumber, farEndContactName, contactId, outboundExt.Number, outboundExt.DisplayName, phoneNumberType, connectType, invokeSource, postDial);
				// CallUpdate is raised only for a new model. The transfer leg 2 path of
				// ConnectToContactOnLine returns null, so no update is raised for it here.
				if (callModel != null)
				{
					CallUpdate?.Invoke(callModel);
				}
				return;
			}

			_logService.Error(NoAvailableExtMessage);
			Error(NoAvailableExtMessage, redialFrom != null && invokeSource == InvokeSource.DialPad, redialFrom?.ButtonLabel);
		}

		/// <summary>
		/// Dials the translated number, either as a new call or, on the special-cased provider
		/// during a transfer, by filling the placeholder leg 2. It returns the new model, or null
		/// on failure or for the placeholder path.
		/// </summary>
		private CallModel ConnectToContactOnLine(string connectToNumber, string farEndContactName, long contactId, string extensionNumber, string displayName, PhoneNumberType phoneNumberType, PbxConnectType connectType, InvokeSource invokeSource, string postDial = null)
        {
            // A speed-dial contact is attached only for the two speed-dial connect types.
            var speedDial = connectType == PbxConnectType.ButtonBoardSpeedDial || connectType == PbxConnectType.SpeedDialButton ? _contactsRepository.Contacts.FirstOrDefault(x => x.Id == contactId) : null;

            var translatedNumber = TranslateDialedNumber(connectToNumber);
            // A null translation has already been reported by TranslateDialedNumber.
            if (translatedNumber == null) return null;

            // During a transfer or conference the second leg must use leg 1's extension. The
            // conference check runs second, so it wins when both are set.
            var existing = _callStore.TransferLeg1;
            var existingLeg2 = _callStore.ConferenceLeg1;
		    var existingExtensionNumber = extensionNumber;
		    var extension = Extension.GetExtension(extensionNumber, _extensionsService, _lineAttributeService);
		    extension.DisplayName = displayName;
            if (!string.IsNullOrEmpty(existing?.CallExtension?.Number))
            {
                existingExtensionNumber = existing.CallExtension.Number;
                displayName = existing.CallExtension.DisplayName;
            }

		    if (!string.IsNullOrEmpty(existingLeg2?.CallExtension?.Number))
		    {
		        existingExtensionNumber = existingLeg2.CallExtension.Number;
                displayName = existingLeg2.CallExtension.DisplayName;
            }
		    
            // The extension is reloaded only when the transfer or conference leg forced a
            // different number.
            if (existingExtensionNumber != extension.Number)
            {
                extension = Extension.GetExtension(existingExtensionNumber, _extensionsService, _lineAttributeService);
            }

            // The special-cased provider's transfer path: the placeholder created by
            // CreateLeg2PlaceHolder becomes TransferLeg2 and is dialed with its generated local
            // tag. A missing placeholder throws instead of dialing.
            if (existing != null && _callStore.TransferLeg2 == null && _sipConfigSettings.PbxProvider == PbxProviderType.CiscoCallManager)
            {
                _callStore.TransferLeg2 = _callStore.CiscoTransferLeg2PlaceHolder;
                if (_callStore.TransferLeg2 == null)
                {
                    throw new InvalidOperationException("Leg2 is null for cisco, which should not be possible");
                }

				var audioDeviceTarget = GetAudioDeviceTarget();
				if (!_sipService.ConnectToCiscoLine(existingExtensionNumber, translatedNumber, displayName, _callStore.TransferLeg2, _callStore.TransferLeg2.ExtendedSipInstances?.FirstOrDefault()?.LocalTag, string.Empty, audioDeviceTarget, invokeSource))
                {
                    _logService.Error("Unable to connect to cisco line, extension=" + existingExtensionNumber + ", toNumber=" + translatedNumber + ", leg2ucID=" + _callStore.TransferLeg2?.CallId);
                    return null;
                }
                switch (connectType)
                {
                    case PbxConnectType.SpeedDial:
                        _logService.Kpi("Transfer Leg2 Speed Dial");
                        break;
                    case PbxConnectType.DialPad:
                        _logService.Kpi("Transfer Leg2 Dial Pad");
                        break;
                }

                // The placeholder takes the dialed details after a successful SIP request. History
                // is started before CallExtension is replaced.
                _callStore.TransferLeg2.CallState = CallUiStates.Dialing;
                _callStore.TransferLeg2.ConnectedNumber = connectToNumber;
                _callStore.TransferLeg2.FarEndContactName = farEndContactName;
                _callStore.TransferLeg2.DialedNumber = connectToNumber;
                _callStore.TransferLeg2.PhoneNumberType = phoneNumberType;
                _callStore.TransferLeg2.ContactId = contactId;
                _callStore.TransferLeg2.TargetSpeedDial = speedDial;
                _callStore.TransferLeg2.PostDial = postDial;

                _callHistory.StartCall(_callStore.TransferLeg2.ToCallHistory(CallHistoryStates.Outgoing));

                _callStore.TransferLeg2.CallExtension = extension;
                // The placeholder joins Calls here, so later SIP events can find it; this path
                // always returns null.
                _callStore.Calls.Add(_callStore.TransferLeg2);
                Log("ConnectToContactOnLine", _callStore.TransferLeg2);
                return null;
            }

            var callModel = new CallModel(_userPreferenceCacheService, _taskFactory, _dispatcherProvider, this, _audioDeviceManager, _recordingRotationDelay, _extensionInfoCacheService)
            {
                PostDial = postDial,
                CallStartAction = CallStartAction.Initiated,
                ConnectedNumber = connectToNumber,
                FarEndContactName = farEndContactName,
                DialedNumber = connectToNumber,
                PhoneNumberType = phoneNumberType,
                ContactId = contactId,
                CallStartTime = _refreshLoginService.GetDateTimeNow(),
                CallExtension = extension,
                TargetSpeedDial = speedDial,
                Volume = extension.Volume
            };

			// History starts before the SIP request, so it is recorded even when the dial fails
			// below.
			_callHistory.StartCall(callModel.ToCallHistory(CallHistoryStates.Outgoing));
			var deviceTarget = GetAudioDeviceTarget();
            // A zero or negative ConnectionId counts as failure: OnOutgoingTrying matches calls by
            // ConnectionId, so such a call could never be bound. A failed model is not added to
            // the store.
            if(!_sipService.ConnectToLine(callModel, existingExtensionNumber, translatedNumber, deviceTarget, invokeSource) || callModel.ConnectionId <= 0)
            {
                _logService.Error("Unable to connect to cisco line, extension=" + existingExtensionNumber + ", toNumber=" + translatedNumber);
                return null;
            }

            _callStore.Calls.Add(callModel);
            // With a conference leg 1 and no leg 2 yet, this call becomes conference leg 2 and is
            // marked InitiatedConference, which later allows post-dial digits.
            if (existingLeg2 != null && _callStore.ConferenceLeg2 == null)
            {
                callModel.CallStartAction = CallStartAction.InitiatedConference;
                _callStore.SetConferenceLeg2(callModel);

                switch (connectType)
                {
                    case PbxConnectType.SpeedDial:
                        _logService.Kpi(LargeConferenceEnabled ? "Large Conference Leg2 Speed Dial" : "3Way Conference Leg2 Speed Dial");
                        break;
                    case PbxConnectType.DialPad:
                        _logService.Kpi(LargeConferenceEnabled ? "Large Conference Leg2 Dial Pad" : "3Way Conference Leg2 Dial Pad");
                        break;
                }
            }
            //add if its a new transfer 
            if (existing != null && _callStore.TransferLeg2 == null)
            {
                _callStore.TransferLeg2 = callModel;
                if (_contactsRepository.Contacts.Any(x => x.Id == contactId))
                {
                    _logService.Kpi("Transfer Leg2 Speed Dial");
                }
                else
                {
                    _logService.Kpi("Transfer Leg2 Dial Pad");
                }
            }
            Log("ConnectToContactOnLine", callModel);
            return callModel;
        }
        #endregion

        /// <summary>
        /// Picks the device for a new or resumed call. It uses transfer leg 1's device while leg 2
        /// is absent or still the TransferCompleting placeholder, and conference leg 1's device
        /// while no conference leg 2 exists. Otherwise the audio device manager's current target is
        /// used. This keeps the second leg on the same device as the first.
        /// </summary>
        private AudioDeviceTarget GetAudioDeviceTarget()
        {
			if (_callStore.TransferLeg1 != null)
			{
				if (_callStore.TransferLeg2 == null || _callStore.TransferLeg2.CallState == CallUiStates.TransferCompleting)
				{
					return _callStore.TransferLeg1.DeviceTarget;
				}
			}
			if (_callStore.ConferenceLeg1 != null && _callStore.ConferenceLeg2 == null)
			{
				return _callStore.ConferenceLeg1.DeviceTarget;
			}
			return _audioDeviceManager.GetTargetDevice(CallType.Audio);
		}

        /// <summary>
        /// Moves a connected call to the currently targeted device, first clearing whatever
        /// occupies that device. A call that is not connected is resumed instead.
        /// </summary>
        public void ToggleCallDevice(CallModel callModel, InvokeSource invokeSource)
        {
            if (callModel.CallState != CallUiStates.C2C)
            {
                // For non-C2C calls only the before and after devices of the resume are logged.
                var preDevice = callModel.DeviceTarget;
                ResumeCall(callModel, invokeSource);
                _logService.Info($"DeviceToggle, {callModel.ToLog()}, preDevice={preDevice}, postDevice={callModel.DeviceTarget}");
                return;
            }

            var audioDeviceTarget = _audioDeviceManager.GetTargetDevice(CallType.Audio);
            // Nothing happens when the call already uses the target or no target device is
            // available.
            if (callModel.DeviceTarget == audioDeviceTarget || audioDeviceTarget == AudioDeviceTarget.None)
            {
                return;
            }
            Log("ToggleCallDevice", callModel);

            // A pending transfer (no leg 2) or conference whose leg 1 sits on the target device is
            // cancelled first. Its leg 1 returns to ordinary hold and is then handled as the
            // occupying call below.
            if (_callStore.TransferLeg1 != null && _callStore.TransferLeg2 == null && _callStore.TransferLeg1.DeviceTarget == audioDeviceTarget)
            {
                CancelTransferHold();
            }
            if (_callStore.ConferenceLeg1 != null && _callStore.ConferenceLeg1.DeviceTarget == audioDeviceTarget)
            {
                CancelConferenceHold();
            }
            var callToHold = _callStore.GetActiveCallWithDevice(audioDeviceTarget);
            if (callToHold != null)
			{
				// The occupying call is auto-held only when auto hold is on, it is connected and
				// it is not transfer leg 2. Otherwise a live call is released, and a failed call
				// is just ended locally.
				if (_userPreferenceCacheService?.Pbx?.AutoHold == true && callToHold != _callStore.TransferLeg2
					&& callToHold.CallState == CallUiStates.C2C)
				{
                    callToHold = HoldCall(callToHold, true, InvokeSource.System) ?? callToHold;
					_logService.Info("PBX, action=AutoHold, ucID=" + callToHold.UcId);
				    CallUpdate?.Invoke(callToHold);
				}
                else if ((callToHold.CallState == CallUiStates.C2C || callToHold.CallState == CallUiStates.AcceptSharedLine || callToHold.CallState == CallUiStates.Inviting) && callToHold.CallStopReasons != CallStopReasons.Failed)
				{
                    SystemReleaseCall(callToHold, ReleaseReason.AutoHoldDisabled);
				}
			    else if (callToHold.CallStopReasons == CallStopReasons.Failed)
			    {
			        CallEnded(callToHold);
			    }
			}
			_logService.Info($"DeviceToggle, {callModel.ToLog()}, preDevice={callModel.DeviceTarget}, postDevice={audioDeviceTarget}");

			// Recording toggle markers surround the SIP device switch: true before it, false
			// after.
			_pbxRecordingService.SendToggleActivityRecord(callModel, true);
            _sipService.ToggleCall(callModel, audioDeviceTarget, invokeSource);
			_dialPadService.OnDeviceToggled(callModel);
			CallUpdate?.Invoke(callModel);
			_pbxRecordingService.SendToggleActivityRecord(callModel, false);
            Log("ToggleCallDevice", callModel);
        }

        /// <summary>
        /// Resumes an ordinarily held call on its remembered device, or on conference leg 1's
        /// device when it is conference leg 2. Returns early while a hold or resume is pending or
        /// when a local conference would need auto hold.
        /// </summary>
        private void ResumeHeldCall(CallModel callModel, InvokeSource invokeSource)
        {
            if (callModel.IsPendingInvite)
            {
                return;
            }
			if (_callStore.IsMakingCallOnThreeWayConferenceCallDeviceWhenAutoHold(GetAudioDeviceTarget()))
			{
				_logService.Error("Cannot resume the call: Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
				Error("Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
				return;
			}

			AudioDeviceTarget ? devUsedForHeldCall = null;
            if (_audioDeviceManager.PreSelectedDevice == AudioDeviceTarget.None && callModel.ShouldRememberDevice)
            {
                devUsedForHeldCall = callModel.DeviceTarget;
            }
            // Conference leg 2 always follows leg 1's device, overriding the remembered device.
            if (_callStore.ConferenceLeg1 != null && callModel == _callStore.ConferenceLeg2)
            {
                devUsedForHeldCall = _callStore.ConferenceLeg1.DeviceTarget;
            }

            Log("ResumeHeldCall", callModel);

            // Marked pending before the request; OnCallHeld clears the flag.
            callModel.IsPendingInvite = true;
            if (!_sipService.ResumeCall(callModel, invokeSource, devUsedForHeldCall))
            {
                _logService.Error("Unable to resume call, " + callModel.ToLog());
                return;
            }
            // forceActivate makes the device displacement run even if the call is still marked
            // active on the UI.
            ActivateCall(callModel, ReleaseReason.Hold, true);
            var heldExtendedSipInstance = callModel?.ExtendedSipInstances?.FirstOrDefault(cmi => cmi.IsSelf);
            if (heldExtendedSipInstance != null)
            {
                UpdateInstanceHold(callModel, heldExtendedSipInstance?.CallInstanceId, false);
            }
            callModel.CallState = CallUiStates.C2C;
            callModel.CallStartAction = CallStartAction.Resume;
            callModel.CallStopReasons = CallStopReasons.None;
            Thread.Sleep(50);
            _pbxRecordingService.SendStartActivityRecord(callModel);
            CallUpdate?.Invoke(callModel);
            Log("ResumeHeldCall", callModel);
        }

		/// <summary>
		/// Ends a call from this side. Failed calls are released and ended locally without a SIP
		/// hangup. Live calls get a SIP hangup, with the final cleanup left to CallCleared.
		/// </summary>
		public void HangUpCall(CallModel callModel, ReleaseReason releaseReason, InvokeSource invokeSource)
		{
			if (callModel == null)
			{
				return;
			}
			Log("HangUpCall", callModel);

			// Tones on the call's line are stopped and its recording file counter reset before
			// anything else.
			StopTone(callModel);
			_pbxRecordingService.ResetFileCounter(callModel);
			// When hanging up this call qualifies to complete the current transfer, the hold timer
			// is stopped. A new placeholder is then created for leg 1 on the special-cased
			// provider.
			if (callModel.CanCompleteTransfer(_callStore.TransferLeg1, _callStore.TransferLeg2))
			{
				_callStore.StopTransferHoldTimer();
                CreateLeg2PlaceHolder(_callStore.TransferLeg1);
			}
			if (callModel.CallStopReasons == CallStopReasons.Failed)
			{
			    _sipService.ReleaseOnCallCleared(callModel);
			    CallEnded(callModel);
            }
			else
			{
			    // For a three-way conference the call is moved back to the line the conference was
			    // set up on. The linked leg is hung up as well, so both legs end together.
			    if (callModel.Is3WayConference)
			    {
			        callModel.CallExtension.Line = callModel.ConferenceCallLine;

			        if (callModel.OtherConferenceCall != null)
			        {
			            var otherCallModel = callModel.OtherConferenceCall;
			            otherCallModel.CallStopReasons = otherCallModel.CallStopReasons == CallStopReasons.None
			                ? CallStopReasons.NearEnded
			                : otherCallModel.CallStopReasons;
			            _sipService.HangUpCall(otherCallModel.CallExtension.Line, otherCallModel, otherCallModel.ConnectionId, invokeSource, ReleaseReason.ConferenceCallOnOtherDevice);
			        }
			    }

			    // An existing stop reason (such as SystemRelease set by SystemReleaseCall) is
			    // kept. CallCleared uses it to choose the dialog tag and to decide whether
			    // recording still needs stopping.
			    callModel.CallStopReasons = callModel.CallStopReasons == CallStopReasons.None
			        ? CallStopReasons.NearEnded
			        : callModel.CallStopReasons;
			    _sipService.HangUpCall(callModel.CallExtension.Line, callModel, callModel.ConnectionId, invokeSource,releaseReason);
			}
			Log("HangUpCall", callModel);
		}

        #region Call Transfer
        /// <summary>
        /// Completes the current transfer from leg 2. Returns false when the legs do not qualify or
        /// when the blind transfer number cannot be translated; otherwise true.
        /// </summary>
        public bool CompleteTransfer(CallModel callModel)
        {
            if (!callModel.CanCompleteTransfer(_callStore.TransferLeg1, _callStore.TransferLeg2))
            {
                return false;
            }
            // TransferRelease marks leg 2 as deliberately released, so CallCleared and
            // OnOutgoingFailed treat its clearing as a finished transfer rather than a cancel.
            callModel.CallStopReasons = CallStopReasons.TransferRelease;
            // A leg 2 still inviting is dropped and leg 1 is blind-transferred to the same dialed
            // number. Leg 1 is then announced as ended.
            if (callModel.CallState == CallUiStates.Inviting)
            {
                _sipService.HangUpCall(callModel.CallExtension.Line, callModel, callModel.ConnectionId, InvokeSource.System, ReleaseReason.ConferenceCallOnOtherDevice);
                var dialedLeg2 = TranslateDialedNumber(callModel.DialedNumber);
                if (dialedLeg2 == null)
                {
                    return false;
                }
                _sipService.BlindTransferCall(_callStore.TransferLeg1.CallExtension.Line, dialedLeg2);
                if (_sipConfigSettings.PbxProvider == PbxProviderType.CiscoCallManager)
                {
                    _sipService.NotifyCiscoTransferDone(callModel.CallExtension.Number, callModel.UniqueCallIdentifier, callModel.ExtendedSipInstances?.FirstOrDefault()?.LocalTag);
                }
                EndCall?.Invoke(_callStore.TransferLeg1);
            }
            else if (callModel.CallFailedStatus == 0)
            {
                if (_sipConfigSettings.PbxProvider == PbxProviderType.CiscoCallManager)
                {
                    var sipInstance = callModel.ExtendedSipInstances?.FirstOrDefault();
                    _sipService.ReferTransfer(callModel.CallId, sipInstance?.RemoteTag, sipInstance?.LocalTag);
                    _sipService.AttendTransferCall(_callStore.TransferLeg1.CallExtension.Line, callModel.CallExtension.Line);
                    _sipService.NotifyCiscoTransferDone(callModel.CallExtension.Number, callModel.CallId, sipInstance?.LocalTag);
                }
                else
                {
                    _sipService.AttendTransferCall(_callStore.TransferLeg1.CallExtension.Line, callModel.CallExtension.Line);
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Handles SIP dialog termination. It removes the dialog's SIP instance, settles three-way,
        /// transfer and shared-line consequences, stops recording where needed, and either ends the
        /// model or keeps it as a shared-line entry.
        /// </summary>
        internal void CallCleared(string callId, string fromTag, string toTag)
		{
			try
			{
			    var isLeg1HoldingCall = false;
				var callModel = _callStore.GetCallModelFromCallId(callId);
				// Unknown calls are ignored, and so is a call already in Terminate unless it is
				// still part of a three-way conference.
				if (callModel == null || callModel.CallState == CallUiStates.Terminate && !callModel.Is3WayConference)
				{
					return;
				}
				Log("CallCleared", callModel);

                _sipService.ReleaseOnCallCleared(callModel);
				// A call this side released (NearEnded or SystemRelease) is matched by fromTag,
				// any other by toTag. The matching SIP instance is removed, so the remaining
				// instances reflect who is still on the call.
				var remoteTag = callModel.CallStopReasons == CallStopReasons.NearEnded || callModel.CallStopReasons == CallStopReasons.SystemRelease ? fromTag : toTag;
				var sipInstance = callModel.ExtendedSipInstances.FirstOrDefault(esi => esi.RemoteTag.IsSameRemoteTag(remoteTag));
				if (sipInstance != null)
				{
					callModel.ExtendedSipInstances = callModel.ExtendedSipInstances.Delete(sipInstance).ToList();
				}
				// && binds tighter than ||: the KPI fires for Hold, for ConferenceHold, and for
				// TransferHold only while no transfer leg 2 exists.
				if (callModel.CallStopReasons == CallStopReasons.Hold || callModel.CallStopReasons == CallStopReasons.TransferHold && _callStore.TransferLeg2 == null || callModel.CallStopReasons == CallStopReasons.ConferenceHold)
				{
					_logService.Kpi("On Hold C2C call ended from far end");
				}
				if (callModel.CallStopReasons == CallStopReasons.TransferRelease)
				{
					_logService.Kpi("Attended Transfer Completed");
				}
				// A clear with no local reason recorded is treated as ended by the far end.
				if (callModel.CallStopReasons == CallStopReasons.None)
				{
					callModel.CallStopReasons = CallStopReasons.FarEnded;
				}

				// A four-way conference leg only loses its flag here; the rest of the method
				// handles it like any other call.
				if (callModel.Is4WayConference)
				{
					callModel.Is4WayConference = false;
				}
				else if (callModel.Is3WayConference)
				{
				    // When the far end drops one conference leg, the other leg becomes the single
				    // connected call. If the dropped leg owned the conference line, the survivor
				    // takes over its line, start time, timestamp and UcId. Recording moves to the
				    // survivor, the conference is ended, and the method returns here.
				    if (callModel.CallStopReasons == CallStopReasons.FarEnded)
				    {
				        callModel.OtherConferenceCall.Is3WayConference = false;
				        callModel.OtherConferenceCall.CallState = CallUiStates.C2C;
				        callModel.OtherConferenceCall.IsActiveOnUi = true;
				        _callStore.ReplaceActive(callModel.OtherConferenceCall, callModel);
				        callModel.OtherConferenceCall.IsPrivacyOn = _sipService.GetPrivacy();
				        if (callModel.CallExtension.Line == callModel.ConferenceCallLine)
				        {
                            callModel.OtherConferenceCall.CallExtension.Line = callModel.ConferenceCallLine;
				            callModel.OtherConferenceCall.CallStartTime = callModel.CallStartTime;
				            callModel.OtherConferenceCall.Ts = callModel.Ts;
				            callModel.OtherConferenceCall.UcId = callModel.CallId;
				        }
				        CallUpdate?.Invoke(callModel.OtherConferenceCall);
				        callModel.Is3WayConference = false;
                        _pbxRecordingService.SendStopActivityRecord(callModel);
				        if (!callModel.OtherConferenceCall.CallRecordingActive)
				        {
				            _pbxRecordingService.SendStartActivityRecord(callModel.OtherConferenceCall);
				        }
				        CallEnded(callModel);
                        _callStore.End3WayConference(callModel, callModel.OtherConferenceCall);
				        Log("CallCleared", callModel);
				        return;
				    }
				    else if (callModel.CallStopReasons == CallStopReasons.NearEnded)
				    {
				        _pbxRecordingService.SendStopActivityRecord(callModel.OtherConferenceCall);
				        isLeg1HoldingCall = true;
				    }

				    if (callModel.OtherConferenceCall != null)
					{
						// The linked leg is ended too, then the store's three-way conference is
						// dissolved.
						CallEnded(callModel.OtherConferenceCall);
					}
					_callStore.End3WayConference(callModel, callModel.OtherConferenceCall);
				}

				// Leg 1 cleared while the placeholder was still completing: the timer is stopped
				// and the provider is told the transfer is done.
				if (_callStore.CiscoTransferLeg2PlaceHolder?.CallState == CallUiStates.TransferCompleting && callModel == _callStore.TransferLeg1)
				{
					_callStore.StopTransferHoldTimer();
					_sipService.NotifyCiscoTransferDone(callModel.CallExtension.Number, _callStore.CiscoTransferLeg2PlaceHolder.CallId, _callStore.CiscoTransferLeg2PlaceHolder.ExtendedSipInstances?.FirstOrDefault()?.LocalTag);
				}
                if (_callStore.TransferLeg1 != null && _callStore.TransferLeg2 != null)
				{
					_callStore.StopTransferHoldTimer();
					// Leg 1 cleared while on transfer hold, with leg 2 released for the transfer,
					// means the attended transfer finished. The completing flag makes CallEnded
					// publish "Transfer Complete." and leg 2 is ended.
					if (callModel == _callStore.TransferLeg1 && _callStore.TransferLeg1.CallStopReasons == CallStopReasons.TransferHold && _callStore.TransferLeg2.CallStopReasons == CallStopReasons.TransferRelease)
					{
						_callStore.TransferLeg1.IsTransferLeg1Completing = true;
						_sipService.ReleaseOnCallCleared(_callStore.TransferLeg2);
						CallEnded(_callStore.TransferLeg2);
					}
					else if (callModel == _callStore.TransferLeg1 && _callStore.TransferLeg1.CallStopReasons == CallStopReasons.TransferHold && _callStore.TransferLeg2.CallStopReasons == CallStopReasons.None || callModel == _callStore.TransferLeg2 && _callStore.TransferLeg1.CallStopReasons == CallStopReasons.TransferHold && _callStore.TransferLeg2.CallStopReasons == CallStopReasons.FarEnded)
					{
						CancelTransferHold();
					}
				}

                // Recording is stopped only for calls that were actually recording. Calls still
                // inviting or accepting are skipped, as are calls whose hold or system release
                // already stopped it, and a leg 1 already handled above.
                if (callModel.CallState != CallUiStates.AcceptSharedLine && callModel.CallState != CallUiStates.Inviting && 
                    callModel.CallStopReasons != CallStopReasons.TransferHold && callModel.CallStopReasons != CallStopReasons.ConferenceHold &&
                    callModel.CallStopReasons != CallStopReasons.SystemRelease && callModel.CallStopReasons != CallStopReasons.Hold && !isLeg1HoldingCall)
				{
					_pbxRecordingService.SendStopActivityRecord(callModel);
				}

				// A barged or far-end conference call that still has SIP instances stays listed
				// instead of ending. It becomes SharedLineHeld if any remaining instance is held
				// (special-cased provider only), otherwise Terminate. Privacy shows only when
				// every remaining instance is private.
				if ((callModel.IsBarged || callModel.IsFarendConference)
					&& callModel.ExtendedSipInstances.Any() && callModel.CallState != CallUiStates.TransferHold && callModel.CallState != CallUiStates.ConferenceHold)
				{
					var isAHeldCall = _sipConfigSettings.PbxProvider == PbxProviderType.CiscoCallManager && callModel.ExtendedSipInstances.Any(esi => esi.IsHeld);
					var isPrivacyOn = callModel.ExtendedSipInstances.All(e => e.IsPrivacyOn);
					callModel.CallState = isAHeldCall ? CallUiStates.SharedLineHeld : CallUiStates.Terminate;
					callModel.IsActiveOnUi = false;
					_callStore.RemoveActiveCall(callModel);
					callModel.IsPrivacyOn = isPrivacyOn;
					CallUpdate?.Invoke(callModel);
					OnSharedLineUpdated?.Invoke(callModel);
				}
				else
				{
					CallEnded(callModel);
				}
				// If conference leg 1 is cleared while on conference hold, leg 2 is refreshed so
				// its view no longer shows a pending conference.
				if (callModel.CallState == CallUiStates.ConferenceHold && _callStore.ConferenceLeg2 != null)
				{
					CallUpdate?.Invoke(_callStore.ConferenceLeg2);
				}

                // A call whose start action was never set (neither answered, dialed nor joined) is
                // logged as missed.
                if (callModel.CallStartAction == CallStartAction.None)
				{
					_callHistory.LogCall(callModel.ToCallHistory(CallHistoryStates.Missed));
					CallMissed?.Invoke();
				}
				Log("CallCleared", callModel);
			}
			catch (Exception e)
			{
				_logService.Error(e, "CallManager method=CallCleared ucId=" + callId);
			}
		}

        /// <summary>
        /// A ringing call was answered elsewhere: ringing stops, the call is logged as answered
        /// elsewhere and reported as ended and missed. A call already in Terminate only has its
        /// ringing stopped.
        /// </summary>
        private void OnCallCompletedElsewhere(SipCallInfo sipCallInfo)
		{
			try
			{
				var callModel = _callStore.GetCallModelFromCallId(sipCallInfo.CallId);
				if (callModel == null)
				{
					return;
				}
				Log("OnCallCompletedElsewhere", callModel);

				_soundPlayer.StopNotification(callModel.CallId);
				if (callModel.CallState == CallUiStates.Terminate)
				{
					return;
				}
				// CompletedElsewhere lets OnOutgoingTrying reclaim this model if the same
				// ConnectionId later shows up as trying.
				callModel.CallStopReasons = CallStopReasons.CompletedElsewhere;
				callModel.IsActiveOnUi = false;
				_callStore.RemoveActiveCall(callModel);
				_callHistory.LogCall(callModel.ToCallHistory(CallHistoryStates.AnsweredElsewhere));
				EndCall?.Invoke(callModel);
				CallMissed?.Invoke();
				Log("OnCallCompletedElsewhere", callModel);
			}
			catch (Exception e)
			{
				_logService.Error(e, "CallManager method=OnCallCompletedElsewhere ucId=" + sipCallInfo?.CallId);
			}
		}

        /// <summary>
        /// Handles a failed outbound request. Depending on the call's role and status it cancels
        /// pending conferences or transfers, reports a message, and then usually marks the call
        /// Failed for later local cleanup.
        /// </summary>
        private void OnOutgoingFailed(string callId, int status)
		{
			try
			{
				var callModel = _callStore.GetCallModelFromCallId(callId);
				if (callModel == null)
				{
					return;
				}
				Log("OnOutgoingFailed", callModel);

				// A failing conference leg cancels the pending conference; a failing leg 2 also
				// logs a KPI.
				if (_callStore.ConferenceLeg1 == callModel || _callStore.ConferenceLeg2 == callModel)
				{
					if (_callStore.ConferenceLeg2 == callModel)
					{
						_logService.Kpi(LargeConferenceEnabled ? "Large Conference Leg2 Invalid or Busy" : "3Way Conference Leg2 Invalid or Busy");
					}
					CancelConferenceHold();
				}
				// A failing transfer leg cancels the transfer, except when it failed while being
				// released for a transfer.
				if (_callStore.TransferLeg1 == callModel || _callStore.TransferLeg2 == callModel)
				{
					if (callModel.CallStopReasons != CallStopReasons.TransferRelease)
					{
						if (_callStore.TransferLeg2 == callModel)
						{
							_logService.Kpi("Transfer Leg2 Invalid or Busy");
						}
						CancelTransferHold();
					}
				}
				if (callModel.CallStopReasons == CallStopReasons.TransferRelease)
				{
					_logService.Kpi("Unattended Transfer Completed");
				}
				// Barge failures: each listed status shows its message and then falls through to
				// the Failed marking below, except 481 and -1 on a terminated call. 481 ends the
				// call and returns. -1 on a terminated call marks it failed, releases it locally
				// and returns. Any other status raises CallFailed with "Max Party" before falling
				// through.
				if (callModel.CallStartAction == CallStartAction.BargeIn)
				{
					if (status == 486)
					{
						_logService.Error("Unable to barge.Status : " + status);
						Error("Unable to barge.Status : " + status);
					}
					else if (status == 500)
					{
						_logService.Error("Unable to barge.Status : " + status);
						Error("Unable to barge.Status : " + status);
					}
					else if (status == 481)
					{
						_logService.Error("Unable to Barge, call has been released.");
						Error("Unable to Barge, call has been released.");
						EndCall?.Invoke(callModel);
						callModel.CallStartAction = CallStartAction.None;
						callModel.CallStopReasons = CallStopReasons.Failed;
						callModel.CallFailedStatus = status;
						_callStore.TransferLeg1 = _callStore.TransferLeg2 = null;
						Log("OnOutgoingFailed", callModel);
						return;
					}
					else if (status == -2)
					{
						_logService.Error("Participant of conference cannot add new parties to existing conference.");
						Error("Participant of conference cannot add new parties to existing conference.");
					}
					else if (status == -3)
					{
						_logService.Error("Unable to barge.");
						Error("Unable to barge.");
					}
					else if (status == 47)
					{
						_logService.Error("Resource unavaliable, check configuration.");
						Error("Resource unavaliable, check configuration.");
					}
					else if (status == -1 && callModel.CallState == CallUiStates.Terminate)
					{
						Error("Max participants reached.");
						callModel.CallStartAction = CallStartAction.None;
						callModel.CallStopReasons = CallStopReasons.Failed;
						callModel.CallFailedStatus = status;
						_sipService.ReleaseOnCallCleared(callModel);
						_soundPlayer.StopNotification(callModel.CallId);
						return;
					}
					else
					{
						_logService.Error("Max participants reached.");
						Error("Max participants reached.");
						CallFailed?.Invoke(callModel, "Max Party");
					}
				}
				else if (callModel.CallStartAction == CallStartAction.ResumeConference)
				{
					if (status == 47)
					{
						_logService.Error("Resource unavaliable, check configuration.");
						Error("Resource unavaliable, check configuration.");
					}
					else if (status == 581)
					{
						_logService.Error("Max participants reached.");
						Error("Max participants reached.");
					}
					else if (status == -2)
					{
						_logService.Error("Participant of conference cannot add new parties to existing conference.");
						Error("Participant of conference cannot add new parties to existing conference.");
					}
					else
					{
						_logService.Error("Max participants reached.");
						Error("Max participants reached.");
					}
					return;
				}
				else
				{
					// Other calls: a 500 is ignored once a stop reason is set. Statuses -1, -2, -3
					// and 47 raise CallFailed with a reason text and return without the Failed
					// marking. A 481 while accepting a held line only reports an error.
					if (status == 500 && callModel.CallStartAction != CallStartAction.BargeIn)
					{
						_logService.Debug("Sip service internal 500 error reported");
						if (callModel.CallStopReasons != CallStopReasons.None)
						{
							return;
						}
					}
					if (status == -1 && callModel.CallStartAction != CallStartAction.BargeIn)
					{
						_logService.Debug("Sip service internal -1 error reported");
						Error("Max participants reached.");
						CallFailed?.Invoke(callModel, "Max Party");
						return;
					}
					if (status == -2 && callModel.CallStartAction != CallStartAction.BargeIn)
					{
						_logService.Debug("Sip service internal -2 error reported");
						Error("Participant of conference cannot add new parties to existing conference.");
						CallFailed?.Invoke(callModel, "Key not active");
						return;
					}
					if (status == -3 && callModel.CallStartAction != CallStartAction.BargeIn)
					{
						_logService.Debug("Sip service internal -3 error reported");
						Error("Unable to barge.");
						CallFailed?.Invoke(callModel, "Barge failed");
						return;
					}
					if (status == 47 && callModel.CallStartAction != CallStartAction.BargeIn)
					{
						_logService.Debug("Resource unavaliable, check configuration.");
						Error("Resource unavaliable, check configuration.");
						CallFailed?.Invoke(callModel, "Resource Failure");
						return;
					}
					if (status == 481 && callModel.CallStartAction == CallStartAction.AcceptUHold)
					{
						_logService.Debug("Resource unavaliable, check configuration.");
						Error("Resource unavaliable, check configuration.");
						return;
					}
					// Every remaining status shows an error: 480 gets its own text, others the
					// generic message with the status code.
					if (status == 480)
					{
						Error($"Temporarily not available. Error {status}");
					}
					else
					{
						Error($"{OutgoingCallFailedMessage} Error {status}");
					}
					_logService.Error($"{OutgoingCallFailedMessage}, DialedNumber={callModel.DialedNumber}, DialPlanName={_userPreferenceCacheService?.Pbx?.DialPlanInfo.dialPlanName}, StatusCode={status}");
                    _callendedDelayTokenSource?.Cancel();
                    _callendedDelayTokenSource?.Dispose();
                    _callendedDelayTokenSource = new CancellationTokenSource();
				}
				// The common failure marking: start action cleared, Failed set, status kept and
				// both transfer references dropped. HangUpCall, ActivateCall, ToggleCallDevice and
				// OnReleaseActiveCall later treat a Failed call as one to end locally rather than
				// hang up.
				callModel.CallStartAction = CallStartAction.None;
				callModel.CallStopReasons = CallStopReasons.Failed;
				callModel.CallFailedStatus = status;
				_callStore.TransferLeg1 = _callStore.TransferLeg2 = null;
				Log("OnOutgoingFailed", callModel);
				
				// When the condition below matches the call's device against the in-use flag of
				// the handset or microphone, the call is released locally with the extra flag and
				// its ringing is stopped.
				if (callModel.CallState != CallUiStates.C2C && (callModel.DeviceTarget == AudioDeviceTarget.LeftHandset && (_audioDeviceManager.LeftHandset?.IsUsed ?? false)) || (callModel.DeviceTarget == AudioDeviceTarget.RightHandset && (_audioDeviceManager.RightHandset?.IsUsed ?? false)) || (callModel.DeviceTarget == AudioDeviceTarget.Mic && (_audioDeviceManager.Microphone?.IsUsed ?? false)))
			    {
			        _sipService.ReleaseOnCallCleared(callModel, true);
			        _soundPlayer.StopNotification(callModel.CallId);
			    }
            }
			catch (Exception e)
			{
				_logService.Error(e, "CallManager method=OnOutgoingFailed ucId=" + callId);
			}
        }

		/// <summary>
		/// A failed REFER only shows an error; no call state changes.
		/// </summary>
		private void OnFailedRefer()
		{
			Error("Unable to add participant, please try again.");
		}

	    /// <summary>
	    /// A failed divert shows the target extension in the message; the status is not used.
	    /// </summary>
	    private void OnFailedDivert(int status, string ext)
	    {
	        Error(DivertExtensionFailedMessage + " Divert to " + ext + " failed.");
	    }

		/// <summary>
		/// Final local cleanup for a call: it unwinds any transfer or conference the call belonged
		/// to, stops tones and ringing, marks it ended, raises EndCall and closes its history
		/// entry. It returns the same model.
		/// </summary>
		private CallModel CallEnded(CallModel callModel, bool shouldRemoveFromActiveCall = true)
        {
            Log("CallEnded", callModel);

			// Only a call active on the UI has its privacy flag reset.
			if (callModel.IsActiveOnUi)
			{
				callModel.IsPrivacyOn = false;
			}
			if (callModel.IsTransferLeg1Completing)
			{
				_notificationService.Publish("Transfer Complete.", NotificationLevel.Trace, true);
			}
            // Transfer leg 2 ending with leg 1 still present cancels the transfer, unless leg 2
            // was released to complete the transfer.
            if (_callStore.TransferLeg2 == callModel && _callStore.TransferLeg1 != null)
			{
                if (callModel.CallStopReasons == CallStopReasons.FarEnded)
				{
					CancelTransferHold();
					_logService.Warn("Call Ended - Leg2.CallStopReasons == CallStopReasons.FarEnded");
				}
                else if (_callStore.TransferLeg2?.CallStopReasons != CallStopReasons.TransferRelease)
				{
					CancelTransferHold();
				}
			}
            // When leg 1 itself ends, both transfer references are dropped without restoring
            // anything.
            if (_callStore.TransferLeg1 == callModel)
			{
				_callStore.TransferLeg1 = null;
				_callStore.TransferLeg2 = null;
			}
            // A conference leg 2 ending before the legs joined cancels the pending conference; leg
            // 1 ending clears the conference outright.
            if (_callStore.ConferenceLeg2 == callModel && !callModel.IsInJoinConference && _callStore.ConferenceLeg1 != null)
			{
				CancelConferenceHold();
			}
            if (_callStore.ConferenceLeg1 == callModel)
			{
				_callStore.ClearConference();
			}

			StopTone(callModel);
			if (callModel.CallFailedStatus == 486)
			{
				StopTone(callModel);
			}

			_soundPlayer.StopNotification(callModel.CallId);
			callModel.IsActiveOnUi = false;
			// ActivateCall and ActivateCallWithNearEndRelease pass false. They then let
			// SetActiveCall replace this call's slot with the activated call, rather than removing
			// it first.
			if (shouldRemoveFromActiveCall)
			{
				_callStore.RemoveActiveCall(callModel);
			}
			// IsEnded is set before EndCall, so handlers see it, and GenerateTone stops at its
			// next character.
			callModel.IsEnded = true;

			EndCall?.Invoke(callModel);

				    // Failed calls close their history entry as Failed, all others as Ended,
				    // stamped with the current time.
				    CallHistoryStates state = callModel.CallStopReasons == CallStopReasons.Failed
						    ? CallHistoryStates.Failed
						    : CallHistoryStates.Ended;

		    _callHistory.EndCall(callModel.ToCallHistory(state, true, _refreshLoginService.GetDateTimeNow()));
            Log("CallEnded", callModel);

			return callModel;
		}

		/// <summary>
		/// Only reports the failure with the SIP status; transfer state is left as it is.
		/// </summary>
		private void OnTransferFailed(SipCallInfo sipCallInfo)
		{
			_logService.Error($"{TransferFailedMessage} Error {sipCallInfo.Status}");
			Error($"{TransferFailedMessage} Error {sipCallInfo.Status}");
		}

		#region Privacy Updates
		/// <summary>
		/// Applies a mid-call identity update: the contact and the conference or barge flags are
		/// recomputed from the new remote party data. Updates without a CallId, or for unknown
		/// calls, are ignored.
		/// </summary>
		internal void OnProcessUpdateCall(SipCallUpdateInfo updateInfo)
		{
			try
			{
				var callModel = string.IsNullOrEmpty(updateInfo.CallId) ? null : _callStore.GetCallModelFromCallId(updateInfo.CallId);
				if (callModel == null)
				{
					return;
				}
				Log("OnProcessUpdateCall", callModel);

				SetContactInfo(callModel, updateInfo.RemotePartyNumber, updateInfo.RemotePartyId);
				SetConferenceAndBargedState(updateInfo.RemotePartyId, callModel);
				CallUpdate?.Invoke(callModel);

				Log("OnProcessUpdateCall", callModel);
			}
			catch (Exception e)
			{
				_logService.Error(e, "CallManager method=OnProcessUpdateCall ucId=" + updateInfo?.CallId);
			}
		}

		/// <summary>
		/// Handles a shared-line notice that a dialog is active. It finds or creates the model for
		/// it, records the SIP instance as unheld, and decides whether this client's own view of
		/// the call must end.
		/// </summary>
		internal void OnSharedLineActive(SipCallNotifyInfo callNotifyInfo)
		{
			try
			{
                if (callNotifyInfo == null)
				{
					return;
				}
                // Lookup is by remote tag first, then by the GlobalCallId with the local number
                // appended; for example global id "abc" and number "1001" are looked up as
                // "abc1001".
                CallModel callModel = _callStore.GetCallModelFromRemoteTag(callNotifyInfo.RemoteTag) 
                    ??_callStore.GetCallModelFromGlobalCallId(callNotifyInfo.GlobalCallId + callNotifyInfo.LocalIdentity.Number);
			    UpdateInstanceHold(callModel, callNotifyInfo.CallInstanceId, false);
			    // Despite its name, the value is true when any remaining instance is still held.
			    // It is null when no model was found, and GetValueOrDefault treats null as false.
			    bool? allOtherInstancesAreHeld = callModel?.ExtendedSipInstances.OrderBy(esi => esi.CallInstanceId).Any(esi => esi.IsHeld);
                // Notices whose remote display equals ConferenceText are skipped when there is no
                // model yet, or when they carry conference display text.
                if (string.Equals(callNotifyInfo.RemoteIdentity.DisplayText, ConferenceText) && (callModel == null || !string.IsNullOrWhiteSpace(callNotifyInfo.ConferenceDisplay)))
				{
					return;
				}

                var extension = _lineManager.GetRegisteredExtensionFromNumber(callNotifyInfo.ToExtension);
                if (extension == null)
                {
                    extension = Extension.GetExtension(callNotifyInfo?.LocalIdentity?.Number, _extensionsService, _lineAttributeService);
                }

                // New models from this path are flagged IsSharedLineGenerated; OnCallEstablished
                // then creates a button store connection for them.
                if (callModel == null)
				{
					callModel = new CallModel(_userPreferenceCacheService, _taskFactory, _dispatcherProvider, this, _audioDeviceManager, _recordingRotationDelay, _extensionInfoCacheService)
					{
						DialogId = callNotifyInfo.Id,
						CallId = callNotifyInfo.CallId,
						UcId = callNotifyInfo.CallId,
						GlobalCallId = callNotifyInfo.GlobalCallId,
						CallStartTime = _refreshLoginService.GetDateTimeNow(),
						CallExtension = extension as Extension,
						IsSharedLineGenerated = true,
						Volume = extension.Volume
					};
					_callStore.Calls.Add(callModel);
				}

				Log("OnSharedLineActive", callModel);
				_eventAggregator.GetEvent<DialToneCloseBalloon>().Publish(callModel.CallId);

				AddUpdateInstance(callModel, callNotifyInfo);
				UpdateInstanceHold(callModel, callNotifyInfo.CallInstanceId, false);
				// The line went active elsewhere while this client held it for transfer or
				// conference with no held instance left, or while this client was still accepting
				// or inviting. This client's view of the call is then ended as Terminate and
				// removed from the active slots.
				if ((!allOtherInstancesAreHeld.GetValueOrDefault() && callModel.CallState == CallUiStates.TransferHold) ||
				    (!allOtherInstancesAreHeld.GetValueOrDefault() && callModel.CallState == CallUiStates.ConferenceHold) ||
				    callModel.CallState == CallUiStates.AcceptSharedLine || callModel.CallState == CallUiStates.Inviting)
				{
					if (callModel.CallState == CallUiStates.TransferHold || callModel.CallState == CallUiStates.ConferenceHold)
					{
						_logService.Kpi("On Hold C2C call resumed from far end");
					}
				    callModel.IsActiveOnUi = false;
                    _callStore.RemoveActiveCall(callModel);
                    callModel.CallState = CallUiStates.Terminate;
				}
				var extendedSipInstatnces = callModel.ExtendedSipInstances.ToList();
				// Calls active on the UI show the local privacy setting; others are private only
				// when every instance is private.
				callModel.IsPrivacyOn = callModel.IsActiveOnUi ? _sipService.GetPrivacy() : extendedSipInstatnces.All(e => e.IsPrivacyOn);
				// Contact and conference flags are refreshed only when the notice carries an
				// orientation.
				if (!string.IsNullOrEmpty(callNotifyInfo.Orientation))
				{
					SetContactInfo(callModel, callNotifyInfo.RemoteIdentity.Number, callNotifyInfo.RemoteIdentity.DisplayText);
				    SetConferenceAndBargedState(callNotifyInfo.RemoteIdentity.DisplayText, callModel);
				}
				// For a private call the update is raised only when the notified instance is known
				// on the model.
				if (!callModel.IsPrivacyOn || !string.IsNullOrEmpty(extendedSipInstatnces.FirstOrDefault(x => x.CallInstanceId == callNotifyInfo.CallInstanceId)?.CallInstanceId))
				{
					CallUpdate?.Invoke(callModel);
				}
				Log("OnSharedLineActive", callModel);
			}
			catch (Exception e)
			{
				_logService.Error(e, "CallManager method=OnSharedLineActive ucId=" + callNotifyInfo?.CallId);
			}
		}

	    /// <summary>
	    /// Handles a shared-line notice that a dialog was put on hold elsewhere. It finds or
	    /// creates the model, marks the instance held and lists the call as SharedLineHeld, so it
	    /// can later be picked up through ResumeCall.
	    /// </summary>
	    internal void OnSharedLineHeld(SipCallNotifyInfo callNotifyInfo)
		{
			try
			{
				if (callNotifyInfo == null)
				{
					return;
				}

                var extension = _lineManager.GetRegisteredExtensionFromNumber(callNotifyInfo.ToExtension);
			    // Lookup order is the reverse of OnSharedLineActive: global id plus local number
			    // first, then remote tag.
			    CallModel callModel = _callStore.GetCallModelFromGlobalCallId(callNotifyInfo.GlobalCallId + callNotifyInfo.LocalIdentity.Number) 
                    ?? _callStore.GetCallModelFromRemoteTag(callNotifyInfo.RemoteTag);
                if (extension == null)
                {
                    extension = Extension.GetExtension(callNotifyInfo?.LocalIdentity?.Number, _extensionsService, _lineAttributeService);
                }
                UpdateInstanceHold(callModel, callNotifyInfo.CallInstanceId, true);
                if (callModel != null)
                {
                    callModel.RemoteLocked = callNotifyInfo.RemoteLocked;
                }
				if (callModel != null)
				{
					// A call this client has active on the UI, or has itself put on Held, keeps
					// its state. Only the instance hold flag and RemoteLocked are updated.
					if (callModel.IsActiveOnUi || callModel.CallState == CallUiStates.Held)
					{
						return;
					}
				}
				// A conference notice with no matching model is ignored rather than creating an
				// entry.
				if (callModel == null && string.Equals(callNotifyInfo.RemoteIdentity.DisplayText, ConferenceText))
				{
					return;
				}

                if (callModel == null)
				{
					callModel = new CallModel(_userPreferenceCacheService, _taskFactory, _dispatcherProvider, this, _audioDeviceManager, _recordingRotationDelay, _extensionInfoCacheService)
					{
						DialogId = callNotifyInfo.Id,
						CallId = callNotifyInfo.CallId,
						UcId = callNotifyInfo.CallId,
						GlobalCallId = callNotifyInfo.GlobalCallId,
						CallStartTime = _refreshLoginService.GetDateTimeNow(),
						CallExtension = extension as Extension,
                        Volume = extension.Volume
					};
					_callStore.Calls.Add(callModel);
				}
				Log("OnSharedLineHeld", callModel);

				AddUpdateInstance(callModel, callNotifyInfo);
                UpdateInstanceHold(callModel, callNotifyInfo.CallInstanceId, true);
                callModel.IsPrivacyOn = callModel.ExtendedSipInstances.All(e => e.IsPrivacyOn);
				callModel.IsActiveOnUi = false;
				_callStore.RemoveActiveCall(callModel);
				callModel.CallState = CallUiStates.SharedLineHeld;
				SetContactInfo(callModel, callNotifyInfo.RemoteIdentity.Number, callNotifyInfo.RemoteIdentity.DisplayText);
				SetConferenceAndBargedState(callNotifyInfo.RemoteIdentity.DisplayText, callModel);
				CallUpdate?.Invoke(callModel);
				Log("OnSharedLineHeld", callModel);
			}
			catch (Exception e)
			{
				_logService.Error(e, "CallManager method=OnSharedLineHeld ucId=" + callNotifyInfo?.CallId);
			}
		}

        /// <summary>
        /// Sets the hold flag of the instance with the given id and logs whether it was found. It
        /// does nothing off the special-cased provider or for a null model or id.
        /// </summary>
        private void UpdateInstanceHold(CallModel callModel, string instanceId, bool isHeld)
        {
            if (_sipConfigSettings.PbxProvider != PbxProviderType.CiscoCallManager || callModel == null || instanceId == null)
            {
                return;
            }
            Log("UpdateInstanceHold", callModel);
            var extendedSipInstance = callModel.ExtendedSipInstances?.FirstOrDefault(cmi => cmi.CallInstanceId.Equals(instanceId));
            string callPairStr = callModel.Extension + "->" + callModel.ConnectedNumber;
            if (extendedSipInstance != null)
            {
                extendedSipInstance.IsHeld = isHeld;
                _logService.Info($"{callPairStr} instanceId {instanceId} of {callModel.ExtendedSipInstances?.Count()} marked {(isHeld ? "held" : "unheld")}");
            }
            else
            {
                _logService.Info($"{callPairStr} instanceId {instanceId} of {callModel.ExtendedSipInstances?.Count()} NOT found to marked {(isHeld ? "held" : "unheld")}");
            }
            Log("UpdateInstanceHold", callModel);
        }

	    /// <summary>
	    /// Inserts or refreshes the instance matching the notice's remote tag, copying its tags,
	    /// lock and hold flags.
	    /// </summary>
	    private void AddUpdateInstance(CallModel callModel, SipCallNotifyInfo callNotifyInfo)
	    {
	        Log("AddUpdateInstance", callModel);
            var extendedSipInstance = callModel.ExtendedSipInstances.FirstOrDefault(esi => esi.RemoteTag.IsSameRemoteTag(callNotifyInfo.RemoteTag));
            if (extendedSipInstance == null)
            {
                // Privacy is on unless Lock is exactly "unlocked", so a missing or null Lock
                // counts as private.
                var extendedSpInstance = new ExtendedSipInstance
                    {RemoteTag = callNotifyInfo.RemoteTag, LocalTag = callNotifyInfo.LocalTag, CallInstanceId = callNotifyInfo.CallInstanceId, IsPrivacyOn = !string.Equals(callNotifyInfo.Lock, "unlocked"), IsHeld = callNotifyInfo.IsHeld };
                callModel.ExtendedSipInstances = callModel.ExtendedSipInstances.Append(extendedSpInstance);
            }
            else
            {
                // An empty instance id in the notice keeps the stored id; all other fields are
                // overwritten.
                if (!string.IsNullOrEmpty(callNotifyInfo.CallInstanceId))
                {
                    extendedSipInstance.CallInstanceId = callNotifyInfo.CallInstanceId;
                }

                extendedSipInstance.RemoteTag = callNotifyInfo.RemoteTag;
                extendedSipInstance.LocalTag = callNotifyInfo.LocalTag;
                extendedSipInstance.IsPrivacyOn = !string.Equals(callNotifyInfo.Lock, "unlocked");
                extendedSipInstance.IsHeld = callNotifyInfo.IsHeld;
            }
            callModel.RemoteLocked = callNotifyInfo.RemoteLocked;
	    }

        /// <summary>
        /// Removes the ended dialog's SIP instance from every call still carrying it. Each affected
        /// call is either kept with an update or ended.
        /// </summary>
        internal void OnSharedLineEnded(SipCallNotifyInfo callNotifyInfo, SipCallNotifyInfo replacesWithInfo)
		{
			try
			{
				foreach (var callModel in _callStore.Calls)
				{
					var existingSipInstances = callModel.ExtendedSipInstances.ToList();
					// If several instances share the remote tag, the last one is removed.
					var extendedSipInstance = existingSipInstances.LastOrDefault(esi => esi.RemoteTag.IsSameRemoteTag(callNotifyInfo.RemoteTag));
					if (!callModel.IsEnded && extendedSipInstance != null)
					{
						Log("OnSharedLineEnded", callModel);
						existingSipInstances.Remove(extendedSipInstance);
						callModel.ExtendedSipInstances = existingSipInstances;
						// A call with instances left stays alive when large conferences are on, or
						// when it is a far-end conference or barge that is not a local three-way.
						// Otherwise it is ended unless it is active on the UI. An active call with
						// no instances left is left unchanged.
						if (existingSipInstances.Any() && (LargeConferenceEnabled || ((callModel.IsFarendConference || callModel.IsBarged) && !callModel.Is3WayConference)))
						{
							CallUpdate?.Invoke(callModel);
						}
						else if (!callModel.IsActiveOnUi)
						{
							CallEnded(callModel);
						}
						Log("OnSharedLineEnded", callModel);
					}
				}
			}
			catch (Exception e)
			{
				_logService.Error(e, "CallManager method=OnSharedLineEnded ucId=" + replacesWithInfo?.CallId + " oldUcId=" + callNotifyInfo?.CallId);
			}
		}

		/// <summary>
		/// Rejoins a call held on a shared line, using the held instance's tags. The ConnectionId
		/// returned is what OnOutgoingTrying later matches on.
		/// </summary>
		private void AcceptSharedLine(CallModel callModel, InvokeSource invokeSource)
		{
			Log("AcceptSharedLine", callModel);

			if (_callStore.IsMakingCallOnThreeWayConferenceCallDeviceWhenAutoHold(GetAudioDeviceTarget()))
			{
				_logService.Error("Cannot accept the call: Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
				Error("Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
				return;
			}

			// The connected number is used, or the extension number when there is none. A failed
			// dial plan translation aborts.
			var number = string.IsNullOrEmpty(callModel.ConnectedNumber) ? callModel.CallExtension.Number : callModel.ConnectedNumber;
			var leg1Number = TranslateDialedNumber(number);
            if (leg1Number == null)
            {
                return;
            }

			// The rejoin is refused when an active call's GlobalCallId is a prefix of this call's
			// identifier, meaning this client is already on that call.
			if ( _callStore.GetActiveCalls().Any(ac  => ac.GlobalCallId != null && callModel.UniqueCallIdentifier.StartsWith(ac.GlobalCallId)))
			{
				_logService.Error("Unable to resume. You are already a participant on this call.");
				Error("Unable to resume. You are already a participant on this call.");
				return;
			}

			callModel.CallStartAction = CallStartAction.AcceptUHold;
			callModel.CallStopReasons = CallStopReasons.None;

            // Picks the held instance with the lowest CallInstanceId. With none held, null tags
            // are sent.
            var heldExtendedSipInstance =
                callModel.ExtendedSipInstances.OrderBy(esi => esi.CallInstanceId).FirstOrDefault(esi => esi.IsHeld);
            callModel.ConnectionId = _sipService.AcceptSharedLine(callModel, leg1Number, heldExtendedSipInstance?.LocalTag, heldExtendedSipInstance?.RemoteTag, invokeSource);
			Log("AcceptSharedLine", callModel);
		}

		/// <summary>
		/// Joins another party's active shared-line call. This is refused when the call is private
		/// or locked, when a local conference would need auto hold, when a barge is already in
		/// progress, or when this client is already on the call.
		/// </summary>
		public void BargeLine(CallModel callModel, InvokeSource invokeSource)
        {
            if (callModel == null)
            {
                return;
            }
			// All() on an empty instance list is true, so a call with no SIP instances is also
			// treated as private.
			if (callModel.ExtendedSipInstances.All(i => i.IsPrivacyOn) || callModel.RemoteLocked)
			{
				_logService.Error("Unable to barge. This call is set to private.");
				Error("Unable to barge. This call is set to private.");
				return;
			}
            Log("BargeLine", callModel);

			if(_callStore.IsMakingCallOnThreeWayConferenceCallDeviceWhenAutoHold(GetAudioDeviceTarget()))
			{
				_logService.Error("Cannot barge the call: Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
				Error("Unable to complete action because local conference call cannot be placed on hold. Please release the conference call to proceed.");
				return;
			}

			var number = string.IsNullOrEmpty(callModel.ConnectedNumber) ? callModel.CallExtension.Number : callModel.ConnectedNumber;
            var leg1Number = TranslateDialedNumber(number);
            if (leg1Number == null)
            {
                return;
            }

			// A barge already under way (BargeIn with no stop reason) is not requested again.
			if(callModel.CallStartAction == CallStartAction.BargeIn && callModel.CallStopReasons == CallStopReasons.None)
			{
				return;
			}

            if (_callStore.GetActiveCalls().Any(ac => ac.GlobalCallId != null && callModel.UniqueCallIdentifier.StartsWith(ac.GlobalCallId)))
            {
                _logService.Error("Unable to barge. You are already a participant on this call.");
                Error("Unable to barge. You are already a participant on this call.");
                return;
            }

            // Targets the unheld instance with the highest CallInstanceId. The tags are passed
            // remote first, then local, which is the order BargeLine expects.
            var heldExtendedSipInstance =
                callModel.ExtendedSipInstances.OrderByDescending(esi => esi.CallInstanceId).FirstOrDefault(esi => !esi.IsHeld);
            if (!_sipService.BargeLine(callModel, leg1Number, heldExtendedSipInstance?.RemoteTag, heldExtendedSipInstance?.LocalTag, _audioDeviceManager, invokeSource))
            {
                _logService.Info("Unable to barge, " + callModel.ToLog());
            }
            else
            {
                // Start action and reason are set only after the SIP request succeeds, so
                // OnCallEstablished and OnOutgoingTrying recognise the barge.
                callModel.CallStartAction = CallStartAction.BargeIn;
                callModel.CallStopReasons = CallStopReasons.None;

                var callHistoryEntry = callModel.ToCallHistory(CallHistoryStates.Outgoing, false);
                callHistoryEntry.ButtonLabel = callModel.FarendArName;
                _callHistory.StartCall(callHistoryEntry);
                SetMute(callModel, false);
                Log("BargeLine", callModel);
            }
        }
        #region 3 Way Conference
        /// <summary>
        /// Merges the pending conference leg 1 with the given leg 2, using the large or three-way
        /// flow. The previous leg 2 is kept so a failed merge can restore it.
        /// </summary>
        public void CompleteConference(CallModel leg2, InvokeSource invokeSource)
		{
			Log("CompleteConference", leg2);
            CallModel preConfLeg2 = _callStore.ConferenceLeg2;
			_callStore.SetConferenceLeg2(leg2);
			// The two legs are linked to each other before the merge is attempted.
			_callStore.ConferenceLeg1.OtherConferenceCall = _callStore.ConferenceLeg2;
			_callStore.ConferenceLeg2.OtherConferenceCall = _callStore.ConferenceLeg1;
			if (LargeConferenceEnabled)
			{
                _logService.Kpi("Large Conference Completed");
				CompleteLargeConference(preConfLeg2, invokeSource);
			}
			else
			{
				_logService.Kpi("3Way Conference Completed");
				Complete3WayConference(preConfLeg2, invokeSource);
			}

			Log("CompleteConference", leg2);
		}

		/// <summary>
		/// Brings leg 2 onto leg 1's device according to its state: answer if ringing, resume if
		/// held, or just move if connected. It then conferences the two legs and leaves leg 1 as
		/// the single active call. Any other state restores the previous leg 2 and shows an error.
		/// </summary>
		private void Complete3WayConference(CallModel preConfLeg2, InvokeSource invokeSource)
		{
			Log("Complete3WayConference", preConfLeg2);

			if (_callStore.ConferenceLeg2.CallState == CallUiStates.Ringing)
			{
				_soundPlayer.StopNotification(_callStore.ConferenceLeg2.CallId);
				if (!_sipService.AcceptIncomingCall(_callStore.ConferenceLeg2, invokeSource, _callStore.ConferenceLeg1.DeviceTarget))
				{
                    _callStore.SetConferenceLeg2(preConfLeg2);
				    _logService.Error("Cannot make a conference, conference leg 2 in unexpected state.");
					Error("Cannot make a conference, conference leg 2 in unexpected state.");
					Log("Complete3WayConference", preConfLeg2);
					return;
				}

				if (_callStore.ConferenceLeg2.DeviceTarget != _callStore.ConferenceLeg1.DeviceTarget)
				{
					_sipService.ToggleCall(_callStore.ConferenceLeg2, _callStore.ConferenceLeg1.DeviceTarget, invokeSource);
				}

                _callStore.ConferenceLeg2.CallStartAction = CallStartAction.Answered;
				_sipService.ResumeConference(_callStore.ConferenceLeg1, invokeSource, _callStore.ConferenceLeg1.DeviceTarget);
				_pbxRecordingService.SendStartActivityRecord(_callStore.ConferenceLeg2);
			}
			else if (_callStore.ConferenceLeg2.CallState == CallUiStates.Held)
			{
				if (!_sipService.ResumeCall(_callStore.ConferenceLeg2, invokeSource, _callStore.ConferenceLeg1.DeviceTarget))
				{
                    _callStore.SetConferenceLeg2(preConfLeg2);
                    _logService.Error("Cannot make a conference, conference leg 2 in unexpected state.");
                    Error("Cannot make a conference, conference leg 2 in unexpected state.");
					Log("Complete3WayConference", preConfLeg2);
					return;
				}

				if (_callStore.ConferenceLeg2.DeviceTarget != _callStore.ConferenceLeg1.DeviceTarget)
				{
					_sipService.ToggleCall(_callStore.ConferenceLeg2, _callStore.ConferenceLeg1.DeviceTarget, invokeSource);
				}

                _callStore.ConferenceLeg2.CallStartAction = CallStartAction.Resume;
				_sipService.ResumeConference(_callStore.ConferenceLeg1, invokeSource, _callStore.ConferenceLeg1.DeviceTarget);
				_pbxRecordingService.SendStartActivityRecord(_callStore.ConferenceLeg2);
			}
		    else if (_callStore.ConferenceLeg2.CallState == CallUiStates.C2C)
		    {
		        if (_callStore.ConferenceLeg2.DeviceTarget != _callStore.ConferenceLeg1.DeviceTarget)
		        {
		            _sipService.ToggleCall(_callStore.ConferenceLeg2, _callStore.ConferenceLeg1.DeviceTarget, invokeSource);
		        }
                _sipService.ResumeConference(_callStore.ConferenceLeg1, invokeSource, _callStore.ConferenceLeg1.DeviceTarget);
			}
			else
			{
                _callStore.SetConferenceLeg2(preConfLeg2);
                _logService.Error("Cannot make a conference, conference leg 2 in unexpected state.");
                Error("Cannot make a conference, conference leg 2 in unexpected state.");
				Log("Complete3WayConference", preConfLeg2);
				return;
			}

			// Both legs are flagged three-way before the SIP conference request. The line used is
			// stored as ConferenceCallLine, which HangUpCall and CallCleared use to move or end
			// both legs together.
			_callStore.ConferenceLeg1.Is3WayConference = _callStore.ConferenceLeg2.Is3WayConference = true;
			_sipService.ConferenceCall(_callStore.ConferenceLeg1.CallExtension.Line, _callStore.ConferenceLeg2.ConnectionId);
			_callStore.ConferenceLeg1.ConferenceCallLine = _callStore.ConferenceLeg1.CallExtension.Line;
			_callStore.ConferenceLeg1.CallState = CallUiStates.C2C;

		    _callStore.ConferenceLeg1.CallStopReasons =
		        _callStore.ConferenceLeg2.CallStopReasons = CallStopReasons.None;
			// Leg 2 is shown as Dialing and removed from the active slots, so only leg 1
			// represents the conference on the UI.
			_callStore.ConferenceLeg2.CallState = CallUiStates.Dialing;
		    _callStore.ConferenceLeg2.IsActiveOnUi = false;
		    _callStore.RemoveActiveCall(_callStore.ConferenceLeg2);

		    _callStore.ConferenceLeg1.IsActiveOnUi = true;
			// Any call displaced from leg 1's slot is marked inactive and refreshed.
			var old = _callStore.SetActiveCall(_callStore.ConferenceLeg1);
			if (old != null)
			{
                old.IsActiveOnUi = false;
				CallUpdate?.Invoke(old);
			}

			SetMute(_callStore.ConferenceLeg1, false);
			CallUpdate?.Invoke(_callStore.ConferenceLeg1);
			CallUpdate?.Invoke(_callStore.ConferenceLeg2);
			_callStore.EstablishConference();
			Log("Complete3WayConference", preConfLeg2);
		}

		/// <summary>
		/// Large conference: only a connected or held leg 2 is accepted. The SIP service merges
		/// them, and both legs are flagged as joining. The join is finished in OnHoldRetrieve when
		/// leg 1 is retrieved.
		/// </summary>
		private void CompleteLargeConference(CallModel preConfLeg2, InvokeSource invokeSource)
		{
			Log("CompleteLargeConference", preConfLeg2);

			if (_callStore.ConferenceLeg2.CallState == CallUiStates.C2C || _callStore.ConferenceLeg2.CallState == CallUiStates.Held)
			{
				_sipService.ResumeConferenceN(_callStore.ConferenceLeg1, _callStore.ConferenceLeg2, _callStore.ConferenceLeg1.DeviceTarget, invokeSource);
				SetMute(_callStore.ConferenceLeg1, false);
			}
			else
			{
				_callStore.SetConferenceLeg2(preConfLeg2);
				_logService.Error("Cannot make a conference, conference leg 2 in unexpected state.");
				Error("Cannot make a conference, conference leg 2 in unexpected state.");
				Log("CompleteLargeConference", preConfLeg2);
				return;
			}
			
			_callStore.ConferenceLeg1.IsInJoinConference = _callStore.ConferenceLeg2.IsInJoinConference = true;
			Log("CompleteLargeConference", preConfLeg2);
		}

		#endregion 3 Way Conference
		#endregion SipService Events

		#region Qos Stats
		/// <summary>
		/// Returns QoS statistics for the expanded call, or an empty string when none is expanded.
		/// </summary>
		public string CurrentActiveCallQosStats()
		{
			var expandedActiveCall = _callStore.ExpandedActiveCall;
			if (expandedActiveCall == null)
			{
				return string.Empty;
			}

			return _qosStatsService.FetchStats(expandedActiveCall);
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Moves the call into the main slot. The call it displaced is marked inactive and
        /// refreshed.
        /// </summary>
        public void Swap(CallModel callModel)
	    {
	        Log("Swap", callModel);
	        var old = _callStore.Swap(callModel);
	        if (old != null)
	        {
	            old.IsActiveOnUi = false;
	            CallUpdate?.Invoke(old);
	        }
	    }

        /// <summary>
        /// Both the generated tone and the played tone on the call's line are stopped.
        /// </summary>
        private void StopTone(CallModel callModel)
        {
            Log("StopTone", callModel);
            _sipService.StopTone(callModel.CallExtension.Line);
            _sipService.StopPlayTone(callModel.CallExtension.Line);
        }

        /// <summary>
        /// Releases whatever is active on a device the SIP service asked to free. A pending
        /// transfer or conference is cancelled instead of hung up. A live call is released as a
        /// system release, and a failed call is only ended locally.
        /// </summary>
        private void OnReleaseActiveCall(CallModel callToRelease, ReleaseReason reason)
        {
            try
            {
                if (callToRelease != null)
                {
                    Log("OnReleaseActiveCall", callToRelease);
                    if ((callToRelease.CallState == CallUiStates.C2C || callToRelease.CallState == CallUiStates.AcceptSharedLine
                        || callToRelease.CallState == CallUiStates.TransferHold || callToRelease.CallState == CallUiStates.ConferenceHold
                        || callToRelease.CallState == CallUiStates.Inviting)
                        && callToRelease.CallStopReasons != CallStopReasons.Failed)
                    {
                        if (callToRelease.CallState == CallUiStates.TransferHold)
                        {
                            CancelTransferHold();
                        }
                        else if (callToRelease.CallState == CallUiStates.ConferenceHold)
                        {
                            CancelConferenceHold();
                        }
                        else
                        {
                            SystemReleaseCall(callToRelease, reason);
                        }
                    }
                    else if (callToRelease.CallStopReasons == CallStopReasons.Failed)
                    {
                        CallEnded(callToRelease);
                    }
                    Log("OnReleaseActiveCall", callToRelease);
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "CallManager method=OnReleaseActiveCall ucId=" + callToRelease?.UcId);
            }
        }

	    public void ResetDefaultPrivacyFlag()
	    {
	        _sipService.ResetDefaultPrivacyFlag();
	    }

	    public bool GetDefaultPrivacy()
	    {
	        // true asks the SIP service for the default privacy, not the current one.
	        return _sipService.GetPrivacy(true);
	    }

	    /// <summary>
	    /// Only relays the SIP privacy change to listeners and logs it; per-call flags are updated
	    /// elsewhere.
	    /// </summary>
	    private void OnPrivacy(bool on)
        {
		    try
		    {
			    PrivacyUpdate?.Invoke(on);
                _logService.Info("Privacy is toggled " + (on ? "on" : "off"));
			}
		    catch (Exception e)
		    {
				_logService.Error(e, $"CallManager method={nameof(OnPrivacy)} privacy={on}");
		    }
		}

        /// <summary>
        /// Handles a retrieve from hold. When conference leg 1 is retrieved while a
        /// large-conference join is pending, the join is completed. Otherwise the call is resumed
        /// normally.
        /// </summary>
        private void OnHoldRetrieve(string callId, string msg)
        {
            try
            {
                var callModel = _callStore.GetCallModelFromCallId(callId);
                if (callModel?.UniqueCallIdentifier != null)
                {
                    Log("OnHoldRetrieve", callModel);
                    if (_callStore.ConferenceLeg1 == callModel
						&& callModel.CallState == CallUiStates.ConferenceHold
						&& callModel.IsInJoinConference)
                    {
                        // Leg 1 takes leg 2's far-end name and number. Its start action is set to
                        // InitiatedConference only for the recording start and then restored, so
                        // the recording is started as a conference.
                        var startActionLeg1 = _callStore.ConferenceLeg1.CallStartAction;
                        _callStore.ConferenceLeg1.FarendArName = _callStore.ConferenceLeg2.FarendArName;
                        _callStore.ConferenceLeg1.ConnectedNumber = _callStore.ConferenceLeg2.ConnectedNumber;
                        _callStore.ConferenceLeg1.CallStartAction = CallStartAction.InitiatedConference;

                        _pbxRecordingService.ResetFileCounter(_callStore.ConferenceLeg1);
                        _pbxRecordingService.SendStartActivityRecord(_callStore.ConferenceLeg1);

                        _callStore.ConferenceLeg1.CallStartAction = startActionLeg1;
                        SetMute(_callStore.ConferenceLeg1, _callStore.ConferenceLeg1.IsMuted);
                        _sipService.ResumeConference(_callStore.ConferenceLeg1, InvokeSource.System, _callStore.ConferenceLeg1.DeviceTarget);

                        // Leg 2 leaves the active slots and leg 1 becomes the single active
                        // conference call, flagged four-way with the join flags cleared.
                        _callStore.ConferenceLeg2.IsActiveOnUi = false;
                        _callStore.RemoveActiveCall(_callStore.ConferenceLeg2);
                        _callStore.ConferenceLeg1.IsActiveOnUi = true;
                        var old = _callStore.SetActiveCall(_callStore.ConferenceLeg1);
                        if (old != null)
                        {
                            old.IsActiveOnUi = false;
                            CallUpdate?.Invoke(old);
                        }

                        _callStore.ConferenceLeg1.CallState = CallUiStates.C2C;
                        _callStore.ConferenceLeg1.CallStartAction = CallStartAction.ResumeConference;
                        _callStore.ConferenceLeg1.CallStopReasons = CallStopReasons.None;
                        _callStore.ConferenceLeg1.IsInJoinConference =
                            _callStore.ConferenceLeg2.IsInJoinConference = false;
                        _callStore.ConferenceLeg1.Is4WayConference = _callStore.ConferenceLeg2.Is4WayConference = true;
                        _callStore.EstablishConference();
                        CallUpdate?.Invoke(callModel);
                    }
                    else
                    {
                        ResumeCall(callModel, InvokeSource.System);
                    }
                }
                Log("OnHoldRetrieve", callModel);
            }
            catch (Exception e)
            {
                _logService.Error(e, "CallManager method=OnHoldRetrieve ucId=" + callId);
            }
        }

        /// <summary>
        /// Frees the call on a device the SIP service wants for another call. Pending conference or
        /// transfer roles are cancelled first. A call not yet connected is released. A connected
        /// call is held unless it is a three-way leg or transfer leg 2, which are released.
        /// </summary>
        private void OnAutoHold(CallModel callToHold, ReleaseReason reason)
        {
            try
            {
                if (callToHold != null)
                {
                    Log("OnAutoHold", callToHold);

                    if (_callStore.ConferenceLeg1 != null && _callStore.ConferenceLeg2 == callToHold)
                    {
                        CancelConferenceHold();
                    }
                    if (_callStore.ConferenceLeg1 == callToHold)
                    {
                        CancelConferenceHold();
                    }
                    if (_callStore.TransferLeg1 == callToHold || (_callStore.TransferLeg2 == callToHold && callToHold.CallState == CallUiStates.C2C))
                    {
                        CancelTransferHold();
                    }

                    if (callToHold.CallState == CallUiStates.AcceptSharedLine || callToHold.CallState == CallUiStates.Inviting)
                    {
                        SystemReleaseCall(callToHold, reason);
                    }
                    else if (callToHold.CallState == CallUiStates.C2C)
                    {
                        if (callToHold.Is3WayConference || (_callStore.TransferLeg1 != null && _callStore.TransferLeg2 == callToHold))
                        {
                            SystemReleaseCall(callToHold, reason);
                        }
                        else
                        {
                            // The hold keeps the call in place, and the collapsed area is cleared
                            // separately so the displaced entry can be refreshed.
                            var held = HoldCall(callToHold, false, InvokeSource.System);
                            if (held != null)
                            {
                                CallModel inactiveCallModel = _callStore.DeactivateCallFromCollapsedArea(held);
                                if (inactiveCallModel != null)
                                {
                                    inactiveCallModel.IsActiveOnUi = false;
                                    CallUpdate?.Invoke(inactiveCallModel);
                                }
                            }
                        }
                    }
                    _logService.Info("PBX, action=AutoHold, ucID=" + callToHold.UcId);
                    Log("OnAutoHold", callToHold);
                }
            }
            catch (Exception e)
            {
                _logService.Error(e, "CallManager method=OnAutoHold ucId=" + callToHold?.UcId);
            }
        }
        /// <summary>
        /// Makes a call the active call on its device. A pending transfer or conference that would
        /// conflict is cancelled, and the call currently on the same device is held, released or
        /// ended. Already-active calls are skipped unless forceActivate is set.
        /// </summary>
        private void ActivateCall(CallModel callToActivate, ReleaseReason reason, bool forceActivate = false)
		{
			if (callToActivate == null || (callToActivate.IsActiveOnUi && !forceActivate))
			{
				return;
			}
			Log("ActivateCall", callToActivate);
			// The transfer is cancelled when leg 1 waits without leg 2 and another call is being
			// activated, or when both legs exist and another call is activated on leg 2's device.
			if (_callStore.TransferLeg1 != null && _callStore.TransferLeg2 == null && _callStore.TransferLeg1 != callToActivate
				|| _callStore.TransferLeg1 != null && _callStore.TransferLeg2 != null && _callStore.TransferLeg2 != callToActivate && _callStore.TransferLeg2.DeviceTarget == callToActivate.DeviceTarget)
			{
				CancelTransferHold();
			}
			// Same rule for conferences, using conference leg 1 and leg 2.
			if (_callStore.ConferenceLeg1 != null && _callStore.ConferenceLeg2 == null && _callStore.ConferenceLeg1 != callToActivate
				|| _callStore.ConferenceLeg1 != null && _callStore.ConferenceLeg2 != null && _callStore.ConferenceLeg2 != callToActivate && _callStore.ConferenceLeg2.DeviceTarget == callToActivate.DeviceTarget)
			{
				CancelConferenceHold();
			}
			var callToHold = _callStore.GetActiveCallWithDevice(callToActivate);
			if (callToHold != null)
			{
				// The occupying call is auto-held only when connected and auto hold is on. Live
				// unfailed calls are released with the given reason, and failed ones are ended
				// without emptying their slot. Anything else just loses its active flag.
				if (callToHold.CallState == CallUiStates.C2C && _userPreferenceCacheService?.Pbx?.AutoHold == true)
				{
                    callToHold = HoldCall(callToHold, false, InvokeSource.System) ?? callToHold;
					_logService.Info("PBX, action=AutoHold, ucID=" + callToHold.UcId);
                    callToHold.IsActiveOnUi = false;
                    CallUpdate?.Invoke(callToHold);
				}
				else if ((callToHold.CallState == CallUiStates.C2C || callToHold.CallState == CallUiStates.AcceptSharedLine || callToHold.CallState == CallUiStates.Inviting) && callToHold.CallStopReasons != CallStopReasons.Failed)
				{
                    callToHold = SystemReleaseCall(callToHold, reason);
				}
			    else if (callToHold.CallStopReasons == CallStopReasons.Failed)
			    {
			        callToHold = CallEnded(callToHold, false);
			    }
				else
				{
                    callToHold.IsActiveOnUi = false;
                    CallUpdate?.Invoke(callToHold);
                }
			}
			callToActivate.IsActiveOnUi = true;
			// The call displaced by SetActiveCall is marked inactive. IsEnded is cleared, so a
			// reactivated model counts as live again.
			var oldActive = _callStore.SetActiveCall(callToActivate, callToHold);
			if (oldActive != null)
			{
				oldActive.IsActiveOnUi = false;
				CallUpdate?.Invoke(oldActive);
			}
			callToActivate.IsEnded = false;
			SetMute(callToActivate, callToActivate.IsMuted);
			CallUpdate?.Invoke(callToActivate);
			Log("ActivateCall", callToActivate);
		}
		
		/// <summary>
		/// Activation used when resuming a transfer or conference leg 1. Here, without auto hold,
		/// the occupying call is hung up as a system release whatever its state, unless it already
		/// failed.
		/// </summary>
		private void ActivateCallWithNearEndRelease(CallModel callToActivate)
		{
			Log("ActivateCallWithNearEndRelease", callToActivate);
			var callToHold = _callStore.GetActiveCallWithDevice(callToActivate);
			if (callToHold != null)
			{
				if (callToHold.CallState == CallUiStates.C2C && _userPreferenceCacheService?.Pbx?.AutoHold == true)
				{
                    callToHold = HoldCall(callToHold, false, InvokeSource.System) ?? callToHold;
					_logService.Info("PBX, action=AutoHold, ucID=" + callToHold.UcId);
                    callToHold.IsActiveOnUi = false;
				}
				else if (callToHold.CallStopReasons == CallStopReasons.Failed)
				{
                    callToHold = CallEnded(callToHold, false);
                }
				else
				{
					callToHold.CallStopReasons = CallStopReasons.SystemRelease;
					_sipService.HangUpCall(callToHold.CallExtension.Line, callToHold, callToHold.ConnectionId, InvokeSource.System, ReleaseReason.ConferenceCallOnOtherDevice);
					_pbxRecordingService.SendStopActivityRecord(callToHold);
				}
			}
			callToActivate.IsActiveOnUi = true;
			var oldActive = _callStore.SetActiveCall(callToActivate, callToHold);
			if (oldActive != null)
			{
				oldActive.IsActiveOnUi = false;
				CallUpdate?.Invoke(oldActive);
			}
			Log("ActivateCallWithNearEndRelease", callToActivate);
		}

		/// <summary>
		/// Sets the far-end name, contact, number and phone type. A conference or barge display
		/// simply shows the conference name.
		/// </summary>
		private void SetContactInfo(CallModel callModel, string fromNumber, string fromName)
		{
			Log("SetContactInfo", callModel);
			if (IsRemoteIdConferenceOrBarge(fromName))
			{
				callModel.FarEndContactName = ConferenceName; // Update display name: For conference call or barged call
			}
			else
			{
				// When the reported number differs from the stored one, the contact id is reset,
				// so the lookup searches by number and name instead of by the old contact.
				if (!string.IsNullOrEmpty(fromNumber) && !string.IsNullOrEmpty(callModel.ConnectedNumber) && !callModel.ConnectedNumber.IsSameNumber(fromNumber))
				{
					callModel.ContactId = 0;
				}
				var contact = _contactsRepository.GetContact(fromNumber, callModel.ContactId, fromName);
				// The phone type is chosen from the reported number, or from the dialed number
				// when none is reported.
				var phoneType = contact.GetPhoneType(!string.IsNullOrEmpty(fromNumber) ? fromNumber : callModel.DialedNumber);

				callModel.ContactId = contact.Id;
				callModel.FarEndContactName = contact.Name;
				callModel.PhoneNumberType = phoneType;
				callModel.IsFavorite = contact.IsFavorite;
				callModel.ConnectedNumber = contact.GetPhoneNumber(phoneType);
			}
			Log("SetContactInfo", callModel);
		}

		/// <summary>
		/// Sets or clears the far-end conference and barge flags from the remote party id. Clearing
		/// also ends four-way mode, cancelling a pending conference hold first.
		/// </summary>
		private void SetConferenceAndBargedState(string remotePartyId, CallModel callModel)
        {
            Log("SetConferenceAndBargedState", callModel);
            if (IsRemoteIdConferenceOrBarge(remotePartyId))
            {
                if (!callModel.IsConference)
                {
                    callModel.IsFarendConference = true; // Owner+Conference merge
                }
                if (callModel.CallStartAction == CallStartAction.BargeIn)
                {
                    callModel.IsBarged = true;
                }
            }
            else
            {
                callModel.IsBarged = false;
                callModel.IsFarendConference = false;
                if (callModel.Is4WayConference)
                {
                    if (callModel.CallState == CallUiStates.ConferenceHold)
                    {
                        CancelConferenceHold();
                    }
                    callModel.Is4WayConference = false;
                }
            }
            Log("SetConferenceAndBargedState", callModel);
        }

		/// <summary>
		/// True only for an exact match with ConferenceText or ConferenceName.
		/// </summary>
		private bool IsRemoteIdConferenceOrBarge(string remotePartyId)
		{
			return string.Equals(remotePartyId, ConferenceText) || string.Equals(remotePartyId, ConferenceName);
		}

		/// <summary>
		/// Adds or refreshes the SIP instance matching either tag or the call instance id.
		/// </summary>
		private void AddSipInstanceToCallModel(CallModel callModel, string callInstance, string localTag, string remoteTag)
		{
			Log("AddSipInstanceToCallModel", callModel);
            // Plain == on tags means a null tag matches any stored instance whose tag is also
            // null.
            var extendedSipInstance = callModel.ExtendedSipInstances.FirstOrDefault(esi => esi.RemoteTag == remoteTag || esi.LocalTag == localTag || !string.IsNullOrEmpty(esi.CallInstanceId) && !string.IsNullOrEmpty(callInstance) && esi.CallInstanceId.Equals(callInstance));
		    if (extendedSipInstance == null)
		    {
		        // With both tags blank no new instance is created.
		        if (string.IsNullOrWhiteSpace(remoteTag) && string.IsNullOrWhiteSpace(localTag))
		        {
                    return;
                }
                var newEsi = new ExtendedSipInstance() { RemoteTag = remoteTag, LocalTag = localTag, CallInstanceId = callInstance};
                // New instances go first, so FirstOrDefault elsewhere picks the most recent
                // dialog.
                callModel.ExtendedSipInstances = callModel.ExtendedSipInstances.Prepend(newEsi); //latest CMI will be in the beginning
		    }
		    else
		    {
                if (!string.IsNullOrEmpty(callInstance))
                {
                    extendedSipInstance.CallInstanceId = callInstance;
                }
                extendedSipInstance.LocalTag = localTag;
                extendedSipInstance.RemoteTag = remoteTag;
            }
		}

		/// <summary>
		/// Marks the call SystemRelease before hanging up. HangUpCall keeps that reason, so
		/// CallCleared skips a second recording stop.
		/// </summary>
		private CallModel SystemReleaseCall(CallModel callModel, ReleaseReason releaseReason)
		{
			Log("SystemReleaseCall", callModel);
			callModel.CallStopReasons = CallStopReasons.SystemRelease;
			_pbxRecordingService.SendStopActivityRecord(callModel);
			HangUpCall(callModel, releaseReason, InvokeSource.System);
            Log("SystemReleaseCall", callModel);
			return callModel;
		}

        /// <summary>
        /// Sets privacy in the SIP service and copies it to every live call.
        /// </summary>
        public void SetPrivacy(bool on)
        {
            _sipService.SetPrivacy(on);
            foreach (CallModel callModel in _callStore.LiveCalls)
            {
                callModel.IsPrivacyOn = on;
                CallUpdate?.Invoke(callModel);
            }
        }
		#endregion

		#region Dial Tones
	    /// <summary>
	    /// Non-CallModel values are ignored.
	    /// </summary>
	    public void FireCallUpdate(ICallModelBase callModelBase)
	    {
	        var callModel = callModelBase as CallModel;
	        if (callModel != null)
	        {
	            CallUpdate?.Invoke(callModel);
	        }
	    }

		/// <summary>
		/// The hold recall tone is skipped while PBX do-not-disturb is on.
		/// </summary>
		public async Task PlayHoldRecallTone(ICallModelBase callModelBase)
        {
			if (!_dndService.PbxDndOn)
			{
				_soundPlayer.QuickPlay("HoldRecallTone");
			}
        }

        public void StopHoldRecallTone(ICallModelBase callModelBase)
        {
        }
        #endregion

        /// <summary>
        /// Runs the dial plan. A null or empty result is logged and shown as an error, and the
        /// result is returned unchanged.
        /// </summary>
        private string TranslateDialedNumber(string connectToNumber)
        {
            var number = _dialPlanService.TranslateDialedNumber(connectToNumber);
            if (string.IsNullOrEmpty(number))
            {
                _logService.Error("Call cannot be completed, telephone number is not valid. Dial Plan has resulted in an empty number. Original Number: " + connectToNumber);
                Error("Call cannot be completed, telephone number is not valid.");
            }
            return number;
        }

        public void SilenceCall(string callId)
        {
            _soundPlayer.StopNotification(callId);
        }

	    /// <summary>
	    /// Shows the volume on the cloud hub and applies it to the given device, not to the call's
	    /// own device.
	    /// </summary>
	    public void SetVolume(ICallModel callModel, AudioDeviceTarget device, int volume)
	    {
		    _cloudHubService.TryDisplayPbxCallWellVolumneMode(callModel, volume);
		    _sipService.UpdatePlaybackVolumeForDevice(device, volume);
	    }

		/// <summary>
		/// Writes at warning level, including whether the call is currently conference leg 1 or leg
		/// 2. A null call writes nothing.
		/// </summary>
		public void Log(string method, CallModel callModel)
        {
            if (callModel == null)
            {
                return;
            }
            _logService.Warn(
                $"class={GetType().Name} " +
                $"method={method} " +
                $"ucID={callModel.UcId} " +
                $"callState={callModel.CallState} " +
                $"startReason={callModel.CallStartAction} " +
                $"stopReason={callModel.CallStopReasons} " +
                $"isLeg1={(_callStore.ConferenceLeg1 != null && callModel == _callStore.ConferenceLeg1 ? "true" : "false")} " +
                $"isLeg2={(_callStore.ConferenceLeg2 != null && callModel == _callStore.ConferenceLeg2 ? "true" : "false")}");
        }

	    /// <summary>
	    /// Stops the pending click progress indicator before showing the error.
	    /// </summary>
	    private void Error(string message, bool allowToast = false, string buttonLabel = "")
	    {
		    _callProgressService.StopExecutingClickAction();
		    _pbxErrorService.ShowError(message, allowToast, buttonLabel);
		}

		/// <summary>
		/// Ends every live call: held calls are resumed first, then each is released as a system
		/// release. Afterwards the transfer and conference references are cleared.
		/// </summary>
		public void TearDown()
		{
			// A snapshot is iterated because resuming and releasing change the live call set.
			foreach (var callModel in _callStore.LiveCalls.ToList())
			{
				if (callModel.CallState == CallUiStates.Held || callModel.CallState == CallUiStates.ConferenceHold || callModel.CallState == CallUiStates.TransferHold)
				{
					ResumeCall(callModel, InvokeSource.System);
				}
				SystemReleaseCall(callModel, ReleaseReason.ConferenceCallOnOtherDevice);
				StopTone(callModel);
				_soundPlayer.StopNotification(callModel.CallId);
			}
			_callStore.TransferLeg1 = null;
			_callStore.TransferLeg2 = null;
			_callStore.ClearConference();
		}
        #region Constants
        /// <summary>
        /// Characters treated as a one-second pause in post-dial strings by GenerateTone.
        /// </summary>
        private readonly char[] _anyPause = ",pPwW".ToCharArray();

	    /// <summary>
	    /// Remote party display text compared by IsRemoteIdConferenceOrBarge and the shared-line
	    /// handlers.
	    /// </summary>
	    private const string ConferenceText = "€4";
		private const string ConferenceName = "Conference";

		private const string NoAvailableExtMessage = "No available extension(s).";
	    private const string OutgoingCallFailedMessage = "Outgoing call failed.";
	    private const string TransferFailedMessage = "Transfer failed.";
        private const string DivertExtensionFailedMessage = "Invalid number provisioned as divert target, please update.";

        #endregion

    }
}

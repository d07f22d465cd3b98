/*
 * Manages one shout-down button. Each gateway socket update is turned into a ShoutDownState, and
 * that state drives the ringer, the button board, the cloud hub, the float list, toasts, call
 * history, transcription requests and push-to-talk activity records. UI commands, hardware keys,
 * the remote controller, Symphony and the diagnostic processor all reach the private Invoke.
 * Invoke hands a ShoutDownConnectionRequest to the button store's connection strategy and then
 * connects, switches device or sends a rejection depending on the result. SoUpdated calls
 * SetState, which is the main update path. SetState queues GenerateActivityRecord on the
 * concurrent action queue. The wave-file and global-release handlers read and write the same
 * fields: _ptt, _callRecordId, _pttEventTimeStamp, _previousAudioDeviceType, _callEnder and
 * _lastCapturedRecordingFile.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using MineTra.Components.Gateway;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.PartialSave;
using DrameNix.Common.Services;
using DrameNix.Common.RemoteControl;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.CloudHub.Buttons;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.Transcription;
using QuabeVia.Converter;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using C9Logging.Contracts;
using C9CallTypes.ShoutDown.Contracts;
using SocketObject = MineTra.Contracts.Gateway.Models.SocketObject;

namespace QuabeVia.Components.DialBoard.Button
{
	using AudioDeviceTarget = MineTra.Contracts.AudioDeviceTarget;
	using CallConnections = DrameNix.Common.DialPadState.CallConnections;
	using DeviceFailureFlag = MineTra.Contracts.Gateway.Models.DeviceFailureFlag;
	using DialogParameters = Prism.Services.Dialogs.DialogParameters;
	using IDialogService = DrameNix.Common.Services.IDialogService;
	using Session = MineTra.Contracts.Gateway.Models.Session;

	/// <summary>
	/// Implements the invoke, remote, Symphony, hardware-press and log-off contracts, and routes
	/// each of them through the private Invoke below.
	/// </summary>
	public class ShoutDownViewModel : FocusableButtonViewModel,
		DrameNix.Common.DialPadState.Models.IShoutDownViewModel,
		IInvokable<CallConnections.CompositeInvokeMode>,
		IHardwareButtonPressAware,
		IRecordingChannelizeable,
		IRemoteInvokable<CallConnections.CompositeInvokeMode>,
		IRemoteStatusTracker,
		ISymphonyRemoteInvokable<CallConnections.CompositeInvokeMode>,
		ILogOffActivityAwareButton,
		IButtonState<ShoutDownState>
	{
		#region Private Fields
		private readonly ICallHistoryService _callHistoryService;
		private readonly IRefreshLoginService _refreshLoginService;
		private readonly IActivityRecordStringService _dbActivityRecordStringService;
		private readonly IConcurrentActionPriorityQueue _concurrentActionPriorityQueue;
		private readonly IEventAggregator _eventAggregator;
		private readonly ISoundPlayer _soundPlayer;
		/// <summary>
		/// Backing field for IsRinging, which is true while the gateway session's signal is on.
		/// </summary>
		private bool _isRinging;
		/// <summary>
		/// Compared with a session's Mic value to decide whether that participant's microphone is
		/// open.
		/// </summary>
		private const string MIC_ON = "on";
		/// <summary>
		/// Compared with a session's Sig value, both for this user's own Signal flag and for the
		/// gateway session that drives the ringer.
		/// </summary>
		private const string SIGNAL_ON = "son";
		/// <summary>
		/// A session whose Ch equals this value makes SoUpdated reconnect the channel.
		/// </summary>
		private const string CHANNEL_IDLE = "idle";
		/// <summary>
		/// Written as the value of audioDeviceFailure when the failure flag matches the record's
		/// device; otherwise the value is "false".
		/// </summary>
		private const string REMOTE_ON = "true";
		/// <summary>
		/// File-name prefix that OnWaveFileExpired requires before it treats an expired file as
		/// this button's master recording.
		/// </summary>
		private const string SPEAKER_BUTTON = "sPk";
		private const string GATEWAY = "GATEWAY";
		/// <summary>
		/// Used both as the crType selector in AddActivityRecordToDb and as the cr value written
		/// into push-to-talk records.
		/// </summary>
		private const string PUSH_TO_TALK = "ptt";
		private const string CR_START = "start";
		private const string CALL_START = "CallStart";
		private const string CALL_STOP = "CallStop";
		/// <summary>
		/// ISTART and USTART become startAction; ISTOP and USTOP become stopReason in push-to-talk
		/// records.
		/// </summary>
		private const string ISTART = "Initiated";
		private const string USTART = "Answered";
		private const string ISTOP = "UserRelease";
		private const string USTOP = "AutoRelease";
		/// <summary>
		/// Identifier for the current call or push-to-talk segment, taken from GetGuid in "N"
		/// format (32 hex digits, no dashes). It is passed to SetUiCallId and embedded through
		/// _callRecordString.
		/// </summary>
		private string _callRecordId;
		/// <summary>
		/// Last recording file written into any activity record. The tail of GenerateActivityRecord
		/// compares against it to catch file changes no transition recorded.
		/// </summary>
		private string _lastCapturedRecordingFile;
		/// <summary>
		/// crEvent code of the open push-to-talk segment. The code sets 1 on entering IBusy, 2 on
		/// entering UBusy, 3 on entering AllBusy and 0 on release. OnGlobalRelease writes a release
		/// only while it is above 0.
		/// </summary>
		private int _ptt;
		/// <summary>
		/// Set to FarEnd on AllBusy to IBusy and to User on AllBusy to UBusy. A stop record reads
		/// it to choose UserRelease or AutoRelease, then resets it to Unknown.
		/// </summary>
		private CallEnder _callEnder;
		/// <summary>
		/// The ts value of push-to-talk records. It is refreshed at each segment start and again
		/// when a file or device change splits a segment.
		/// </summary>
		private string _pttEventTimeStamp;
		/// <summary>
		/// Gid of this user's own session from the last SetState. It is read when a queued activity
		/// record is finally written.
		/// </summary>
		private string _mySessionGid;
		/// <summary>
		/// Device in use when the last segment was recorded. A difference from the current device
		/// produces device-toggle records.
		/// </summary>
		private AudioDeviceTarget _previousAudioDeviceType;
		/// <summary>
		/// Call record text built from _callRecordId and inserted into every record's notes.
		/// </summary>
		private string _callRecordString;
		/// <summary>
		/// Timestamp taken at connect and used as ts for the CallStart record.
		/// </summary>
		private string _connectTimeStamp;
		/// <summary>
		/// _myFirm feeds GetButtonUser. _myUname and _myUid identify this user's own entry in the
		/// user list when the Active to AllBusy record is built.
		/// </summary>
		private string _myFirm;
		private string _myUname;
		private int _myUid;
		private const string DEVICE_TOGGLE_REASON = "toggleDevice";
		private const string DEVICE_TOGGLE = "DeviceToggle";
		private const string WAVE_FILE_EXPIRED = "WaveFileExpired";
		private const string REC_FILE_ADDED = "recFileAdded";
		private const string NA = "NA";
		/// <summary>
		/// Set when a pending receive-hang wait is cut short, so the hang continuation skips its
		/// button-board update and leaves it to the newer state.
		/// </summary>
		private bool _ignoreUsbServiceInput;
		/// <summary>
		/// Receive-hang task started on UBusy to Active. It is null when no hang is pending.
		/// </summary>
		private Task _task;
		private readonly ITranscriptionService _transcriptionService;
		private readonly IDialogService _dialogService;
		private readonly IShoutDownStateService _shoutDownStateService;
		private readonly IRemoteControllerManager _remoteControllerManager;
		private readonly IStandardRemoteStatusUploader<ShoutDownState, ShoutDownViewModel> _remoteStatusUploader;
		private readonly Prism.Services.Dialogs.IDialogService _dialogServicePrism;
		/// <summary>
		/// Mic-on users and the formatted user list from the last SetState. The wave-file expiry
		/// handlers reuse them because they receive no socket object.
		/// </summary>
		private IEnumerable<string> _micOnUsers;
		private IEnumerable<string> _userList;
		private readonly IWarningToneService _warningToneService;
		/// <summary>
		/// Set by Invoke on gateway buttons. It stops the next SetState from restarting the ringer
		/// the user just silenced, and SetState then clears it.
		/// </summary>
		private bool _isMouseDownGwRingerCheck;
		private ShoutDownState _state;
		private readonly StateToStringConverter _stateToStringConverter = new StateToStringConverter();
		private const string AUTO_DISCONNECT_MIC = "AutoDisconnectMic";
		/// <summary>
		/// Signalled to end a receive-hang wait early, and reset before each new wait.
		/// </summary>
		private readonly ManualResetEvent _waitHandle = new ManualResetEvent(false);
		private PositionalAudio _positionalAudio;
		private AudioDeviceTarget _previousRecordingAudioDevice;
		/// <summary>
		/// While true, PositionalAudio changes update only the local button and make no server
		/// call. It is set during initialisation, settings application and the failure revert.
		/// </summary>
		private bool _applyingSettings;
		/// <summary>
		/// Gateway signal seen on the previous update, so the ring tone starts only on an off-to-on
		/// edge and stops only on an on-to-off edge.
		/// </summary>
		private bool _previousMediaUserSigOn;
		private const string C9_CLIENT = "c9client";
		private const string HDST_ON = "hnon";
		private const string GBLMUTE_ON = "globalHdstmute";
		/// <summary>
		/// True while the receive-hang timer delays the button-board update after a received shout
		/// ends.
		/// </summary>
		public bool RxActivityHanging { get; private set; }
		#endregion
		#region Public Properties
		/// <summary>
		/// Allows the shoutdown button to display the listen only options in the advanced settings menu and in the subscribers view
		/// </summary>
		public bool IsListenOnly { get; set; }
		#endregion
		#region Constructor
		public ShoutDownViewModel(
			ILogService logService,
			IEventAggregator eventAggregator,
			ICallHistoryService callHistoryService,
			IRefreshLoginService refreshLoginService,
			IActivityRecordStringService dbActivityRecordStringService,
			IGatewayService gatewayService,
			IAudioControl audioControl,
			IButtonBoardService buttonBoardService,
			IApplicationSettingsCacheService applicationSettingsCacheService,
			IUserPreferenceCacheService userPreferenceCacheService,
			ISoundPlayer soundPlayer,
			IAssemblyService assemblyService,
			IWarningToneService warningToneService,
			IAudioDeviceManager audioDeviceManager,
			IButtonStore buttonStore,
			IWaveFileExpirationManager waveFileExpirationManager,
			ITranscriptionService transcriptionService,
			IDialogService dialogService,
			IInvitationService invitationService,
			IDispatcherProvider dispatcherProvider,
			Prism.Services.Dialogs.IDialogService dialogServicePrism,
			DrameNix.Common.Concurrency.ITaskFactory taskFactory,
            IProtobufService protobufService,
			DrameNix.Common.Components.Notifications.INotificationService notificationService,
			IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
			ICloudHubService cloudHubService,
			DrameNix.Common.Concurrency.IConcurrentActionQueueFactory concurrentActionQueueFactory,
			IShoutDownStateService shoutDownStateService,
			IPaginationFloatManager paginationFloatManager,
			DrameNix.Common.RemoteControl.IRemoteControllerManager remoteControllerManager,
			DrameNix.Common.RemoteControl.IStandardRemoteStatusUploader<ShoutDownState,ShoutDownViewModel> remoteStatusUploader,
			IUIClickModeService uiClickModeService)
			: base(
				  logService, 
				  gatewayService, 
				  audioControl, 
				  buttonBoardService, 
				  applicationSettingsCacheService,
				  userPreferenceCacheService,
				  refreshLoginService,
				  assemblyService,
				  buttonStore,
				  waveFileExpirationManager,
				  audioDeviceManager,
				  invitationService,
				  dispatcherProvider,
				  taskFactory,
				  protobufService,
				  eventAggregator,
				  notificationService,
				  buttonBoardPreferenceCacheService,
				  cloudHubService,
				  paginationFloatManager,
				  uiClickModeService)
		{
			// The GlobalRelease subscription runs OnGlobalRelease on a background thread, so it
			// can overlap with dispatcher and queue work that touches _ptt.
			_eventAggregator = eventAggregator;
			_callHistoryService = callHistoryService;
			_refreshLoginService = refreshLoginService;
			_eventAggregator.GetEvent<DrameNix.Common.Events.GlobalRelease>().Subscribe(_ => OnGlobalRelease(), ThreadOption.BackgroundThread);
			_dbActivityRecordStringService = dbActivityRecordStringService;
			_transcriptionService = transcriptionService;
			_dialogService = dialogService;
			_dialogServicePrism = dialogServicePrism;
			_warningToneService = warningToneService;
			_soundPlayer = soundPlayer;
			AutoConnectCommand = new DelegateCommand(OnAutoConnect);
			SavePositionalAudio = new DelegateCommand(() => { UpdatePositionalAudio(PositionalAudio); });
			_remoteControllerManager = remoteControllerManager;
			_remoteStatusUploader = remoteStatusUploader;
			// State is set before PreviousState, because the State setter copies the old state
			// into PreviousState; the next line then forces PreviousState to Offline as well.
			State = ShoutDownState.Offline;
			PreviousState = ShoutDownState.Offline;
			ButtonAudioPositions = new ObservableCollection<PositionalAudio>
			{
				PositionalAudio.LeftSpeaker,
				PositionalAudio.CenterSpeaker,
				PositionalAudio.RightSpeaker
			};
			InvokeSignalCommand = new DelegateCommand(() => { InvokeSignal(_soundPlayer); });
			IsPositionalAudioEnabled = UserPreferenceCacheService.AudioSpkr.PositionalAudio;
			// Activity-record work from this button is serialised on this queue. Start is called
			// here, before any record can be enqueued.
			_concurrentActionPriorityQueue = concurrentActionQueueFactory.GetOrCreate();
			_concurrentActionPriorityQueue.Start();
			_shoutDownStateService = shoutDownStateService;
			// A non-null parameter carries a chosen device and means ConnectOnly on that device.
			// Null means toggle. A parameter that is not an AudioDeviceTarget becomes a null
			// device through the as cast.
			InvokeAction = parameter =>
			{
				Invoke(parameter != null ? CallConnections.CompositeInvokeMode.ConnectOnly : CallConnections.CompositeInvokeMode.ToggleToConnect, InvokeSource.Ui, parameter as AudioDeviceTarget?);
			};
			// UI release button: forces ReleaseOnly with no device preference.
			ReleaseCommand = new DelegateCommand(() =>
			{
				Invoke(CallConnections.CompositeInvokeMode.ReleaseOnly, InvokeSource.Ui, null);
			});
		}
		#endregion

		#region ICommands
		public ICommand InvokeSignalCommand { get; }
		#endregion

		public ObservableCollection<PositionalAudio> ButtonAudioPositions { get; set; }
		public bool IsPositionalAudioEnabled { get;}

		#region Public Properties
		public bool IsRinging
		{
			get {return this._isRinging;}
			set {this.SetProperty(ref _isRinging, value); }

		}
		/// <summary>
		/// A real change is mirrored into Button.SpeakerPosition. Outside a settings bracket it
		/// also starts UpdateSpeakerPosition, which is not awaited.
		/// </summary>
		public PositionalAudio PositionalAudio
		{
			get
			{
				return _positionalAudio;
			}
			set
			{
				var previousValue = _positionalAudio;
				var isChanged = SetProperty(ref _positionalAudio, value);
				if (isChanged)
				{
					Button.SpeakerPosition = (int)PositionalAudio;
					if (!_applyingSettings)
					{
						UpdateSpeakerPosition(previousValue);
					}
				}
			}
		}

		/// <summary>
		/// Logs a KPI line, then PUTs a one-button payload containing only Id and SpeakerPosition.
		/// If the response is not a success, the property is reverted inside an _applyingSettings
		/// bracket so the revert makes no second PUT. Example: Left to Right fails, so
		/// PositionalAudio and Button.SpeakerPosition return to Left.
		/// </summary>
		private async Task UpdateSpeakerPosition(PositionalAudio previousValue)
		{
			// Any value other than Center or Left is labelled "Right" in the KPI text.
			var speakerPositionName = PositionalAudio == PositionalAudio.CenterSpeaker ? "Center" : PositionalAudio == PositionalAudio.LeftSpeaker ? "Left" : "Right";
			_logService.Kpi($"Positional Audio {speakerPositionName} Speaker used");

			var buttonArr = new DrariRia.Dto.userButtonArr
			{
				Id = Button.Id,
				SpeakerPosition = (int)PositionalAudio,
			};

			var queryModifications = new Dictionary<string, string>()
			{
				{ "action", "user" },
				{ "cmd", "V3Button" }
			};

			var response = await ProtobufService.PutAsync<DrariRia.Dto.userButtonArrList>(queryModifications, buttonArr);
			LogSettingsResult(response);

			if (!response.IsSuccessStatusCode)
			{
				_applyingSettings = true;
				PositionalAudio = previousValue;
				_applyingSettings = false;
			}
		}

		/// <summary>
		/// The preference holds a single reference number, so only the button whose C9RefNum equals
		/// it reports true. Listen-only buttons always report false.
		/// </summary>
		public bool AutoConnect =>
			!string.IsNullOrEmpty(UserPreferenceCacheService.General.SpkrAutoConnectVc)
			&& UserPreferenceCacheService.General.SpkrAutoConnectVc.Equals(C9RefNum)
			&& IsListenOnly == false;

		public ICommand AutoConnectCommand { get; set; }
		public ICommand SavePositionalAudio { get; }

		public ShoutDownState PreviousState { get; set; }
		/// <summary>
		/// Only a real change does anything: it records PreviousState, updates CanAddIntoActivity,
		/// notifies call-well readiness and raises ConnectionState. A State change notification is
		/// raised separately by SetState and SetOffline.
		/// </summary>
		public ShoutDownState State
		{
			get
			{
				return _state;
			}
			set
			{
				if (!value.AreEqual(State))
				{
					PreviousState = State;
					CanAddIntoActivity = value.IsInActivities();
					TryUpdateIsReady(PreviousState, value);
					_state = value;
					RaisePropertyChanged(nameof(ConnectionState));
				}
			}
		}
		public override IConnectionState ConnectionState => State;
		/// <summary>
		/// Busy means any of the three talking states. WasBusy also returns false while
		/// PreviousState is still null.
		/// </summary>
		public override bool IsBusy => State.IsIBusy || State.IsAllBusy || State.IsUBusy;
		public override bool WasBusy => PreviousState != null && (PreviousState.IsIBusy || PreviousState.IsAllBusy || PreviousState.IsUBusy);

		#endregion
		#region Public Methods
		/// <summary>
		/// Settings are bracketed so that loading the stored speaker position does not PUT the same
		/// value back to the server.
		/// </summary>
		public override void InitializeUserInterface(DrameNix.Common.Components.Gateway.UserInfo userInfo, DrameNix.Common.Components.Gateway.ButtonArr buttonArr)
		{
			_applyingSettings = true;
			base.InitializeUserInterface(userInfo, buttonArr);
			PositionalAudio = (PositionalAudio)Button.SpeakerPosition;
			IsListenOnly = buttonArr.ListenOnly;
			_applyingSettings = false;
		}
		/// <summary>
		/// Listen-only buttons never subscribe with recording on load. GatewayInitialized is set
		/// even when subscription is skipped.
		/// </summary>
		public override void InitializeGateway(bool globalMute, bool privacy, bool enableAudiohistory, bool initGateway = true)
		{
			Volume = GetVolumeFromSettings();
			if (initGateway)
			{
				var recOnLoad = !IsListenOnly && InitiallyRecorded;
				GatewayService.SubscribeToChannel(Button, Volume, globalMute, privacy, enableAudiohistory, recOnLoad);
			}

			GatewayInitialized = true;
		}
		public override C9ButtonBoard.Contracts.ITraderButtonStateCache GenerateStateCache() => new C9ButtonBoard.Contracts.TraderButtonStateCache<ShoutDownState>(State, State, ButtonLabel, GetVolume(), this.AudioDeviceType, false, Priority, this);
		public override IConnectionState GetCurrentState() => State;
		public override IConnectionState GetPreviousState() => PreviousState;
		public override bool GetPrivacy() => false;

		/// <summary>
		/// The button is offered to the float list only when floating is allowed and the current
		/// state belongs in activities.
		/// </summary>
		public override void UpdateActivitiesOnFloat()
		{
			var allowFloat = AllowFloat && State.IsInActivities();
			CloudHubService.UpdateButton(this);
			PaginationFloatManager.SetItem(this, allowFloat);
		}

		/// <summary>
		/// Reports a busy-state change or a device change since the last call, then stores the
		/// current device. A second call with nothing new returns false.
		/// </summary>
		public override bool StateChangeAffectsRecording()
		{
			var ret = WasBusy != IsBusy || _previousRecordingAudioDevice != AudioDeviceType;
			_previousRecordingAudioDevice = AudioDeviceType;
			return ret;
		}
		public override bool GetIsReadyForCallWell() => State.IsCallWellReady();
		public override ICommand ReleaseCommand { get; }

		/// <summary>
		/// The cache item syncs itself with the given cloud hub before it is returned.
		/// </summary>
		public override DrameNix.Common.DialPadState.CloudHub.ICloudHubButtonCacheItem GenerateCloudHubCache(DrameNix.Common.DialPadState.CloudHub.ICloudHubService cloudHubService)
		{
			var item = new ShoutDownCloudHubButtonCache(this);
			item.Sync(cloudHubService);
			return item;
		}

		/// <summary>
		/// Stops a ring tone still playing for this reference number after base disposal.
		/// </summary>
		public override void Dispose()
		{
			base.Dispose();
			if (IsRinging)
			{
				IsRinging = false;
				_soundPlayer.StopNotification(C9RefNum);
			}
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// Notifies the button store only on the not-ready to ready edge. Leaving readiness sends
		/// nothing.
		/// </summary>
		private void TryUpdateIsReady(ShoutDownState oldState, ShoutDownState newState)
		{
			var oldIsReadyForCallWell = oldState.IsCallWellReady();
			var newIsReadyForCallWell = newState.IsCallWellReady();

			if (oldIsReadyForCallWell != newIsReadyForCallWell && newIsReadyForCallWell)
			{
				ButtonStore.NotifyCallWellReady(this);
			}
		}
		/// <summary>
		/// Changes the float item only when floating is allowed and activity membership actually
		/// flips. CanAddIntoActivity is refreshed either way.
		/// </summary>
		private void TryUpdateActivitiesList(ShoutDownState oldState, ShoutDownState newState)
		{
			var isOldInActivities = oldState.IsInActivities();
			var isNewInActivities = newState.IsInActivities();
			CanAddIntoActivity = newState.IsInActivities();
			if (AllowFloat && (isOldInActivities != isNewInActivities))
			{
				PaginationFloatManager.SetItem(this, isNewInActivities);
			} 
		}
		/// <summary>
		/// Listen-only buttons ignore this command. AutoConnect is raised even after "No" so bound
		/// controls re-read the unchanged value.
		/// </summary>
		private void OnAutoConnect()
		{
			if (!IsListenOnly)
			{
				var resMessage = AutoConnect ? "Do you wish to disable auto connect feature?" : "Do you wish to enable auto connect feature?";
				var result = _dialogService.ShowDialog("Auto Connect", resMessage, DrameNix.Common.Events.DialogType.YesNoConfirmation);
				if (result.HasValue && result.Value)
				{
					ToggleAutoConnect();
				}

				RaisePropertyChanged(nameof(AutoConnect));
			}
		}
		/// <summary>
		/// Writes this button's reference number, or an empty string, into the general preferences,
		/// then saves them. Example: enabling stores C9RefNum, the save succeeds, AutoConnect
		/// becomes true and the button connects. If the save fails, a notification is published,
		/// the old value is restored, and nothing is invoked.
		/// </summary>
		private void ToggleAutoConnect()
		{
			var oldValue = UserPreferenceCacheService.General.SpkrAutoConnectVc;

			UserPreferenceCacheService.General.SpkrAutoConnectVc = !AutoConnect ? C9RefNum : string.Empty;
			var json = UserPreferenceCacheService.General.ToJson();

			if (!UserPreferenceCacheService.PartialSave(
				json,
				UserPreferenceCacheService.General.GetReflectionPath(),
				DrameNix.Common.Components.UserPreferences.SaveTarget.All))
			{
				NotificationService.Publish(
					"Auto Connect failed to apply. Please try again.",
					NotificationLevel.Cancel);
				UserPreferenceCacheService.General.SpkrAutoConnectVc = oldValue;
				return;
			}

			RaisePropertyChanged(nameof(AutoConnect));
			Invoke(AutoConnect ? CallConnections.CompositeInvokeMode.ConnectOnly : CallConnections.CompositeInvokeMode.ReleaseOnly, InvokeSource.Ui, null);
		}
		/// <summary>
		/// After the state update, this user's own session is matched by user name and session id.
		/// If its channel is idle, the channel is reconnected on the selected device and the ring
		/// tone stops. Exceptions are logged and not rethrown.
		/// </summary>
		public override void SoUpdated(SocketObject socketObject)
		{
			try
			{
				SetState(socketObject);
				var userSession = socketObject.Sessions.FirstOrDefault(s => s.Unamef.Equals(UserInfo.UserName) && s.Id.Equals(UserInfo.SessionId));

				if (userSession is not null && userSession.Ch.Equals(CHANNEL_IDLE))
				{
					GatewayService.ShoutdownConnect(Button, false, AudioDeviceSelected.ToAudioDeviceTarget(AudioDeviceManager.IncomingCallDevice));
					_soundPlayer.StopNotification(C9RefNum);
				}
			}
			catch (Exception ex)
			{
				_logService.Error(ex);
			}
		}
		/// <summary>
		/// Derives the new state from a socket object, then fans the result out. The ringer and
		/// state change happen now. The button board, float, presence and toast updates go to the
		/// dispatcher. The activity records go to the queue, and a remote status update follows.
		/// </summary>
		private void SetState(SocketObject socketObject)
		{
			var nonGatewaySessions = socketObject.NonGatewaySessions().ToArray();
			var me = nonGatewaySessions.FirstOrDefault(x => x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase));
			// Without this user's session, matched case-insensitively by name among non-gateway
			// sessions, no field and no state is updated.
			if (me == null)
			{
				return;
			}

			_myFirm = me.Fname;
			var recordingFileName = socketObject.RecordingFileName();
			_mySessionGid = me.Gid;
			Signal = me.Sig != null && me.Sig.Equals(SIGNAL_ON);
			_myUname = me.Uname;
			_myUid = me.Uid;

			var isSharedGateway = socketObject.IsSharedGateway(me);
			var gatewaySession = socketObject.GatewaySession(me);

			// Someone is on the far end when another non-gateway user is present, the gateway is
			// shared, or a listen-only button sees a gateway session.
			var isEndUsersAvailable = nonGatewaySessions.Any(x => !x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase)) || isSharedGateway || (IsListenOnly && gatewaySession != null);
			
			var micOn = me.Mic.Equals(MIC_ON);
			var isAnyoneUMicOpen = nonGatewaySessions.Any(x => !x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase) && x.Mic.Equals(MIC_ON));
			// This list includes this user when the microphone is open. EndUsers below holds only
			// far-end mic-on users.
			_micOnUsers = nonGatewaySessions.Where(x => x.Mic.Equals(MIC_ON)).Select(x => x.Uname).ToArray();
			var micOnEndSessions = nonGatewaySessions.Where(x => !x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase) && x.Mic.Equals(MIC_ON)).ToList();
			// Entries look like "user(7)*": name, uid in parentheses, and a trailing star when the
			// microphone is open. Sessions of the Socket call type are left out.
			var userList = nonGatewaySessions.Where(s => s.CType != (int)CallType.Socket).Select(x => $"{x.Uname}({x.Uid})" + (x.Mic.Equals(MIC_ON) ? "*" : "")).ToList();
			_userList = userList;
			// Compares only the number of far-end mic-on sessions with the previous EndUsers
			// count; two lists of equal length count as unchanged.
			var isUsersChanged = micOnEndSessions.Count != EndUsers?.Count;
			EndUsers = new List<DrameNix.Common.Models.FarEndUserInformation>();
			foreach (var l in micOnEndSessions)
			{	
				EndUsers.Add(new DrameNix.Common.Models.FarEndUserInformation
				{
					Name = l.Uname,
					GroupId = int.TryParse(l.Gid, out int outvalue) ? outvalue : -1,
					FirmName = l.Fname,
				});
			}
			
			// Once a gateway session has been seen, the button stays a gateway button on later
			// updates.
			if (!IsGatewayButton)
			{
				IsGatewayButton = gatewaySession != null;
			}

			if (gatewaySession != null)
			{
				// Example: the signal goes off then on with no recent press, so the fast-cadence
				// tone starts. On then off stops it. A press through Invoke suppresses one start.
				var isRingingState = gatewaySession.Sig.Equals(SIGNAL_ON);
				if (!_previousMediaUserSigOn && isRingingState && !_isMouseDownGwRingerCheck)
				{
					_soundPlayer.PlayNotification(new SignalTone("", RingCadence.Fast, 100, C9RefNum));
				}
				else if (_previousMediaUserSigOn && !isRingingState)
				{
					_soundPlayer.StopNotification(C9RefNum);
				}

				IsRinging = isRingingState;
				_previousMediaUserSigOn = isRingingState;
				_isMouseDownGwRingerCheck = false;
			}
			else if (IsRinging)
			{
				IsRinging = false;
				_soundPlayer.StopNotification(C9RefNum);
			}

			// The state service computes the next state from the current one plus presence,
			// microphone and ringing inputs.
			var newState = _shoutDownStateService.GetState(State, isEndUsersAvailable, micOn, isAnyoneUMicOpen, IsRinging);

			// A push-to-talk button that goes offline is released, unless it is the auto-connect
			// button.
			if (newState.IsOffline && PushToTalk)
			{
				if (string.IsNullOrEmpty(UserPreferenceCacheService.General.SpkrAutoConnectVc) ||
					!UserPreferenceCacheService.General.SpkrAutoConnectVc.Equals(C9RefNum))
				{
					Invoke(CallConnections.CompositeInvokeMode.ReleaseOnly, InvokeSource.Ui, null);
				}
			}

			var oldState = State;
			State = newState;

			// Entering Offline from any other state also runs a momentary release through the
			// connection strategy, with the gateway service as the source.
			if (!oldState.IsOffline && newState.IsOffline)
			{
				ButtonStore.OnConnectionStrategyInvoke<CallConnections.ShoutDownConnection, ShoutDownConnectionResult>(new ShoutDownConnectionRequest(
					InvokeSource.GatewayService,
					this,
					CallConnections.CompositeInvokeMode.ReleaseOnly,
					null,
					AudioDeviceSelected,
					true));
			}

			// When leaving a busy state for active or offline, the signal is stopped
			if (oldState.IsActive == false && oldState.IsOffline == false)
			{
				if (State.IsActive || State.IsOffline)
				{
					StopSignal(_soundPlayer, true);
				}
			}

			// audio device fails to connect
			if (oldState.IsOffline || oldState.IsActive)
			{
				if (State.IsUBusy && !AudioDeviceManager.IsDeviceUsable(AudioDeviceType))
				{
					AudioDeviceManager.UpdateNotificationsDeviceFailed(AudioDeviceType, true);
				}
			}
			
			// UI-bound updates run on the dispatcher, using the old and new states captured at
			// this point.
			DispatcherProvider.Dispatcher.BeginInvoke(new Action(
			() =>
			{
				// When a received shout ends, the button-board update is held back for
				// RxActivityHangTimeSec. Example: 3 seconds gives a 3000 ms wait. The continuation
				// runs on the UI context.
				if (oldState.IsUBusy && newState.IsActive)
				{
					_ignoreUsbServiceInput = false;
					_waitHandle.Reset();

					RxActivityHanging = true;
					_task = Task.Factory.StartNew(() =>
					{
						return _waitHandle.WaitOne((int)ButtonBoardPreferenceCacheService.ButtonBoard.RxActivityHangTimeSec * 1000);
					}).ContinueWith((t) =>
					{
						SetButtonBoard(newState, oldState, _ignoreUsbServiceInput);
						_ignoreUsbServiceInput = false;
						RxActivityHanging = false;
						CloudHubService.UpdateButton(this);
						TryUpdateActivitiesList(oldState, newState);
						DeviceInUse = !newState.IsOffline && !newState.IsActive;
						RaisePropertyChanged(nameof(State));
						_task = null;
					}, TaskScheduler.FromCurrentSynchronizationContext());
				}
				else
				{
					// Free current hanging task to let this button update button board
					var task = _task;
					if (task != null)
					{
						// Setting the flag before signalling makes the hanging continuation skip
						// its stale button-board write. This path's continuation then writes the
						// newer state.
						_ignoreUsbServiceInput = true;
						_waitHandle.Set();
						task.ContinueWith((_) =>
						{
							SetButtonBoard(newState, oldState);
							CloudHubService.UpdateButton(this);
							TryUpdateActivitiesList(oldState, newState);
							DeviceInUse = !newState.IsOffline && !newState.IsActive;
							RaisePropertyChanged(nameof(State));
						}, TaskScheduler.FromCurrentSynchronizationContext());
					}
					else
					{
						SetButtonBoard(newState, oldState);
						CloudHubService.UpdateButton(this);
						TryUpdateActivitiesList(oldState, newState);
						DeviceInUse = !newState.IsOffline && !newState.IsActive;
						RaisePropertyChanged(nameof(State));
					}
				}

				SetPresence(socketObject, newState);
				UpdateToastNotification(oldState, newState);
			}));
			// Names of far-end users with open microphones, shared by the history update and the
			// transcription request.
			var endUsers = EndUsers.Select(x => x.Name).ToList();
			
			_callHistoryService.UpdateShoutDownHistory(
				C9RefNum,
				CallHistoryLabel,
				oldState,
				newState,
				GetCurrentSubscribers(socketObject),
				endUsers);

			// A transcription request is created or updated only while busy and only when the
			// socket object names a recording file.
			if(newState.IsAllBusy || newState.IsIBusy || newState.IsUBusy)
			{
				if(!string.IsNullOrEmpty(recordingFileName))
				{
					_transcriptionService
						.CreateOrUpdateLocalTranscriptionRequest(
							ButtonLabel, 
							Path.GetFileNameWithoutExtension(recordingFileName), 
							endUsers,
							CallType
						);
				}
			}

			// dig into state/state.previousstate, etc. and calculate if the push-to-talk activity needs to be written out. queued for background processing
			var cOldState = oldState;
			var cNewState = newState;
			var cUMicUsers = _micOnUsers;
			var lastReceivedRecordingFile = LastReceivedSo.RecordingFileName();
			var audioDeviceType = AudioDeviceType;
			_concurrentActionPriorityQueue
				.Enqueue(
				() =>
				{
					// Staying in UBusy with a recording file that is newly present is written as a
					// file-added event.
					if (newState.Equals(oldState) && oldState.IsUBusy && string.IsNullOrEmpty(lastReceivedRecordingFile) && !string.IsNullOrEmpty(recordingFileName))
					{
						GenerateActivityRecord(cOldState, cNewState, cUMicUsers, userList, audioDeviceType, socketObject.DeviceFailureFlag, socketObject.IsRecordingMultiChannel(), recordingFileName, isUsersChanged, false, true);
					}
					else if (newState.Equals(oldState) && oldState.IsUBusy && !string.IsNullOrEmpty(lastReceivedRecordingFile) && string.IsNullOrEmpty(recordingFileName))
					{
						GenerateActivityRecord(cOldState, cNewState, cUMicUsers, userList, audioDeviceType, socketObject.DeviceFailureFlag, socketObject.IsRecordingMultiChannel(), recordingFileName, isUsersChanged, false, false, true);
					}
					else
					{
						GenerateActivityRecord(cOldState, cNewState, cUMicUsers, userList, audioDeviceType, socketObject.DeviceFailureFlag, socketObject.IsRecordingMultiChannel(), recordingFileName, isUsersChanged);
					}
				});

			// Send status update
			if (!IsGatewayButton)
			{
				_remoteStatusUploader.SendStatusUpdate(_remoteControllerManager, this, oldState, newState, socketObject);
			}
		}

		/// <summary>
		/// Opens the shared AdvancedSettings dialog with listen-only or two-way settings built for
		/// this button.
		/// </summary>
		public override void ShowAdvancedSettings()
		{
			DialogParameters navParameters = null;
			if (IsListenOnly)
			{
				navParameters = ShowListenOnlySettings();
			} 
			else
			{
				navParameters = ShowBiDirectionSettings();
			}

			if (navParameters != null)
			{
				_dialogServicePrism.ShowDialog(
					name: "AdvancedSettings",
					parameters: navParameters,
					callback: null);
			}
		}
		private DialogParameters ShowBiDirectionSettings()
		{
			var settings = new AdvancedSettings.ShoutSettings(this, CloudHubService, _dialogService, _logService);
			var navParameters = new DialogParameters
			{
				{ "settings", settings }
			};
			_logService.Kpi("ShoutDown Advanced Settings used");
			return navParameters;
		}
		private DialogParameters ShowListenOnlySettings()
		{
			var settings = new AdvancedSettings.ShoutListenOnlySettings(this);
			var navParameters = new DialogParameters
			{
				{ "settings", settings }
			};
			_logService.Kpi("ShoutDown Listen Only Advanced Settings used");
			return navParameters;
		}

		/// <summary>
		/// Applies the settings for the button's mode, then pushes the result to the cloud hub.
		/// </summary>
		public override void ApplySettings(AdvancedSettings.Settings settings)
		{
			if (IsListenOnly)
			{
				ApplyListenOnlySettings(settings);
			} else
			{
				ApplyBiDirectionSettings(settings);
			}
			CloudHubService.UpdateButton(this);
		}

		/// <summary>
		/// Settings of the other mode's type are ignored. Speaker position and device are not
		/// touched for listen-only buttons.
		/// </summary>
		private void ApplyListenOnlySettings(AdvancedSettings.Settings settings)
		{
			if (!(settings is AdvancedSettings.ShoutListenOnlySettings listenOnlySettings))
			{
				return;
			}

			_applyingSettings = true;

			if (listenOnlySettings.Label != ButtonLabel)
			{
				ButtonLabel = listenOnlySettings.Label;
				Button.ButtonLabel = ButtonLabel;
				ButtonLabelChanged();
			}
			AllowFloat = listenOnlySettings.Float;
			Priority = listenOnlySettings.Priority;
			AllowPopupNotification = listenOnlySettings.PopUp;

			_applyingSettings = false;
		}
		/// <summary>
		/// Assigning PositionalAudio inside this bracket updates Button.SpeakerPosition but makes
		/// no server call.
		/// </summary>
		private void ApplyBiDirectionSettings(AdvancedSettings.Settings settings)
		{
			if(!(settings is AdvancedSettings.ShoutSettings shoutSettings))
			{
				return;
			}

			_applyingSettings = true;

			if (shoutSettings.Label != ButtonLabel)
			{
				ButtonLabel = shoutSettings.Label;
				Button.ButtonLabel = ButtonLabel;
				ButtonLabelChanged();
			}
			PositionalAudio = shoutSettings.PositionalAudio;
			AllowFloat = shoutSettings.Float;
			AllowPopupNotification = shoutSettings.PopUp;
			Priority = shoutSettings.Priority;
			IsLatching = shoutSettings.IsLatching;

			// A device change reconnects on the new device first, then stores the selection.
			if (AudioDeviceSelected != shoutSettings.AudioDeviceSelected)
			{
				GatewayService.ShoutdownConnect(Button, false, shoutSettings.AudioDeviceSelected.ToAudioDeviceTarget(AudioDeviceManager.IncomingCallDevice));
				AudioDeviceSelected = shoutSettings.AudioDeviceSelected;
			}

			// ToggleAutoConnect can itself connect or release this button.
			if (AutoConnect != shoutSettings.AutoConnect)
			{
				ToggleAutoConnect();
			}

			_applyingSettings = false;
		}


		/// <summary>
		/// A cancelled receive hang passes true and writes nothing to the button board.
		/// </summary>
		private void SetButtonBoard(ShoutDownState newState, ShoutDownState oldState, bool ignoreUsbServiceInput = false)
		{
			if (ignoreUsbServiceInput)
			{
				return;
			}
			ButtonBoardService.UpdateButton(C9RefNum, newState, oldState, ButtonLabel, Volume, AudioDeviceType, Priority, false, false);
		}
		/// <summary>
		/// Every update that lands in UBusy from a state other than AllBusy publishes an
		/// incoming-call toast. Leaving UBusy closes it.
		/// </summary>
		private void UpdateToastNotification(ShoutDownState oldState, ShoutDownState newState)
		{
			if (newState.IsUBusy && (!oldState.IsAllBusy))
			{
				_eventAggregator.GetEvent<DrameNix.Common.Events.IncomingCall>().Publish(new DrameNix.Common.Events.IncomingCallInfo(CallType.ShoutDown, C9RefNum, ButtonLabel, ButtonContentString, AllowPopupNotification));
			}
			else if (newState.IsUBusy == false && oldState.IsUBusy)
			{
				_eventAggregator.GetEvent<DrameNix.Common.Events.IncomingCallCloseToast>().Publish(new DrameNix.Common.Events.IncomingCallCloseToastInfo(C9RefNum));
			}
		}
		/// <summary>
		/// Rebuilds Participants from non-gateway sessions other than this user's own session,
		/// matched here by session id. On a shared line the two shared discussion-room call types
		/// are excluded. It then updates the warning tone, global mute and button text.
		/// </summary>
		private void SetPresence(SocketObject socketObject, ShoutDownState newState)
		{
			Participants.Clear();
			var nonGatewaySessions = socketObject.NonGatewaySessions().ToArray();

			var me = nonGatewaySessions.FirstOrDefault(x => x.Id.Equals(UserInfo.SessionId));
			IEnumerable<MineTra.Contracts.Gateway.Models.Session> sessions = socketObject.IsSharedC9(me)
				? nonGatewaySessions.Where(x => !x.CType.Equals((int)CallType.SharedH1DiscussionRoom) && !x.CType.Equals((int)CallType.SharedH2DiscussionRoom))
				: nonGatewaySessions;

			Participants.AddRange(sessions.Where(x => !x.Id.Equals(UserInfo.SessionId)));

			IsWarningToneActivated = !IsListenOnly && _warningToneService.UpdateSession(C9RefNum, State.IsIBusy || State.IsUBusy || State.IsAllBusy, Volume > 0, AudioDeviceType, Participants.ToList(), InitiallyRecorded);

			// Global mute shows only in AllBusy on a push-to-talk button. It requires a same-firm
			// participant with global mute and a headset on.
			if (newState.IsAllBusy && PushToTalk)
			{
				IsGlobalMuteActivated = me != null && Participants.Any(x => x.Fname != null && x.Fname.Equals(me.Fname) && x.Gblmute != null && x.Gblmute.Equals(GBLMUTE_ON) && x.Hdst != null && x.Hdst.Equals(HDST_ON));
			}
			else
			{
				IsGlobalMuteActivated = false;
			}

			if (newState.IsOffline)
			{
				ButtonContentString = string.Empty;
			}

			var sessionsExceptMe = new List<MineTra.Contracts.Gateway.Models.Session>();

			sessionsExceptMe = sessions.Where(x => !x.Id.Equals(UserInfo.SessionId)).ToList();
			if (newState.IsActive)
			{
				// Example: two others gives "A, B"; three gives "3 Subscribers". UBusy and AllBusy
				// count only open microphones.
				ButtonContentString = sessionsExceptMe.Count() <= 2 ? $"{string.Join(", ", sessionsExceptMe.Take(2).Select(GetName))}" : $"{sessionsExceptMe.Count()} Subscribers";
			}
			else if (newState.IsUBusy)
			{
				var micOnSessions = sessionsExceptMe.Where(x => x.Mic.Equals(MIC_ON)).ToArray();
				ButtonContentString = micOnSessions.Count() <= 2 ? $"{string.Join(", ", micOnSessions.Take(2).Select(GetName))}" : $"{micOnSessions.Count()} Subscribers";
			}
			else if (newState.IsIBusy)
			{
				// Example: one other gives "Shout Out to 1 person".
				var personPlurality = sessionsExceptMe.Count() > 1 ? "people" : "person";
				ButtonContentString = $"Shout Out to {sessionsExceptMe.Count()} {personPlurality}";
			}
			else if (newState.IsAllBusy)
			{
				var micOnSessions = sessions.Where(x => !x.Id.Equals(UserInfo.SessionId) && x.Mic.Equals(MIC_ON)).ToList();
				// In AllBusy with no far-end microphone open, the previous text is kept.
				if (micOnSessions.Any())
				{
					ButtonContentString = micOnSessions.Count() <= 2 ? $"{string.Join(", ", micOnSessions.Take(2).Select(GetName))}" : $"{micOnSessions.Count()} Subscribers";
				}
			}
		}
		/// <summary>
		/// Writes the activity records for a transition between the old and the new shout down state.
		/// </summary>
		internal void GenerateActivityRecord(ShoutDownState oldState, ShoutDownState newState, IEnumerable<string> uMicUsers, IEnumerable<string> userList, AudioDeviceTarget deviceType, DeviceFailureFlag deviceFailureFlag, bool isMultiChannelRecording, string fileName = "", bool isUsersChanged = false, bool isRecFileChg = false, bool isRecFileAdded = false, bool isRecFileRemoved = false)
		{
			// Branches first on the old state and then on the new one. Each branch updates the
			// segment fields before it writes records, and every record is queued through
			// AddActivityRecordToDb.
			var uMic = string.Join(";", uMicUsers);
			var users = string.Join(";", userList);

			// Leaving Offline starts a call with a fresh id and a CallStart record. Going straight
			// to UBusy also opens a segment with event 2 and "Answered".
			if (oldState.IsOffline)
			{
				if (newState.IsActive || newState.IsUBusy)
				{
					_connectTimeStamp = _refreshLoginService.GenerateTimeStampString();
					_callRecordId = _dbActivityRecordStringService.GetGuid().ToString("N");
					AddActivityRecordToDb(CALL_START, NA, uMic, users, deviceType, deviceFailureFlag);
					if (newState.IsUBusy)
					{
						_ptt = 2;
						_pttEventTimeStamp = _refreshLoginService.GenerateTimeStampString();
						GatewayService.SetUiCallId(Button.C9RefNum, _callRecordId, _pttEventTimeStamp);
						_previousAudioDeviceType = deviceType;

						AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording, (AudioDeviceTarget)(-1), "", USTART);
					}
				}
			}
			else if (oldState.IsActive)
			{
				if (newState.IsIBusy)       // A->I
				{
					// Each push-to-talk start from Active gets a new call id and timestamp, which
					// are also sent to the gateway with SetUiCallId.
					_ptt = 1;
					_previousAudioDeviceType = deviceType;

					_pttEventTimeStamp = _refreshLoginService.GenerateTimeStampString();
					_callRecordId = _dbActivityRecordStringService.GetGuid().ToString("N");
					GatewayService.SetUiCallId(Button.C9RefNum, _callRecordId, _pttEventTimeStamp);
					_callRecordString = GenerateCallRecordString(_callRecordId);

					AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording, (AudioDeviceTarget)(-1), "", ISTART);
				}
				else if (newState.IsUBusy)   // A->U
				{
					_ptt = 2;
					_previousAudioDeviceType = deviceType;

					_pttEventTimeStamp = _refreshLoginService.GenerateTimeStampString();
					_callRecordId = _dbActivityRecordStringService.GetGuid().ToString("N");
					GatewayService.SetUiCallId(Button.C9RefNum, _callRecordId, _pttEventTimeStamp);
					_callRecordString = GenerateCallRecordString(_callRecordId);

					AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording, (AudioDeviceTarget)(-1), "", USTART);
				}
				else if (newState.IsAllBusy)
				{
					_ptt = 1;
					_previousAudioDeviceType = deviceType;

					_pttEventTimeStamp = _refreshLoginService.GenerateTimeStampString();
					_callRecordId = _dbActivityRecordStringService.GetGuid().ToString("N");
					GatewayService.SetUiCallId(Button.C9RefNum, _callRecordId, _pttEventTimeStamp);
					_callRecordString = GenerateCallRecordString(_callRecordId);

					// Example: userList ["me(5)*", "other(9)*"] with _myUname "me" and _myUid 5
					// gives "me(5)*;other(9)". The own entry keeps its star and the others lose
					// theirs. The initiated record is followed by an event 3 record.
					var myUname = _myUname;
					var endUsers = "";
					foreach(var user in userList)
					{
						var userValue = user;
						if (user.StartsWith($"{_myUname}({_myUid})") == false && user.EndsWith("*"))
						{
							userValue = user.Remove(user.Length - 1, 1);
						}

						if (string.IsNullOrEmpty(endUsers))
						{
							endUsers = userValue;
						}
						else
						{
							endUsers = endUsers + ";" + userValue;
						}
					}

					AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), myUname, endUsers, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording, (AudioDeviceTarget)(-1), "", ISTART);

					_ptt = 3;
					AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag);
				}
				else if (newState.IsOffline)
				{
					// Active to Offline writes CallStop with the auto-disconnect reason.
					AddActivityRecordToDb(CALL_STOP, AUTO_DISCONNECT_MIC, uMic, users, deviceType, deviceFailureFlag);
				}
			}
			else if (oldState.IsIBusy)
			{
				if (newState.IsActive)      // I->A
				{
					_ptt = 0;
					// A far-end ending gives AutoRelease. Anything else, including Unknown, gives
					// UserRelease.
					var reason = _callEnder == CallEnder.FarEnd ? USTOP : ISTOP;
					_callEnder = CallEnder.Unknown;
					AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, "", false, (AudioDeviceTarget)(-1), "", "", reason);
				}
				else if (newState.IsIBusy)  // I->I 
				{
					// IBusy to IBusy can write up to three records: a user-count change, a file
					// change and a device toggle.
					if (isUsersChanged)
					{
						AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag);
					}
					if (isRecFileChg)
					{
						AddActivityRecordToDb(WAVE_FILE_EXPIRED, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording);
					}

					if (_previousAudioDeviceType != deviceType)
					{
						AddActivityRecordToDb(DEVICE_TOGGLE, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording, _previousAudioDeviceType);
						_previousAudioDeviceType = deviceType;
					} 
				}
				else if (newState.IsAllBusy)     // I->B
				{
					_ptt = 3;
					AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording);
				}
				else if (newState.IsOffline)    // I ->O this is for user hang up    
				{
					_ptt = 0;
					var reason = _callEnder == CallEnder.FarEnd ? USTOP : ISTOP;
					_callEnder = CallEnder.Unknown;
					AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, "", false, (AudioDeviceTarget)(-1), "", "", reason);
				}
			}
			else if (oldState.IsUBusy)
			{
				if (newState.IsActive)     // U->A
				{
					// A segment already closed, for example by a file-removed event or a global
					// release, is not closed twice.
					if (_ptt != 0)
					{
						_ptt = 0;
						// In this branch only a user-ended call gives UserRelease. Far end and
						// Unknown give AutoRelease.
						var reason = _callEnder == CallEnder.User ? ISTOP : USTOP;
						_callEnder = CallEnder.Unknown;
						AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, "", false, (AudioDeviceTarget)(-1), "", "", reason);
					}
				}
				else if (newState.IsAllBusy)     // U->B
				{
					if (_previousAudioDeviceType != deviceType)
					{
						// The old device's segment is closed with event 0 under the old device. A
						// new event 3 segment follows with a fresh timestamp but the same call id.
						AddActivityRecordToDb(PUSH_TO_TALK, "0", uMic, users, _previousAudioDeviceType, deviceFailureFlag, "", false, (AudioDeviceTarget)(-1), DEVICE_TOGGLE_REASON, "", DEVICE_TOGGLE_REASON);
						_previousAudioDeviceType = deviceType;
						_ptt = 3;
						_pttEventTimeStamp = _refreshLoginService.GenerateTimeStampString();
						GatewayService.SetUiCallId(Button.C9RefNum, _callRecordId, _pttEventTimeStamp);
						AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording, (AudioDeviceTarget)(-1), DEVICE_TOGGLE_REASON, DEVICE_TOGGLE_REASON);
					}
					else
					{
						_ptt = 3;
						AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording);
					}
				}
				else if (newState.IsUBusy)   // U->U
				{
					// UBusy to UBusy: the file flags are checked in order changed, added, removed,
					// so at most one file event is written per update.
					_ptt = 2;
					if (isUsersChanged)
					{
						AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording);
					}
					if (isRecFileChg)
					{
						AddActivityRecordToDb(WAVE_FILE_EXPIRED, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording);
					}
					else if (isRecFileAdded)
					{
						AddActivityRecordToDb(REC_FILE_ADDED, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording);
					}
					else if (isRecFileRemoved)
					{
						_ptt = 0;
						var reason = _callEnder == CallEnder.User ? ISTOP : USTOP;
						_callEnder = CallEnder.Unknown;
						AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, "", false, (AudioDeviceTarget)(-1), "", "", reason);
					}
				}
				else if (newState.IsOffline)    // U->O this is for user hang up
				{
					_ptt = 0;
					AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, "", false, (AudioDeviceTarget)(-1), "", "", USTOP);
				}
			}
			else if (oldState.IsAllBusy)
			{
				if (newState.IsIBusy)     // B->I
				{
					_ptt = 1;

					// The state sequence implies who spoke last, and the stop-reason choice later
					// reads this.
					_callEnder = CallEnder.FarEnd; //far end user rejected or ended the call

					AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording);
				}
				else if (newState.IsUBusy)      // B->U
				{
					if (_previousAudioDeviceType != deviceType)
					{
						// Same split as UBusy to AllBusy: close on the old device, reopen as event
						// 2 with the same call id.
						AddActivityRecordToDb(PUSH_TO_TALK, "0", uMic, users, _previousAudioDeviceType, deviceFailureFlag, "", false, (AudioDeviceTarget)(-1), DEVICE_TOGGLE_REASON, "", DEVICE_TOGGLE_REASON);
						_previousAudioDeviceType = deviceType;

						_callEnder = CallEnder.User; //user rejected or ended the call

						_ptt = 2;
						_pttEventTimeStamp = _refreshLoginService.GenerateTimeStampString();
						GatewayService.SetUiCallId(Button.C9RefNum, _callRecordId, _pttEventTimeStamp);
						AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording, (AudioDeviceTarget)(-1), DEVICE_TOGGLE_REASON, DEVICE_TOGGLE_REASON);
					}
					else
					{
						_ptt = 2;
						_callEnder = CallEnder.User; //user rejected or ended the call
						AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording);
					}
				}
				else if (newState.IsAllBusy)     // B->B
				{
					// AllBusy to AllBusy mirrors IBusy to IBusy: user-count change, file change
					// and device toggle.
					if (isUsersChanged)
					{
						AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording);
					}
					if (isRecFileChg)
					{
						AddActivityRecordToDb(WAVE_FILE_EXPIRED, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording);
					}

					if (_previousAudioDeviceType != deviceType)
					{
						AddActivityRecordToDb(DEVICE_TOGGLE, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording, _previousAudioDeviceType);
						_previousAudioDeviceType = deviceType;
					}
				}
				else if (newState.IsOffline)     // B->O, this is for user hang up
				{
					_ptt = 0;
					AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, "", false, (AudioDeviceTarget)(-1), "", "", USTOP);
				}
			}

			// a recording file change that was not captured by the transitions above gets its own ptt record
			if (!string.IsNullOrEmpty(fileName) && !string.Equals(fileName, _lastCapturedRecordingFile))
			{
				var deviceChange = _previousAudioDeviceType != deviceType;
				var rotateRecording = IsRecordingFileRotated(_lastCapturedRecordingFile, fileName);

				_logService.Warn(
					"Missing Recording File Change AR Detected - adding ptt AR - details: " +
					$"deviceChange={deviceChange}, rotateRecording={rotateRecording}, lastCapturedRecFile={_lastCapturedRecordingFile}, " +
					$"current={fileName}, oldDev={_previousAudioDeviceType}, currentDev={deviceType}");

				
				_pttEventTimeStamp = _refreshLoginService.GenerateTimeStampString();

				// we do not update the call record id if device changed or file is rotating
				if (!deviceChange && !rotateRecording)
				{
					_callRecordId = _dbActivityRecordStringService.GetGuid().ToString("N");
				}

				GatewayService.SetUiCallId(Button.C9RefNum, _callRecordId, _pttEventTimeStamp);
				if(!deviceChange && !rotateRecording)
				{
					_callRecordString = GenerateCallRecordString(_callRecordId);
				}

				AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), uMic, users, deviceType, deviceFailureFlag, fileName, isMultiChannelRecording);
			}
		}

		/// <summary>
		/// Treats two files as a rotation when the text before the last '-' matches and the single
		/// digit right after it is larger in the current name. Example: "rec-1" then "rec-2" gives
		/// true. An empty name, a missing dash or a non-digit gives false.
		/// </summary>
		private bool IsRecordingFileRotated(string lastRecFile, string currentRecFile)
		{
			if (string.IsNullOrEmpty(lastRecFile) || string.IsNullOrEmpty(currentRecFile))
			{
				return false;
			}

			var lastUnderscIndex = lastRecFile.LastIndexOf('-');
			var currentUnderscIndex = currentRecFile.LastIndexOf('-');

			if(lastUnderscIndex > -1 &&
				currentUnderscIndex > -1 &&
				lastRecFile.Length > lastUnderscIndex + 1 && 
				currentRecFile.Length > currentUnderscIndex + 1 &&
				string.Equals(lastRecFile.Substring(0, lastUnderscIndex), currentRecFile.Substring(0, currentUnderscIndex)))
			{
				if(int.TryParse(lastRecFile[lastUnderscIndex + 1].ToString(), out var lastFileDigit))
				{
					if(int.TryParse(currentRecFile[currentUnderscIndex + 1].ToString(), out var currentFileDigit))
					{
						return lastFileDigit < currentFileDigit;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Runs for expired master recordings on this button's device while busy. Channelized
		/// recordings are left to ChannelizedWaveFileExpired. It writes a file-change record for
		/// the unchanged state directly, and the record itself is still queued.
		/// </summary>
		public override void OnWaveFileExpired(object sender, MineTra.Contracts.WaveFileExpiredArgs args)
		{
			// this verifies that the file is a master recording
			if (!args.FileName.StartsWith(SPEAKER_BUTTON, StringComparison.OrdinalIgnoreCase))
			{
				return;
			}

			if (AudioDeviceType != args.AudioDeviceTarget || !IsBusy)
			{
				return;
			}
			// if this recording is channelized, it does not hold the definitive activity record stuff
			if (LastReceivedSo.IsRecordingChannelized())
			{
				return;
			}

			_transcriptionService
				.CreateOrUpdateLocalTranscriptionRequest(
					ButtonLabel,
					Path.GetFileNameWithoutExtension(args.FileName), EndUsers.Select(x => x.Name).ToList(),
					CallType);

			GenerateActivityRecord(State, State, _micOnUsers, _userList, args.AudioDeviceTarget, LastReceivedSo.DeviceFailureFlag, true, args.FileName, false, true);
		}

		/// <summary>
		/// Channelized counterpart: no file-prefix or channelized check, and the record is marked
		/// as not multi-channel.
		/// </summary>
		public void ChannelizedWaveFileExpired(MineTra.Contracts.AudioDeviceTarget device, string filename)
		{
			if (AudioDeviceType != device || !IsBusy)
			{
				return;
			}

			_transcriptionService
				.CreateOrUpdateLocalTranscriptionRequest(
					ButtonLabel,
					Path.GetFileNameWithoutExtension(filename), EndUsers.Select(x => x.Name).ToList(),
					CallType);

			GenerateActivityRecord(State, State, _micOnUsers, _userList, device, LastReceivedSo.DeviceFailureFlag, false, filename, false, true);
		}

		/// <summary>
		/// Reached from the GlobalRelease event and from log-off. An open segment is closed with
		/// event 0, UserRelease, empty user lists and the last recorded device.
		/// </summary>
		private void OnGlobalRelease()
		{
			if (_ptt > 0)
			{
				_ptt = 0;
				AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), "", "", _previousAudioDeviceType, MineTra.Contracts.Gateway.Models.DeviceFailureFlag.None, "", false, (AudioDeviceTarget)(-1), "", "", ISTOP);
			}
		}

		private void AddActivityRecordToDb(
			string crType,
			string crEvent,
			string micOnUsers,
			string users,
			AudioDeviceTarget device,
			DeviceFailureFlag deviceFailureFlag,
			string fileName = "",
			bool isMultiChannelRecording = false,
			AudioDeviceTarget previousDevice = (AudioDeviceTarget)(-1),
			string reason = "",
			string startAction = "",
			string stopAction = "")
		{
			string notes;
			// Notes are comma-separated key=value pairs. When Opus VAD is on, "ext=opus," follows
			// the file entry.
			var vad = UserPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
			var socketMultiChannelFormat = isMultiChannelRecording ? "multiChannelRecording=true," : string.Empty;
			// Example: a failure flag matching the record's device gives
			// "audioDeviceFailure=true,"; any other case gives "audioDeviceFailure=false,".
			var failureFormat = $"audioDeviceFailure={(deviceFailureFlag.MatchesDevice(device) ? REMOTE_ON : "false")},";
			switch (crType)
			{
				case CALL_START:
					// CallStart rebuilds the call record string from the id the caller just set
					// and reports it to the gateway with the connect timestamp.
					_callRecordString = GenerateCallRecordString(_callRecordId);
					GatewayService.SetUiCallId(C9RefNum, _callRecordId, _connectTimeStamp);
					notes = $"cr={CR_START},crEvent={crEvent},{_callRecordString},{failureFormat}ts={_connectTimeStamp},tsnow={_refreshLoginService.LocalTimeEpochMs}" + fileName.ToFailedDeviceInfo() + $",tsserver={_refreshLoginService.ServerTimeEpochMs}" + $",tsrtt={_refreshLoginService.ServerRoundtripMs}";
					AddToActivityRecord(notes);
					break;
				case PUSH_TO_TALK:
					var fileFormat = string.IsNullOrEmpty(fileName) ? "" : "file=" + fileName + "," + vad;
					notes = $"cr={PUSH_TO_TALK},crEvent={crEvent},crActive={micOnUsers},users={users}," +
					  (string.IsNullOrEmpty(reason) ? "" : $"crReason={reason},") +
					  (string.IsNullOrEmpty(startAction) ? "" : $"startAction={startAction},") +
					  (string.IsNullOrEmpty(stopAction) ? "" : $"stopReason={stopAction},") +
					  $"iface={device.ToiFace()}," + fileFormat + socketMultiChannelFormat + _callRecordString + "," + failureFormat + $"ts={_pttEventTimeStamp},tsnow={_refreshLoginService.LocalTimeEpochMs}" + fileName.ToFailedDeviceInfo() + $",tsserver={_refreshLoginService.ServerTimeEpochMs}" + $",tsrtt={_refreshLoginService.ServerRoundtripMs}";

					AddToActivityRecord(notes);
					// Only a push-to-talk record with a file moves _lastCapturedRecordingFile.
					if (!string.IsNullOrEmpty(fileName))
					{
						_lastCapturedRecordingFile = fileName;
					}

					break;
				case WAVE_FILE_EXPIRED:
					// A file change writes two records: the first closes the old file with event 0
					// under the old timestamp, the second opens the new file under a fresh
					// timestamp.
					notes = $"cr={PUSH_TO_TALK},crEvent=0,crReason=recFileChg," + _callRecordString + $",iface={device.ToiFace()}," + failureFormat + $"ts={_pttEventTimeStamp},tsnow={_refreshLoginService.LocalTimeEpochMs}" + fileName.ToFailedDeviceInfo() + $",tsserver={_refreshLoginService.ServerTimeEpochMs},tsrtt={_refreshLoginService.ServerRoundtripMs}";
					AddToActivityRecord(notes);

					_pttEventTimeStamp = _refreshLoginService.GenerateTimeStampString();
					notes = $"cr={PUSH_TO_TALK},crEvent={crEvent},crActive={micOnUsers},users={users},crReason=recFileChg,file={fileName}," + vad + socketMultiChannelFormat +
						$"iface={device.ToiFace()}," + _callRecordString + "," + failureFormat + $"ts={_pttEventTimeStamp},tsnow={_refreshLoginService.LocalTimeEpochMs}" + fileName.ToFailedDeviceInfo() + $",tsserver={_refreshLoginService.ServerTimeEpochMs}" + $",tsrtt={_refreshLoginService.ServerRoundtripMs}";
					AddToActivityRecord(notes);
					_lastCapturedRecordingFile = fileName;
					break;
					case REC_FILE_ADDED:
					notes = $"cr={PUSH_TO_TALK},crEvent={crEvent},crActive={micOnUsers},users={users},crReason=recFileAdded,file={fileName}," + vad + socketMultiChannelFormat +
						$"iface={device.ToiFace()}," + _callRecordString + "," + failureFormat + $"ts={_pttEventTimeStamp},tsnow={_refreshLoginService.LocalTimeEpochMs}" + fileName.ToFailedDeviceInfo() + $",tsserver={_refreshLoginService.ServerTimeEpochMs}" + $",tsrtt={_refreshLoginService.ServerRoundtripMs}";
					AddToActivityRecord(notes);
					_lastCapturedRecordingFile = fileName;
					break;
				case DEVICE_TOGGLE:
					// A device toggle closes the segment on the previous device, with that
					// device's failure state, then reopens it on the current device under a fresh
					// timestamp.
					var previousDeviceFailure = $"audioDeviceFailure={(deviceFailureFlag.MatchesDevice(previousDevice) ?  REMOTE_ON : "false")},";
					notes = $"cr={PUSH_TO_TALK},crEvent=0,crReason={DEVICE_TOGGLE_REASON},{_callRecordString},iface={previousDevice.ToiFace()},{previousDeviceFailure}ts={_pttEventTimeStamp},tsnow={_refreshLoginService.LocalTimeEpochMs},tsserver={_refreshLoginService.ServerTimeEpochMs},tsrtt={_refreshLoginService.ServerRoundtripMs}";
					AddToActivityRecord(notes);

					_pttEventTimeStamp = _refreshLoginService.GenerateTimeStampString();
					notes = $"cr={PUSH_TO_TALK},crEvent={crEvent},crReason={DEVICE_TOGGLE_REASON},crActive={micOnUsers},users={users},file={fileName}," + vad + socketMultiChannelFormat +
						$"iface={device.ToiFace()}," + _callRecordString + "," + failureFormat + $"ts={_pttEventTimeStamp},tsnow={_refreshLoginService.LocalTimeEpochMs}" + $",tsserver={_refreshLoginService.ServerTimeEpochMs}" + $",tsrtt={_refreshLoginService.ServerRoundtripMs}";
					AddToActivityRecord(notes);
					_lastCapturedRecordingFile = fileName;
					break;
			}
		}
		/// <summary>
		/// EndUsers is copied now because SetState replaces it. ButtonLabel and _mySessionGid are
		/// read only when the queued action runs.
		/// </summary>
		private void AddToActivityRecord(string notes)
		{
			List<DrameNix.Common.Models.FarEndUserInformation> endUsers = EndUsers.ToList();
			_concurrentActionPriorityQueue
				.Enqueue(
					() =>
					{
						_dbActivityRecordStringService.Add(UserInfo.UserName, DrameNix.Common.Models.CallRecordType.ShoutDown, "crSPK", C9_CLIENT, notes, C9RefNum, endUsers, _mySessionGid, ButtonLabel);
					}
				);
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Goes through the property setter, so it PUTs the change unless a settings bracket is
		/// active.
		/// </summary>
		public void UpdatePositionalAudio(PositionalAudio newPosition)
		{
			PositionalAudio = newPosition;
		}
		#endregion

		#region DiagnosticProcessorAware
		/// <summary>
		/// No value toggles, true connects and false releases. The source is the diagnostic
		/// processor.
		/// </summary>
		public override void DiagnosticProcessorInvoke(bool? connect = default(bool?), AudioDeviceTarget? device = null)
		{
			Invoke(
				connect.HasValue
					? connect.Value
						? CallConnections.CompositeInvokeMode.ConnectOnly
						: CallConnections.CompositeInvokeMode.ReleaseOnly
					: CallConnections.CompositeInvokeMode.ToggleToConnect,
				InvokeSource.DiagnosticProcessor,
				device);
		}
		#endregion

		#region IInvokable
		public void Invoke(
			CallConnections.CompositeInvokeMode invokeMode,
			InvokeSource invokeSource,
			AudioDeviceTarget? audioDeviceTarget = null)
		{
			Invoke(
				invokeMode,
				invokeSource,
				false,
				audioDeviceTarget);
		}

		/// <summary>
		/// Offline, reconnecting and listen-only buttons ignore presses. Otherwise the connection
		/// strategy decides, and ExecuteResult acts on its answer.
		/// </summary>
		private void Invoke(
			CallConnections.CompositeInvokeMode invokeMode,
			InvokeSource invokeSource,
			bool isMomentaryRelease = false,
			AudioDeviceTarget? audioDeviceTarget = null,
			DrariRia.Dto.InitiateCall initiateCallRequest = null,
			DrariRia.Dto.ReleaseCall releaseCallRequest = null)
		{
			_logService.Info($"Button pressed state={State}");

			if (State.IsOffline || GatewayService.Reconnecting)
			{
				_logService.Info($"Button ignored state={State}");
				return;
			}

			if(IsListenOnly)
			{
				_logService.Info($"Button ignored Listen Only. State={State}");
				return;
			}

			if(IsGatewayButton)
			{
				_logService.Info("IsGatewayButton=True");
				// Pressing a gateway button silences its ring tone and stops the next state update
				// from restarting it.
				_isMouseDownGwRingerCheck = true;
				_soundPlayer.StopNotification(C9RefNum);
			}

			ButtonStore
				.OnConnectionStrategyInvoke<
					DrameNix.Common.DialPadState.CallConnections.ShoutDownConnection,
					ShoutDownConnectionResult>(
						new ShoutDownConnectionRequest(
							invokeSource,
							this,
							invokeMode,
							audioDeviceTarget,
							AudioDeviceSelected,
							isMomentaryRelease)
						{
							ExecuteResult = r =>
							{
								// A connect target means either switching the live call to another
								// device or a fresh connect. Only a fresh connect restarts the
								// call-duration clock.
								if(r.ToConnect != null)
								{
									if (r.IsSwitchingDevice)
									{
										_logService.Info($"Calling GatewayService.SwitchDevice Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
										GatewayService.SwitchDevice(C9RefNum, r.ToConnect.Device);
									}
									else
									{
										_logService.Info($"Calling GatewayService.RingDownConnect Device={r.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
										GatewayService.ShoutdownConnect(Button.C9RefNum, true, r.ToConnect.Device);
										CallDurationStartTime = DateTime.Now;
									}
								}
								else
								{
									if (invokeSource == InvokeSource.RemoteController)
									{
										if (invokeMode == CallConnections.CompositeInvokeMode.ConnectOnly)
										{
											// Example: no device available gives
											// NoDeviceAvailable. Otherwise IBusy or AllBusy gives
											// ButtonBusy, and any other state gives AlreadyOnCall.
											_remoteControllerManager.SendReject(new()
											{
												RejectionCode = r.Outcome == ConnectionResultOutcome.NoDeviceAvailable
													? DrariRia.Dto.RejectionCode.NoDeviceAvailable
													: State.IsIBusy || State.IsAllBusy
														? DrariRia.Dto.RejectionCode.ButtonBusy
														: DrariRia.Dto.RejectionCode.AlreadyOnCall,
												MessageType = DrariRia.Dto.RejectionMessageType.InitiateMessage,
												ConnectionId = new() { C9RefNumber = C9RefNum },
												InitiateCall = initiateCallRequest,
											});
										}
										if (invokeMode == CallConnections.CompositeInvokeMode.ReleaseOnly)
										{
											// if there is not a connected call with this button's refnum, we reject
											if (r.ToRelease.All(c => c.Id != C9RefNum))
											{
												_remoteControllerManager.SendReject(new()
												{
													RejectionCode = DrariRia.Dto.RejectionCode.SintError,
													MessageType = DrariRia.Dto.RejectionMessageType.ReleaseMessage,
													ConnectionId = new() { C9RefNumber = C9RefNum },
													ReleaseCall = releaseCallRequest,
												});
											}
										}
									}
								}
							}
						});
		}
		#endregion

		#region VolumeControlled Overrides
		protected override ButtonUser GetButtonUser(Session session, DrameNix.Common.Models.Groups.BtnInfo info)
		{
			// Marks a session that, on a push-to-talk button, belongs to this user's firm and has
			// both global mute and its headset on.
			var isMe = PushToTalk &&
					   !string.IsNullOrEmpty(_myFirm) &&
					   session.Fname != null &&
					   session.Fname.Equals(_myFirm) &&
					   session.Gblmute != null &&
					   session.Gblmute.Equals(GBLMUTE_ON) &&
					   session.Hdst != null &&
					   session.Hdst.Equals(HDST_ON);

			return new ButtonUser(
				info != null ? info.FirstName + " " + info.LastName : session.FirstName + " " + session.Uname,
				session.Mic == MIC_ON,
				_warningToneService.IsShoutDownSessionWarningToneActivated(session, State) && !IsListenOnly,
				isMe,
				false,
				false);
		}
		/// <summary>
		/// Any change is pushed to the button board and cloud hub. The warning tone is recomputed
		/// only when the volume crosses zero. Example: 0 to 5 recomputes, 3 to 5 does not.
		/// </summary>
		protected override void VolumeChanged(int oldVolume, int newVolume)
		{
			if (oldVolume != newVolume)
			{
				ButtonBoardService.UpdateButton(C9RefNum, State, PreviousState, ButtonLabel, newVolume, AudioDeviceType, Priority, false, false);
				CloudHubService.UpdateButton(this);
				CloudHubService.TryDisplayCallWellVolumeMode(this, newVolume);
			}
			if (oldVolume == 0 && newVolume == 0 || oldVolume != 0 && newVolume != 0)
			{
				return;
			}
			IsWarningToneActivated = !IsListenOnly && _warningToneService.UpdateSession(C9RefNum, State.IsIBusy || State.IsUBusy || State.IsAllBusy, Volume > 0, AudioDeviceType, Participants.ToList(), InitiallyRecorded);
		}
		/// <summary>
		/// "lhs" and "rhs" select the handsets. Any other value, including null, selects the
		/// speaker.
		/// </summary>
		protected override void SetDeviceFromSo(MineTra.Contracts.Gateway.Models.Session me)
		{
			if (me.Dev == "lhs")
			{
				AudioDeviceType = AudioDeviceTarget.LeftHandset;
			}
			else if (me.Dev == "rhs")
			{
				AudioDeviceType = AudioDeviceTarget.RightHandset;
			}
			else
			{
				AudioDeviceType = AudioDeviceTarget.Speaker;
			}
		}
		#endregion

		public override string ToString()
		{
			return
				$"{base.ToString()}, State: {_stateToStringConverter.Convert(State, State.GetType(), null, null)}, Device: {this.AudioDeviceType}, HandSet On : {this.IsHandsetOn}";
		}

		public void OnLogOff()
		{
			OnGlobalRelease();
		}

		public override CallType CallType => CallType.ShoutDown;
		public override int SortPriority { get { return 0; } }
		/// <summary>
		/// A null State counts as offline.
		/// </summary>
		public override bool IsOffline => State?.IsOffline ?? true;
		/// <summary>
		/// The State setter raises only ConnectionState, so State is raised here explicitly.
		/// </summary>
		public override void SetOffline()
		{
			base.SetOffline();
			State = ShoutDownState.Offline;
			RaisePropertyChanged(nameof(State));
		}
		
		/// <summary>
		/// Returns true only for a plain momentary key-down. Latching and enforced latching act on
		/// key-down only, and enforced latching also sets ForceLatched. A momentary key-up sends a
		/// momentary release.
		/// </summary>
		public bool HardwarePress(
			bool isKeyDown, 
			HardwareType hardwareType, 
			bool isLatching = false, 
			AudioDeviceTarget? audioDeviceTarget = null, 
			bool fromFavorites = false)
		{
			// if latching is enabled, and its the key down handle the toggle of the state
			if (isLatching)
			{
				if (isKeyDown)
				{
					Invoke(CallConnections.CompositeInvokeMode.ToggleToConnect, InvokeSource.Hardware, audioDeviceTarget);
				}
			}
			// otherwise, its to check if the latching setting should be overridden to latching for mouse 
			// when the define latching key setting is enabled and the ctrl key is pressed down or is already on latching
			else if (ButtonStore.IsLatchingEnforced(CallType, isKeyDown, ForceLatched))
			{
				if (isKeyDown)
				{
					ForceLatched = true;
					Invoke(CallConnections.CompositeInvokeMode.ToggleToConnect, InvokeSource.Hardware, audioDeviceTarget);
				}
			}
			// otherwise if its a key down simply call continue
			else if (isKeyDown)
			{
				Invoke(CallConnections.CompositeInvokeMode.ToggleToConnect, InvokeSource.Hardware, audioDeviceTarget);

				return true;
			}
			else // otherwise its a key up
			{
				Invoke(
					CallConnections.CompositeInvokeMode.ReleaseOnly,
					InvokeSource.Hardware, 
					true,
					audioDeviceTarget);
			}

			return false;
		}

		public void SymphonyInvoke(
			CallConnections.CompositeInvokeMode invokeMode, 
			AudioDeviceTarget? audioDeviceTarget = null)
		{
			Invoke(
				invokeMode,
				InvokeSource.Symphony,
				false,
				audioDeviceTarget);
		}
		/// <summary>
		/// Validates before invoking. Rejection comes first for listen-only, then for offline or
		/// reconnecting, then for a ConnectOnly aimed at an unusable device. A device of -1 means
		/// none was chosen and skips the device checks.
		/// </summary>
		public void RemoteInvoke(
			CallConnections.CompositeInvokeMode invokeMode, 
			string header,
			AudioDeviceTarget? audioDeviceTarget = null,
			DrariRia.Dto.InitiateCall initiateCallRequest = null,
			DrariRia.Dto.ReleaseCall releaseCallRequest = null)
		{
			if(IsListenOnly)
			{
				_remoteControllerManager.SendReject(new()
				{
					RejectionCode = DrariRia.Dto.RejectionCode.AlreadyOnCall,
					MessageType = invokeMode switch
					{
						CallConnections.CompositeInvokeMode.ReleaseOnly => DrariRia.Dto.RejectionMessageType.ReleaseMessage,
						CallConnections.CompositeInvokeMode.ConnectOnly => DrariRia.Dto.RejectionMessageType.InitiateMessage,
						_ => DrariRia.Dto.RejectionMessageType.Unknown
					},
					ConnectionId = new() { C9RefNumber = C9RefNum },
					InitiateCall = initiateCallRequest,
					ReleaseCall = releaseCallRequest,
				});

				_logService.Info($"Button ignored Listen Only. State={State}");
				return;
			}

			if (State.IsOffline || GatewayService.Reconnecting)
			{
				_remoteControllerManager.SendReject(new()
				{
					RejectionCode = State.IsOffline
						? DrariRia.Dto.RejectionCode.DeviceOffline
						: DrariRia.Dto.RejectionCode.ReconnectingDevice,
					MessageType = invokeMode switch
					{
						CallConnections.CompositeInvokeMode.ReleaseOnly => DrariRia.Dto.RejectionMessageType.ReleaseMessage,
						CallConnections.CompositeInvokeMode.ConnectOnly => DrariRia.Dto.RejectionMessageType.InitiateMessage,
						_ => DrariRia.Dto.RejectionMessageType.Unknown
					},
					ConnectionId = new() { C9RefNumber = C9RefNum },
					InitiateCall = initiateCallRequest,
					ReleaseCall = releaseCallRequest,
				});

				_logService.Info($"Button ignored state={State}");
				return;
			}

			if (invokeMode == CallConnections.CompositeInvokeMode.ConnectOnly && audioDeviceTarget.HasValue && audioDeviceTarget.Value != (AudioDeviceTarget)(-1))
			{
				// A device the manager does not report, which is null here, compares unequal to
				// Usable and is rejected.
				if(audioDeviceTarget.Value == AudioDeviceTarget.Speaker && AudioDeviceManager.Microphone?.IsUsable != DeviceUsableMode.Usable)
				{
					_remoteControllerManager.SendReject(new()
					{
						RejectionCode = DrariRia.Dto.RejectionCode.NoDeviceAvailable,
						MessageType = DrariRia.Dto.RejectionMessageType.InitiateMessage,
						ConnectionId = new() { C9RefNumber = C9RefNum },
						InitiateCall = initiateCallRequest,
					});
					return;
				}

				if (audioDeviceTarget.Value == AudioDeviceTarget.LeftHandset && AudioDeviceManager.LeftHandset?.IsUsable != DeviceUsableMode.Usable)
				{
					_remoteControllerManager.SendReject(new()
					{
						RejectionCode = DrariRia.Dto.RejectionCode.NoDeviceAvailable,
						MessageType = DrariRia.Dto.RejectionMessageType.InitiateMessage,
						ConnectionId = new() { C9RefNumber = C9RefNum },
						InitiateCall = initiateCallRequest,
					});
					return;
				}

				if (audioDeviceTarget.Value == AudioDeviceTarget.RightHandset && AudioDeviceManager.RightHandset?.IsUsable != DeviceUsableMode.Usable)
				{
					_remoteControllerManager.SendReject(new()
					{
						RejectionCode = DrariRia.Dto.RejectionCode.NoDeviceAvailable,
						MessageType = DrariRia.Dto.RejectionMessageType.InitiateMessage,
						ConnectionId = new() { C9RefNumber = C9RefNum },
						InitiateCall = initiateCallRequest,
					});
					return;
				}
			}

			Invoke(
				invokeMode,
				InvokeSource.RemoteController,
				false,
				audioDeviceTarget,
				initiateCallRequest,
				releaseCallRequest);
		}

		#region IRemoteStatusTracker
		public DrariRia.Dto.CallStatus GetRemoteStatus()
		{
			return _remoteStatusUploader.GenerateStatusUpdate(C9RefNum);
		}
		#endregion

		/// <summary>
		/// Sends a final update that reports a transition from the current state to Offline, with
		/// the trailing flag set.
		/// </summary>
		public void RemoteButtonDeleted()
		{
			_remoteStatusUploader.SendStatusUpdate(_remoteControllerManager, this, State, ShoutDownState.Offline, LastReceivedSo, true);
		}
	}
}

/*
 * Backs one shout-down call button. Each socket update from the gateway becomes a new
 * ShoutDownState through the shout-down state service, and the result then goes to the button
 * board, cloud hub, pagination float, presence text, toasts, compliance, remote status and call
 * history. Presses from the UI, hardware, touch, remote controller, diagnostics and other sources
 * all end in one private Invoke, which hands a connection request to the button store and then
 * connects or switches the device through the gateway. The _applyingSettings flag stops
 * programmatic positional-audio changes from being written back to the server.
 */
#region

using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.ShoutDown.AdvancedSettings;
using C9CallTypes.ShoutDown.Compliance;
using C9CallTypes.ShoutDown.Connection;
using C9Logging.Contracts;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;
using ReleaseCall = DrariRia.Dto.ReleaseCall;
using DrameNix.Common;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.WarningTone;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Compliance;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.PartialSave;
using DrameNix.Common.RemoteControl;
using DrameNix.Common.Services;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.DialBoard.Button;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.RequestInvitation;
using QuabeVia.Components.Transcription;
using Prism.Commands;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameNix.Common.Components.RestCall;
using Newtonsoft.Json;
using IRecorderReason = MineTra.Contracts.Gateway.Models.RecorderReason;
using C9RecorderReason = DrameNix.Common.Compliance.ComplianceRequestReason;
using IButtonArr = DrameNix.Common.Components.Gateway.IButtonArr;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9CallTypes.ShoutDown.Contracts;
using C9CloudHub.Contracts.Services;
using C9ButtonBoard.Contracts.Services;
using ShoutdownListenOnlySettings = C9CallTypes.ShoutDown.AdvancedSettings.ShoutListenOnlySettings;
using ShoutdownBiDirectionSettings = C9CallTypes.ShoutDown.AdvancedSettings.ShoutSettings;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.DialPadState.UIClickMode;
using System.Windows;

#endregion

namespace C9CallTypes.ShoutDown{
    /// <summary>
    /// Keeps the button's state machine result, ringing and presence in fields that SetState
    /// refreshes on every socket update and that the invoke paths then read.
    /// </summary>
    public class ShoutDownViewModel : FocusableButtonViewModel, IShoutDownViewModel{
        /// <summary>
        /// Starts unsignalled. SetState resets it at the start of an Rx activity hang and sets it
        /// to end the hang early when a newer state arrives.
        /// </summary>
        private readonly ManualResetEvent _waitHandle = new ManualResetEvent(false);
        private readonly ICallHistoryService _callHistoryService;

        private readonly IRefreshLoginService _refreshLoginService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISoundPlayer _soundPlayer;

        /// <summary>
        /// Set only by non-mouse hardware presses and cleared by any non-hardware Invoke. It is
        /// passed to IsInActivities, so a held hardware key can keep the button in the activities
        /// list.
        /// </summary>
        private bool _isPressedDown;
        private bool _isRinging;
        private string _myFirm;
        /// <summary>
        /// Set to true when a newer state cuts a running hang short. The hang's continuation then
        /// skips its own button board write, because the newer state's continuation writes the
        /// board right after it.
        /// </summary>
        private bool _ignoreUsbServiceInput;
        /// <summary>
        /// The pending hang continuation, or null when no hang is running. The hang continuation
        /// clears it when it finishes.
        /// </summary>
        private Task _task;
        private readonly ITranscriptionService _transcriptionService;
        private readonly IDialogService _dialogService;
        private readonly IShoutDownStateService _shoutDownStateService;
        private readonly IRemoteControllerManager _remoteControllerManager;
        private readonly IStandardRemoteStatusUploader<ShoutDownState, ShoutDownViewModel> _remoteStatusUploader;
        private readonly ICallComplianceListener _callComplianceListener;
        private readonly IComplianceService<ShoutDownComplianceRequest, ShoutDownState> _complianceService;

        /// <summary>
        /// These strings are matched exactly against session fields in the socket object (Mic, Sig,
        /// Ch, Hdst, Gblmute). Any other value counts as not matching.
        /// </summary>
        private const string MIC_ON = "on";
        private const string SIGNAL_ON = "son";
        private const string CHANNEL_IDLE = "idle";
        private const string HDST_ON = "hnon";
        private const string GBLMUTE_ON = "globalHdstmute";
        private readonly IWarningToneService _warningToneService;
        /// <summary>
        /// Set by Invoke on gateway buttons. The next update with a gateway session then does not
        /// play the single ring tone on a rising signal, and that update clears the flag again.
        /// </summary>
        private bool _isMouseDownGwRingerCheck;
        private ShoutDownState _state;
        private PositionalAudio _positionalAudio;
        /// <summary>
        /// The device seen by the last StateChangeAffectsRecording call. A device change between
        /// calls counts as a recording-relevant change.
        /// </summary>
        private AudioDeviceTarget _previousRecordingAudioDevice;
        /// <summary>
        /// While true, the PositionalAudio setter does not send the speaker position to the server.
        /// It is held during UI initialisation, settings application and the rollback after a
        /// failed put.
        /// </summary>
        private bool _applyingSettings;

        /// <summary>
        /// Gateway Sig value from the previous update. It is used to detect rising and falling
        /// edges, so the ring tone starts and stops once per change rather than on every update.
        /// </summary>
        private bool _previousMediaUserSigOn;
        /// <summary>
        /// Activities membership from the last TryUpdateActivitiesList call. The pagination float
        /// is updated only when this value flips.
        /// </summary>
        private bool _previousInActivity;

        /// <summary>
        /// True from the moment a UBusy to Active change starts its hang timer until the
        /// continuation finishes. During that time the board and activities updates are held back.
        /// </summary>
        public bool RxActivityHanging { get; private set; }

        /// <summary>
        /// Taken from the button arrangement in InitializeUserInterface. When true, invocations,
        /// auto connect, recording subscription and warning tones are all turned off for this
        /// button.
        /// </summary>
        public bool IsListenOnly { get; set; }

        /// <summary>
        /// Stores the dependencies, builds the commands and starts in the Offline state. Positional
        /// audio is read from the preference cache here, so changing the preference later does not
        /// update IsPositionalAudioEnabled.
        /// </summary>
        public ShoutDownViewModel(ILogService logService, IEventAggregator eventAggregator,
        ICallHistoryService callHistoryService, IRefreshLoginService refreshLoginService, IGatewayService gatewayService,
        IAudioControl audioControl, IButtonBoardService buttonBoardService,
        IApplicationSettingsCacheService applicationSettingsCacheService, IUserPreferenceCacheService userPreferenceCacheService,
        ISoundPlayer soundPlayer, IAssemblyService assemblyService, IWarningToneService warningToneService,
        IAudioDeviceManager audioDeviceManager, IButtonStore buttonStore, IWaveFileExpirationManager waveFileExpirationManager,
        ITranscriptionService transcriptionService, IDialogService dialogService,
        IInvitationService invitationService, IDispatcherProvider dispatcherProvider, ITaskFactory taskFactory,
        IProtobufService protobufService,
        INotificationService notificationService, IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService, 
        ICloudHubService cloudHubService, IShoutDownStateService shoutDownStateService, IPaginationFloatManager paginationFloatManager,
        IRemoteControllerManager remoteControllerManager,
        IStandardRemoteStatusUploader<ShoutDownState, ShoutDownViewModel> remoteStatusUploader, IUIClickModeService uiClickModeService,
        ICallComplianceListener callComplianceListener,  IComplianceService<ShoutDownComplianceRequest, ShoutDownState> complianceService) : 
        base(logService, gatewayService, audioControl, buttonBoardService,
        applicationSettingsCacheService, userPreferenceCacheService, refreshLoginService, assemblyService, buttonStore,
        waveFileExpirationManager, audioDeviceManager, invitationService, dispatcherProvider, taskFactory, protobufService, 
        eventAggregator, notificationService, buttonBoardPreferenceCacheService, cloudHubService, paginationFloatManager, uiClickModeService){
            _eventAggregator = eventAggregator;
            _callHistoryService = callHistoryService;
            _refreshLoginService = refreshLoginService;
            _transcriptionService = transcriptionService;
            _dialogService = dialogService;
            _warningToneService = warningToneService;
            _soundPlayer = soundPlayer;
            AutoConnectCommand = new DelegateCommand(OnAutoConnect);
            SavePositionalAudio = new DelegateCommand(() => { UpdatePositionalAudio(PositionalAudio); });
            _remoteControllerManager = remoteControllerManager;
            _remoteStatusUploader = remoteStatusUploader;
            _callComplianceListener = callComplianceListener;
            _complianceService = complianceService;

            // The first assignment runs the setter with a null previous state; TryUpdateIsReady
            // handles that through its null check. PreviousState is then overwritten to Offline so
            // that it is never null.
            State = ShoutDownState.Offline;
            PreviousState = ShoutDownState.Offline;

            ButtonAudioPositions =
                new ObservableCollection<PositionalAudio>{
                    PositionalAudio.LeftSpeaker, PositionalAudio.CenterSpeaker, PositionalAudio.RightSpeaker
                };
           
            InvokeSignalCommand = new DelegateCommand(() => { InvokeSignal(_soundPlayer); });
            IsPositionalAudioEnabled = UserPreferenceCacheService.AudioSpkr.PositionalAudio;
            _shoutDownStateService = shoutDownStateService;
           
            // A non-null parameter selects Down and a null one selects Momentary. If the parameter
            // is not an AudioDeviceTarget, the mode is still Down but the device passed is null.
            InvokeAction = (o) => { Invoke(o is not null ? CompositeInvokeMode.Down : CompositeInvokeMode.Momentary, InvokeSource.Ui, o as AudioDeviceTarget?); };
            ReleaseCommand = new DelegateCommand(() => { Invoke(CompositeInvokeMode.Up, InvokeSource.Ui, null); });
            // Touch presses go through the click-mode service as touch-screen hardware presses.
            // The command parameter must be a bool, or the cast throws.
            TouchInvokeCommand = new DelegateCommand<object>((pressed) => { UIClickModeService.HardwareInvoke(UIClickModeService,this, (bool)pressed, HardwareType.TouchScreen, IsLatching); });
        }

        public ICommand InvokeSignalCommand { get; }
        public ObservableCollection<PositionalAudio> ButtonAudioPositions { get; set; }
        public bool IsPositionalAudioEnabled { get; }
        
        public bool IsRinging {
            get { return _isRinging; }

            set { SetProperty(ref _isRinging, value); }
        }

        /// <summary>
        /// The setter does nothing unless the value actually changes. It copies the new value into
        /// Button.SpeakerPosition and, outside _applyingSettings, starts a fire-and-forget server
        /// put, passing the old value so the put can roll it back.
        /// </summary>
        public PositionalAudio PositionalAudio {
            get { return _positionalAudio; }
            set {
                PositionalAudio previousValue = _positionalAudio;
                if (SetProperty(ref _positionalAudio, value)){
                    Button.SpeakerPosition = (int)PositionalAudio;
                    if (!_applyingSettings) {
                        _ = UpdateSpeakerPosition(previousValue);
                    }
                }
            }
        }
        
        /// <summary>
        /// Logs a KPI label and sends the id and speaker position to the server with PutAsync. For
        /// example, LeftSpeaker logs "Left", CenterSpeaker logs "Center", and any other value logs
        /// "Right".
        /// </summary>
        private async Task UpdateSpeakerPosition(PositionalAudio previousValue)
        {
            string position = PositionalAudio == PositionalAudio.CenterSpeaker ? "Center"
                : (int)PositionalAudio == (int)PositionalAudio.LeftSpeaker ? "Left" : "Right";
            _logService.Kpi($"Positional Audio {position} Speaker used");

            var arr = new
                DrariRia.Dto.userButtonArr() { Id = Button.Id, SpeakerPosition = (int)PositionalAudio };
             
            Dictionary<string, string> cmds = new(){{"action", "user"}, {"cmd", "V3Button"}};
            StatusResponse<userButtonArrList> response = await ProtobufService.PutAsync<userButtonArrList>(cmds, arr);
            LogSettingsResult(response);

            // On a failed put, the setter is run again with the old value under _applyingSettings.
            // That restores both the property and Button.SpeakerPosition without sending a second
            // put.
            if (!response.IsSuccessStatusCode){
                _applyingSettings = true;
                PositionalAudio = previousValue;
                _applyingSettings = false;
            }
        }

        /// <summary>
        /// True only when the single auto-connect preference holds this button's C9RefNum and the
        /// button is not listen-only. A null or empty preference gives false, and since the
        /// preference holds one value, at most one button can have auto connect on.
        /// </summary>
        public bool AutoConnect{
            get{
                return !string.IsNullOrEmpty(UserPreferenceCacheService.General.SpkrAutoConnectVc) &&
                       UserPreferenceCacheService.General.SpkrAutoConnectVc.Equals(C9RefNum) && !IsListenOnly;
            }
        }

        public ICommand AutoConnectCommand { get; set; }
        public ICommand SavePositionalAudio { get; }

        public ShoutDownState PreviousState { get; set; }

        /// <summary>
        /// Equal states are ignored through AreEqual. Otherwise PreviousState is captured before
        /// _state is overwritten, and activity eligibility and call-well readiness are computed
        /// from the old and new states. Only ConnectionState is raised here; SetState and
        /// SetOffline raise State themselves.
        /// </summary>
        public ShoutDownState State {
            get{
                return _state;
            }
            set{
                if (!value.AreEqual(State)){
                    PreviousState = State;
                    CanAddIntoActivity = value.IsInActivities(_isPressedDown);
                    TryUpdateIsReady(PreviousState, value);
                    _state = value;
                    RaisePropertyChanged(nameof(ConnectionState));
                }
            }
        }

        public override IConnectionState ConnectionState{
            get{ return State; }
        }

        /// <summary>
        /// The button counts as busy in any of the three busy states, for example IBusy when this
        /// user is talking out.
        /// </summary>
        public override bool IsBusy{
            get{
                return State.IsIBusy || State.IsAllBusy || State.IsUBusy;
            }
        }

        /// <summary>
        /// Uses the same three busy flags on PreviousState and treats a null previous state as not
        /// busy.
        /// </summary>
        public override bool WasBusy{
            get{
                return PreviousState is not null &&
                    (PreviousState.IsIBusy || PreviousState.IsAllBusy || PreviousState.IsUBusy);
            }
        }

        /// <summary>
        /// _applyingSettings is held so that restoring PositionalAudio from the stored speaker
        /// position does not send a put back to the server. IsListenOnly is read from the
        /// arrangement after the base initialisation has run.
        /// </summary>
        public override void InitializeUserInterface(UserInfo userInfo, ButtonArr buttonArr){
            _applyingSettings = true;
            base.InitializeUserInterface(userInfo, buttonArr);

            PositionalAudio = (PositionalAudio)Button.SpeakerPosition;
            IsListenOnly = buttonArr.ListenOnly;
            _applyingSettings = false;
        }

        /// <summary>
        /// Volume is loaded first because the channel subscription uses it. Recording is requested
        /// only for a button that is not listen-only and is InitiallyRecorded. GatewayInitialized
        /// becomes true even when initGateway is false.
        /// </summary>
        public override void InitializeGateway(bool globalMute, bool privacy, bool enableAudiohistory, bool initGateway = true){
            Volume = GetVolumeFromSettings();
            if (initGateway){
                bool shoutRecordingEnabled = !IsListenOnly & InitiallyRecorded;
                GatewayService.SubscribeToChannel(Button, Volume, globalMute, privacy, enableAudiohistory, shoutRecordingEnabled);
            }

            GatewayInitialized = true;
        }

        public override IConnectionState GetCurrentState(){
            return State;
        }

        public override IConnectionState GetPreviousState(){
            return PreviousState;
        }

        public override bool GetPrivacy() { return false; }

        /// <summary>
        /// The button may float only when AllowFloat is set and its current state belongs in
        /// activities. The cloud hub is refreshed before the pagination float item is set.
        /// </summary>
        public override void UpdateActivitiesOnFloat(){
            bool canFloat = AllowFloat && State.IsInActivities(_isPressedDown);
            CloudHubService.UpdateButton(this, false);
            PaginationFloatManager.SetItem(this, canFloat);
        }

        /// <summary>
        /// Reports true when busy-ness changed between PreviousState and State, or when the device
        /// differs from the last call. It records the device on every call. For example, a call
        /// with WasBusy false, IsBusy true and the same device returns true, and an immediate
        /// repeat with no device change also returns true, because busy-ness still differs.
        /// </summary>
        public override bool StateChangeAffectsRecording(){
            bool stateChangeAffectsRecording = WasBusy != IsBusy || _previousRecordingAudioDevice != AudioDeviceType;
            _previousRecordingAudioDevice = AudioDeviceType;
            return stateChangeAffectsRecording;
        }

        public override bool GetIsReadyForCallWell(){
            return State.IsCallWellReady();
        }

        public override ICommand ReleaseCommand { get; }

        /// <summary>
        /// After base disposal, a ringing button also stops its notification sound, so the tone
        /// does not keep playing for a disposed button.
        /// </summary>
        public override void Dispose(){
            base.Dispose();
            if (IsRinging){
                IsRinging = false;
                _soundPlayer.StopNotification(C9RefNum);
            }
        }

        /// <summary>
        /// Notifies the button store only on the change from not ready to ready. Leaving the ready
        /// state, or staying ready, sends nothing, and a null old state counts as not ready.
        /// </summary>
        private void TryUpdateIsReady(ShoutDownState oldState, ShoutDownState newState){
            bool wasCallWellReady = oldState != null && oldState.IsCallWellReady();
            bool callWellReady = newState.IsCallWellReady();
            if (wasCallWellReady != callWellReady && callWellReady){
                ButtonStore.NotifyCallWellReady(this);
            }
        }

        /// <summary>
        /// Recomputes activities membership from the new state and the pressed flag. The pagination
        /// float is touched only when AllowFloat is set and membership flipped, but the remembered
        /// membership is updated in every case.
        /// </summary>
        private void TryUpdateActivitiesList(ShoutDownState oldState, ShoutDownState newState){
            bool state1 = newState.IsInActivities(_isPressedDown);

            CanAddIntoActivity = state1;
            if (AllowFloat && _previousInActivity != state1){
                PaginationFloatManager.SetItem(this, state1);
            }

            _previousInActivity = state1;
        }

        /// <summary>
        /// Asks for confirmation and toggles only on Yes; a closed dialog (null) or No leaves the
        /// setting unchanged. AutoConnect is raised in every case so a bound toggle goes back to
        /// the stored value. Listen-only buttons do nothing.
        /// </summary>
        private void OnAutoConnect(){
            if (!IsListenOnly)
            {
                string message = AutoConnect
                                     ? "Do you wish to disable auto connect feature?"
                                     : "Do you wish to enable auto connect feature?";
                bool? result = _dialogService.ShowDialog("Auto Connect", message, DialogType.YesNo);
                if (result.HasValue && result.Value){
                    ToggleAutoConnect();
                }

                RaisePropertyChanged(nameof(AutoConnect));
            }
        }
        
        /// <summary>
        /// Writes this button's ref number into the preference to enable auto connect, or an empty
        /// string to disable it, then saves it. If saving fails, the old value is restored and an
        /// error is published. If it succeeds, the button is connected (Down) when now enabled or
        /// released (Up) when now disabled.
        /// </summary>
        private void ToggleAutoConnect()
        {
            string oldAutoConnectId = UserPreferenceCacheService.General.SpkrAutoConnectVc;
            UserPreferenceCacheService.General.SpkrAutoConnectVc = !AutoConnect ? C9RefNum : string.Empty;
            string json = UserPreferenceCacheService.General.ToJson();
            if (!UserPreferenceCacheService.PartialSave(json, UserPreferenceCacheService.General.GetReflectionPath(), SaveTarget.None))
            {
                NotificationService.Publish("Auto Connect failed to apply. Please try again.", NotificationLevel.Error);
                UserPreferenceCacheService.General.SpkrAutoConnectVc = oldAutoConnectId;
                return;
            }

            RaisePropertyChanged(nameof(AutoConnect));
            Invoke(AutoConnect ? CompositeInvokeMode.Down : CompositeInvokeMode.Up, InvokeSource.Ui, null);
        }

        /// <summary>
        /// Updates the state first, then looks up this client's own session by exact user name and
        /// session id. If that session's channel is idle, the button reconnects with the selected
        /// device and the notification stops. Exceptions are logged and not rethrown.
        /// </summary>
        public override void SoUpdated(SocketObject socketObject){
            try{
                SetState(socketObject);
                Session session = socketObject.Sessions.FirstOrDefault(
                    s => s.Unamef.Equals(UserInfo.UserName) && s.Id.Equals(UserInfo.SessionId));
                if (session != null && session.Ch.Equals(CHANNEL_IDLE)){
                    GatewayService.ShoutdownConnect(Button, false, AudioDeviceSelected.ToAudioDeviceTarget(AudioDeviceManager.IncomingCallDevice));
                    _soundPlayer.StopNotification(C9RefNum);
                }
            } catch (Exception e){
                _logService.Error(e, "");
            }
        }

        private void SetState(SocketObject socketObject)
        {
            // Gateway sessions are left out here. This user is found by a case-insensitive name
            // match; if no such session exists, the update is ignored and the state stays as it
            // is.
            Session[] users = socketObject.NonGatewaySessions().ToArray();
            Session me = users.FirstOrDefault(s =>
                s.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase));

            if (me == null){ return; }

            // The firm name is cached for GetButtonUser, which compares other sessions against it.
            _myFirm = me.Fname;
            string recordingFilename = socketObject.RecordingFileName();

            Signal = me.Sig != null && me.Sig.Equals(SIGNAL_ON);
            bool gatewayUnMute = socketObject.IsSharedGateway(me);

            Session gateway = socketObject.GatewaySession(me);

            // Recording is true when any other non-gateway user is present, when the gateway is
            // shared with this user, or when a listen-only button sees a gateway session. For
            // example, a channel holding only this user and no gateway gives false.
            bool recording = users.Any(s =>
                !s.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase)) || gatewayUnMute || 
                             (IsListenOnly && gateway != null);
            // isBgMute reflects this user's own Mic field, while isHdst is true when any other
            // user's Mic matches MIC_ON.
            bool isBgMute = me.Mic.Equals(MIC_ON);
            bool isHdst = users.Any(s =>
                !s.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase)
                && s.Mic.Equals(MIC_ON));
            
            List<Session> otherUsersWithMicOn = users.Where(s =>
                !s.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase)
                && s.Mic.Equals(MIC_ON))
                .ToList();
            // EndUsers is rebuilt from scratch on each update from the other users whose mic is
            // on. A group id that does not parse as an integer is stored as -1.
            EndUsers = new List<FarEndUserInformation>();
            foreach (Session user in otherUsersWithMicOn){
                EndUsers.Add(new FarEndUserInformation{Name = user.Uname, GroupId = int.TryParse(user.Gid, out int groupId) ? groupId : -1, FirmName = user.Fname});
            }

            // Once a gateway session has been seen, IsGatewayButton stays true. Nothing in this
            // method sets it back to false.
            if (!IsGatewayButton){
                IsGatewayButton = gateway != null;
            }
            // The gateway signal is handled as an edge. On a rise, a single-cadence tone plays
            // unless this user has just pressed the button; on a fall, it stops. IsRinging then
            // follows the gateway signal directly.
            if (gateway != null){
                bool mememberGatewaySig = gateway.Sig.Equals(SIGNAL_ON);
                if (!_previousMediaUserSigOn && mememberGatewaySig && !_isMouseDownGwRingerCheck){
                    _soundPlayer.PlayNotification(new SignalTone("", RingCadence.Single, 100, C9RefNum));
                }
                else if (_previousMediaUserSigOn && !mememberGatewaySig){
                    _soundPlayer.StopNotification(C9RefNum);
                }

                IsRinging = mememberGatewaySig;
                _previousMediaUserSigOn = mememberGatewaySig;
                _isMouseDownGwRingerCheck = false;
            }
            else if (IsRinging){
                IsRinging = false;
                _soundPlayer.StopNotification(C9RefNum);
            }
            
            // The state service maps the current state and the four flags to the next state. The
            // result is compared with the current state below before State is assigned.
            var newState = _shoutDownStateService.GetState(State, recording, isBgMute, isHdst, IsRinging);

            // An Offline to Offline or Active to Active result logs only a short ignore message.
            // Other results log their inputs and outcome. With no recorder attached, null is
            // logged.
            _logService.Info((State.IsOffline && newState.IsOffline) || (State.IsActive && newState.IsActive) ? 
                    socketObject.SocketObjectRecorder?.GenerateMessage(null, RecordedWhen.IdleOfflineIgnore) :
                    socketObject.SocketObjectRecorder?.GenerateMessage(
                        new{OldState = State.ToString(), Recording = recording, IsBGmute = isBgMute, IsHdst = isHdst, IsRinging,NewState = newState.ToString()}, 
                        RecordedWhen.StateMachineResult),
                Loggers.Kaizen);
            
            // This release runs before State is assigned, because Invoke ignores calls while State
            // is already offline. The auto-connect button is not released here, so it can
            // reconnect.
            if (newState.IsOffline && PushToTalk){
                if (string.IsNullOrEmpty(UserPreferenceCacheService.General.SpkrAutoConnectVc) ||
                    !UserPreferenceCacheService.General.SpkrAutoConnectVc.Equals(C9RefNum)){
                    Invoke(CompositeInvokeMode.Up, InvokeSource.Ui, null);
                }
            }

            ShoutDownState oldState = State;
            State = newState;

            // When the button goes offline from any other state, an automatic Up request is sent
            // to the button store, marked as a momentary release.
            if (!oldState.IsOffline && newState.IsOffline){
                ButtonStore.OnConnectionStrategyInvoke<IShoutDownConnection, ShoutDownConnectionResult>(new ShoutDownConnectionRequest(InvokeSource.Auto, this, CompositeInvokeMode.Up, null, AudioDeviceSelected, true));
            }

            // When leaving a state that is neither active nor offline, for example a busy state,
            // the signal stops once the button lands in Active or Offline.
            if (!oldState.IsActive && !oldState.IsOffline)
            {
                if (newState.IsActive || newState.IsOffline)
                {
                    StopSignal(_soundPlayer,true);
                }
            }
            
            // When the button enters UBusy from Offline or Active on a device that cannot be used,
            // a device-failed notification is raised. At this point State already holds the new
            // state.
            if (oldState.IsOffline || oldState.IsActive)
            {
                if (State.IsUBusy && !AudioDeviceManager.IsDeviceUsable(AudioDeviceType))
                {
                    AudioDeviceManager.UpdateNotificationsDeviceFailed(AudioDeviceType, true);
                }
            }

            // The remaining UI-side follow-up runs on the dispatcher. Capturing
            // FromCurrentSynchronizationContext inside this callback ties the continuations to the
            // UI thread.
            DispatcherProvider.Dispatcher.BeginInvoke(() =>{
                // A UBusy to Active change holds the old board state for up to
                // RxActivityHangTimeSec seconds, for example 3 gives WaitOne(3000), or until a
                // newer state sets the wait handle. After that, the board, cloud hub, activities
                // and State notification are applied.
                if (oldState.IsUBusy && newState.IsActive){
                    _ignoreUsbServiceInput = false;
                    _waitHandle.Reset();
                    RxActivityHanging = true;

                    _task = Task.Factory.StartNew(() => _waitHandle.WaitOne((int)ButtonBoardPreferenceCacheService.ButtonBoard.RxActivityHangTimeSec * 1000))
                        .ContinueWith(_ => {
                            SetButtonBoard(newState, oldState, _ignoreUsbServiceInput);
                            _ignoreUsbServiceInput = false;
                            RxActivityHanging = false;
                            CloudHubService.UpdateButton(this, false);
                            TryUpdateActivitiesList(oldState, newState);
                            DeviceInUse = !newState.IsOffline && !newState.IsActive;
                            RaisePropertyChanged(nameof(State));
                            _task = null;
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                else{
                    // A newer state arrived during a hang. The hang's board write is suppressed
                    // and its wait is released, and this state is applied in a continuation of the
                    // hang's continuation, so it always lands after the hang's own updates.
                    Task current = _task;

                    if (current != null){
                        _ignoreUsbServiceInput = true;
                        _waitHandle.Set();
                        current.ContinueWith(_ => {
                            SetButtonBoard(newState, oldState);
                            CloudHubService.UpdateButton(this, false);
                            TryUpdateActivitiesList(oldState, newState);
                            DeviceInUse = !newState.IsOffline && !newState.IsActive;
                            RaisePropertyChanged(nameof(State));
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    else{
                        // With no hang pending, the board, cloud hub, activities, device-in-use
                        // flag and State notification are applied at once.
                        SetButtonBoard(newState, oldState);

                        CloudHubService.UpdateButton(this, false);
                        TryUpdateActivitiesList(oldState, newState);
                        DeviceInUse = !newState.IsOffline && !newState.IsActive;
                        RaisePropertyChanged(nameof(State));
                    }
                }

                // Presence runs after the board updates have been scheduled. When a hang is
                // pending, it runs before they are applied.
                SetPresence(socketObject, newState);

                // A toast is raised or closed only when the state object changed.
                if (oldState != newState){
                    UpdateToastNotification(oldState, newState);
                }
            });

            // Every update that reaches this point sends a compliance request with the old and new
            // state and the socket object, tagged with the socket-object-received reason.
            ShoutDownComplianceRequest complianceRequest = new(C9RefNum, Button.VcId.ToString(), Button.VcInstId.ToString(),
                UserInfo.SessionId, _assemblyService.GetArVersion(), UserPreferenceCacheService.Codec.OpusVad, InitiallyRecorded,
                UserInfo.UserName, ButtonLabel, LastReceivedSo, socketObject, oldState, newState, C9RecorderReason.SocketObjectReceived,
                GatewayService, _logService, _refreshLoginService, _callComplianceListener);
            _complianceService.Process(complianceRequest);

            // Remote controllers get status updates only for buttons that are not gateway buttons.
            if (!IsGatewayButton)
            {
                _remoteStatusUploader.SendStatusUpdate(_remoteControllerManager, this, oldState, newState, socketObject);
            }

            // Call history receives the names of the other mic-on users collected into EndUsers
            // above, together with the current subscribers.
            var logParticipants = EndUsers.Select(x => x.Name).ToList();
            _callHistoryService.UpdateShoutDownHistory(C9RefNum, CallHistoryLabel, oldState, newState, GetCurrentSubscribers(socketObject), logParticipants);
            
            // In any busy state, a recording file name starts or updates a local transcription
            // request keyed by the file name without its extension. For example, "x.wav" gives
            // "x".
            if(newState.IsAllBusy || newState.IsIBusy || newState.IsUBusy)
            {
                if (!string.IsNullOrEmpty(recordingFilename))
                {
                    _transcriptionService.CreateOrUpdateLocalTranscriptionRequest(ButtonLabel, Path.GetFileNameWithoutExtension(recordingFilename), logParticipants, CallType.ShoutDown);
                }
            }
        }

        /// <summary>
        /// Listen-only buttons get the listen-only settings dialog; all other buttons get the
        /// two-way shout settings dialog, which also receives the cloud hub, dialog and log
        /// services.
        /// </summary>
        public override void ShowAdvancedSettings()
        {
            if (IsListenOnly)
            {
                var listenOnlySettings = new ShoutdownListenOnlySettings(this);
                _logService.Kpi("ShoutDown Listen Only Advanced Settings used");
                _dialogService.ShowDialog("AdvancedSettings", "settings", listenOnlySettings);
                return;
            }

            var biDirectionSettings = new ShoutdownBiDirectionSettings(this, CloudHubService, _dialogService, _logService);
            _logService.Kpi("ShoutDown Advanced Settings used");
            _dialogService.ShowDialog("AdvancedSettings", "settings", biDirectionSettings);
        }

        /// <summary>
        /// The button's mode picks the settings handler. The cloud hub is updated afterwards even
        /// when the handler rejects the settings object because its type does not match.
        /// </summary>
        public override void ApplySettings(Settings settings)
        {
            if (IsListenOnly)
            {
                ApplyListenOnlySettings(settings);
            }
            else
            {
                ApplyBiDirectionSettings(settings);
            }

            CloudHubService.UpdateButton(this, false);
        }

        /// <summary>
        /// Settings of any type other than the listen-only settings are ignored. The label changes
        /// only when the new one is non-blank and different, and Button.ButtonLabel is kept in step
        /// with it.
        /// </summary>
        private void ApplyListenOnlySettings(Settings settings)
        {
            if (settings is not ShoutdownListenOnlySettings listenOnlySettings)
            {
                return;
            }
            
            _applyingSettings = true;
            
            if (!string.IsNullOrWhiteSpace(listenOnlySettings.Label) && listenOnlySettings.Label != ButtonLabel){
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
        /// Settings of any other type are ignored. Because _applyingSettings is held, the
        /// PositionalAudio assignment does not send its own put.
        /// </summary>
        private void ApplyBiDirectionSettings(Settings settings)
        {
            if (settings is not ShoutdownBiDirectionSettings shoutDownSettings)
            {
                return;
            }

            _applyingSettings = true;
            
            if (!string.IsNullOrWhiteSpace(shoutDownSettings.Label) && shoutDownSettings.Label != ButtonLabel){
                ButtonLabel = shoutDownSettings.Label;
                Button.ButtonLabel = ButtonLabel;
                ButtonLabelChanged();
            }

            PositionalAudio = shoutDownSettings.PositionalAudio;
            AllowFloat = shoutDownSettings.Float;
            AllowPopupNotification = shoutDownSettings.PopUp;
            Priority = shoutDownSettings.Priority;
            IsLatching = shoutDownSettings.IsLatching;

            // A device change reconnects the channel on the new device before the selection is
            // stored.
            if (AudioDeviceSelected != shoutDownSettings.AudioDeviceSelected){
                GatewayService.ShoutdownConnect(Button, false, shoutDownSettings.AudioDeviceSelected.ToAudioDeviceTarget(AudioDeviceManager.IncomingCallDevice));
                AudioDeviceSelected = shoutDownSettings.AudioDeviceSelected;
            }
            
            // ToggleAutoConnect saves the preference and may also connect or release the button.
            if (AutoConnect != shoutDownSettings.AutoConnect)
            {
                ToggleAutoConnect();
            }

            _applyingSettings = false;
        }

        /// <summary>
        /// When a hang continuation was interrupted by a newer state, the board write is skipped so
        /// the board does not show the stale state.
        /// </summary>
        private void SetButtonBoard(ShoutDownState newState, ShoutDownState oldState, bool ignoreUsbServiceInput = false){
            if (ignoreUsbServiceInput){ return; }

            ButtonBoardService.UpdateButton(C9RefNum, newState, oldState, ButtonLabel, Volume, AudioDeviceType, Priority, false, false);
        }

        /// <summary>
        /// Lists the other sessions as participants, updates the warning tone and sets the
        /// button's content: up to two names, otherwise a count.
        /// </summary>
        private void SetPresence(SocketObject socketObject, ShoutDownState newState){
            Participants.Clear();
            var nonGatewaySessions = socketObject.NonGatewaySessions().ToArray();
            // Here this user's session is found by session id rather than by name. On a shared
            // channel, sessions whose CType is 4 or 5 are left out of the participants.
            var me = nonGatewaySessions.FirstOrDefault(x => x.Id.Equals(UserInfo.SessionId));
            var sessions = socketObject.IsSharedC9(me) ? nonGatewaySessions.Where(x => !x.CType.Equals(4) && !x.CType.Equals(5)) : nonGatewaySessions;
            var sessionsExceptMe = sessions.Where(x => !x.Id.Equals(UserInfo.SessionId)).ToList();
            foreach (var session in sessionsExceptMe) Participants.Add(session);

            // The warning tone is turned off for listen-only buttons. Otherwise it follows
            // busy-ness, a volume above zero, the device, the participants and the initial
            // recording flag.
            IsWarningToneActivated = !IsListenOnly && _warningToneService.UpdateSession(C9RefNum, State.IsIBusy || State.IsUBusy || State.IsAllBusy, Volume > 0, AudioDeviceType, Participants.ToList(), InitiallyRecorded);

            if (newState.IsOffline){
                ButtonContentString = string.Empty;
            }

            // Active shows up to two names, or a count. For example, two others give "A, B", three
            // give "3 Subscribers", and none give an empty string.
            if (newState.IsActive){
                ButtonContentString = sessionsExceptMe.Count <= 2 ? string.Join(", ", sessionsExceptMe.Take(2).Select(GetName)) : $"{sessionsExceptMe.Count} Subscribers";
            }
            else if (newState.IsUBusy || newState.IsAllBusy){
                var micOnSessions = sessionsExceptMe.Where(x => x.Mic.Equals(MIC_ON)).ToList();
                if (newState.IsUBusy || micOnSessions.Any()){
                    ButtonContentString = micOnSessions.Count <= 2 ? string.Join(", ", micOnSessions.Take(2).Select(GetName)) : $"{micOnSessions.Count} Subscribers";
                }
            }
            else if (newState.IsIBusy){
                // "people" is used only for a count above one, so zero and one participant both
                // read "person".
                var personPlurality = sessionsExceptMe.Count > 1 ? "people" : "person";
                ButtonContentString = $"Shout Out to {sessionsExceptMe.Count} {personPlurality}";
            }
        }

        /// <summary>
        /// The incoming-call toast opens on entering UBusy, except when coming from AllBusy. It
        /// closes whenever UBusy is left.
        /// </summary>
        private void UpdateToastNotification(ShoutDownState oldState, ShoutDownState newState){
            if (newState.IsUBusy && !oldState.IsAllBusy){
                _eventAggregator.GetEvent<IncomingCall>()
                    .Publish(new IncomingCallInfo(CallType.ShoutDown, C9RefNum, ButtonLabel, ButtonContentString,
                        AllowPopupNotification, false));
            }
            else if (!newState.IsUBusy && oldState.IsUBusy){
                _eventAggregator.GetEvent<IncomingCallCloseToast>().Publish(new IncomingCallCloseToastInfo(C9RefNum));
            }
        }

        /// <summary>
        /// Handles only files whose names start with "sPK", recorded on this button's device while
        /// it is busy, on a recording that is not channelized. A compliance request with the
        /// file-rotate reason is then sent.
        /// </summary>
        public override void OnWaveFileExpired(object sender, WaveFileExpiredArgs args){
            if (!args.FileName.StartsWith("sPK")){ return; }
            if (AudioDeviceType != args.AudioDeviceTarget || !IsBusy){ return; }
            if (LastReceivedSo.IsRecordingChannelized()){
                return;
            }

            var complianceRequest = new ShoutDownComplianceRequest(C9RefNum, Button.VcId.ToString(), Button.VcInstId.ToString(),
                UserInfo.SessionId, _assemblyService.GetArVersion(), UserPreferenceCacheService.Codec.OpusVad, InitiallyRecorded,
                UserInfo.UserName, ButtonLabel, LastReceivedSo.UpdateRecorderReason(IRecorderReason.WaveFileExpired), State, args.FileName, false,C9RecorderReason.RecordingFileRotate, GatewayService, _logService,  _refreshLoginService,  _callComplianceListener);
            _complianceService.Process(complianceRequest);
        }

        /// <summary>
        /// The channelized counterpart of OnWaveFileExpired. It checks only the device and
        /// busy-ness, queues a transcription request, and sends compliance with the channelized
        /// flag set to true.
        /// </summary>
        public void ChannelizedWaveFileExpired(AudioDeviceTarget device, string filename)
        {
            if (AudioDeviceType != device || !IsBusy){ return; }

            _transcriptionService.CreateOrUpdateLocalTranscriptionRequest(ButtonLabel, Path.GetFileNameWithoutExtension(filename),
                EndUsers.Select(x => x.Name).ToList(), CallType.ShoutDown);
            
            var complianceRequest = new ShoutDownComplianceRequest(C9RefNum, Button.VcId.ToString(), Button.VcInstId.ToString(),
                UserInfo.SessionId, _assemblyService.GetArVersion(), UserPreferenceCacheService.Codec.OpusVad, InitiallyRecorded,
                UserInfo.UserName, ButtonLabel, LastReceivedSo.UpdateRecorderReason(IRecorderReason.ChannelizedWaveFileExpired), State, filename, true,
                C9RecorderReason.RecordingFileRotate, GatewayService, _logService,  _refreshLoginService,  _callComplianceListener);
            _complianceService.Process(complianceRequest);
        }
        
        public void UpdatePositionalAudio(PositionalAudio newPosition){
            PositionalAudio = newPosition;
        }

        /// <summary>
        /// A null connect value gives Momentary, true gives Down and false gives Up, all tagged
        /// with the diagnostic-processor source.
        /// </summary>
        public override void DiagnosticProcessorInvoke(bool? connect = null, AudioDeviceTarget? device = null)
        {
            Invoke(connect is null ? CompositeInvokeMode.Momentary : (connect.Value ? CompositeInvokeMode.Down : CompositeInvokeMode.Up), InvokeSource.DiagnosticProcessor, device);
        }

        public void Invoke(CompositeInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null) => Invoke(invokeMode, invokeSource, false, audioDeviceTarget);

        /// <summary>
        /// The shared path for every invocation. It drops the call when the button is offline, the
        /// gateway is reconnecting, or the button is listen-only. Otherwise it lets the button
        /// store decide what to connect or release and handles the result in ExecuteResult.
        /// </summary>
        private void Invoke(CompositeInvokeMode invokeMode, InvokeSource invokeSource, bool isMomentaryRelease = false, AudioDeviceTarget? audioDeviceTarget = null, InitiateCall initiateCallRequest = null, ReleaseCall releaseCallRequest = null)
        {
            if (invokeSource != InvokeSource.Hardware && _isPressedDown) //An added layer of protection to allow hardware to override the _isPressedDown variable if it's true
                _isPressedDown = false;
            _logService.Info($"Button pressed state={State}");
            
            // Nothing is sent to the button store in these cases. Remote callers have already
            // received their rejections in RemoteInvoke.
            if (State.IsOffline || GatewayService.Reconnecting){
                _logService.Info($"Button ignored state={State}");
                return;
            }
            
            if (IsListenOnly)
            {
                _logService.Info($"Button ignored Listen Only. State={State}");
                return;
            }

            // The flag set here stops the next socket update's rising gateway signal from ringing
            // again just after this user pressed the button.
            if (IsGatewayButton)
            {
                _logService.Info("IsGatewayButton=True");
                _isMouseDownGwRingerCheck = true;
                _soundPlayer.StopNotification(C9RefNum);
            }

            ButtonStore.OnConnectionStrategyInvoke<IShoutDownConnection, ShoutDownConnectionResult> (
                new ShoutDownConnectionRequest(invokeSource, this, invokeMode, audioDeviceTarget, AudioDeviceSelected, isMomentaryRelease)
                {
                    ExecuteResult = result =>
                    {
                        if (result.ToConnect != null)
                        {
                            // A device switch only moves the existing connection, so the
                            // call-duration start time is left unchanged.
                            if (result.IsSwitchingDevice)
                            {
                                _logService.Info($"Calling GatewayService.SwitchDevice Device={result.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                                GatewayService.SwitchDevice(C9RefNum, result.ToConnect.Device);
                                return;
                            }

                            _logService.Info($"Calling GatewayService.RingDownConnect Device={result.ToConnect.Device}, C9RefNum={Button.C9RefNum}");
                            GatewayService.ShoutdownConnect(Button.C9RefNum, true, result.ToConnect.Device);
                            // The start time is recorded when the connect is issued, not when the
                            // gateway confirms it.
                            CallDurationStartTime = DateTime.Now;
                        }
                        else
                        {
                            // Only remote callers are told about refusals. A refused Down reports
                            // Unauthorized for an unauthorized outcome, Busy in IBusy or AllBusy,
                            // and Failed otherwise.
                            if (invokeSource == InvokeSource.Remote)
                            {
                                if (invokeMode == CompositeInvokeMode.Down)
                                {
                                    _remoteControllerManager.SendReject(new RejectMessage
                                    {
                                        RejectionCode = result.Outcome == ConnectionResultOutcome.Unauthorized ? RejectionCode.Unauthorized : State.IsIBusy || State.IsAllBusy ? RejectionCode.Busy : RejectionCode.Failed,
                                        MessageType = RejectionMessageType.Rx,
                                        ConnectionId = new ConnectionId{ C9RefNumber = C9RefNum },
                                        InitiateCall = initiateCallRequest,
                                    });
                                }

                                if (invokeMode == CompositeInvokeMode.Up)
                                {
                                    // An Up whose release list does not contain this button,
                                    // including an empty list, is reported as AlreadyOff.
                                    if (result.ToRelease.All(c => c.Id != C9RefNum))
                                    {
                                        _remoteControllerManager.SendReject(new RejectMessage
                                        {
                                            RejectionCode = RejectionCode.AlreadyOff,
                                            MessageType = RejectionMessageType.Release,
                                            ConnectionId = new ConnectionId { C9RefNumber = C9RefNum },
                                            ReleaseCall = releaseCallRequest,
                                        });
                                    }
                                }

                            }
                        }
                        
                        return;
                    }
                });
        }

        /// <summary>
        /// bgmuteHs is true only in push-to-talk mode, for a session of the cached firm with both
        /// its global-mute and headset fields set to the expected values. The display name uses the
        /// directory info when available and otherwise the session's first name and user name.
        /// </summary>
        protected override ButtonUser GetButtonUser(Session session, BtnInfo info){
            bool bgmuteHs = PushToTalk && !string.IsNullOrEmpty(_myFirm) && session.Fname != null &&
                            session.Fname.Equals(_myFirm) &&
                            session.Gblmute != null && session.Gblmute.Equals(GBLMUTE_ON) &&
                            session.Hdst != null && session.Hdst.Equals(HDST_ON);
            return new ButtonUser(info != null ? info.FirstName + " " + info.LastName : session.FirstName + " " + session.Uname,
                session.Mic == MIC_ON,
                _warningToneService.IsShoutDownSessionWarningToneActivated(session, State) && !IsListenOnly,
                bgmuteHs);
        }

        /// <summary>
        /// Any real volume change is pushed to the board and cloud hub. The warning tone is
        /// recomputed only when the volume crosses zero, for example 0 to 5 or 5 to 0, but not 3 to
        /// 5.
        /// </summary>
        protected override void VolumeChanged(int oldVolume, int newVolume){
            if (oldVolume != newVolume){
                ButtonBoardService.UpdateButton(C9RefNum, State, PreviousState, ButtonLabel, newVolume, AudioDeviceType,
                    Priority, false, false);
                CloudHubService.UpdateButton(this, false);
                CloudHubService.TryDisplayCallWellVolumeMode(this, newVolume);
            }

            if (oldVolume == 0 && newVolume == 0 || oldVolume != 0 && newVolume != 0) return;
            IsWarningToneActivated = 
                !IsListenOnly && _warningToneService.UpdateSession(C9RefNum, State.IsIBusy || State.IsUBusy || State.IsAllBusy, Volume > 0,
                    AudioDeviceType,
                    Participants.ToList(), InitiallyRecorded);
        }

        /// <summary>
        /// "lhs" maps to the left handset and "rhs" to the right handset. Any other value,
        /// including null, falls back to the microphone.
        /// </summary>
        protected override void SetDeviceFromSo(Session me){
            if (me.Dev == "lhs")
            {
                AudioDeviceType = AudioDeviceTarget.LeftHandset;
            }
            else if (me.Dev == "rhs"){
                AudioDeviceType = AudioDeviceTarget.RightHandset;
            }
            else{
                AudioDeviceType = AudioDeviceTarget.Microphone;
            }
        }

        public override string ToString()
        {
            return $"{base.ToString()}, State: {State}, Device: {AudioDeviceType}, HandSet On : {IsHandsetOn}";
        }

        #region Compliance

        /// <summary>
        /// A compliance request with the logoff reason is sent only when the button is in one of
        /// the three busy states.
        /// </summary>
        public void OnLogOff(){
            var stateType = State;
            bool offlineTalking = stateType.IsIBusy || stateType.IsUBusy || stateType.IsAllBusy;
            
            if (offlineTalking)
            {
                var complianceRequest = new ShoutDownComplianceRequest(C9RefNum, Button.VcId.ToString(), Button.VcInstId.ToString(), UserInfo.SessionId, 
                    _assemblyService.GetArVersion(), UserPreferenceCacheService.Codec.OpusVad, InitiallyRecorded,
                    UserInfo.UserName, ButtonLabel, LastReceivedSo.UpdateRecorderReason(IRecorderReason.Logoff), stateType, C9RecorderReason.LogOff,
                    GatewayService, _logService,  _refreshLoginService,  _callComplianceListener);
                _complianceService.Process(complianceRequest);
            }
        }
        
        /// <summary>
        /// State is read inside the gateway queue callback, so the busy check sees the state at the
        /// moment the queue runs the callback.
        /// </summary>
        public override void TerminateComplianceOnButtonDeletion()
        {
            GatewayService.RunOnGatewayQueue(_ => {
                var stateType = State;
                bool offlineTalking = stateType.IsIBusy || stateType.IsUBusy || stateType.IsAllBusy;
                
                if (offlineTalking)
                {
                    var complianceRequest = new ShoutDownComplianceRequest(C9RefNum, Button.VcId.ToString(), Button.VcInstId.ToString(), UserInfo.SessionId, 
                        _assemblyService.GetArVersion(), UserPreferenceCacheService.Codec.OpusVad, InitiallyRecorded,
                        UserInfo.UserName, ButtonLabel, LastReceivedSo.UpdateRecorderReason(IRecorderReason.Unsubscribe), stateType, C9RecorderReason.ButtonDeletion,
                        GatewayService, _logService, _refreshLoginService,  _callComplianceListener);
                    _complianceService.Process(complianceRequest);
                }
            });
        }

        #endregion

        public override CallType CallType => CallType.ShoutDown;

        public override int SortPriority => 0;

        /// <summary>
        /// A null state counts as offline.
        /// </summary>
        public override bool IsOffline => State?.IsOffline ?? true;

        /// <summary>
        /// State is raised here explicitly, because the State setter raises only ConnectionState.
        /// </summary>
        public override void SetOffline()
        {
            base.SetOffline();
            State = ShoutDownState.Offline;
            RaisePropertyChanged(nameof(State));
        }

        /// <summary>
        /// In latching mode only key-down acts, with Momentary. When latching is enforced, the
        /// first key-down sets ForceLatched. Otherwise a key-down sends Momentary and returns true,
        /// and the key-up sends Up as a momentary release. The method returns true only for that
        /// key-down.
        /// </summary>
        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            if (isLatching)
            {
                if (isKeyDown)
                {
                    Invoke(CompositeInvokeMode.Momentary, InvokeSource.Hardware, audioDeviceTarget);
                }
            }
            else
            {
                var shouldForceLatching = ButtonStore.IsLatchingEnforced(CallType, isKeyDown, ForceLatched);
                if (shouldForceLatching)
                {
                    if (isKeyDown)
                    {
                        ForceLatched = true;
                        Invoke(CompositeInvokeMode.Momentary, InvokeSource.Hardware, audioDeviceTarget);
                    }
                }
                else
                {
                    // Mouse presses never change _isPressedDown, so only keys and touch can hold
                    // the button in activities.
                    if (hardwareType != HardwareType.Mouse) _isPressedDown = isKeyDown;
                    if (isKeyDown)
                    {
                        Invoke(CompositeInvokeMode.Momentary, InvokeSource.Hardware, audioDeviceTarget);
                        return true;
                    }

                    Invoke(CompositeInvokeMode.Up, InvokeSource.Hardware, isMomentaryRelease: true, audioDeviceTarget);
                }
            }
            return false;
        }
        
        /// <summary>
        /// Invokes the button with its own source and no momentary-release flag.
        /// </summary>
        public void SymphonyInvoke(CompositeInvokeMode invokeMode, AudioDeviceTarget? audioDeviceTarget = null)
        {
            Invoke(invokeMode, InvokeSource.Symphony, false, audioDeviceTarget);
        }

        /// <summary>
        /// Checks each refusal before invoking and sends a rejection to the remote controller.
        /// Listen-only buttons get Failed, Offline and Reconnecting get their own codes, and a Down
        /// on an unusable or missing device gets Unauthorized. Down maps to an Rx rejection, Up to
        /// a Release rejection and any other mode to Unknown.
        /// </summary>
        public void RemoteInvoke(CompositeInvokeMode invokeMode, string header, AudioDeviceTarget? audioDeviceTarget = null,  InitiateCall? initiateCallRequest = null, ReleaseCall? releaseCallRequest = null)
        {
            if (IsListenOnly)
            {
                _remoteControllerManager.SendReject(new RejectMessage
                {
                    RejectionCode = RejectionCode.Failed,
                    MessageType = invokeMode == CompositeInvokeMode.Down 
                    ? RejectionMessageType.Rx 
                    : invokeMode == CompositeInvokeMode.Up 
                    ? RejectionMessageType.Release 
                    : RejectionMessageType.Unknown,
                    ConnectionId = new ConnectionId{ C9RefNumber = C9RefNum },
                    InitiateCall = initiateCallRequest,
                    ReleaseCall = releaseCallRequest,
                });

                _logService.Info($"Button ignored Listen Only. State={State}");
                return;
            }
            
            if (State.IsOffline || GatewayService.Reconnecting){
                _remoteControllerManager.SendReject(new RejectMessage
                {
                    RejectionCode = State.IsOffline ? RejectionCode.Offline : RejectionCode.Reconnecting,
                    MessageType = invokeMode == CompositeInvokeMode.Down 
                    ? RejectionMessageType.Rx 
                    : invokeMode == CompositeInvokeMode.Up 
                    ? RejectionMessageType.Release 
                    : RejectionMessageType.Unknown,
                    ConnectionId = new ConnectionId{ C9RefNumber = C9RefNum },
                    InitiateCall = initiateCallRequest,
                    ReleaseCall = releaseCallRequest,
                });
                _logService.Info($"Button ignored state={State}");
                return;
            }

            // A Down with no device or with None skips these checks and leaves the device choice
            // to the connection strategy.
            if (invokeMode == CompositeInvokeMode.Down && audioDeviceTarget.HasValue && audioDeviceTarget.Value != AudioDeviceTarget.None)
            {
                // The property pattern also matches a null device, so a missing microphone is
                // refused the same way as an unusable one.
                if (audioDeviceTarget.Value == AudioDeviceTarget.Microphone && AudioDeviceManager.Microphone is not {  IsUsable:  DeviceUsableMode.Usable})
                {
                    _remoteControllerManager.SendReject(new RejectMessage
                    {
                        RejectionCode = RejectionCode.Unauthorized,
                        MessageType = RejectionMessageType.Rx,
                        ConnectionId = new ConnectionId{ C9RefNumber = C9RefNum },
                        InitiateCall = initiateCallRequest
                    });
                    return;
                }
                if (audioDeviceTarget.Value == AudioDeviceTarget.LeftHandset && AudioDeviceManager.LeftHandset is not {  IsUsable:  DeviceUsableMode.Usable})
                {
                    _remoteControllerManager.SendReject(new RejectMessage
                    {
                        RejectionCode = RejectionCode.Unauthorized,
                        MessageType = RejectionMessageType.Rx,
                        ConnectionId = new ConnectionId{ C9RefNumber = C9RefNum },
                        InitiateCall = initiateCallRequest
                    });
                    return;
                }
                if (audioDeviceTarget.Value == AudioDeviceTarget.RightHandset && AudioDeviceManager.RightHandset is not {  IsUsable:  DeviceUsableMode.Usable})
                {
                    _remoteControllerManager.SendReject(new RejectMessage
                    {
                        RejectionCode = RejectionCode.Unauthorized,
                        MessageType = RejectionMessageType.Rx,
                        ConnectionId = new ConnectionId{ C9RefNumber = C9RefNum },
                        InitiateCall = initiateCallRequest
                    });
                    return;
                }
            }

            Invoke(invokeMode, InvokeSource.Remote, false, audioDeviceTarget, initiateCallRequest, releaseCallRequest);
        }
        

        public CallStatus GetRemoteStatus()
        {
            return _remoteStatusUploader.GenerateStatusUpdate(C9RefNum);
        }

        /// <summary>
        /// Reports a change from the current state to Offline using the last socket object, with
        /// the final flag set to true.
        /// </summary>
        public void RemoteButtonDeleted()
        {
            _remoteStatusUploader.SendStatusUpdate(_remoteControllerManager, this, State, ShoutDownState.Offline, LastReceivedSo, true);
        }
        #region Touch
        /// <summary>
        /// Created in the constructor. It routes touch presses through the click-mode service using
        /// the current latching setting.
        /// </summary>
        public ICommand TouchInvokeCommand { get; }
        #endregion
    }
}

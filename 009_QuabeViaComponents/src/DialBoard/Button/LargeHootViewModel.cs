/*
 * Drives one large hoot button from the socket objects pushed to it, which are passed to
 * SoUpdated. SetState gives the far-end users, the own session and its mic flag to
 * LargehootStateMachine to get the next HootState. It then rebuilds the active talkers and queues
 * UI, button-board and float updates on the dispatcher. When the state moves from UBusy to Active,
 * those UI updates wait for a hang time. GenerateActivityRecord turns each old/new state pair into
 * activity record rows, and these rows share state across calls: the push-to-talk code, the
 * segment timestamp, the call record id and string, and the segment device. The wave-file expiry
 * handlers, global release and log off feed into the same record path, so they all depend on that
 * shared state.
 */
namespace QuabeVia.Components.DialBoard.Button
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using MineTra.Components.Gateway;
    using MineTra.Contracts;
    using C9CallTypes.CloudDialTone.Contracts;
    using MineTra.Contracts.Gateway.Models;
    using DrameNix.Common;
    using DrameNix.Common.Components.ActivityRecord;
    using DrameNix.Common.Components.ApplicationConfiguration;
    using DrameNix.Common.Components.Audio;
    using DrameNix.Common.Components.Core;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.Components.Notifications;
    using DrameNix.Common.Components.Pagination;
    using DrameNix.Contracts.Pagination;
    using DrameNix.Common.Components.RestCall;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.Concurrency;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CallConnections;
    using DrameNix.Common.DialPadState.CloudHub;
    using DrameNix.Common.DialPadState.Models;
    using DrameNix.Common.DialPadState.UIClickMode;
    using DrameNix.Common.DispatcherProvider;
    using DrameNix.Common.Events;
    using DrameNix.Common.Extensions;
    using DrameNix.Common.Models;
    using DrameNix.Common.Models.Groups;
    using DrameNix.Contracts;
    using C9StateMachine;
    using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
    using QuabeVia.Components.RequestInvitation;
    using QuabeVia.Components.Transcription;
    using QuabeVia.Converter;
    using C9ButtonBoard.Contracts;
    using C9ButtonBoard.Contracts.Services;
    using Prism.Commands;
    using Prism.Events;
    using Prism.Services.Dialogs;
    using C9Logging.Contracts;
    using C9CallTypes.Composite.Contracts;

    // Following resharper suggestion 
    // ReSharper disable ConditionIsAlwaysTrueOrFalse 

    // ReSharper disable once ClassNeverInstantiated.Global
    public class LargeHootViewModel : HootViewModel, ILargeHootViewModel
    {
        /// <summary>
        /// Supplies the GUIDs used as call record ids and stores every activity row written by
        /// AddToActivityRecord.
        /// </summary>
        private readonly IActivityRecordStringService _dbActivityRecordStringService;
        /// <summary>
        /// Used only by ToString to render the current state as text.
        /// </summary>
        private readonly StateToStringConverter _stateToStringConverter = new StateToStringConverter();
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IEventAggregator _eventAggregator;
        private readonly ITranscriptionService _transcriptionService;
        private readonly IDialogService _dialogService;

        /// <summary>
        /// These string constants select branches in AddActivityRecordToDb, are compared with
        /// socket session fields (MIC_ON against Mic, GATEWAY against Fname), or are written
        /// literally into activity rows; REMOTE_ON is the "true" value of audioDeviceFailure.
        /// </summary>
        private const string CR_HOOT = "crHOOT";
        private const string MIC_ON = "on";
        private const string REMOTE_ON = "true";
        private const string GATEWAY = "GATEWAY";
        private const string CR_START = "start";
        private const string CALL_START = "CallStart";
        private const string CALL_STOP = "CallStop";
        private const string WAVE_FILE_EXPIRED = "WaveFileExpired";
        private const string NA = "NA";
        private const string REMOTE_USER = "Remote User";
        private const string AUTO_DISCONNECT_MIC = "AutoDisconnectMic";
        private const string C9_CLIENT = "c9client";
        private const string PUSH_TO_TALK = "ptt";
        /// <summary>
        /// Holds back the delayed UI update after a UBusy to Active change; setting it ends the
        /// hang-time wait early when another socket object arrives.
        /// </summary>
        private readonly ManualResetEvent _waitHandle = new ManualResetEvent(false);
        private bool _isRinging;
        /// <summary>
        /// Push-to-talk code of the open segment, as assigned in GenerateActivityRecord: 0 none, 1
        /// IBusy, 2 UBusy, 3 AllBusy. OnGlobalRelease acts only while it is above zero.
        /// </summary>
        private int _ptt;
        /// <summary>
        /// Timestamp written as ts on push-to-talk rows; it is renewed when a segment starts, when
        /// the device changes and when a wave file rotates.
        /// </summary>
        private string _pttEventTimeStamp;
        /// <summary>
        /// Built from _callRecordId and appended to every row, so all rows of one segment carry the
        /// same call record text.
        /// </summary>
        private string _callRecordString;
        /// <summary>
        /// Stamped on the Offline to Active change and written as ts in the call start row.
        /// </summary>
        private string _connectTimeStamp;
        /// <summary>
        /// Device the open push-to-talk segment was started on; a different device later closes the
        /// segment with a "0" row against this device.
        /// </summary>
        private AudioDeviceTarget _previousAudioDeviceType;
        private string _callRecordId;
        /// <summary>
        /// Mic-on talkers taken from the latest socket object; the whole list is replaced on each
        /// update, never edited in place.
        /// </summary>
        private IEnumerable<Talker> _currentSoTalkers = new List<Talker>();

        /// <summary>
        /// Pending delayed UI update, or null when nothing is waiting; it is cleared by that
        /// update's own continuation.
        /// </summary>
        private Task _task;
        // ReSharper disable once RedundantDefaultMemberInitializer
        private HootState _state;
        /// <summary>
        /// Device seen by the previous StateChangeAffectsRecording call, so that a device switch
        /// counts as a recording change once.
        /// </summary>
        private AudioDeviceTarget _previousRecordingAudioDevice;

        /// <summary>
        /// Stores the services this class uses directly, hooks the global release event, starts the
        /// button Offline with no end users, and wires the UI invoke and release commands.
        /// </summary>
        public LargeHootViewModel(ILogService logService, IEventAggregator eventAggregator,
            IRefreshLoginService refreshLoginService,
            IActivityRecordStringService dbActivityRecordStringService,
            IGatewayService gatewayService, IAudioControl audioControl, IButtonBoardService buttonBoardService,
            IApplicationSettingsCacheService applicationSettingsCacheService, IUserInfoCacheService userInfoCacheService,
            IUserPreferenceCacheService userPreferenceCacheService, IAssemblyService assemblyService,
            IButtonStore buttonStore, IWaveFileExpirationManager waveFileExpiringTimer, ITranscriptionService transcriptionService,
            IAudioDeviceManager audioDeviceManager, IInvitationService invitationService, IDispatcherProvider dispatcherProvider,
            IDialogService dialogService, ITaskFactory taskFactory, IProtobufService protobufService, 
            INotificationService notificationService, IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService, 
            ICloudHubService cloudHubService, IPaginationFloatManager paginationFloatManager,
            IUIClickModeService uiClickModeService) :
            base(logService, gatewayService, audioControl, buttonBoardService, applicationSettingsCacheService,
                userPreferenceCacheService, refreshLoginService, assemblyService, buttonStore, waveFileExpiringTimer, 
                audioDeviceManager, invitationService, dispatcherProvider,
                taskFactory, protobufService, eventAggregator, notificationService,
                buttonBoardPreferenceCacheService, cloudHubService, paginationFloatManager, uiClickModeService)
        {
            _eventAggregator = eventAggregator;
            _transcriptionService = transcriptionService;
            _dialogService = dialogService;
            _dbActivityRecordStringService = dbActivityRecordStringService;
            _userInfoCacheService = userInfoCacheService;

            // The payload is discarded and OnGlobalRelease runs on a background thread, not the UI
            // thread, each time the event is published.
            _eventAggregator.GetEvent<GlobalRelease>().Subscribe(_ => OnGlobalRelease(), ThreadOption.BackgroundThread);

            // Both State and PreviousState start Offline, so the first socket object is always
            // judged as a move out of Offline.
            State = HootState.Offline;
            PreviousState = HootState.Offline;

            EndUsers = new List<FarEndUserInformation>();
            // A null parameter gives a local-only invoke and any non-null one gives Both; the
            // parameter is also cast to AudioDeviceTarget?, so passing
            // AudioDeviceTarget.LeftSpeaker invokes Both on the left speaker, while a non-device
            // object gives Both with a null device.
            InvokeAction = o =>
            {
                Invoke(o == null 
                    ? CompositeInvokeMode.Local 
                    : CompositeInvokeMode.Both, InvokeSource.UI,
                    o as AudioDeviceTarget?);
            };
            ReleaseCommand = new DelegateCommand(() => { Invoke(CompositeInvokeMode.Release, InvokeSource.UI); });
        }

        /// <summary>
        /// Pushes the button to the cloud hub, then puts it on or takes it off the float list. It
        /// is put on only when floating is allowed and the current state belongs in activities.
        /// </summary>
        public override void UpdateActivitiesOnFloat()
        {
            var active = AllowFloat && State.IsInActivities();
            CloudHubService.UpdateButton(this);
            PaginationFloatManager.SetItem(this, active);
        }

        public override bool StateChangeAffectsRecording()
        {
            // A change counts only if the base reports one or the device moved since the last
            // call, and the button is a talker or the user's hoot info forces recording. For
            // example, a device switch on a button that is not a talker, without forced recording,
            // gives false.
            var affected = (base.StateChangeAffectsRecording() ||
                                   _previousRecordingAudioDevice != AudioDeviceType) &&
                                    (Button.IsTalker ||
                                    _userInfoCacheService.Value?.HootInfo?.ForceRecorded == true);
            // Stored after the check, so each device switch is reported by one call only; the next
            // call compares against this device.
            _previousRecordingAudioDevice = AudioDeviceType;
            return affected;
        }

        /// <summary>
        /// Any call to this override throws; the button users of this class come from
        /// RefreshButtonUsers.
        /// </summary>
        protected override ButtonUser GetButtonUser(Session session, BtnInfo info) => throw new NotSupportedException();

        // ReSharper disable once IdentifierTypo
        protected override void OnMouseRight(bool callWell = false)
        {
            if (PaginationFloatManager.IsOnFavorites(this))
            {
                _logService.Kpi("Large Hoot Right Click Favorite used");
            }
            else if (callWell)
            {
                _logService.Kpi("Large Hoot Right Click Call Well used");
            }
            else
            {
                _logService.Kpi("Large Hoot Right Click Button used");
            }
            RefreshButtonUsers();
        }

        // ReSharper disable once RedundantOverriddenMember
        public override void DiagnosticProcessorInvoke(bool? connect = null, AudioDeviceTarget? device = null)
        {
            Invoke(connect == null
                ? CompositeInvokeMode.Local
                : connect.Value ? CompositeInvokeMode.Both : CompositeInvokeMode.Release, InvokeSource.Diagnostic, device);
        }

        /// <summary>
        /// Lists every active talker on the button except the logged-in user, named "first last",
        /// and replaces ButtonUsers with a new collection instead of editing the old one.
        /// </summary>
        private void RefreshButtonUsers()
        {
            var buttonUsers = new ObservableCollection<ButtonUser>();
            foreach (var talker in Button.Talkers.Where(x => x.UserName != UserInfo.UserName && x.IsActive))
            {
                buttonUsers.Add(new HootButtonUser(talker.IsActive, talker.FirstName + " " + talker.LastName, false, false, false));
            }

            ButtonUsers = buttonUsers;
        }

        /// <summary>
        /// Notifies the button store only on the change into a call-well-ready state; leaving
        /// readiness or staying in it sends nothing.
        /// </summary>
        private void TryUpdateIsReady(HootState oldState, HootState newState)
        {
            var isOldStateReady = oldState.IsCallWellReady();
            var isNewStateReady = newState.IsCallWellReady();
            if (isOldStateReady != isNewStateReady && isNewStateReady)
            {
                ButtonStore.NotifyCallWellReady(this);
            }
        }

        /// <summary>
        /// CanAddIntoActivity follows the new state every time, but the float manager is touched
        /// only when float is allowed and activity membership actually flips.
        /// </summary>
        private void TryUpdateActivitiesList(HootState oldState, HootState newState)
        {
            var oldStateInActivities = oldState.IsInActivities();
            var newStateInActivities = newState.IsInActivities();

            CanAddIntoActivity = newState.IsInActivities();

            if (AllowFloat && oldStateInActivities != newStateInActivities)
            {
                PaginationFloatManager.SetItem(this, newStateInActivities);
            }
        }

        /// <summary>
        /// Without Hoot data it logs and returns, leaving GatewayInitialized untouched. Otherwise
        /// it joins the multicast channel on the incoming hoot device at the configured volume and
        /// marks the gateway initialized whatever the connect call returns.
        /// </summary>
        public override void InitializeGateway(bool globalMute, bool privacy, bool enableAudiohistory, bool initGateway = true)
        {
            if (Button.Hoot == null)
            {
                _logService.Info($"Button Hoot attribute is null for: {Button.C9RefNum}.  Gateway has not been initialised as a result.");
                return;
            }

            Volume = GetVolumeFromSettings();

            var connected = GatewayService.ConnectMulticastCh(Button, Volume, InitiallyRecorded, AudioDeviceManager.IncomingHootDevice);
            _logService.Info($"Called GatewayService.ConnectMulticastCh: {connected}");

            GatewayInitialized = true;
        }

        /// <summary>
        /// The return value says whether the key is now held. In latching mode, key-down toggles
        /// through a Local invoke and key-up is ignored, so it always returns false. In momentary
        /// mode, key-down invokes Local and returns true, and key-up invokes Release and returns
        /// false.
        /// </summary>
        public bool HardwarePress(bool isKeyDown, bool isLatching = false,
            AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            if (isLatching)
            {
                if (isKeyDown)
                {
                    Invoke(CompositeInvokeMode.Local, InvokeSource.HardwareSwitch, audioDeviceTarget);
                }

                return false;
            }

            if (isKeyDown)
            {
                Invoke(CompositeInvokeMode.Local, InvokeSource.HardwareSwitch, audioDeviceTarget);
                return true;
            }

            Invoke(CompositeInvokeMode.Release, InvokeSource.HardwareSwitch, audioDeviceTarget);
            return false;
        }

        /// <summary>
        /// Acts only on expired files whose name starts with "hoot", on this button's device, while
        /// busy and not channelized. It then requests a transcription and writes the file-change
        /// rows through GenerateActivityRecord, passing equal old and new states with isRecFileChg
        /// set.
        /// </summary>
        public override void OnWaveFileExpired(object sender, WaveFileExpiredArgs args)
        {
            if (!args.FileName.StartsWith("hoot"))
            {
                return;
            }
            
            if (AudioDeviceType != args.AudioDeviceTarget)
            {
                return;
            }

            if (!IsBusy)
            {
                return;
            }

            if (LastReceivedSo.IsRecordingChannelized())
            {
                return;
            }

            _transcriptionService.CreateOrUpdateLocalTranscriptionRequest(ButtonLabel,
                Path.GetFileNameWithoutExtension(args.FileName),
                EndUsers.Select(x => x.Name).ToList(),
                CallType);
            
            // Talkers are written as LastName(UserId)* joined by semicolons; two talkers A with id
            // 12 and B with id 40 give "A(12)*;B(40)*".
            GenerateActivityRecord(State, State,
                string.Join(";", _currentSoTalkers.Select(x => x.LastName + "(" + x.UserId + ")*")),
                EndUsers, args.AudioDeviceTarget, true, LastReceivedSo.DeviceFailureFlag, args.FileName, false, true);
        }

        /// <summary>
        /// The channelized counterpart has no file-name or channelization check and passes
        /// isMultiChannelRecording as false; otherwise it follows the same transcription and record
        /// path.
        /// </summary>
        public override void ChannelizedWaveFileExpired(AudioDeviceTarget device, string filename)
        {
            if (AudioDeviceType != device)
            {
                return;
            }

            if (!IsBusy)
            {
                return;
            }

            _transcriptionService.CreateOrUpdateLocalTranscriptionRequest(ButtonLabel,
                Path.GetFileNameWithoutExtension(filename),
                EndUsers.Select(x => x.Name).ToList(),
                CallType);

            GenerateActivityRecord(State, State,
                string.Join(";", _currentSoTalkers.Select(x => x.LastName + "(" + x.UserId + ")*")),
                EndUsers, device, false, LastReceivedSo.DeviceFailureFlag, filename, false, true);
        }

        /// <summary>
        /// Only "lhs" and "rhs" pick a side; any other value, including null, falls to All.
        /// </summary>
        protected override void SetDeviceFromSo(Session me)
        {
            if (me.Dev == "lhs")
            {
                AudioDeviceType = AudioDeviceTarget.LeftSpeaker;
            }
            else if (me.Dev == "rhs")
            {
                AudioDeviceType = AudioDeviceTarget.RightSpeaker;
            }
            else
            {
                AudioDeviceType = AudioDeviceTarget.All;
            }
        }

        /// <summary>
        /// Any exception raised while applying a socket object is logged and swallowed, so the
        /// caller continues with the next update.
        /// </summary>
        public override void SoUpdated(SocketObject socketObject)
        {
            try
            {
                SetState(socketObject);
            }

            catch (Exception ex)
            {
                _logService.Error(ex);
            }
        }

        public override string ToString()
        {
            return string.Format("{0}, State: {1}, Device: {2}, HandSet On : {3}", base.ToString(),
                _stateToStringConverter.Convert(State, State.GetType(), null, null), AudioDeviceType, IsHandsetOn);
        }

        /// <summary>
        /// Names are first and last name of each mic-on talker from the latest socket object.
        /// </summary>
        protected override IEnumerable<string> GetCurrentTalkers()
        {
            return _currentSoTalkers.Select(x=> $"{x.FirstName} {x.LastName}");
        }

        public override void UnsubscribeFromChannel()
        {
            GatewayService.DisconnectMulticastCh(Button);
        }

        /// <summary>
        /// The incoming-call toast is raised only when entering UBusy from a state that is neither
        /// UBusy nor AllBusy; leaving UBusy for any state closes it.
        /// </summary>
        private void UpdateToastNotification(HootState oldState, HootState newState)
        {
            if (newState.IsUBusy && !oldState.IsUBusy && !oldState.IsAllBusy)
            {
                // When switching to AllBusy in multi channelized recording the OldState will be AllBusy as well.
                // In that case the Notification is displayed anyway.
                _eventAggregator.GetEvent<IncomingCall>().Publish(new IncomingCallInfo(CallType.Large, C9RefNum, ButtonLabel, ButtonContentString, AllowPopupNotification));
            }
            else if (!newState.IsUBusy && oldState.IsUBusy)
            {
                _eventAggregator.GetEvent<IncomingCallCloseToast>().Publish(new IncomingCallCloseToastInfo(C9RefNum));
            }
        }

        /// <summary>
        /// Wraps this button in HootSettings, runs its setup, and opens the "AdvancedSettings"
        /// dialog with it under the key "settings"; there is no callback here, and ApplySettings is
        /// where HootSettings values come back into the button.
        /// </summary>
        public override void ShowAdvancedSettings()
        {
            var settings = new HootSettings(this, CloudHubService);
            settings.Setup();
            var parameters = new DialogParameters
            {
                { "settings", settings }
            };

            _logService.Kpi("Large Hoot Advanced Settings used");
            _dialogService.ShowDialog("AdvancedSettings", parameters, null);
        }

        public override bool GetIsReadyForCallWell()
        {
            return State.IsCallWellReady();
        }

        /// <summary>
        /// Settings of any other type leave the button unchanged.
        /// </summary>
        public override void ApplySettings(Settings settings)
        {
            if (settings is not HootSettings hootSettings)
            {
                return;
            }

            AllowFloat = hootSettings.Float;
            IsLatching = hootSettings.IsLatching;
            AllowPopupNotification = hootSettings.PopUp;
        }

        /// <summary>
        /// An unchanged volume pushes nothing; otherwise the button board and cloud hub get the new
        /// value and the call well may show its volume mode.
        /// </summary>
        protected override void VolumeChanged(int oldVolume, int newVolume)
        {
            if (oldVolume != newVolume)
            {
                ButtonBoardService.UpdateButton(C9RefNum, State, PreviousState, ButtonLabel, newVolume, AudioDeviceType);
                CloudHubService.UpdateButton(this);
                CloudHubService.TryDisplayCallWellVolumeMode(this, newVolume);
            }
        }

        /// <summary>
        /// Builds a row as comma-separated key=value notes. The audioDeviceFailure part is "true"
        /// only when the failure flag matches the given device, and the timestamp keys ts, tsnow,
        /// tsserver and tsrtt end each note. For example, a call start row reads
        /// "cr=start,crEvent=NA,&lt;call record&gt;,audioDeviceFailure=false,ts=&lt;connect&gt;,…".
        /// </summary>
        private void AddActivityRecordToDb(string crType, string crEvent, string talkers, string activeUsers, AudioDeviceTarget device, DeviceFailureFlag deviceFailureFlag, string fileName = "", bool isMultiChannelRecording = false)
        {
            var opusVad = UserPreferenceCacheService.Codec.OpusVad ? "ext=opus," : "";
            var multiChannelRecording = isMultiChannelRecording ? "multiChannelRecording=true," : string.Empty;
            var audioDeviceFailure = "audioDeviceFailure=" +
                                     (deviceFailureFlag.MatchesDevice(device) ? REMOTE_ON : "false") +
                                     ",";

            switch (crType)
            {
                case CALL_START:
                {
                    // A call start always opens a new record id and tells the gateway about it
                    // with the connect time before the call record string is rebuilt from it.
                    _callRecordId = _dbActivityRecordStringService.GetGuid().ToString("N");
                    GatewayService.SetUiCallId(Button.C9RefNum, _callRecordId, _connectTimeStamp);
                    _callRecordString = GenerateCallRecordString(_callRecordId);
                    var notes = $"cr={CR_START}," +
                                $"crEvent={crEvent}," +
                                $"{_callRecordString}," +
                                $"{audioDeviceFailure}" +
                                $"ts={_connectTimeStamp}," +
                                $"tsnow={RefreshLoginService.LocalTimeEpochMs}," +
                                $"tsserver={RefreshLoginService.ServerTimeEpochMs}," +
                                $"tsrtt={RefreshLoginService.ServerRoundtripMs}";
                    AddToActivityRecord(fileName, notes);
                }
                    break;
                case PUSH_TO_TALK:
                {
                    // The file= part, and with it the opus extension marker, is added only when a
                    // file name was given.
                    var audioInterface = string.IsNullOrEmpty(fileName) ? "" : "file=" + fileName + "," + opusVad;
                    var notes = $"cr=ptt,crEvent={crEvent}," +
                                $"crActive={activeUsers}," +
                                $"users={talkers}," +
                                $"iface={device.ToiFace()}," +
                                $"{audioInterface}" +
                                $"{multiChannelRecording}" +
                                $"{_callRecordString}," +
                                $"{audioDeviceFailure}" +
                                $"ts={_pttEventTimeStamp}," +
                                $"tsnow={RefreshLoginService.LocalTimeEpochMs}," +
                                $"tsserver={RefreshLoginService.ServerTimeEpochMs}," +
                                $"tsrtt={RefreshLoginService.ServerRoundtripMs}";
                    
                    AddToActivityRecord(fileName, notes);
                }
                    break;
                // Writes two rows. The first closes the old file with crEvent=0 under the old
                // timestamp; after a fresh timestamp, the second opens the new file. Swapping the
                // timestamp step would give both rows the same ts.
                case WAVE_FILE_EXPIRED:
                {
                    var notes = $"cr=ptt,crEvent=0," +
                                $"crReason=recFileChg," +
                                $"{_callRecordString}," +
                                $"iface={device.ToiFace()}," +
                                $"{audioDeviceFailure}" +
                                $"ts={_pttEventTimeStamp}," +
                                $"tsnow={RefreshLoginService.LocalTimeEpochMs}," +
                                $"tsserver={RefreshLoginService.ServerTimeEpochMs}," +
                                $"tsrtt={RefreshLoginService.ServerRoundtripMs}";
                    
                    AddToActivityRecord(fileName, notes);
                    _pttEventTimeStamp = RefreshLoginService.GenerateTimeStampString();

                    notes = $"cr=ptt,crEvent={crEvent}," +
                            $"crActive={activeUsers}," +
                            $"users={talkers}," +
                            $"crReason=recFileChg," +
                            $"file={fileName}," +
                            $"{opusVad}" +
                            $"{multiChannelRecording}" +
                            $"iface={device.ToiFace()}," +
                            $"{_callRecordString}," +
                            $"{audioDeviceFailure}" +
                            $"ts={_pttEventTimeStamp}," +
                            $"tsnow={RefreshLoginService.LocalTimeEpochMs}," +
                            $"tsserver={RefreshLoginService.ServerTimeEpochMs}," +
                            $"tsrtt={RefreshLoginService.ServerRoundtripMs}";
                    
                    AddToActivityRecord(fileName, notes);
                }
                    break;
                    
                // A call stop adds no row.
                case CALL_STOP:
                    break;
            }
        }

        /// <summary>
        /// Adds the failed-device text built from the file name, then stores the row with the
        /// current EndUsers property, group id and label. SetState updates EndUsers before records
        /// are generated, so rows carry the new users.
        /// </summary>
        private void AddToActivityRecord(string fileName, string notes)
        {
            var groupId = Button.GroupId.ToString();
            notes += fileName.ToFailedDeviceInfo();

            _dbActivityRecordStringService.Add(UserInfo.UserName, CallRecordType.Activity, CR_HOOT, C9_CLIENT, notes,
                C9RefNum, EndUsers, groupId, ButtonLabel);
        }

        /// <summary>
        /// Maps each old/new state pair to rows and updates the segment state. Entering IBusy or
        /// UBusy from Active opens a segment with a new id. Later moves between busy states reuse
        /// the id and write the new code. A device change closes the old device with "0" and then
        /// reopens the segment under a new timestamp. For example, going from UBusy on the left
        /// speaker to AllBusy on the right writes "0" for left, then 3 for right.
        /// </summary>
        private void GenerateActivityRecord(HootState oldState, HootState newState, string talkers,
            IEnumerable<FarEndUserInformation> endUsers, AudioDeviceTarget deviceType, bool isMultiChannelRecording,
            DeviceFailureFlag deviceFailureFlag, string fileName = "", bool isUsersChanged = false, bool isRecFileChg = false)
        {
            // Active users are the other parties by default; IBusy lists only the local user, and
            // AllBusy puts the local user first. For example, user u1 with end users a and b gives
            // "u1;a;b".
            var activeUsers = string.Join(";", endUsers.Select(e => e.Name));
            if (newState.IsIBusy)
            {
                activeUsers = UserInfo.UserName ?? "";
            }
            else if (newState.IsAllBusy)
            {
                activeUsers = UserInfo.UserName + ";" + activeUsers;
            }

            // Entering the active state from offline stamps the connect time, which the call
            // start record carries as its ts.
            if (oldState.IsOffline)
            {
                if (newState.IsActive)
                {
                    _connectTimeStamp = RefreshLoginService.GenerateTimeStampString();

                    AddActivityRecordToDb(CALL_START, NA, talkers, activeUsers, deviceType, deviceFailureFlag);
                }
            }
            else if (oldState.IsActive)
            {
                // A new segment gets a fresh timestamp and record id, the gateway is told, and the
                // record string is rebuilt before the row, so the row already carries the new id.
                if (newState.IsIBusy)
                {
                    _ptt = 1;
                    _previousAudioDeviceType = deviceType;
                    _pttEventTimeStamp = RefreshLoginService.GenerateTimeStampString();
                    _callRecordId = _dbActivityRecordStringService.GetGuid().ToString("N");
                    GatewayService.SetUiCallId(Button.C9RefNum, _callRecordId, _pttEventTimeStamp);
                    _callRecordString = GenerateCallRecordString(_callRecordId);

                    AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag,
                        fileName, isMultiChannelRecording);
                }
                else if (newState.IsUBusy)
                {
                    _ptt = 2;
                    _previousAudioDeviceType = deviceType;
                    _pttEventTimeStamp = RefreshLoginService.GenerateTimeStampString();
                    _callRecordId = _dbActivityRecordStringService.GetGuid().ToString("N");
                    GatewayService.SetUiCallId(Button.C9RefNum, _callRecordId, _pttEventTimeStamp);
                    _callRecordString = GenerateCallRecordString(_callRecordId);

                    AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag,
                        fileName, isMultiChannelRecording);
                }
                else if (newState.IsOffline)
                {
                    AddActivityRecordToDb(CALL_STOP, AUTO_DISCONNECT_MIC, talkers, activeUsers, deviceType, deviceFailureFlag);
                }
            }
            else if (oldState.IsIBusy)
            {
                if (newState.IsActive)
                {
                    _ptt = 0;
                    AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag);
                }
                else if (newState.IsIBusy)
                {
                    if (isUsersChanged)
                    {
                        AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag);
                    }

                    if (isRecFileChg)
                    {
                        AddActivityRecordToDb(WAVE_FILE_EXPIRED, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag,
                            fileName, isMultiChannelRecording);
                    }
                }
                else if (newState.IsAllBusy)
                {
                    _ptt = 3;
                    AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag);
                }
                else if (newState.IsOffline)
                {
                    _ptt = 0;
                    AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag);
                }
            }
            else if (oldState.IsUBusy)
            {
                if (newState.IsActive)
                {
                    _ptt = 0;
                    AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag);
                }
                else if (newState.IsAllBusy)
                {
                    // The segment keeps its record id here; only the device, timestamp and gateway
                    // call id stamp are renewed before the code 3 row.
                    if (_previousAudioDeviceType != deviceType)
                    {
                        AddActivityRecordToDb(PUSH_TO_TALK, "0", talkers, activeUsers, _previousAudioDeviceType, deviceFailureFlag);
                        _previousAudioDeviceType = deviceType;
                        _pttEventTimeStamp = RefreshLoginService.GenerateTimeStampString();
                        GatewayService.SetUiCallId(Button.C9RefNum, _callRecordId, _pttEventTimeStamp);
                    }
                    _ptt = 3;
                    AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag,
                        fileName, isMultiChannelRecording);
                }
                else if (newState.IsUBusy)
                {
                    // Code 2 is kept. The optional rows come in a fixed order: users change, then
                    // file change, then the device close and reopen pair.
                    _ptt = 2;
                    if (isUsersChanged)
                    {
                        AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag);
                    }
                    
                    if (isRecFileChg)
                    {
                        AddActivityRecordToDb(WAVE_FILE_EXPIRED, _ptt.ToString(), talkers, activeUsers, deviceType,
                            deviceFailureFlag,
                            fileName, isMultiChannelRecording);
                    }
                    
                    if (_previousAudioDeviceType != deviceType)
                    {
                        AddActivityRecordToDb(PUSH_TO_TALK, "0", talkers, activeUsers, _previousAudioDeviceType,
                            deviceFailureFlag);
                        _previousAudioDeviceType = deviceType;
                        _pttEventTimeStamp = RefreshLoginService.GenerateTimeStampString();
                        GatewayService.SetUiCallId(Button.C9RefNum, _callRecordId, _pttEventTimeStamp);
                        AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag,
                            fileName, isMultiChannelRecording);
                    }
                }
            }
            else if (oldState.IsAllBusy)
            {
                // From AllBusy, IBusy writes code 1 without a device check, while UBusy first
                // closes and reopens on a device change, just as UBusy does on its way to AllBusy.
                if (newState.IsIBusy)
                {
                    _ptt = 1;
                    AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag);
                }
                else if (newState.IsUBusy)
                {
                    if (_previousAudioDeviceType != deviceType)
                    {
                        AddActivityRecordToDb(PUSH_TO_TALK, "0", talkers, activeUsers, _previousAudioDeviceType, deviceFailureFlag);
                        _previousAudioDeviceType = deviceType;
                        _pttEventTimeStamp = RefreshLoginService.GenerateTimeStampString();
                        GatewayService.SetUiCallId(Button.C9RefNum, _callRecordId, _pttEventTimeStamp);
                    }
                    _ptt = 2;
                    AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag,
                        fileName, isMultiChannelRecording);
                }
                else if (newState.IsAllBusy)
                {
                    if (isUsersChanged)
                    {
                        AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag);
                    }

                    if (isRecFileChg)
                    {
                        AddActivityRecordToDb(WAVE_FILE_EXPIRED, _ptt.ToString(), talkers, activeUsers, deviceType, deviceFailureFlag,
                            fileName, isMultiChannelRecording);
                    }
                }
            }
        }

        /// <summary>
        /// Matches the session's uid against the current talkers and returns only the last name, or
        /// "Remote User" when no talker matches.
        /// </summary>
        protected override string GetName(Session session)
        {
            var talker = _currentSoTalkers.FirstOrDefault(x => x.UserId == session.Uid.ToString());
            return talker == null
                ? REMOTE_USER
                : talker.LastName;
        }

        /// <summary>
        /// Closes an open push-to-talk segment with empty talker and user lists on the segment's
        /// device. _ptt is zeroed first, so a repeat call writes nothing.
        /// </summary>
        private void OnGlobalRelease()
        {
            if (_ptt > 0)
            {
                _ptt = 0;
                AddActivityRecordToDb(PUSH_TO_TALK, _ptt.ToString(), "", "", _previousAudioDeviceType, LastReceivedSo.DeviceFailureFlag);
            }
        }

        /// <summary>
        /// Reports the view model's State at the moment this runs, with the captured old state. For
        /// a delayed update, that is whatever state is current when the hang time ends.
        /// </summary>
        private void SetButtonBoard(HootState newState, HootState oldState)
        {
            ButtonBoardService.UpdateButton(C9RefNum, State, oldState, ButtonLabel, Volume, AudioDeviceType);
        }

        /// <summary>
        /// Rebuilds Participants without gateway sessions or the own session, then sets the button
        /// text from the new state. Offline and Active clear it, and IBusy shows a fixed label.
        /// UBusy names up to two other sessions, mic on or not, and three or more show "3 Talkers".
        /// AllBusy counts only other mic-on sessions and leaves the text unchanged when there are
        /// none.
        /// </summary>
        private void SetPresence(SocketObject socketObject, HootState newState)
        {
            Participants.Clear();
            var participantsList = socketObject.Sessions.Where(x => !x.Fname.Equals(GATEWAY, StringComparison.InvariantCultureIgnoreCase)).ToList();
            Participants.AddRange(participantsList.Where(x => !x.Id.Equals(UserInfo.SessionId)));
            if (newState.IsOffline)
            {
                ButtonContentString = string.Empty;
            }

            var sessions = participantsList.Where(x => !x.Id.Equals(UserInfo.SessionId)).ToList();

            if (newState.IsActive)
            {
                ButtonContentString = string.Empty;
            }
            else if (newState.IsUBusy)
            {
                ButtonContentString = sessions.Count <= 2
                    ? string.Join(", ", sessions.Take(2).Select((GetName)))
                    : $"{sessions.Count} Talkers";
            }
            else if (newState.IsIBusy)
            {
                ButtonContentString = $"Hoot Active";
            }
            else if (newState.IsAllBusy)
            {
                var nonSelfMic =
                    participantsList.Where(x => !x.Id.Equals(UserInfo.SessionId) && x.Mic.Equals(MIC_ON)).ToList();
                if (nonSelfMic.Any())
                {
                    ButtonContentString = nonSelfMic.Count <= 2
                        ? string.Join(", ", nonSelfMic.Take(2).Select(GetName))
                        : $"{nonSelfMic.Count} Talkers";
                }
            }
        }

        /// <summary>
        /// Works out the new state, updates talkers, State and EndUsers on the calling thread, and
        /// queues UI work on the dispatcher. It then requests a transcription when busy with a
        /// recording file, updates the device in use, and writes activity rows for the move.
        /// </summary>
        private void SetState(SocketObject socketObject)
        {
            var endUsers = EndUsersFromSo(socketObject);

            var mySession = socketObject.Sessions.FirstOrDefault(x => x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase));

            // The second flag is true when the own session exists or there is any end user; the
            // third is true only when the own session's mic is "on". No own session gives false
            // for the third flag.
            var callStateParameters = new LargeHootStatePreconditions(State, mySession != null || endUsers.Any(), mySession?.Mic == MIC_ON, endUsers.Count > 0);
            var oldState = State;
            var newState = LargehootStateMachine.GetState(callStateParameters).State;

            GetTalkerStatesFromSocketObject(socketObject);

            var soTalkers = _currentSoTalkers;

            var recordingFileName = socketObject.RecordingFileName();

            // State changes here at once, while the property-changed notice and button-board
            // update come later from the dispatcher.
            State = newState;

            // Users count as changed when the count differs or an old name is missing from the new
            // list. Old [a, b] and new [a, c] is a change, but the same names in a different order
            // are not.
            var usersChanged = endUsers.Count != EndUsers?.Count || !EndUsers.All(e => endUsers.Any(x => x.Name == e.Name));
            if (usersChanged)
            {
                EndUsers = endUsers;
            }

            DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Leaving UBusy for Active holds the UI update for RxActivityHangTimeSec seconds;
                // 3 seconds waits 3000 ms. Reset first keeps an earlier Set from ending the wait
                // at once, and the continuation runs on the dispatcher's context captured here.
                if (oldState.IsUBusy && newState.IsActive) // ReSharper disable once MethodHasAsyncOverload
                {
                    _waitHandle.Reset();
                    _task = Task.Factory.StartNew(() =>_waitHandle.WaitOne(
                        (int)ButtonBoardPreferenceCacheService.ButtonBoard.RxActivityHangTimeSec * 1000)).ContinueWith(_ =>
                    {
                        SetButtonBoard(newState, oldState);
                        RaisePropertyChanged(nameof(State));
                        TryUpdateActivitiesList(oldState, newState);
                        CloudHubService.UpdateButton(this);
                        _task = null;
                    }, TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    // If a held update is pending, Set releases it early and this update is
                    // chained after it, so the older state's UI work always runs before the newer
                    // one.
                    var task = _task;
                    if (task != null)
                    {
                        _waitHandle.Set();
                        task.ContinueWith(_ =>
                        {
                            SetButtonBoard(newState, oldState);
                            RaisePropertyChanged(nameof(State));
                            CloudHubService.UpdateButton(this);
                            TryUpdateActivitiesList(oldState, newState);
                            CloudHubService.UpdateButton(this);
                        }, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                    else
                    {
                        SetButtonBoard(newState, oldState);
                        RaisePropertyChanged(nameof(State));
                        CloudHubService.UpdateButton(this);
                        TryUpdateActivitiesList(oldState, newState);
                    }
                }

                // Presence text and toasts are not held by the hang time; they follow the new
                // state at once.
                SetPresence(socketObject, newState);
                UpdateToastNotification(oldState, newState);
            }));
            
            if (newState.IsAllBusy || newState.IsIBusy || newState.IsUBusy)
            {
                if (!string.IsNullOrEmpty(recordingFileName))
                {
                    _transcriptionService.CreateOrUpdateLocalTranscriptionRequest(ButtonLabel,
                        Path.GetFileNameWithoutExtension(recordingFileName),
                        EndUsers.Select(x => x.Name).ToList(),
                        CallType);
                }
            }

            SetDeviceInUse(State, oldState);
            
            GenerateActivityRecord(oldState, newState, string.Join(";", soTalkers.Select(x => x.LastName + "(" + x.UserId + ")*")), 
                endUsers, AudioDeviceType, socketObject.IsRecordingMultiChannel(), socketObject.DeviceFailureFlag, recordingFileName, usersChanged);
        }

        /// <summary>
        /// Marks every button talker inactive and drops talkers with id "0". Each mic-on session is
        /// then matched to a talker by numeric id, and a session without a match gets a "Remote
        /// User" placeholder. A session with uid 0 never matches, so its placeholder has id "0" and
        /// is dropped again on the next update. An id that is not an integer makes int.Parse throw,
        /// and SoUpdated logs that exception.
        /// </summary>
        private void GetTalkerStatesFromSocketObject(SocketObject socketObject)
        {
            var talkerInfos = new List<Talker>();

            foreach (var talkerInformation in Button.Talkers) talkerInformation.IsActive = false;

            var unknownTalkers =
                Button.Talkers.Where(buttonTalker => buttonTalker.UserId == "0");
            Button.Talkers = Button.Talkers.Except(unknownTalkers).ToList();

            foreach (var session in socketObject.Sessions.Where(x => x.Mic == MIC_ON))
            {
                var talkerInformation =
                    Button.Talkers.FirstOrDefault(t => int.Parse(t.UserId) == session.Uid && session.Uid != 0);
                if (talkerInformation == null)
                {
                    talkerInformation = new Talker
                    {
                        UserId = session.Uid.ToString(),
                        LastName = REMOTE_USER
                    };
                    Button.Talkers.Add(talkerInformation);
                }

                talkerInformation.IsActive = true;
                talkerInfos.Add(talkerInformation);
            }

            _currentSoTalkers = talkerInfos;
            // The users list is rebuilt on the dispatcher because ButtonUsers is bound to the UI.
            DispatcherProvider.Dispatcher.BeginInvoke(new Action(RefreshButtonUsers));
        }

        /// <summary>
        /// Keeps sessions whose user name differs from the logged-in user (ignoring case) and whose
        /// firm is not the gateway; each one becomes a far-end user named from Uname with its firm.
        /// </summary>
        public List<FarEndUserInformation> EndUsersFromSo(SocketObject socketObject)
        {
            return socketObject.Sessions.Where(x => !x.Unamef.Equals(UserInfo.UserName, StringComparison.InvariantCultureIgnoreCase) &&
                    !x.Fname.Equals(GATEWAY, StringComparison.InvariantCultureIgnoreCase))
                .Select(e => new FarEndUserInformation { Name = e.Uname, FirmName = e.Fname, }).ToList();
        }

        public bool IsRinging
        {
            get
            {
                return _isRinging;
            }
            set
            {
                SetProperty(ref _isRinging, value);
            }
        }

        public override ICommand ReleaseCommand { get; }

        /// <summary>
        /// After the base reset, the state is forced back to Offline and the change is raised
        /// directly.
        /// </summary>
        public override void SetOffline()
        {
            base.SetOffline();
            State = HootState.Offline;
            RaisePropertyChanged(nameof(State));
        }

        public override CallType CallType => CallType.Large;

        public override HootType HootType => HootType.ActivityButton;

        public override void SetState(HootState newState, SocketObject socketObject)
        {
        }

        /// <summary>
        /// Log off closes any open push-to-talk segment the same way a global release does.
        /// </summary>
        public override void OnLogOff()
        {
            OnGlobalRelease();
        }
    }
}

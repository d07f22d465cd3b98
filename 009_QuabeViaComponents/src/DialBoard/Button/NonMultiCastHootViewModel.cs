/*
 * Drives one non-multicast hoot button: it holds a HootState and turns user presses into gateway
 * connect and disconnect calls. SetState applies a state taken from a socket object and then, in
 * order, updates the device-in-use flags, schedules the display refresh, updates the button board
 * and writes call history. Presses from the UI, hardware, diagnostics and Symphony all reach
 * Invoke, which checks talker rights, the talker limit and any preselected device before passing a
 * HootConnectionRequest to the button store. The result callback of that request makes the gateway
 * call. DisplayState can hold back a UBusy-to-Idle refresh for the hang time using a shared wait
 * handle and a pending task, and a later change can end that wait early. Wave-file expiry, log-off
 * and global release are passed on to the activity record generator.
 */
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Components.Audio;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Contracts;
using C9StateMachine;
using QuabeVia.Components.ButtonBoard.CloudHub.Buttons;
using QuabeVia.Components.DialBoard.Button.AdvancedSettings;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using QuabeVia.Components.DialBoard.SoParsing;
using QuabeVia.Components.RequestInvitation;
using System;
using System.Collections.Generic;
using Prism.Services.Dialogs;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using DrameNix.Common.Components.LiveCue;
using Prism.Events;
using DrameNix.Common.Events;
using DrameNix.Common.DispatcherProvider;
using QuabeVia.Components.ButtonBoard.Usb.FloatCache;
using C9Logging.Contracts;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.Hoot.Contracts;

namespace QuabeVia.Components.DialBoard.Button
{
  public class NonMultiCastHootViewModel : FocusableButtonViewModel, IRecordingChannelizeable, INonMultiCastHootViewModel
  {
    /// <summary>
    /// Limit on other users with their mic on. Invoke refuses when GetCurrentTalkers yields at
    /// least this many while the hoot is Active or UBusy. For example, 11 other mic-on sessions
    /// block a new engage.
    /// </summary>
    private const int MaximumTalkerCount = 11;
    /// <summary>
    /// Backing field for State. It is written only by the State setter, which also maintains
    /// PreviousState.
    /// </summary>
    private HootState _state;
    /// <summary>
    /// Pending delayed display update started by DisplayState for a UBusy-to-Idle change. Its
    /// continuation sets it back to null, so a non-null value means that update has not run yet.
    /// </summary>
    private Task _task;

    public bool HasDid { get; set; }

    /// <summary>
    /// Read straight from the hoot's DirectInwardDial each time; nothing is cached here.
    /// </summary>
    public string DidNumber
    {
      get
      {
        return this.Button.Hoot.DirectInwardDial;
      }
    }

    public string RemoteUsers { get; set; }

    /// <summary>
    /// Display labels for virtual participants who have no talker record. GetName and
    /// ResolveUserName both fall back to them.
    /// </summary>
    private const string RemoteUser = "Remote User(s)";
    private const string DialedInUser = "Dialed-In User(s)";

    /// <summary>
    /// Starts unsignaled. DisplayState resets it before each delayed wait and sets it to end a
    /// pending wait early, so the queued refresh runs at once.
    /// </summary>
    private readonly ManualResetEvent _waitHandle = new ManualResetEvent(false);
    private readonly Prism.Services.Dialogs.IDialogService _dialogService;
    private readonly ICallHistoryService _callHistoryService;
    private IEventAggregator _eventAggregator;

    /// <summary>
    /// Maps the virtual uids to labels for GetName when no talker matches. Uid 3 gives both labels
    /// joined by ';'.
    /// </summary>
    private readonly Dictionary<int, string> VIRTUAL_USERS = new Dictionary<int, string>
    {
      { REMOTE_UID, RemoteUser },
      { DIALED_IN_UID, DialedInUser },
      { REMOTE_DIALED_IN_UID, $"{RemoteUser};{DialedInUser}" }
    };

    private const string REMOTE_ON = "true";
    /// <summary>
    /// Compared with each session's Mic value in SetCallHistory to keep only sessions that are
    /// speaking.
    /// </summary>
    private const string MIC_ON = "on";

    /// <summary>
    /// Reserved uids for virtual participants. GetName returns null for all three under
    /// HootPattern1.
    /// </summary>
    private const int REMOTE_UID = 1;
    private const int DIALED_IN_UID = 2;
    private const int REMOTE_DIALED_IN_UID = 3;
    /// <summary>
    /// Receives wave-file rollovers and global-release notices so that activity records follow this
    /// button's busy periods.
    /// </summary>
    private readonly IActivityRecordGenerator<HootState, NonMultiCastHootViewModel, NonMultiCastHootStateChange> _activityRecordGenerator;

    public NonMultiCastHootViewModel(ILogService logService,
                                     IEventAggregator eventAggregator,
                                     IRefreshLoginService refreshLoginService,
                                     IGatewayService gatewayService,
                                     IAudioControl audioControl,
                                     IButtonBoardService buttonBoardService,
                                     IApplicationSettingsCacheService applicationSettingsCacheService,
                                     IUserInfoCacheService userInfoCacheService,
                                     IUserPreferenceCacheService userPreferenceCacheService,
                                     IAssemblyService assemblyService,
                                     IButtonStore buttonStore,
                                     IWaveFileExpirationManager waveFileExpiringTimer,
                                     IAudioDeviceManager audioDeviceManager,
                                     QuabeVia.Components.RequestInvitation.IInvitationService invitationService,
                                     IDispatcherProvider dispatcherProvider,
                                     Prism.Services.Dialogs.IDialogService dialogService,
                                     ITaskFactory taskFactory,
                                     IProtobufService protobufService,
                                     INotificationService notificationService,
                                     IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
                                     ICloudHubService cloudHubService,
                                     IPaginationFloatManager paginationFloatManager,
                                     ICallHistoryService callHistoryService,
                                     IActivityRecordGenerator<HootState, NonMultiCastHootViewModel, NonMultiCastHootStateChange> activityRecordGenerator,
                                     IUIClickModeService uiClickModeService)
      : base(logService, gatewayService, audioControl, buttonBoardService, applicationSettingsCacheService,
             userPreferenceCacheService, refreshLoginService, assemblyService, buttonStore, waveFileExpiringTimer,
             audioDeviceManager, invitationService, dispatcherProvider, taskFactory, protobufService, eventAggregator,
             notificationService, buttonBoardPreferenceCacheService, cloudHubService, paginationFloatManager, uiClickModeService)
    {
      _dialogService = dialogService;
      _callHistoryService = callHistoryService;
      _activityRecordGenerator = activityRecordGenerator;

      // Assigning through the setter also writes PreviousState from the not-yet-set field, so the
      // next line sets PreviousState explicitly to Offline.
      State = HootState.Offline;
      PreviousState = HootState.Offline;
      // A non-null UI parameter forces On and is cast to a device; a value that is not a device
      // becomes null, and Invoke then picks the default device. A null parameter toggles.
      InvokeAction = o => Invoke(o != null ? CompositeInvokeMode.On : CompositeInvokeMode.Toggle, InvokeSource.Ui, o as AudioDeviceTarget?);
      _eventAggregator = eventAggregator;
      // Handled on a background thread. It reports through the activity record generator in the
      // same way as OnLogOff.
      _eventAggregator.GetEvent<GlobalRelease>().Subscribe(_ => OnGlobalRelease(), ThreadOption.BackgroundThread);
    }

    public override void ShowAdvancedSettings()
    {
      // The settings object is built from this instance and sent to the "AdvancedSettings" dialog
      // under the "settings" key. The dialog callback is null, so edited values come back only
      // through ApplySettings.
      var settings = new NonMultiCastHootSettings(this);
      settings.Setup();
      var parameters = new DialogParameters
                       {
                         { "settings", settings }
                       };
      _logService.Kpi($"Non Multi Cast Hoot Advanced Settings used");
      _dialogService.ShowDialog("AdvancedSettings", parameters, null);
    }

    public override void ApplySettings(AdvancedSettings.Settings settings)
    {
      // Settings of any other type are ignored and leave AllowFloat, IsLatching and
      // AllowPopupNotification unchanged.
      var nmhSettings = settings as NonMultiCastHootSettings;
      if (nmhSettings == null)
      {
        return;
      }

      this.AllowFloat = nmhSettings.Float;
      IsLatching = nmhSettings.IsLatching;
      AllowPopupNotification = nmhSettings.PopUp;
    }

    protected override void VolumeChanged(int oldVolume, int newVolume)
    {
      // Equal volumes skip the button board and CloudHub updates.
      if (oldVolume == newVolume)
        return;

      // Passes PreviousState as the old state, because no state transition happens here.
      ButtonBoardService.UpdateButton(this.C9RefNum, this.State, PreviousState, ButtonLabel, newVolume, AudioDeviceType, false, false, isFavorite: false);
      CloudHubService.UpdateButton(this, isCalling: false);
      CloudHubService.TryDisplayCallWellVolumeMode(this, newVolume);
    }

    protected override ButtonUser GetButtonUser(Session session, DrameNix.Common.Models.Groups.BtnInfo info)
    {
      // Users for a hoot are built as HootButtonUser entries in RefreshButtonUsers, so this base
      // hook throws.
      throw new NotSupportedException();
    }

    protected override void SetDeviceFromSo(Session me)
    {
      // Only "lhs" and "rhs" select a handset. Any other value, including null, selects the
      // microphone. Every branch saves the current device as PreviousAudioDevice before replacing
      // it.
      if (me.Dev == "lhs")
      {
        this.PreviousAudioDevice = AudioDeviceType;
        AudioDeviceType = AudioDeviceTarget.LeftHandset;
      }
      else if (me.Dev == "rhs")
      {
        this.PreviousAudioDevice = AudioDeviceType;
        AudioDeviceType = AudioDeviceTarget.RightHandset;
      }
      else
      {
        this.PreviousAudioDevice = AudioDeviceType;
        AudioDeviceType = AudioDeviceTarget.Microphone;
      }
    }

    public override void DiagnosticProcessorInvoke(bool? connect = null, AudioDeviceTarget? device = null)
    {
      // A null connect toggles, true forces On and false forces Off.
      Invoke(connect != null ? (connect == true ? CompositeInvokeMode.On : CompositeInvokeMode.Off) : CompositeInvokeMode.Toggle, InvokeSource.DiagnosticProcessor, device);
    }

    #region IButtonViewModel PTT m
    public override bool GetPrivacy()
    {
      return false;
    }

    public override void UpdateActivitiesOnFloat()
    {
      // The float manager is always called, so the item is removed from the float when it is not
      // allowed or no longer in activities.
      var isAvailable = AllowFloat && this.State.IsInActivities();

      CloudHubService.UpdateButton(this, isCalling: false);
      PaginationFloatManager.SetItem(this, isAvailable);
    }

    public override bool GetIsReadyForCallWell()
    {
      return State.IsCallWellReady();
    }

    public override void OnWaveFileExpired(object sender, WaveFileExpiredArgs args)
    {
      // Only files whose names start with "hoot" apply. The device must then match this button's
      // device and the button must be busy.
      if (!args.FileName.StartsWith("hoot")) return;

      // Job of the individual controls to determine if this expired file is meant for them
      if (AudioDeviceType != args.AudioDeviceTarget || !IsBusy) return;

      // Channelized recordings are handled by ChannelizedWaveFileExpired instead, which passes
      // false as the last argument where this method passes true.
      if (LastReceivedSo.IsRecordingChannelized()) return;

      _activityRecordGenerator.WaveFileRollOver(this, State, AudioDeviceType, args.FileName, LastReceivedSo, true);
    }

    public void ChannelizedWaveFileExpired(AudioDeviceTarget device, string filename)
    {
      // Uses the same device and busy checks as OnWaveFileExpired, but checks neither the
      // file-name prefix nor channelization.
      if (AudioDeviceType != device || !IsBusy) return;

      _activityRecordGenerator.WaveFileRollOver(this, State, AudioDeviceType, filename, LastReceivedSo, false);
    }

    protected override void OnMouseRight(bool callWell = false)
    {
      // The favorites check comes first, so a right click on a favorite logs the favorites KPI
      // even when callWell is true. Every branch then rebuilds the user list.
      if (PaginationFloatManager.IsOnFavorites(this))
      {
        _logService.Kpi("Non Multi Cast Hoot Right Click Favorite used");
      }
      else if (callWell)
      {
        _logService.Kpi("Non Multi Cast Hoot Right Click Call Well used");
      }
      else
      {
        _logService.Kpi("Non Multi Cast Hoot Right Click Button used");
      }
      RefreshButtonUsers();
    }

    private void RefreshButtonUsers()
    {
      // A new collection replaces ButtonUsers on each refresh instead of changing the old one.
      var buttonUsers = new System.Collections.ObjectModel.ObservableCollection<ButtonUser>();
      foreach (var user in GetCurrentTalkers())
      {
        buttonUsers.Add(new HootButtonUser(true, user, false, false, false));
      }

      ButtonUsers = buttonUsers;
    }

    protected IEnumerable<string> GetCurrentTalkers()
    {
      // Skips this user's own sessions, keeps those with the mic on, and turns each uid into a
      // display name. The result is empty until a socket object has arrived. It is evaluated
      // lazily, so each enumeration, such as Count in Invoke, reads the current LastReceivedSo.
      if (LastReceivedSo != null)
        return LastReceivedSo.Sessions.ExcludeUser(UserInfo.UserName).MicOnSessions().Select(s => ResolveUserName(s.Uid));
      else
        return Enumerable.Empty<string>();
    }

    private string ResolveUserName(int uid)
    {
      // Talkers are matched by comparing UserId with the uid as a string, and a match returns
      // "First Last". An unmatched uid 2 gives the dialed-in label; any other unmatched uid, such
      // as 1, 3 or 57, gives "Remote User(s)".
      var user = this.Button.Talkers.FirstOrDefault(t => t.UserId == uid.ToString());
      if (user != null)
        return user.FirstName + " " + user.LastName;

      if (uid == DIALED_IN_UID)
        return DialedInUser;

      return RemoteUser;
    }

    #endregion

    #region State
    public void SetState(HootState newState, SocketObject socketObject)
    {
      var oldState = State;

      // An invalid state is logged with the whole socket object as indented JSON and dropped, so
      // State and every dependent display stay as they were.
      if (newState.IsInvalid)
      {
        _logService.Error($"Invalid NMH State on SO: {Newtonsoft.Json.JsonConvert.SerializeObject(socketObject, Newtonsoft.Json.Formatting.Indented)}");

        return;
      }

      // If the new state equals the current one, the setter leaves PreviousState unchanged, so the
      // DisplayState call below sees the last real transition again.
      State = newState;
      SetDeviceInUse(State, oldState);
      DisplayState(PreviousState, State);
      SetButtonBoard(State, oldState);
      SetCallHistory(socketObject);
    }

    private void SetButtonBoard(HootState newState, HootState oldState)
    {
      // Unlike VolumeChanged, this passes the state that SetState captured before the assignment,
      // together with the current Volume.
      ButtonBoardService.UpdateButton(this.C9RefNum, newState, oldState, ButtonLabel, this.Volume, AudioDeviceType, false, false, isFavorite: false);
    }

    public void OnLogOff()
    {
      // Log-off and global release report to the activity record generator in the same way.
      _activityRecordGenerator.GlobalReleased(this);
    }

    private void SetCallHistory(SocketObject socketObject)
    {
      // Keeps non-gateway sessions with the mic on and drops this user by taking the text between
      // the first '(' and the next ')' of the FirstLastNameAndUser form. For example,
      // "Smith(jsmith)" yields "jsmith", which is compared with UserInfo.UserName. Each remaining
      // session is then named in FirstLastName form.
      var currentSubscribers = socketObject.NonGatewaySessions().ToArray()
                                                                .Where(x => x.Mic.Equals(MIC_ON))
                                                                .ToList()
                                                                .Where(x => GetName(x.Uid, UserNameDisplayFormat.FirstLastNameAndUser).Split('(')[1]
                                                                                                                         .Split(')')[0] != UserInfo.UserName)
                                                                .Select(x => GetName(x.Uid, UserNameDisplayFormat.FirstLastName))
                                                                .ToList();

      // Sends the previous and current state, the subscribers from GetCurrentSubscribers, the
      // mic-on talkers built above and the hoot's MaxTalkers, so the history service can record
      // the change.
      _callHistoryService.UpdateNonMulticastHootHistory(C9RefNum, ButtonLabel, PreviousState, State, GetCurrentSubscribers(socketObject), currentSubscribers, Button.MaxTalkers);
    }

    public string ActivityRecordTimeStamp { get; set; }

    public string ActivityRecordUniqueIdentifier { get; set; }

    public override void InitializeGateway(bool globalMute, bool privacy, bool enableAudiohistory, bool initGateway = true)
    {
      // Volume is reloaded from settings even when initGateway is false. GatewayInitialized is set
      // in both cases.
      Volume = GetVolumeFromSettings();

      if (initGateway)
      {
        GatewayService.SubscribeToChannel(Button, Volume, globalMute, privacy, enableAudiohistory, InitiallyRecorded, true);
        // Connects in listen-only mode (false) on the incoming hoot device. Invoke later switches
        // to talking through the same call.
        GatewayService.HootConnect(Button, false, AudioDeviceManager.IncomingHootDevice);
        GatewayService.SetTalkersForHoot(Button);
      }

      GatewayInitialized = true;
    }

    private void OnGlobalRelease()
    {
      // Same report as OnLogOff, here triggered by the GlobalRelease event.
      _activityRecordGenerator.GlobalReleased(this);
    }

    public string GetName(int uid, UserNameDisplayFormat displayFormat)
    {
      // The name part below comes from the talker's LastName alone. If no talker matches or
      // LastName is null, the virtual-user label for uids 1 to 3 is used; otherwise the name stays
      // null. The user name falls back to the uid as text.
      var user = this.Button.Talkers.FirstOrDefault(t => t.UserId == uid.ToString());

      // first and last names
      var firstLastNames = user?.LastName;
      if (firstLastNames == null)
        VIRTUAL_USERS.TryGetValue(uid, out firstLastNames);
      var uname = user?.UserName ?? uid.ToString();

      switch (displayFormat)
      {
        case UserNameDisplayFormat.UserName:
          return uname;

        case UserNameDisplayFormat.FirstLastName:
          return firstLastNames;

        case UserNameDisplayFormat.FirstLastNameAndUser:
          // For example, uid 2 with no talker gives "Dialed-In User(s)(2)".
          return $"{firstLastNames}({uname})";

        case UserNameDisplayFormat.HootPattern1:
          // Virtual uids 1 to 3 give null. A real talker gives the name plus the numeric uid, such
          // as "Smith(57)".
          if (VIRTUAL_USERS.Keys.Contains(uid))
            return null;
          return $"{firstLastNames}({uid})";

        case UserNameDisplayFormat.Plain:
          return "";
      }

      // Reached only for display formats that no case above handles.
      return null;
    }
    #endregion

    public override void SetOffline()
    {
      // The base class goes offline first. State is raised explicitly because the setter itself
      // raises only ConnectionState.
      base.SetOffline();
      this.State = HootState.Offline;

      RaisePropertyChanged(nameof(State));
    }

    public HootState State
    {
      get => this._state;
      set
      {
        // On a real change, the setter captures PreviousState and checks call-well readiness
        // before it writes the field, then raises ConnectionState. The State notification comes
        // later from DisplayState, and it may be delayed.
        if (!value.AreEqual(State))
        {
          this.PreviousState = State;
          this.TryUpdateIsReady(this.PreviousState, value);
          this.CanAddIntoActivity = value.IsInActivities();
          this._state = value;
          RaisePropertyChanged(nameof(ConnectionState));
        }
      }
    }

    public override IConnectionState ConnectionState
    {
      get => State;
    }

    public override bool IsBusy
    {
      get
      {
        // Any of the three busy variants counts as busy. WasBusy applies the same test to
        // PreviousState and is false while PreviousState is null.
        return State.IsIBusy || State.IsAllBusy || State.IsUBusy;
      }
    }

    public override bool WasBusy
    {
      get
      {
        return PreviousState != null && (
                PreviousState.IsIBusy ||
                PreviousState.IsAllBusy ||
                PreviousState.IsUBusy);
      }
    }

    public HootState PreviousState { get; set; }

    public override CallType CallType { get => CallType.HootMonitorListen; }

    public override int SortPriority
    {
      get
      {
        // Fixed priority for every hoot button.
        return 3;
      }
    }

    public override IConnectionState GetCurrentState()
    {
      return State;
    }

    public override IConnectionState GetPreviousState()
    {
      return PreviousState;
    }

    private void TryUpdateIsReady(IConnectionState oldState, IConnectionState newState)
    {
      // ButtonStore is notified only when readiness goes from false to true. For example, a change
      // from ready to not ready sends nothing.
      var oldStatus = oldState.IsCallWellReady();
      var newStatus = newState.IsCallWellReady();

      if (oldStatus != newStatus && newStatus)
      {
        this.ButtonStore.NotifyCallWellReady(this);
      }
    }

    public override bool IsOffline
    {
      get
      {
        // A null state counts as offline.
        return this.State?.IsOffline ?? true;
      }
    }

    public override ITraderButtonStateCache GenerateStateCache()
    {
      // State is passed as both the current and the previous state, so the cache holds no
      // transition.
      return new TraderButtonStateCache<HootState>(State, State, ButtonLabel, GetVolume(), AudioDeviceType, false, Priority, this, showFlash: false);
    }

    public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
    {
      // In latching mode, key-down toggles and key-up does nothing. In momentary mode, key-down
      // toggles and key-up forces Off. Only momentary key-down returns true.
      if (isLatching)
      {
        if (isKeyDown)
        {
          Invoke(CompositeInvokeMode.Toggle, InvokeSource.Hardware, audioDeviceTarget);
        }
      }
      else
      {
        if (isKeyDown)
        {
          Invoke(CompositeInvokeMode.Toggle, InvokeSource.Hardware, audioDeviceTarget);
          return true;
        }
        else
        {
          Invoke(CompositeInvokeMode.Off, InvokeSource.Hardware, audioDeviceTarget);
        }
      }

      return false;
    }

    public virtual void Invoke(CompositeInvokeMode invokeMode, InvokeSource invokeSource, AudioDeviceTarget? audioDeviceTarget = null)
    {

      // Every press is ignored while the button is offline or the gateway is reconnecting.
      if (State.IsOffline || GatewayService.Reconnecting) return;

      // An explicit device wins. Otherwise the default device for HootMonitorListen is used, and a
      // handset preselection below can still replace it.
      AudioDeviceTarget? device = audioDeviceTarget ?? AudioDeviceManager.GetDefaultDevice(CallType.HootMonitorListen);

      if (!Button.IsTalker)
      {
        // A non-talker gets three notices but no return here. The check after the talker branch
        // then releases the preselect and stops.
        NotificationService.Publish($"Engaging the Hoot is only available for Talkers", NotificationLevel.Info);
        CloudHubService.ShowBanner($"Not a Talker. Hoots are available for Talkers only.", NotificationLevel.Info);
        EventAggregator.GetEvent<BB24ListenerOnlyToastEvent>()?.Publish(new NotificationToastData()
        {
          Title = "Not a Talker",
          Detail = $"Hoots are available for Talkers only.",
          Tag = "BB24_Hoot_Listener"
        });
      }
      else
      {
        // A Talker Count is already engaged in Talking
        if ((GetCurrentTalkers().Count() >= MaximumTalkerCount && (State.IsActive || State.IsUBusy)))
        {
          // Reached when at least MaximumTalkerCount other users have their mic on while this hoot
          // is Active or UBusy. The preselect is released so it does not carry over to the next
          // press.
          NotificationService.Publish("Maximum number of Hoot talkers currently speaking.", NotificationLevel.Info);
          AudioDeviceManager.ReleaseDevicePreselect();
          return;
        }

        // A preselected device replaces the chosen device only if it is SupportedViaEmbedded;
        // otherwise the press stops with a notice. Left handset is checked before right handset,
        // and right handset before microphone.
        if (AudioDeviceManager.IsLeftHandsetPreselected)
        {
          if (AudioDeviceManager.LeftHandset?.IsUsable == DeviceUsableMode.SupportedViaEmbedded)
            device = AudioDeviceTarget.LeftHandset;
          else
          {
            NotificationService.Publish($"Hoot cannot be used without a left handset set up.", NotificationLevel.Info);
            AudioDeviceManager.ReleaseDevicePreselect();
            return;
          }
        }
        else if (AudioDeviceManager.IsRightHandsetPreselected)
        {
          if (AudioDeviceManager.RightHandset?.IsUsable == DeviceUsableMode.SupportedViaEmbedded)
            device = AudioDeviceTarget.RightHandset;
          else
          {
            NotificationService.Publish($"Hoot cannot be used without a right handset set up.", NotificationLevel.Info);
            AudioDeviceManager.ReleaseDevicePreselect();
            return;
          }
        }
        else if (AudioDeviceManager.IsMicrophonePreselected)
        {
          if (AudioDeviceManager.Microphone?.IsUsable == DeviceUsableMode.SupportedViaEmbedded)
            device = AudioDeviceTarget.Microphone;
          else
          {
            NotificationService.Publish($"Hoot cannot be used without a microphone set up.", NotificationLevel.Info);
            AudioDeviceManager.ReleaseDevicePreselect();
            return;
          }
        }
      }

      // A final guard covering both a default of None and the non-talker path above.
      if (device == AudioDeviceTarget.None || !this.Button.IsTalker)
      {
        AudioDeviceManager.ReleaseDevicePreselect();
        return;
      }

      // The connection strategy decides the outcome. A result with ToConnect starts the call timer
      // and connects in talking mode on the chosen device. A null ToConnect returns the hoot to
      // listen-only on the incoming device.
      this.ButtonStore.OnConnectionStrategyInvoke<HootConnection, HootConnectionResult>(new HootConnectionRequest(this, invokeMode, device) { ExecuteResult = r =>
      {
        if (r.ToConnect != null)
        {
          CallDurationStartTime = DateTime.Now;
          GatewayService.HootConnect(Button, true, r.ToConnect.Device);
        }
        else
        {
          GatewayService.HootConnect(Button, false, AudioDeviceManager.IncomingHootDevice);
        }
      }});
    }

    public void SymphonyInvoke(CompositeInvokeMode invokeMode, AudioDeviceTarget? audioDeviceTarget = null)
    {
      // Same path as the other sources, tagged as Symphony.
      Invoke(invokeMode, InvokeSource.Symphony, audioDeviceTarget);
    }

    #region MISC
    public AudioDeviceTarget PreviousAudioDevice { get; set; }

    protected void SetDeviceInUse(HootState state, HootState oldState)
    {
      // Active clears the in-use flags. Any state other than Active, Offline or Invalid sets them.
      // Offline and Invalid leave them as they were.
      if (state.Equals(HootState.Active))
      {
        this.DeviceInUse = false;
        AudioDeviceManager.ActiveHootConnection = false;
      }

      if (!state.Equals(HootState.Active) && !state.Equals(HootState.Offline) && !state.Equals(HootState.Invalid))
      {
        this.DeviceInUse = true;
        AudioDeviceManager.ActiveHootConnection = true;
      }

      // Entering UBusy from Offline or Active while the current device is unusable raises a
      // device-failed notification.
      if (oldState.IsOffline || oldState.IsActive)
      {
        if (State.IsUBusy && !AudioDeviceManager.IsDeviceUsable(AudioDeviceType))
        {
          AudioDeviceManager.UpdateNotificationsDeviceFailed(AudioDeviceType, true);
        }
      }
    }

    protected void DisplayState(IConnectionState oldState, IConnectionState newState)
    {
      // The work runs on the dispatcher, so TaskScheduler.FromCurrentSynchronizationContext below
      // captures the dispatcher's context for the continuations.
      if (oldState == null || newState == null)
        return;

      // delay UBusy -> Idle state to wait for audio to finish transmitting
      DispatcherProvider.Dispatcher.BeginInvoke(
        (Action)(() =>
        {
          // The refresh waits up to RxActivityHangTimeSec times 1000 ms, so a 2-second hang time
          // waits 2000 ms. It ends sooner if the handle is set. The continuation then raises
          // State, updates the float and activity list, and clears _task.
          if (oldState.IsConnectionStateUBusy && newState.IsConnectionStateIdle)
          {
            _waitHandle.Reset();
            _task = Task.Factory
                        .StartNew(() => _waitHandle.WaitOne((int)ButtonBoardPreferenceCacheService.ButtonBoard.RxActivityHangTimeSec * 1000))
                        .ContinueWith(__ =>
                        {
                          RaisePropertyChanged(nameof(State));
                          this.TryUpdateActivitiesList(oldState, newState);
                          this.CloudHubService.UpdateButton(this, isCalling: false);
                          _task = null;
                        },
                        TaskScheduler.FromCurrentSynchronizationContext());
          }
          else
          {
            // The pending task is copied to a local, because its continuation can set _task to
            // null before the chain is attached.
            Task task = _task;
            if (task != null)
            {
              _waitHandle.Set();
              // Chaining on the pending task keeps the two display updates in order. This
              // continuation runs on the captured dispatcher context, the same way the delayed
              // update does.
              task.ContinueWith(
                _ =>
                {
                  RaisePropertyChanged(nameof(State));
                  this.CloudHubService.UpdateButton(this, isCalling: false);
                  this.TryUpdateActivitiesList(oldState, newState);
                  this.CloudHubService.UpdateButton(this, isCalling: false);
                },
                TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
              // With no delayed refresh pending, the display updates immediately.
              RaisePropertyChanged(nameof(State));
              this.CloudHubService.UpdateButton(this, isCalling: false);
              this.TryUpdateActivitiesList(oldState, newState);
            }
          }
        }));
    }

    private void TryUpdateActivitiesList(IConnectionState oldState, IConnectionState newState)
    {
      var oldOne = oldState.IsInActivities();
      var newOne = newState.IsInActivities();

      // CanAddIntoActivity is refreshed on every display update, even when membership did not
      // change.
      CanAddIntoActivity = newState.IsInActivities();

      // Do not go further if no change...
      if (AllowFloat && oldOne != newOne)
      {
        // Runs only when floating is allowed and activity membership changed. For example, going
        // from in-activities to out removes the float item.
        this.PaginationFloatManager.SetItem(this, newOne);
      }
    }

    public override ICloudHubButtonCacheItem GenerateCloudHubCache(ICloudHubService cloudHubService)
    {
      var item = new HootCloudHubButtonCache(this);
      // The cache item is synced with the given service before it is returned, so callers get it
      // already filled in.
      item.Sync(cloudHubService);

      return item;
    }
    #endregion
  }
}

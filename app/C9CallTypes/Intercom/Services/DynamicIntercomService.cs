/*
 * Manages SIP dynamic intercom speed dials and group dynamic intercoms for the logged-in user.
 * Button definitions and the dial plan come from REST calls (LoadSipButtons, LoadDialPlan) or from
 * InitData, and OnLogin turns the held buttons into speed-dial models. Gateway instant messages
 * drive connect, disconnect, remove-user and new-intercom handling through the button store and
 * button factory. Outgoing calls request idle trunks and then send a lock message carrying the
 * held dial plan. Device and incoming rejoin records are kept in the application settings so
 * SetupRejoin can recreate intercoms, and OnLogOff resets the per-session state.
 */
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrameNix.Common.Components.ApplicationConfiguration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using C9CallTypes.Intercom.Connection;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using DrameNix.Common;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway.InstantMessage;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;
using DrameNix.Common.Services;
using QuabeVia.Components.DialBoard;
using QuabeVia.Components.DialBoard.Button;
using IDynamicIntercomService = C9CallTypes.Intercom.Contracts.Services.IDynamicIntercomService;
using ISipDynamicIntercomSpeedDialModel = C9CallTypes.Intercom.Contracts.ISipDynamicIntercomSpeedDialModel;
using Newtonsoft.Json;
using Prism.Commands;
using Prism.Ioc;
using Prism.Mvvm;
using C9CallTypes.Intercom.Services.Json;
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using C9CloudHub.Contracts.Services;
using C9StateMachine;
using DrameNix.Common.Components.Core;
using DrameNix.Contracts.Pagination;
using C9ButtonBoard.Contracts.Services;
using System.Net;
using DrariRia.Dto;

namespace C9CallTypes.Intercom.Services
{
    /// <summary>
    /// Inherits BindableBase so that Registered raises property-change notifications through
    /// SetProperty. The speed-dial list, the button list, the dial plan and the
    /// application-settings rejoin records are the state shared across the methods below.
    /// </summary>
    public class DynamicIntercomService : BindableBase, IDynamicIntercomService
    {
        /// <summary>
        /// Get-only, so every caller holds the same list instance for the life of the service.
        /// OnLogin and AddSipIntercomFromCallHistory add to it, DeleteSpeedDial removes from it,
        /// and OnLogOff clears it.
        /// </summary>
        public IList<ISipDynamicIntercomSpeedDialModel> SipSpeedDials { get; }

        /// <summary>
        /// Compared case-insensitively with msg.Im in GatewayServiceOnInstantMessage to pick out
        /// connect and disconnect requests from remote peers.
        /// </summary>
        public const string SipIcmIm = "lockMessage";
        /// <summary>
        /// Used both as the Im value that RemoveUserFromDynamicGroupIntercomCall sends and as the
        /// value the message handler matches on receipt, so both ends of the exchange must keep the
        /// same text.
        /// </summary>
        public const string RemoveDynamicGroupIcmUser = "removeUser";
        private readonly ILogService _logService;
        private readonly IGatewayService _gatewayService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IRestCallService _restCallService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly INotificationService _notificationService;
        private readonly ICloudHubService _cloudHubService;
        private readonly IDialogService _dialogService;
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IApplicationSettingsCacheService _applicationSettings;
        private readonly IUIClickModeService _uiClickModeService;
        private readonly IContainerProvider _containerProvider;
        /// <summary>
        /// Source buttons for OnLogin. LoadSipButtons replaces this only on a successful response,
        /// InitData replaces it unconditionally, and OnLogOff resets it to an empty list.
        /// </summary>
        private IEnumerable<SipDynamicIntercomStaticButton> _sipDynamicButtons;
        /// <summary>
        /// Sent as C9DialPlan in every lock message built by this class. It is set by LoadDialPlan
        /// or InitData(SipDynamicIntercomDialPlanDto) and reset to null by OnLogOff.
        /// </summary>
        private string _dialPlan;
        /// <summary>
        /// Backing field for Registered. Write to it only through the property, so the cloud hub is
        /// told about each change.
        /// </summary>
        private bool _registered;

        /// <summary>
        /// These three Lazy fields make the container resolve the factory, store and pagination
        /// service only on the first .Value access, not while this service is being constructed.
        /// </summary>
        private readonly Lazy<IButtonFactory> ButtonFactory;
        private readonly Lazy<IButtonStore> ButtonStore;
        private readonly Lazy<IPaginationService> PaginationService;

        /// <summary>
        /// Only stores dependencies and creates empty collections. No network calls or event
        /// subscriptions happen here. The Lazy fields use the container parameter, while
        /// containerProvider is stored separately in _containerProvider.
        /// </summary>
        public DynamicIntercomService(
            ILogService logService,
            IAudioDeviceManager audioDeviceManager,
            IGatewayService gatewayService,
            IContainerProvider container,
            IUserPreferenceCacheService userPreferenceCacheService,
            IUserInfoCacheService userInfoCacheService,
            IRestCallService restCallService,
            IDispatcherProvider dispatcherProvider,
            INotificationService notificationService,
            ICloudHubService cloudHubService,
            IDialogService dialogService,
            IButtonBoardService buttonBoardService,
            IApplicationSettingsCacheService applicationSettings,
            IUIClickModeService uiClickModeService,
            IContainerProvider containerProvider
            )
        {
            ButtonFactory = new Lazy<IButtonFactory>(() => container.Resolve<IButtonFactory>());
            ButtonStore = new Lazy<IButtonStore>(() => container.Resolve<IButtonStore>());
            PaginationService = new Lazy<IPaginationService>(() => container.Resolve<IPaginationService>());
            _logService = logService;
            _gatewayService = gatewayService;
            UserPreferenceCacheService = userPreferenceCacheService;
            _userInfoCacheService = userInfoCacheService;
            _restCallService = restCallService;
            _dispatcherProvider = dispatcherProvider;
            _notificationService = notificationService;
            _cloudHubService = cloudHubService;
            AudioDeviceManager = audioDeviceManager;
            _dialogService = dialogService;
            _buttonBoardService = buttonBoardService;
            _applicationSettings = applicationSettings;
            _uiClickModeService = uiClickModeService;
            _containerProvider = containerProvider;
            // The command parameter is handed straight to Release, which acts only on
            // SipIntercomCallInfo and SipDynamicIntercomViewModel targets.
            ReleaseCommand = new DelegateCommand<IConnectionUnderlying>(Release);
            // Both collections start empty, so an OnLogin call made before any load or InitData
            // creates no speed dials and publishes no error.
            SipSpeedDials = new List<ISipDynamicIntercomSpeedDialModel>();
            _sipDynamicButtons = new List<SipDynamicIntercomStaticButton>();
        }

        /// <summary>
        /// Builds the speed dials from whatever _sipDynamicButtons holds at login, whether set by
        /// LoadSipButtons or InitData, so one of those must run first. After OnLogOff the field is
        /// an empty list, so calling this again without reloading sets up no speed dials. Each call
        /// also adds another InstantMessage handler.
        /// </summary>
        public void OnLogin()
        {
            RegisterInstantMessage();
            foreach (SipDynamicIntercomStaticButton sipDynamicButton in _sipDynamicButtons)
            {
                var speedDial = new SipDynamicIntercomSpeedDialModel(
                    _logService,
                    this,
                    sipDynamicButton,
                    _dialogService,
                    _cloudHubService,
                    AudioDeviceManager,
                    _userInfoCacheService,
                    ButtonStore.Value,
                    _dispatcherProvider,
                    _restCallService,
                    _notificationService,
                    _uiClickModeService);

                SipSpeedDials.Add(speedDial);
            }
            // The whole list is passed to SetupButtons, not just the models added by this call.
            _cloudHubService.SetupButtons(SipSpeedDials);
            // The error appears only when there are buttons to set up and Registered is false.
            // With zero buttons, nothing is published even when Registered is false.
            if (_sipDynamicButtons.Any() == true && !Registered)
            {
                _notificationService.Publish("Your Dalmemex Dial Plan has failed to load. You will not be able to contact users on different platforms.", NotificationLevel.Error);
            }
        }

        /// <summary>
        /// Runs in two phases. The first phase resolves duplicate references synchronously in
        /// settings. The second phase queues the button creation on the dispatcher. The resulting
        /// precedence is: the incoming list beats any device slot, Mic beats both handsets, and the
        /// left handset beats the right. For example, with Mic=A, Lhs=A, Rhs=B and incoming
        /// containing B, the Lhs slot is cleared by the Mic check and the Rhs slot is cleared
        /// because B is incoming. A is then rejoined on Mic and B as incoming. None of these
        /// changes is saved here.
        /// </summary>
        public void SetupRejoin()
        {
            // Remove any duplicates that are already rejoined
            CheckForRejoinDuplicates(_applicationSettings.MicDynamicIntercom.C9RefNum, AudioDeviceTarget.Mic);
            CheckForRejoinDuplicates(_applicationSettings.LhsDynamicIntercom.C9RefNum, AudioDeviceTarget.LeftHandset);
            CheckForRejoinDuplicates(_applicationSettings.RhsDynamicIntercom.C9RefNum, AudioDeviceTarget.RightHandset);

            // Keeps the first entry for each reference, so [X(note1), X(note2), Y] becomes
            // [X(note1), Y]. Without this, a single reference would be rejoined more than once.
            _applicationSettings.IncomingDynamicIntercoms
                 = _applicationSettings.IncomingDynamicIntercoms.GroupBy(x => x.C9RefNum).Select(g => g.First()).ToList();

            // BeginInvoke queues the work and returns immediately. The lambda reads the settings
            // when it runs on the dispatcher, after the deduplication above.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Incoming/ Outgoing - rejoin all as incoming
                foreach (DynamicGroupIntercomRejoin intercomRejoin in _applicationSettings.IncomingDynamicIntercoms)
                {
                    // Incoming and outgoing intercoms are both recreated in IncomingOrOutgoing
                    // mode, with no device, which is the default Unknown.
                    RejoinDynamicIntercom(intercomRejoin, RejoinDynamicGroupIntercomMode.IncomingOrOutgoing);
                }

                // Rejoin Mic
                if (!string.IsNullOrEmpty(_applicationSettings.MicDynamicIntercom.C9RefNum))
                {
                    RejoinDynamicIntercom(_applicationSettings.MicDynamicIntercom, RejoinDynamicGroupIntercomMode.Device, AudioDeviceTarget.Mic);
                }

                // RejoinLhs
                if (!string.IsNullOrEmpty(_applicationSettings.LhsDynamicIntercom.C9RefNum))
                {
                    RejoinDynamicIntercom(_applicationSettings.LhsDynamicIntercom, RejoinDynamicGroupIntercomMode.Device, AudioDeviceTarget.LeftHandset);
                }

                // RejoinRhs
                if (!string.IsNullOrEmpty(_applicationSettings.RhsDynamicIntercom.C9RefNum))
                {
                    RejoinDynamicIntercom(_applicationSettings.RhsDynamicIntercom, RejoinDynamicGroupIntercomMode.Device, AudioDeviceTarget.RightHandset);
                }
            }));
        }

        /// <summary>
        /// Clears lower-priority slots that hold the same reference as the slot being checked. The
        /// Mic check clears Lhs and Rhs, and the Lhs check clears Rhs. It then clears the checked
        /// slot itself when the incoming list already contains the reference. Each call handles
        /// only the slot named by device, so SetupRejoin calls it for Mic, Lhs and Rhs in that
        /// order.
        /// </summary>
        private void CheckForRejoinDuplicates(string c9RefNum, AudioDeviceTarget device)
        {
            if (device == AudioDeviceTarget.Mic && _applicationSettings.LhsDynamicIntercom.C9RefNum == c9RefNum)
            {
                _applicationSettings.LhsDynamicIntercom = new DynamicGroupIntercomRejoin();
            }
            if (_applicationSettings.RhsDynamicIntercom.C9RefNum == c9RefNum && (device == AudioDeviceTarget.Mic || device == AudioDeviceTarget.LeftHandset))
            {
                _applicationSettings.RhsDynamicIntercom = new DynamicGroupIntercomRejoin();
            }
            if (_applicationSettings.IncomingDynamicIntercoms.Any(x => x.C9RefNum == c9RefNum))
            {
                switch (device)
                {
                    case AudioDeviceTarget.Mic:
                        _applicationSettings.MicDynamicIntercom = new DynamicGroupIntercomRejoin();
                        break;
                    case AudioDeviceTarget.LeftHandset:
                        _applicationSettings.LhsDynamicIntercom = new DynamicGroupIntercomRejoin();
                        break;
                    case AudioDeviceTarget.RightHandset:
                        _applicationSettings.RhsDynamicIntercom = new DynamicGroupIntercomRejoin();
                        break;
                }
            }
        }

        /// <summary>
        /// Recreates a group dynamic intercom button from a saved rejoin record. Unlike
        /// InitiateOutgoingGroupDynamicIntercom, which passes true and the user list, it passes
        /// false and null users, and it forwards the saved note, device and mode.
        /// </summary>
        private void RejoinDynamicIntercom(DynamicGroupIntercomRejoin rejoinIntercom, RejoinDynamicGroupIntercomMode mode, AudioDeviceTarget device = AudioDeviceTarget.Unknown)
        {
            _logService.Kpi("Rejoining Dynamic Intercom C9Ref: " + rejoinIntercom.C9RefNum);
            ButtonFactory.Value.CreateGroupDynamicIntercom(GetGroupDynamicIntercomButtonArr(rejoinIntercom.C9RefNum),
                false, rejoinIntercom.Note, null, device, mode);
        }

        /// <summary>
        /// Records where an intercom should be rejoined, based on its state. A ringing state moves
        /// the reference into the incoming list. A busy state moves it into the given device slot.
        /// Any other state removes it everywhere. For example, busy on LeftHandset for ref A, with
        /// Mic=A and A in the incoming list, clears Mic, removes A from the incoming list and sets
        /// Lhs to A. Settings are saved once, and only if something changed.
        /// </summary>
        public void UpdateRejoinStatus(IntercomState state, AudioDeviceTarget device, string c9RefNum, string note)
        {
            bool save = false;

            if (state.IsURing)
            {
                // IncomingOrOutgoing mode clears every device slot holding this reference,
                // whatever the device, and leaves the incoming list untouched so it can be checked
                // next.
                save = ClearRejoinSettings(c9RefNum, RejoinDynamicGroupIntercomMode.IncomingOrOutgoing, device);
                if (_applicationSettings.IncomingDynamicIntercoms.All(x => x.C9RefNum != c9RefNum))
                {
                    _applicationSettings.IncomingDynamicIntercoms.Add(
                        new DynamicGroupIntercomRejoin
                        {
                            C9RefNum = c9RefNum,
                            Note = note
                        });
                    save = true;
                }
            }
            else if (state.IsAllBusy || state.IsUBusy)
            {
                // Device mode keeps the slot for this device but clears the other slots and the
                // incoming entry. With device Unknown, every slot is cleared and SetDeviceRejoin
                // below changes nothing.
                save = ClearRejoinSettings(c9RefNum, RejoinDynamicGroupIntercomMode.Device, device);
                if (SetDeviceRejoin(device, c9RefNum, note))
                {
                    save = true;
                }
            }
            else
            {
                // Mode None with device Unknown removes the reference from all three slots and
                // from the incoming list.
                save = ClearRejoinSettings(c9RefNum);
            }

            if (save)
            {
                _applicationSettings.Save();
            }
        }

        /// <summary>
        /// Writes the reference and note into the existing slot object in place;
        /// ClearRejoinSettings instead replaces slots with new objects. The slot is written only
        /// when the reference differs, so the same reference with a new note keeps the old note.
        /// Unknown and other devices return false.
        /// </summary>
        private bool SetDeviceRejoin(AudioDeviceTarget device, string c9RefNum, string note)
        {
            bool save = false;
            switch (device)
            {
                case AudioDeviceTarget.Mic:
                    if (_applicationSettings.MicDynamicIntercom.C9RefNum != c9RefNum)
                    {
                        _applicationSettings.MicDynamicIntercom.C9RefNum = c9RefNum;
                        _applicationSettings.MicDynamicIntercom.Note = note;
                        save = true;
                    }
                    break;
                case AudioDeviceTarget.LeftHandset:
                    if (_applicationSettings.LhsDynamicIntercom.C9RefNum != c9RefNum)
                    {
                        _applicationSettings.LhsDynamicIntercom.C9RefNum = c9RefNum;
                        _applicationSettings.LhsDynamicIntercom.Note = note;
                        save = true;
                    }
                    break;
                case AudioDeviceTarget.RightHandset:
                    if (_applicationSettings.RhsDynamicIntercom.C9RefNum != c9RefNum)
                    {
                        _applicationSettings.RhsDynamicIntercom.C9RefNum = c9RefNum;
                        _applicationSettings.RhsDynamicIntercom.Note = note;
                        save = true;
                    }
                    break;
            }
            return save;
        }

        /// <summary>
        /// Removes every rejoin record for the reference and saves only when something was actually
        /// removed, which avoids needless settings writes.
        /// </summary>
        public void ClearRejoinForButton(string c9RefNum)
        {
            if (ClearRejoinSettings(c9RefNum))
            {
                _applicationSettings.Save();
            }
        }

        /// <summary>
        /// Returns true if anything changed. A device slot holding the reference is cleared unless
        /// the mode is not IncomingOrOutgoing and the slot belongs to the given device. The
        /// incoming entry is removed in every mode except IncomingOrOutgoing. Only the first
        /// matching incoming entry is removed, which is why SetupRejoin deduplicates that list.
        /// </summary>
        private bool ClearRejoinSettings(string c9RefNum, RejoinDynamicGroupIntercomMode mode = RejoinDynamicGroupIntercomMode.None,
            AudioDeviceTarget device = AudioDeviceTarget.Unknown)
        {
            bool save = false;
            if (_applicationSettings.MicDynamicIntercom.C9RefNum == c9RefNum)
            {
                if (mode == RejoinDynamicGroupIntercomMode.IncomingOrOutgoing || device != AudioDeviceTarget.Mic)
                {
                    _applicationSettings.MicDynamicIntercom = new DynamicGroupIntercomRejoin();
                    save = true;
                }
            }
            if (_applicationSettings.LhsDynamicIntercom.C9RefNum == c9RefNum)
            {
                if (mode == RejoinDynamicGroupIntercomMode.IncomingOrOutgoing || device != AudioDeviceTarget.LeftHandset)
                {
                    _applicationSettings.LhsDynamicIntercom = new DynamicGroupIntercomRejoin();
                    save = true;
                }
            }
            if (_applicationSettings.RhsDynamicIntercom.C9RefNum == c9RefNum)
            {
                if (mode == RejoinDynamicGroupIntercomMode.IncomingOrOutgoing || device != AudioDeviceTarget.RightHandset)
                {
                    _applicationSettings.RhsDynamicIntercom = new DynamicGroupIntercomRejoin();
                    save = true;
                }
            }
            if (mode != RejoinDynamicGroupIntercomMode.IncomingOrOutgoing)
            {
                var incoming = _applicationSettings.IncomingDynamicIntercoms.FirstOrDefault(x => x.C9RefNum == c9RefNum);
                if (incoming != null)
                {
                    _applicationSettings.IncomingDynamicIntercoms.Remove(incoming);
                    save = true;
                }
            }

            return save;
        }

        /// <summary>
        /// Resets per-session state so the next login starts from empty. Setting Registered to
        /// false notifies the cloud hub only if it was true. The InstantMessage subscription and
        /// the rejoin settings are left as they are.
        /// </summary>
        public void OnLogOff()
        {
            Registered = false;
            _sipDynamicButtons = new List<SipDynamicIntercomStaticButton>();
            SipSpeedDials.Clear();
            _dialPlan = null;
        }

        public void RegisterInstantMessage()
        {
            // Event subscription adds one handler per call, so repeated calls deliver each message
            // to the handler that many times.
            _gatewayService.InstantMessage += GatewayServiceOnInstantMessage;
        }

        public void UnRegisterInstantMessage()
        {
            // Removes one subscription per call, so it needs one call for each
            // RegisterInstantMessage to fully detach.
            _gatewayService.InstantMessage -= GatewayServiceOnInstantMessage;
        }

        /// <summary>
        /// Sends a DELETE with the speed dial's reference as id. Only a success status unlinks the
        /// model and removes it from SipSpeedDials. A failure status or an exception is logged and
        /// returns false, leaving the list unchanged. The cloud hub is not called here after a
        /// removal.
        /// </summary>
        public async Task<bool> DeleteSpeedDial(ISipDynamicIntercomSpeedDialModel speedDial)
        {
            var uri = new Dictionary<string, string> { { "cmd", "sipDialPlanAppearance" }, { "action", "sip" }, { "id", speedDial.C9RefNum } };
            bool isSuccess = false;
            try
            {
                var response = await _restCallService.DeleteAsync(uri);

                if (!response.IsSuccessStatusCode)
                {
                    _logService.Error($"Sip DialPlan Appearance id: {speedDial.C9RefNum} Delete Request errored with status {response.StatusCode}");
                }
                else
                {
                    speedDial.Linked?.UnLink();
                    SipSpeedDials.Remove(speedDial);
                    isSuccess = true;
                }
            }
            catch (Exception ex)
            {
                _logService.Error(ex, "Sip DialPlan Appearance id: " + speedDial.C9RefNum + " Delete Request errored with exception");
            }

            return isSuccess;
        }

        private void GatewayServiceOnInstantMessage(InstantMessage msg)
        {
            // The three checks below are separate if statements, not an else chain, so one message
            // can trigger more than one of them. This block needs both the lock-message Im and a
            // Ref that starts with the SIPDICM_ prefix.
            if (string.Equals(msg.Im, SipIcmIm, StringComparison.InvariantCultureIgnoreCase) && msg.Ref.StartsWith("SIPDICM_"))
            {
                // Only Ok counts as a connect request. Every other status on a matching
                // lock message is treated as a disconnect.
                if (msg.Status == InstantMessageStatus.Ok)
                {
                    // peer (on remote system) requesting to connect to you
                    ButtonStore.Value.OnConnectionStrategyInvoke<IIntercomConnection, SipIntercomConnectionResponseResult>
                    (
                        new SipIntercomConnectionResponseRequest(
                            new SipIntercomResponseCallInfo { C9RefNum = msg.Ref },
                            IntercomInvokeMode.ConnectAllAvailable)
                        // execute result, setup a new dynamic intercom speeddial based on this call
                        {
                            // The store strategy calls this with the matched call info, if any.
                            // Without a match, no button is created.
                            ExecuteResult = r =>
                            {
                                if (r.MatchedSipIntercomCallInfo != null)
                                {
                                    // Defaults the label to the far end's first and last names
                                    // joined by a space, so "A" and "B" give "A B". A speed-dial
                                    // target overrides it with its own label.
                                    var buttonLabel = r.MatchedSipIntercomCallInfo.Farend.FirstName + " " + r.MatchedSipIntercomCallInfo.Farend.LastName;

                                    if (r.MatchedSipIntercomCallInfo.TargetSpeedDial is SipDynamicIntercomSpeedDialModel model)
                                    {
                                        buttonLabel = model.ButtonLabel;
                                    }

                                    // The button's reference is the matched room's, not msg.Ref,
                                    // and the true flag plus the call info are handed to the
                                    // factory.
                                    var arr = GetButtonArr(r.MatchedSipIntercomCallInfo.TargetSipIntercomRoom.C9RefNum, buttonLabel);
                                    ButtonFactory.Value.CreateSipDynamicIntercom(arr, true, r.MatchedSipIntercomCallInfo);
                                }
                            }
                        });
                }
                else
                {
                    // peer (on remote system) wants to disconnect
                    ButtonStore.Value.OnConnectionStrategyInvoke<IIntercomConnection, SipIntercomConnectionResponseResult>
                    (
                        new SipIntercomConnectionResponseRequest(
                            new SipIntercomResponseCallInfo { C9RefNum = msg.Ref },
                            IntercomInvokeMode.DisconnectAll)
                        {
                            ExecuteResult = r =>
                            {
                                // send message to refresh peer timeout
                                if (r.ToConnect?.Underlying is SipIntercomCallInfo target)
                                {
                                    // Built the same way as the lock message in
                                    // RequestSipIntercom, but it uses the connection target's room
                                    // and request id, and it carries the dial plan held at send
                                    // time.
                                    var lockmsg = new LockAppearance()
                                    {
                                        Im = "lockAppearance",
                                        VcName = target.TargetSipIntercomRoom.C9RefNum,
                                        LockRequestTimeSec = 6,
                                        Ref = target.RequestId,
                                        C9DialPlan = _dialPlan,
                                        C9UserName = _userInfoCacheService.Value.UserName
                                    };
                                    _gatewayService.SendMessageToPeer(target.TargetSipIntercomRoom.C9RefNum,
                                        String.Empty, target.TargetSipIntercomRoom.SocketId, lockmsg.ToJson());
                                }
                                else
                                {
                                    // Shown when the strategy returns no SipIntercomCallInfo to
                                    // send the lock message to.
                                    ShowNoAvailableResourcesError();
                                }
                            }
                        });
                }
            }

            if (string.Equals(msg.Im, RemoveDynamicGroupIcmUser, StringComparison.InvariantCultureIgnoreCase))
            {
                // Finds the first button whose reference equals VcName, ignoring case. Buttons of
                // any other type, and a missing match, are ignored.
                var dynamicIntercom = ButtonStore.Value.Buttons
                    .FirstOrDefault(button => string.Equals(button.C9RefNum, msg.VcName, StringComparison.InvariantCultureIgnoreCase));

                if (dynamicIntercom is DynamicGroupIntercomViewModel dynamicGroupIntercomViewModel)
                {
                    dynamicGroupIntercomViewModel.CloseCallAndDispose();
                }
            }

            //only dynamic group intercom related
            if (msg.Im != null && CallButtonTypes.GetCallType(msg.Im) == CallType.Intercom)
            {
                // The reference arrives in msg.Im, because SendDynamicIntercomMessage puts it
                // there. Cloud intercoms get a SIP dynamic button with an empty label, and other
                // intercoms get a group button carrying the note. Both are created on the
                // dispatcher through BeginInvoke.
                if (msg.AppType == "cloudDicm")
                {
                    _dispatcherProvider.Dispatcher.BeginInvoke(new Action(
                        () =>
                            ButtonFactory.Value.CreateSipDynamicIntercom(GetButtonArr(msg.Im, String.Empty), false, null)));
                }
                else
                {
                    _dispatcherProvider.Dispatcher.BeginInvoke(new Action(
                    () =>
                        ButtonFactory.Value.CreateGroupDynamicIntercom(GetGroupDynamicIntercomButtonArr(msg.Im), false, msg.Note, null)));
                }
            }
        }

        public bool Registered
        {
            get { return _registered; }
            set
            {
                // SetProperty returns true only when the value changes, so the cloud hub is
                // updated once per change and not on repeated writes of the same value.
                if (SetProperty(ref _registered, value))
                {
                    _cloudHubService.UpdateSipDynamicIntercomRegistration(value);
                }
            }
        }

        public string DialPlan => _dialPlan;

        public IUserPreferenceCacheService UserPreferenceCacheService { get; }

        public IAudioDeviceManager AudioDeviceManager { get; }

        public ICommand ReleaseCommand { get; }

        /// <summary>
        /// Fetches up to three idle trunks for the far end's dial plan, then asks the button store
        /// to connect. If the store returns a connection, a lock message is sent to the request's
        /// target room. Every early return resets speedDial.IsRequesting. The success path leaves
        /// IsRequesting to other code.
        /// </summary>
        public async Task RequestSipIntercom(
            IDynamicIntercomUser farend,
            InvokeSource invokeSource,
            ISipDynamicIntercomSpeedDialModel speedDial = null,
            AudioDeviceTarget? passedDeviceTarget = null,
            CancellationTokenSource tokenSource = null,
            ICallHistoryEntry redialFrom = null)
        {
            var uri =
                new Dictionary<string, string>
                {
                    {"cmd", "getIdleDicmTrunks"},
                    {"firmId", _userInfoCacheService.Value.LoginInfo.FirmId.ToString()},
                    {"dialPlan", farend.DialPlan},
                    { "numTrunks", "3" }
                };

            // The token is checked only after this await completes, so cancelling does not abort
            // the HTTP call. It only discards the result.
            var responseIdleTrunks = await _restCallService.GetAsync<SipIntercomRoom>(uri, "Error on Deserializing result from Get Idle Dicm Trunks");
            if (tokenSource?.IsCancellationRequested == true)
            {
                if (speedDial != null)
                {
                    speedDial.IsRequesting = false;
                }
                return;
            }

            // A failure status or an empty trunk list ends the request. HTTP 409 produces the
            // duplicate-entry toast, and every other failure produces the generic resources error.
            if (!responseIdleTrunks.IsSuccessStatusCode || !responseIdleTrunks.Data.Any())
            {
                if (responseIdleTrunks.Status == (int)HttpStatusCode.Conflict)
                {
                    // The final argument is true only when the call is a redial from a history
                    // entry. The button text uses the entry's label, which is null when there is
                    // no entry.
                    _notificationService.ToastOrPublish("Dynamic Intercom call cannot be established due to duplicate entry. Please retry later",
                        NotificationLevel.Error, "Redial Failed", "Button: " + redialFrom?.ButtonLabel, true, false, false, null,
                        redialFrom != null && invokeSource == InvokeSource.Redial);
                }
                else
                {
                    ShowNoAvailableResourcesError();
                }

                if (speedDial != null)
                {
                    speedDial.IsRequesting = false;
                }
                return;
            }
            // Repeated rooms are removed using the room type's equality before the call info is
            // built.
            var request = new SipIntercomCallInfo(farend, responseIdleTrunks.Data.Distinct(), speedDial);
            if (speedDial != null)
            {
                // The device target is set only when a speed dial is involved. An explicitly
                // passed device wins over the audio manager's current intercom target.
                request.DeviceTarget = passedDeviceTarget ?? AudioDeviceManager.GetTargetDevice(CallType.Intercom);
                speedDial.Request = request;
            }

            ButtonStore.Value.OnConnectionStrategyInvoke<IIntercomConnection, SipIntercomConnectionRequestResult>
            (
                new SipIntercomConnectionRequestRequest(request, IntercomInvokeMode.ConnectAll, null, invokeSource)
                {
                    ExecuteResult = r =>
                    {
                        if (r.ToConnect != null)
                        {
                            // This reference is used only in the log line. The lock message below
                            // addresses request.TargetSipIntercomRoom instead.
                            var c9ref = r.ToConnect.Underlying.C9RefNum;

                            _logService.Info($"Calling GatewayService.SendMessageToPeer Device={r.ToConnect.Device}, C9RefNum={c9ref}");
                            var lockmsg = new LockAppearance()
                            {
                                Im = "lockAppearance",
                                VcName = request.TargetSipIntercomRoom.C9RefNum,
                                LockRequestTimeSec = 6,
                                Ref = request.RequestId,
                                C9DialPlan = _dialPlan,
                                C9UserName = _userInfoCacheService.Value.UserName
                            };
                            _gatewayService.SendMessageToPeer(request.TargetSipIntercomRoom.C9RefNum,
                                String.Empty, request.TargetSipIntercomRoom.SocketId, lockmsg.ToJson());
                        }
                    }
                });
        }

        /// <summary>
        /// generates a new C9Ref and initiates the local dynamic intercom.
        /// The C9Ref is sent to each recipient of the dynamic intercom
        /// </summary>
        public async Task<bool> InitiateOutgoingGroupDynamicIntercom(IList<IDynamicIntercomUser> users, AudioDeviceTarget device, string note,
            ICallHistoryEntry historyEntry)
        {
            // The button is created before any invitation is sent. It is disposed if no send
            // succeeds.
            var c9ref = GetDynamicGroupIntercomC9Ref().C9RefNum;
            _logService.Info("C9RefNum generated for Dynamic Intercom: " + c9ref);
            // The button board is told about the new reference before the button exists.
            _buttonBoardService.OnIntercomCallStatusChanged(c9ref);
            var viewModel = ButtonFactory.Value.CreateGroupDynamicIntercom(GetGroupDynamicIntercomButtonArr(c9ref), true, note, users, device, RejoinDynamicGroupIntercomMode.None);
            
            var countSent = 0;
            foreach (var user in users)
            {
                if(SendDynamicIntercomMessage(user, c9ref, note))
                {
                    countSent++;
                }
            }

            // Partial delivery counts as success. For example, 1 of 3 sends succeeding returns
            // true. An empty user list sends nothing and returns false after disposing the view
            // model.
            if (countSent == 0)
            {
                // The final argument is true only when a history entry was supplied.
                _notificationService.ToastOrPublish("The intercom peer contact is offline.", NotificationLevel.Error, "Redial Failed", 
                    "Button: " + historyEntry?.ButtonLabel, true, false, false, null, historyEntry != null);
                viewModel?.Dispose();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks a peer to close its group intercom. The receiving handler matches Im against
        /// RemoveDynamicGroupIcmUser and closes the button whose reference equals VcName. The
        /// gateway's return value is not checked here.
        /// </summary>
        public void RemoveUserFromDynamicGroupIntercomCall(IDynamicIntercomUserStatus user, string c9RefNum)
        {
            var msg = new InstantMessage { Im = RemoveDynamicGroupIcmUser, VcName = c9RefNum };

            // Serialized in camelCase with no indentation; SendDynamicIntercomMessage uses
            // identical settings.
            var jsonData = JsonConvert.SerializeObject(msg,
                new JsonSerializerSettings
                {
                    ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver
                    {
                        NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy()
                    },
                    Formatting = Formatting.None
                });

            _gatewayService.SendMessageToPeer(c9RefNum, String.Empty, user.SocketId, jsonData);
        }

        /// <summary>
        /// Invites one user to a group intercom. The reference travels in Im, which the receiving
        /// handler uses as the button reference. The sender's display name is the first and last
        /// name joined by a space, and a null note becomes empty. Returns true only when the
        /// gateway returns 0, so a null or nonzero result counts as not sent.
        /// </summary>
        public bool SendDynamicIntercomMessage(IDynamicIntercomUser user, string c9RefNum, string note)
        {
            var msg = new InstantMessage
            {
                Im = c9RefNum,
                FromUname = _userInfoCacheService.Value.LoginInfo.FirstName + " " + _userInfoCacheService.Value.LoginInfo.LastName,
                Note = note ?? string.Empty,
                Id = user.Id
            };

            var jsonData = JsonConvert.SerializeObject(msg,
                new JsonSerializerSettings
                {
                    ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver
                    {
                        NamingStrategy = new Newtonsoft.Json.Serialization.CamelCaseNamingStrategy()
                    },
                    Formatting = Formatting.None
                });

            int? i = _gatewayService.SendMessageToPeer(c9RefNum, String.Empty, user.SocketId, jsonData);
            return i == 0;
        }

        private C9RefNumberModel GetDynamicGroupIntercomC9Ref()
        {
            // Uses the 32 hex digits of the Guid "N" format, with a dash inserted after the fourth
            // digit. For example, "0123456789abcdef..." becomes "iCM-0123-456789abcdef...", a
            // 37-character reference.
            var guidSubString = "iCM-" + Guid.NewGuid().ToString("N").Insert(4, "-");
            return new C9RefNumberModel { C9RefNum = guidSubString };
        }

        /// <summary>
        /// A failed response keeps the previously held buttons. The response is returned either way
        /// so the caller can inspect it.
        /// </summary>
        public async Task<StatusResponse<SipDynamicIntercomStaticButton>> LoadSipButtons()
        {
            var uri = new Dictionary<string, string> { { "cmd", "sipDialPlanAppearances" }, { "action", "sip" } };

            var response = await _restCallService.GetAsync<SipDynamicIntercomStaticButton>(uri, "Error on Deserializing result from Sip Dynamic Buttons Rest Call");

            if (response.IsSuccessStatusCode)
            {
                _sipDynamicButtons = response.Data;
            }

            return response;
        }

        public void InitData(IEnumerable<SipDynamicIntercomStaticButton> data)
        {
            // Replaces the held buttons without checking them. The new buttons take effect at the
            // next OnLogin.
            _sipDynamicButtons = data;
        }

        public void InitData(SipDynamicIntercomDialPlanDto data)
        {
            // Takes the dial plan from the DTO as given. An empty value is logged as a warning and
            // still stored.
            _dialPlan = data.dialPlan;
            if (string.IsNullOrEmpty(_dialPlan))
            {
                _logService.Warn("Sip Dynamic Intercom Dial Plan empty.");
            }

        }

        /// <summary>
        /// Only the first DTO is used. An empty Data list leaves the dial plan null.
        /// </summary>
        public async Task<StatusResponse<SipDynamicIntercomDialPlanDto>> LoadDialPlan()
        {
            var uri = new Dictionary<string, string> { { "cmd", "GetUserSipDialPlan" } };

            var response = await _restCallService.GetAsync<SipDynamicIntercomDialPlanDto>(uri, "Error on Deserializing result from Sip Dynamic Intercom Dial Plan");

            // A failure status or null Data leaves the held dial plan unchanged.
            if (response.IsSuccessStatusCode && response.Data != null)
            {
                var dto = response.Data.FirstOrDefault();
                _dialPlan = dto?.dialPlan;
                if (string.IsNullOrEmpty(_dialPlan))
                {
                    _logService.Warn("Sip Dynamic Intercom Dial Plan empty.");
                }
            }

            return response;
        }

        private void ShowNoAvailableResourcesError()
        {
            // Shared by RequestSipIntercom's failure path and the disconnect handling in
            // GatewayServiceOnInstantMessage.
            _notificationService.Publish("There is no available resources to complete this call. Please try again later", NotificationLevel.Error);
        }

        private void Release(IConnectionUnderlying target)
        {
            // Both type checks run independently. Each one asks the store to disconnect all
            // connections for that target, with a result callback that does nothing. Targets of
            // any other type are ignored.
            if (target is SipIntercomCallInfo ci)
            {
                ButtonStore.Value.OnConnectionStrategyInvoke<IIntercomConnection, SipDynamicIntercomConnectionResult>
                (
                    new SipDynamicIntercomConnectionRequest(ci, IntercomInvokeMode.DisconnectAll)
                    {
                        ExecuteResult = r =>
                        {

                        }
                    });
            }

            if (target is SipDynamicIntercomViewModel m)
            {
                ButtonStore.Value.OnConnectionStrategyInvoke<IIntercomConnection, SipDynamicIntercomConnectionResult>
                (
                    new SipDynamicIntercomConnectionRequest(m, IntercomInvokeMode.DisconnectAll)
                    {
                        ExecuteResult = r =>
                        {

                        }
                    });
            }
        }

        private ButtonArr GetButtonArr(string c9ref, string buttonLabel)
        {
            // Describes a peer-to-peer, auto-answer, latching intercom button with the given
            // label. Popup and recording options are read from user preferences at the moment the
            // button is built.
            return new ButtonArr
            {
                C9RefNum = c9ref,
                ButtonLabel = buttonLabel,
                GroupId = 0,
                PeerToPeer = true,
                AutoAnswer = true,
                AllowFloat = true,
                IsLatching = true,
                AllowPopupNotification = UserPreferenceCacheService.General.IcPopUp,
                VcType = "iCM",
                UserId = _userInfoCacheService.Value.LoginInfo.UserId,
                SpeakerPosition = 1,
                VcId = 0,
                VcInstId = 0,
                Sfu = 0,
                LastUpdated = $"{DateTime.Now:yyyy-MM-ddTHH:mm:ss}.000+000",
                RecordingOption = UserPreferenceCacheService.General.VoiceRecording ? RecordingOption.RecordingOn : RecordingOption.RecordingOff
            };
        }

        private ButtonArr GetGroupDynamicIntercomButtonArr(string c9ref)
        {
            // The group variant of GetButtonArr. It sets no label and leaves PeerToPeer and
            // AutoAnswer at their defaults; the other fields match.
            return new ButtonArr
            {
                C9RefNum = c9ref,
                GroupId = 0,
                AllowFloat = true,
                IsLatching = true,
                AllowPopupNotification = UserPreferenceCacheService.General.IcPopUp,
                VcType = "iCM",
                UserId = _userInfoCacheService.Value.LoginInfo.UserId,
                SpeakerPosition = 1,
                VcId = 0,
                VcInstId = 0,
                Sfu = 0,
                LastUpdated = $"{DateTime.Now:yyyy-MM-ddTHH:mm:ss}.000+000",
                RecordingOption = UserPreferenceCacheService.General.VoiceRecording ? RecordingOption.RecordingOn : RecordingOption.RecordingOff
            };
        }

        /// <summary>
        /// Creates a speed dial on the server with a POST, then mirrors it locally. The first
        /// returned button becomes a model, which is added to SipSpeedDials and to the given page.
        /// The full list is then pushed to the cloud hub. A failure or empty result adds nothing
        /// and shows no notification here.
        /// </summary>
        public async Task AddSipIntercomFromCallHistory(IntercomRecentInviteItem inviteItem, string buttonLabel, bool isLatching, IPage page)
        {
            var uri = new Dictionary<string, string>
            {
                { "cmd", "sipDialPlanAppearance" },
                { "action", "sip" },
                { "dialPlan", inviteItem.DialPlan },
                { "firmId", _userInfoCacheService.Value.LoginInfo.FirmId.ToString() },
                { "label", buttonLabel }
            };

            var result = await _restCallService.PostAsync<SipDynamicIntercomStaticButton>(uri, "Error creating SIP Dynamic Intercom button. buttonlabel=" + buttonLabel);

            if (result.IsSuccessStatusCode && result.Data.FirstOrDefault() != null)
            {
                var button = result.Data.First();
                var speedDial = new SipDynamicIntercomSpeedDialModel(
                                    _logService,
                                    this,
                                    button,
                                    _dialogService,
                                    _cloudHubService,
                                    AudioDeviceManager,
                                    _userInfoCacheService,
                                    ButtonStore.Value,
                                    _dispatcherProvider,
                                    _restCallService,
                                    _notificationService,
                                    _uiClickModeService);

                SipSpeedDials.Add(speedDial);
                // Awaited before SetupButtons, so the page holds the new item before the cloud hub
                // receives the list.
                await PaginationService.Value.AddItem(speedDial, page);
                _cloudHubService.SetupButtons(SipSpeedDials);
            }
        }
    }
}

/*
 * Manages SIP dynamic intercom speed dials and group dynamic intercom calls. Button definitions
 * and the user's dial plan come over REST (or through InitData), and OnLogin turns the stored
 * definitions into speed-dial models. Gateway instant messages drive the rest: they are passed to
 * the button store's connection strategy, and the button factory creates the resulting call
 * buttons. An outgoing SIP call first fetches idle trunks, then sends a lockAppearance message to
 * the chosen room's peer, while a group call generates a fresh reference and messages each member.
 * Which group intercoms to rejoin, per audio device and for incoming calls, is persisted in
 * application settings and replayed by SetupRejoin. Load data before OnLogin; OnLogOff clears it.
 */
using CefSharp;
using C9ButtonBoard.Contracts;
using C9ButtonBoard.Contracts.Services;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Gateway.CdtJson;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.Extensions;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.Dto;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Events;
using DrameNix.Common.MediaStatistics;
using DrameNix.Common.Models;
using DrameNix.Common.PriorityDevice;
using DrameNix.Common.TopMostApplication;
using DrameNix.Common.UserProfile.Mailbox;
using DrameNix.Common.UserProfile.Mailbox.Helper;
using DrameNix.ComponentModel;
using DrameNix.Contracts;
using DrameNix.Extensions.Components.CallButtonHistory;
using QuabeVia.Components.ContactBook;
using QuabeVia.Components.DesktopScheduler;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using DrameNix.ViewModels.DialPadState;
using QuabeVia.Components.Mailbox;
using QuabeVia.Components.Notifications;
using QuabeVia.Components.UserMenu.Dialog.DialogService;
using QuabeVia.Extensions.Components.SystemTray;
using QuabeVia.Properties;
using Microsoft.Toolkit.Uwp.Notifications;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Prism.Ioc;
using Prism.Mvvm;
using Prism.Commands;
using DrameNix.Common.Components.UserMenu.DialogService;
using Prism.Unity;
using C9StateMachine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using C9Logging.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Contracts;
using IDialogService = Prism.Services.Dialogs.IDialogService;

namespace QuabeVia.Components.DialBoard.Button
{
    /// <summary>
    /// Contract for the dynamic intercom service below; Registered is settable here, so whatever
    /// completes registration reports it through this interface.
    /// </summary>
    public interface IDynamicIntercomService
    {
        IList<ISipDynamicIntercomSpeedDialModel> SipSpeedDials
        {
            get;
        }

        bool Registered
        {
            get;
            set;
        }

        string DialPlan
        {
            get;
        }

        IUserPreferenceCacheService UserPreferenceCacheService
        {
            get;
        }

        IAudioDeviceManager AudioDeviceManager
        {
            get;
        }

        ICommand ReleaseCommand
        {
            get;
        }

        Task RequestSipIntercom(IDynamicIntercomUser farend, InvokeSource invokeSource, ISipDynamicIntercomSpeedDialModel speedDial = null, AudioDeviceTarget? passedDeviceTarget = null, CancellationTokenSource tokenSource = null, ICallHistoryEntry redialFrom = null);

        Task<bool> InitiateOutgoingGroupDynamicIntercom(IList<IDynamicIntercomUser> users, AudioDeviceTarget device, string note, ICallHistoryEntry historyEntry);

        void RemoveUserFromDynamicGroupIntercomCall(DynamicGroupCallMember user, string c9RefNum);

        bool SendDynamicIntercomMessage(IDynamicIntercomUser user, string c9RefNum, string note);

        Task<StatusResponse<SipDynamicIntercomStaticButton>> LoadSipButtons();

        /// <summary>
        /// Both InitData overloads store data supplied by the caller without making a REST call, as
        /// alternatives to LoadSipButtons and LoadDialPlan.
        /// </summary>
        void InitData(IEnumerable<SipDynamicIntercomStaticButton> data);

        void InitData(SipDynamicIntercomDialPlanDto data);

        Task<StatusResponse<SipDynamicIntercomDialPlanDto>> LoadDialPlan();

        void OnLogin();

        void OnLogOff();

        void RegisterInstantMessage();

        void UnRegisterInstantMessage();

        void SetupRejoin();

        void UpdateRejoinStatus(IntercomState state, AudioDeviceTarget device, string c9RefNum, string note);

        void ClearRejoinForButton(string c9RefNum);

        Task<bool> DeleteSpeedDial(ISipDynamicIntercomSpeedDialModel speedDial);

        Task AddSipIntercomFromCallHistory(IntercomRecentInviteItem inviteItem, string buttonLabel, bool isLatching, IPage page);
    }

    /// <summary>
    /// Derives from BindableBase so that changes to Registered raise property-change notifications
    /// through SetProperty.
    /// </summary>
    public class DynamicIntercomService : BindableBase, IDynamicIntercomService
    {
        /// <summary>
        /// Im value of a reply to a lock request; it is acted on only when it matches
        /// case-insensitively and the message Ref starts with "SIPDICM_".
        /// </summary>
        public const string SipIcmIm = "lockMessage";
        /// <summary>
        /// Im value sent by RemoveUserFromDynamicGroupIntercomCall; on receipt, the handler closes
        /// the group button whose C9RefNum equals the message's VcName.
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
        /// Static button definitions. LoadSipButtons and InitData replace the whole sequence rather
        /// than merging into it, and OnLogin builds one speed-dial model per entry.
        /// </summary>
        private IEnumerable<SipDynamicIntercomStaticButton> _sipDynamicButtons;
        /// <summary>
        /// Dial plan sent as C9DialPlan in every lockAppearance message; set by LoadDialPlan or
        /// InitData and reset to null by OnLogOff.
        /// </summary>
        private string _dialPlan;
        private bool _registered;

        /// <summary>
        /// These three services are resolved from the container on the first .Value access, not
        /// during construction.
        /// </summary>
        readonly Lazy<IButtonStore> ButtonStore;
        readonly Lazy<IPaginationService> PaginationService;
        readonly Lazy<IButtonFactory> ButtonFactory;

        /// <summary>
        /// One list instance for the service's lifetime, changed in place by OnLogin,
        /// DeleteSpeedDial, AddSipIntercomFromCallHistory and OnLogOff; the same reference is
        /// handed to the cloud hub's SetupButtons.
        /// </summary>
        public IList<ISipDynamicIntercomSpeedDialModel> SipSpeedDials
        {
            get;
        }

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
            IContainerProvider containerProvider)
        {
            // The container parameter is used only inside these lazy factories; containerProvider
            // is kept separately in _containerProvider.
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

            // The command parameter must be an IConnectionUnderlying; Release acts only on the two
            // concrete types it tests for.
            ReleaseCommand = new DelegateCommand<IConnectionUnderlying>(Release);

            SipSpeedDials = new List<ISipDynamicIntercomSpeedDialModel>();
            _sipDynamicButtons = new List<SipDynamicIntercomStaticButton>();
        }

        /// <summary>
        /// Subscribes to gateway instant messages, then appends one model per stored definition
        /// without clearing SipSpeedDials first; emptying the list is OnLogOff's job.
        /// </summary>
        public void OnLogin()
        {
            RegisterInstantMessage();

            foreach (var sipDynamicButton in _sipDynamicButtons)
            {
                var speedDial = new SipDynamicIntercomSpeedDialModel(_logService, this, sipDynamicButton, _dialogService, _cloudHubService, AudioDeviceManager, _userInfoCacheService, ButtonStore.Value, _dispatcherProvider, _restCallService, _notificationService, _uiClickModeService);
                SipSpeedDials.Add(speedDial);
            }

            // The cloud hub receives the full list after all models are added, so it sees every
            // speed dial built at this login.
            _cloudHubService.SetupButtons(SipSpeedDials);

            // Registered must already be true by this point; stored buttons without registration
            // produce a persistent error notification, while an empty button list produces none.
            if (_sipDynamicButtons.Any() && !Registered)
            {
                _notificationService.Publish("Your Dalmemex Dial Plan has failed to load. You will not be able to contact users on different platforms.", NotificationLevel.Error, true);
            }
        }

        /// <summary>
        /// Resolves conflicting rejoin entries first, then queues the rejoins, so each reference is
        /// rejoined from at most one place.
        /// </summary>
        public void SetupRejoin()
        {
            // Each call's argument is read when that call runs, after the previous checks may have
            // cleared slots. Example: Mic="A", Left="A", Right="B", incoming holds "B". The Mic
            // check clears Left, the Left check then sees the cleared value, and the Right check
            // clears Right because "B" is incoming. Result: Mic="A" plus incoming "B".
            CheckForRejoinDuplicates(_applicationSettings.MicDynamicIntercom.C9RefNum, AudioDeviceTarget.Mic);
            CheckForRejoinDuplicates(_applicationSettings.LhsDynamicIntercom.C9RefNum, AudioDeviceTarget.Left);
            CheckForRejoinDuplicates(_applicationSettings.RhsDynamicIntercom.C9RefNum, AudioDeviceTarget.Right);

            // Keeps the first incoming entry for each C9RefNum and writes a new list back, so a
            // reference listed twice is rejoined once.
            _applicationSettings.IncomingDynamicIntercoms = _applicationSettings.IncomingDynamicIntercoms
                .GroupBy(x => x.C9RefNum)
                .Select(g => g.First())
                .ToList();

            // BeginInvoke queues the rejoins on the dispatcher and returns at once, so no rejoined
            // button exists yet when SetupRejoin returns; incoming calls are recreated before the
            // Mic, Left and Right slots.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                foreach (var rejoinIntercom in _applicationSettings.IncomingDynamicIntercoms)
                {
                    RejoinDynamicIntercom(rejoinIntercom, RejoinDynamicGroupIntercomMode.Incoming);
                }

                if (!string.IsNullOrEmpty(_applicationSettings.MicDynamicIntercom.C9RefNum))
                {
                    RejoinDynamicIntercom(_applicationSettings.MicDynamicIntercom, RejoinDynamicGroupIntercomMode.Connected, AudioDeviceTarget.Mic);
                }

                if (!string.IsNullOrEmpty(_applicationSettings.LhsDynamicIntercom.C9RefNum))
                {
                    RejoinDynamicIntercom(_applicationSettings.LhsDynamicIntercom, RejoinDynamicGroupIntercomMode.Connected, AudioDeviceTarget.Left);
                }

                if (!string.IsNullOrEmpty(_applicationSettings.RhsDynamicIntercom.C9RefNum))
                {
                    RejoinDynamicIntercom(_applicationSettings.RhsDynamicIntercom, RejoinDynamicGroupIntercomMode.Connected, AudioDeviceTarget.Right);
                }
            }));
        }

        /// <summary>
        /// Precedence when one reference sits in several places: an incoming entry beats every
        /// device slot, Mic beats Left and Right, and Left beats Right. A cleared slot is replaced
        /// with a new DynamicGroupIntercomRejoin instead of being edited.
        /// </summary>
        private void CheckForRejoinDuplicates(string c9RefNum, AudioDeviceTarget device)
        {
            if (device == AudioDeviceTarget.Mic)
            {
                if (_applicationSettings.LhsDynamicIntercom.C9RefNum == c9RefNum)
                {
                    _applicationSettings.LhsDynamicIntercom = new DynamicGroupIntercomRejoin();
                }
            }

            // Right is cleared for a Mic or Left check but never for its own Right check.
            if (_applicationSettings.RhsDynamicIntercom.C9RefNum == c9RefNum)
            {
                if (device == AudioDeviceTarget.Mic || device == AudioDeviceTarget.Left)
                {
                    _applicationSettings.RhsDynamicIntercom = new DynamicGroupIntercomRejoin();
                }
            }

            // The device's own slot is dropped when the same reference is also waiting as
            // incoming, so that call is rejoined only as incoming.
            if (_applicationSettings.IncomingDynamicIntercoms.Any(x => x.C9RefNum == c9RefNum))
            {
                switch (device)
                {
                    case AudioDeviceTarget.Mic:
                        _applicationSettings.MicDynamicIntercom = new DynamicGroupIntercomRejoin();
                        break;
                    case AudioDeviceTarget.Left:
                        _applicationSettings.LhsDynamicIntercom = new DynamicGroupIntercomRejoin();
                        break;
                    case AudioDeviceTarget.Right:
                        _applicationSettings.RhsDynamicIntercom = new DynamicGroupIntercomRejoin();
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds a group intercom button from the stored reference and note, passing false and
        /// no member list; incoming rejoins keep the default None device.
        /// </summary>
        private void RejoinDynamicIntercom(DynamicGroupIntercomRejoin rejoinIntercom, RejoinDynamicGroupIntercomMode mode, AudioDeviceTarget device = AudioDeviceTarget.None)
        {
            _logService.Kpi($"Rejoining Dynamic Intercom C9Ref: {rejoinIntercom.C9RefNum}");
            ButtonFactory.Value.CreateGroupDynamicIntercom(GetGroupDynamicIntercomButtonArr(rejoinIntercom.C9RefNum), false, rejoinIntercom.Note, null, device, mode);
        }

        /// <summary>
        /// Turns a call's state into persisted rejoin data: ringing records it as incoming, the
        /// busy states record it against the device, and any other state removes it everywhere.
        /// Settings are saved only when something changed.
        /// </summary>
        public void UpdateRejoinStatus(IntercomState state, AudioDeviceTarget device, string c9RefNum, string note)
        {
            var changed = false;

            if (state.IsURing)
            {
                // Incoming mode removes the reference from all three device slots but leaves the
                // incoming list, and the entry is added only if no entry with this reference
                // exists yet.
                changed = ClearRejoinSettings(c9RefNum, RejoinDynamicGroupIntercomMode.Incoming, device);
                if (_applicationSettings.IncomingDynamicIntercoms.All(x => x.C9RefNum != c9RefNum))
                {
                    _applicationSettings.IncomingDynamicIntercoms.Add(new DynamicGroupIntercomRejoin { C9RefNum = c9RefNum, Note = note });
                    changed = true;
                }
            }
            else if (state.IsAllBusy || state.IsUBusy)
            {
                // Connected mode with a device clears the reference from the other device slots
                // and from the incoming list while keeping this device's slot, which
                // SetDeviceRejoin then fills.
                changed = ClearRejoinSettings(c9RefNum, RejoinDynamicGroupIntercomMode.Connected, device);
                if (SetDeviceRejoin(device, c9RefNum, note))
                {
                    changed = true;
                }
            }
            else
            {
                // With both defaults None, the device test is true for every slot, so the
                // reference is removed from all three slots and from the incoming list.
                changed = ClearRejoinSettings(c9RefNum);
            }

            if (changed)
            {
                _applicationSettings.Save();
            }
        }

        /// <summary>
        /// Writes into the existing slot object and returns true only when the reference differs; a
        /// new note for the same reference is not stored, and a device of None changes nothing.
        /// </summary>
        private bool SetDeviceRejoin(AudioDeviceTarget device, string c9RefNum, string note)
        {
            switch (device)
            {
                case AudioDeviceTarget.Mic:
                    if (_applicationSettings.MicDynamicIntercom.C9RefNum != c9RefNum)
                    {
                        _applicationSettings.MicDynamicIntercom.C9RefNum = c9RefNum;
                        _applicationSettings.MicDynamicIntercom.Note = note;
                        return true;
                    }
                    break;
                case AudioDeviceTarget.Left:
                    if (_applicationSettings.LhsDynamicIntercom.C9RefNum != c9RefNum)
                    {
                        _applicationSettings.LhsDynamicIntercom.C9RefNum = c9RefNum;
                        _applicationSettings.LhsDynamicIntercom.Note = note;
                        return true;
                    }
                    break;
                case AudioDeviceTarget.Right:
                    if (_applicationSettings.RhsDynamicIntercom.C9RefNum != c9RefNum)
                    {
                        _applicationSettings.RhsDynamicIntercom.C9RefNum = c9RefNum;
                        _applicationSettings.RhsDynamicIntercom.Note = note;
                        return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Removes every stored rejoin entry for the reference and saves only if something was
        /// removed.
        /// </summary>
        public void ClearRejoinForButton(string c9RefNum)
        {
            if (ClearRejoinSettings(c9RefNum))
            {
                _applicationSettings.Save();
            }
        }

        /// <summary>
        /// A slot holding the reference is cleared unless it is the slot of the given device and
        /// mode is not Incoming; the incoming list is pruned unless mode is Incoming. Example:
        /// Mic="A", Left="A", call ("A", Connected, Left): Mic is cleared, Left kept, any incoming
        /// "A" removed, and the result is true.
        /// </summary>
        private bool ClearRejoinSettings(
            string c9RefNum,
            RejoinDynamicGroupIntercomMode mode = RejoinDynamicGroupIntercomMode.None,
            AudioDeviceTarget device = AudioDeviceTarget.None)
        {
            bool changed = false;

            if (_applicationSettings.MicDynamicIntercom.C9RefNum == c9RefNum)
            {
                if (mode == RejoinDynamicGroupIntercomMode.Incoming || device != AudioDeviceTarget.Mic)
                {
                    _applicationSettings.MicDynamicIntercom = new DynamicGroupIntercomRejoin();
                    changed = true;
                }
            }

            if (_applicationSettings.LhsDynamicIntercom.C9RefNum == c9RefNum)
            {
                if (mode == RejoinDynamicGroupIntercomMode.Incoming || device != AudioDeviceTarget.Left)
                {
                    _applicationSettings.LhsDynamicIntercom = new DynamicGroupIntercomRejoin();
                    changed = true;
                }
            }

            if (_applicationSettings.RhsDynamicIntercom.C9RefNum == c9RefNum)
            {
                if (mode == RejoinDynamicGroupIntercomMode.Incoming || device != AudioDeviceTarget.Right)
                {
                    _applicationSettings.RhsDynamicIntercom = new DynamicGroupIntercomRejoin();
                    changed = true;
                }
            }

            if (mode != RejoinDynamicGroupIntercomMode.Incoming)
            {
                var incomingToRemove = _applicationSettings.IncomingDynamicIntercoms.FirstOrDefault(x => x.C9RefNum == c9RefNum);
                if (incomingToRemove != null)
                {
                    _applicationSettings.IncomingDynamicIntercoms.Remove(incomingToRemove);
                    changed = true;
                }
            }

            return changed;
        }

        /// <summary>
        /// _sipDynamicButtons is reset to an empty list here, so OnLogin sets up no speed dials
        /// unless LoadSipButtons or InitData assigns it again before the next login.
        /// </summary>
        public void OnLogOff()
        {
            // Goes through the property, so the cloud hub is told about the change only if
            // Registered was true.
            Registered = false;
            _sipDynamicButtons = new List<SipDynamicIntercomStaticButton>();
            SipSpeedDials.Clear();
            _dialPlan = null;
        }

        /// <summary>
        /// C# event semantics: each call adds one more subscription, and UnRegisterInstantMessage
        /// removes one, so unmatched calls make the handler run more than once per message.
        /// </summary>
        public void RegisterInstantMessage()
        {
            _gatewayService.InstantMessage += GatewayServiceOnInstantMessage;
        }

        public void UnRegisterInstantMessage()
        {
            _gatewayService.InstantMessage -= GatewayServiceOnInstantMessage;
        }

        /// <summary>
        /// Sends a form-encoded delete whose id is the speed dial's C9RefNum. The local model is
        /// removed only after a success status; a failure status or an exception is logged and
        /// leaves the list unchanged.
        /// </summary>
        public async Task<bool> DeleteSpeedDial(ISipDynamicIntercomSpeedDialModel speedDial)
        {
            var requestContentFormUrlEncoded = new Dictionary<string, string>
            {
                {"cmd", "sipDialPlanAppearance"},
                {"action", "sip"},
                {"id", speedDial.C9RefNum}
            };

            var isSuccess = false;
            try
            {
                var responseMessage = await _restCallService.DeleteAsync(requestContentFormUrlEncoded);
                if (!responseMessage.IsSuccessStatusCode)
                {
                    _logService.Error($"Sip DialPlan Appearance id: {speedDial.C9RefNum} Delete Request errored with status {responseMessage.StatusCode}");
                    return isSuccess;
                }


                // Unlinks any button tied to this speed dial before the model leaves
                // SipSpeedDials.
                speedDial.Linked?.UnLink();

                SipSpeedDials.Remove(speedDial);

                isSuccess = true;
            }
            catch (Exception e)
            {
                _logService.Error(e, $"Sip DialPlan Appearance id: {speedDial.C9RefNum} Delete Request errored with exception");
            }

            return isSuccess;
        }

        /// <summary>
        /// The three checks below are independent ifs rather than else-ifs, so one message is
        /// tested against all of them.
        /// </summary>
        private void GatewayServiceOnInstantMessage(InstantMessage msg)
        {
            if (string.Equals(msg.Im, SipIcmIm, StringComparison.InvariantCultureIgnoreCase) && msg.Ref.StartsWith("SIPDICM_"))
            {
                // On an Ok reply, the connection strategy matches the Ref. The new button's label
                // is the far end's first and last name, or the speed dial's own label when the
                // target is a SipDynamicIntercomSpeedDialModel.
                if (msg.Status == InstantMessageStatus.Ok)
                {
                    ButtonStore.Value.OnConnectionStrategyInvoke<IntercomConnection, SipIntercomConnectionResponseResult>(new SipIntercomConnectionResponseRequest(new SipIntercomResponseCallInfo { C9RefNum = msg.Ref }, IntercomInvokeMode.ConnectCallRequestResponseSuccess)
                    {
                        ExecuteResult = r =>
                        {
                            if (r.MatchedSipIntercomCallInfo != null)
                            {
                                var buttonLabel = $"{r.MatchedSipIntercomCallInfo.Farend.FirstName} {r.MatchedSipIntercomCallInfo.Farend.LastName}";

                                var sipDynamicSpeedDial = r.MatchedSipIntercomCallInfo.TargetSpeedDial as SipDynamicIntercomSpeedDialModel;
                                if (sipDynamicSpeedDial != null)
                                {
                                    buttonLabel = sipDynamicSpeedDial.ButtonLabel;
                                }

                                var buttonArr = GetButtonArr(r.MatchedSipIntercomCallInfo.TargetSipIntercomRoom.C9RefNum, buttonLabel);
                                ButtonFactory.Value.CreateSipDynamicIntercom(buttonArr, true, r.MatchedSipIntercomCallInfo);
                            }
                        }
                    });
                }
                else
                {
                    // On any other status, the strategy reports the request failed. If the result
                    // offers another SipIntercomCallInfo to connect, a new lockAppearance is sent
                    // to that info's room; otherwise the user is told no resources are available.
                    ButtonStore.Value.OnConnectionStrategyInvoke<IntercomConnection, SipIntercomConnectionResponseResult>(new SipIntercomConnectionResponseRequest(new SipIntercomResponseCallInfo { C9RefNum = msg.Ref }, IntercomInvokeMode.ConnectCallRequestResponseFailed)
                    {
                        ExecuteResult = r =>
                        {
                            if (r.ToConnect?.Underlying is SipIntercomCallInfo lockAppearanceCallInfo)
                            {
                                // Same message shape as in RequestSipIntercom: a 6-second lock
                                // request keyed by the request id and carrying the dial plan and
                                // user name.
                                var lockAppearance = new LockAppearance
                                {
                                    Im = "lockAppearance",
                                    VcName = lockAppearanceCallInfo.TargetSipIntercomRoom.C9RefNum,
                                    LockRequestTimeSec = 6,
                                    Ref = lockAppearanceCallInfo.RequestId,
                                    C9DialPlan = _dialPlan,
                                    C9UserName = _userInfoCacheService.Value.UserName
                                };

                                _gatewayService.SendMessageToPeer(
                                    lockAppearanceCallInfo.TargetSipIntercomRoom.C9RefNum,
                                    string.Empty,
                                    lockAppearanceCallInfo.TargetSipIntercomRoom.SocketId,
                                    lockAppearance.ToJson());
                            }
                            else
                            {
                                ShowNoAvailableResourcesError();
                            }
                        }
                    });
                }
            }

            // Closes and disposes the button only when it is a group dynamic intercom; a matching
            // button of any other type is left open.
            if (string.Equals(msg.Im, RemoveDynamicGroupIcmUser, StringComparison.InvariantCultureIgnoreCase))
            {
                var button = ButtonStore.Value.Buttons.FirstOrDefault(button => string.Equals(button.C9RefNum, msg.VcName, StringComparison.InvariantCultureIgnoreCase));
                if (button != null)
                {
                    if (button is DynamicGroupIntercomViewModel dynamicGroupIntercomViewModel)
                    {
                        dynamicGroupIntercomViewModel.CloseCallAndDispose();
                    }
                }
            }

            // Any message whose Im classifies as a SIP call type is treated as an invitation that
            // names the call reference in Im, which is how SendDynamicIntercomMessage sends it.
            if (msg.Im != null)
            {
                if (CallButtonTypes.GetCallType(msg.Im) == CallType.Sip)
                {
                    // An AppType of "cloudDicm" creates a SIP dynamic intercom button with an
                    // empty label; any other AppType joins a group intercom with the message's
                    // note. Both are queued on the dispatcher rather than run on the thread that
                    // raised the event.
                    if (msg.AppType == "cloudDicm")
                    {
                        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var buttonArr = GetButtonArr(msg.Im, string.Empty);
                            ButtonFactory.Value.CreateSipDynamicIntercom(buttonArr);
                        }));
                    }
                    else
                    {
                        _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            var buttonArr = GetGroupDynamicIntercomButtonArr(msg.Im);
                            ButtonFactory.Value.CreateGroupDynamicIntercom(buttonArr, false, msg.Note, null, AudioDeviceTarget.None, RejoinDynamicGroupIntercomMode.None);
                        }));
                    }
                }
            }
        }

        public bool Registered
        {
            get => _registered;
            set
            {
                // SetProperty returns true only when the value actually changes, so repeated
                // assignments of the same value do not notify the cloud hub again.
                if (SetProperty(ref _registered, value))
                {
                    _cloudHubService.UpdateSipDynamicIntercomRegistration(value);
                }
            }
        }

        public string DialPlan => _dialPlan;

        public IUserPreferenceCacheService UserPreferenceCacheService{get;}

        public IAudioDeviceManager AudioDeviceManager
        {
            get;
        }

        public ICommand ReleaseCommand
        {
            get;
        }

        /// <summary>
        /// Control flow: idle trunks are fetched for the far end's dial plan, the strategy is asked
        /// to place the call, and, if it returns a connection, a lockAppearance goes to the target
        /// room's peer.
        /// </summary>
        public async Task RequestSipIntercom(
            IDynamicIntercomUser farend,
            InvokeSource invokeSource,
            ISipDynamicIntercomSpeedDialModel speedDial = null,
            AudioDeviceTarget? passedDeviceTarget = null,
            CancellationTokenSource tokenSource=null,
            ICallHistoryEntry redialFrom = null)
        {
            // Asks for up to three idle trunks, scoped to the user's firm and the far end's dial
            // plan.
            var requestContentFormUrlEncoded = new Dictionary<string, string>
            {
                {"cmd", "getIdleDicmTrunks"},
                {"firmId", _userInfoCacheService.Value.LoginInfo.FirmId.ToString()},
                {"dialPlan", farend.DialPlan},
                {"numTrunks", "3"}
            };

            var responseMessage = await _restCallService.GetAsync<SipIntercomRoom>(requestContentFormUrlEncoded, "Error on Deserializing result from Get Idle Dicm Trunks");

            // Cancellation is checked only after the REST call returns; a cancelled request clears
            // the speed dial's IsRequesting flag and stops with no notification.
            if (tokenSource?.IsCancellationRequested??false)
            {
                if (speedDial!=null)
                {
                    speedDial.IsRequesting = false;
                }

                return;
            }

            // A failure status or an empty trunk list ends the attempt. Status 409 gives a
            // duplicate-entry toast, marked as a redial only when the call came from button
            // history with an entry; any other failure gives the no-resources error.
            if (!responseMessage.IsSuccessStatusCode || !responseMessage.Data.Any())
            {
                if (responseMessage.Status == 409)
                {
                    _notificationService.ToastOrPublish("Dynamic Intercom call cannot be established due to duplicate entry. Please retry later", NotificationLevel.Error, toastTitle: "Redial Failed", toastSubtitle: $"Button: {redialFrom?.ButtonLabel}", useDefaultIcon: true, redialSource: invokeSource == InvokeSource.ButtonHistory && redialFrom != null);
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

            // Duplicate rooms are removed before the call info is built.
            var request = new SipIntercomCallInfo(farend, responseMessage.Data.Distinct().ToList(), speedDial);

            if (speedDial != null)
            {
                // Only speed-dial calls get a device target and store the request on the model:
                // the passed target if given, otherwise the audio manager's SIP target.
                request.DeviceTarget = passedDeviceTarget ?? AudioDeviceManager.GetTargetDevice(CallType.Sip);
                speedDial.Request = request;
            }

            ButtonStore.Value.OnConnectionStrategyInvoke<IntercomConnection, SipIntercomConnectionRequestResult>(new SipIntercomConnectionRequestRequest(request, IntercomInvokeMode.SipCallRequest,null, invokeSource)
            {
                ExecuteResult = r =>
                {
                    if (r.ToConnect != null)
                    {
                        // The chosen connection's underlying object is cast to IIdSpecific to log
                        // its reference, so it must implement that interface.
                        var c9RefNo = ((IIdSpecific) r.ToConnect.Underlying).C9RefNum;
                        _logService.Info($"Calling GatewayService.SendMessageToPeer Device={r.ToConnect.Device}, C9RefNum={c9RefNo}");

                        // Ref carries the request id; the handler passes a later lockMessage's Ref
                        // to the connection strategy as the reference to match.
                        var lockAppearance = new LockAppearance
                        {
                            Im = "lockAppearance",
                            VcName = request.TargetSipIntercomRoom.C9RefNum,
                            LockRequestTimeSec = 6,
                            Ref = request.RequestId,
                            C9DialPlan = _dialPlan,
                            C9UserName = _userInfoCacheService.Value.UserName
                        };

                        _gatewayService.SendMessageToPeer(
                            request.TargetSipIntercomRoom.C9RefNum,
                            string.Empty,
                            request.TargetSipIntercomRoom.SocketId,
                            lockAppearance.ToJson());
                    }
                }
            });
        }

        /// <summary>
        /// Contains no await, so it runs to completion before returning its task. The group button
        /// is created before any member is messaged, so it exists while the invitations go out.
        /// </summary>
        public async Task<bool> InitiateOutgoingGroupDynamicIntercom(IList<IDynamicIntercomUser> users, AudioDeviceTarget device, string note, ICallHistoryEntry historyEntry)
        {
            // A new reference per call, announced to the button board before the button is
            // created.
            var c9Ref = GetDynamicGroupIntercomC9Ref().C9RefNum;
            _logService.Info("C9RefNum generated for Dynamic Intercom: " + c9Ref);
            _buttonBoardService.OnIntercomCallStatusChanged(c9Ref);
            var viewModel = ButtonFactory.Value.CreateGroupDynamicIntercom(GetGroupDynamicIntercomButtonArr(c9Ref), true, note, users, device, RejoinDynamicGroupIntercomMode.None);

            var success = false;
            // Every member is messaged even after one succeeds; the call counts as started if at
            // least one send returns Ok.
            foreach (var user in users)
            {
                if (SendDynamicIntercomMessage(user, c9Ref, note))
                {
                    success = true;
                }
            }

            // When no member could be reached, the user sees an offline notice (marked as a redial
            // only when a history entry was given), the new group button is disposed, and the
            // result is false.
            if (!success)
            {
                _notificationService.ToastOrPublish("The intercom peer contact is offline.", NotificationLevel.Error, toastTitle: "Redial Failed", toastSubtitle: $"Button: {historyEntry?.ButtonLabel}", useDefaultIcon: true, redialSource: historyEntry != null);
                viewModel?.Dispose();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sends camelCase JSON whose Im is removeUser and whose VcName is the call reference to
        /// that member's socket; the receiving handler then closes its matching group button.
        /// </summary>
        public void RemoveUserFromDynamicGroupIntercomCall(DynamicGroupCallMember user, string c9RefNum)
        {
            var msgJson = JsonConvert.SerializeObject(new InstantMessage
            {
                Im = RemoveDynamicGroupIcmUser,
                VcName = c9RefNum
            },
            new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy()
                },
                Formatting = Formatting.None
            });

            _gatewayService.SendMessageToPeer(c9RefNum, string.Empty, user.SocketId, msgJson);
        }

        public bool SendDynamicIntercomMessage(IDynamicIntercomUser user, string c9RefNum, string note)
        {
             // Im carries the call reference, which the receiver's handler uses to join; FromUname
             // is the sender's first and last name, and a null note is sent as an empty string.
             var msgJson = JsonConvert.SerializeObject(new InstantMessage
            {
                Im = c9RefNum,
                FromUname = _userInfoCacheService.Value.LoginInfo.FirstName + " " + _userInfoCacheService.Value.LoginInfo.LastName,
                Note = note ?? string.Empty,
                Id = user.Id
            },
            new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver
                {
                    NamingStrategy = new CamelCaseNamingStrategy()
                },
                Formatting = Formatting.None
            });

            // True only when the gateway returns the integer value of InstantMessageStatus.Ok; a
            // null or any other result counts as failure.
            int? result = _gatewayService.SendMessageToPeer(c9RefNum, string.Empty, user.SocketId, msgJson);
            return result == (int)InstantMessageStatus.Ok;
        }

        private C9RefNumberModel GetDynamicGroupIntercomC9Ref()
        {
            // Format "N" gives 32 hex digits without hyphens, and Insert(4, "-") adds one after
            // the fourth digit. Example: a GUID starting "0123456789ab" yields
            // "iCM-0123-456789ab…", 37 characters in total.
            var c9Ref = "iCM-" + Guid.NewGuid().ToString("N").Insert(4, "-");

            return new C9RefNumberModel
            {
                C9RefNum = c9Ref
            };
        }

        /// <summary>
        /// Replaces the stored definitions only on a success status; the response is returned
        /// either way, so the caller can inspect failures.
        /// </summary>
        public async Task<StatusResponse<SipDynamicIntercomStaticButton>> LoadSipButtons()
        {
            var requestContentFormUrlEncoded = new Dictionary<string, string>
            {
                {"cmd", "sipDialPlanAppearances"},
                {"action", "sip"}
            };

            var response = await _restCallService.GetAsync<SipDynamicIntercomStaticButton>(requestContentFormUrlEncoded, "Error on Deserializing result from Sip Dynamic Buttons Rest Call");

            if (response.IsSuccessStatusCode)
            {
                var data = response.Data;
                _sipDynamicButtons = data;
            }

            return response;
        }

        public void InitData(IEnumerable<SipDynamicIntercomStaticButton> data)
        {
            _sipDynamicButtons = data;
        }

        public void InitData(SipDynamicIntercomDialPlanDto data)
        {
            // A null or empty dial plan is stored as is; it is only logged as a warning.
            _dialPlan = data.dialPlan;

            if (string.IsNullOrEmpty(_dialPlan))
            {
                _logService.Warn("Sip Dynamic Intercom Dial Plan empty.");
            }
        }

        /// <summary>
        /// Takes the first returned dial plan. On a failure status or null data, the current dial
        /// plan is kept.
        /// </summary>
        public async Task<StatusResponse<SipDynamicIntercomDialPlanDto>> LoadDialPlan()
        {
            var requestContentFormUrlEncoded = new Dictionary<string, string>
            {
                {"cmd", "GetUserSipDialPlan"}
            };

            var response = await _restCallService.GetAsync<SipDynamicIntercomDialPlanDto>(requestContentFormUrlEncoded, "Error on Deserializing result from Sip Dynamic Intercom Dial Plan");

            if (response.IsSuccessStatusCode && response.Data != null)
            {
                // An empty collection leaves the dial plan null.
                var val = response.Data.FirstOrDefault();
                _dialPlan = val?.dialPlan;

                if (string.IsNullOrEmpty(_dialPlan))
                {
                    _logService.Warn("Sip Dynamic Intercom Dial Plan empty.");
                }
            }

            return response;
        }

        private void ShowNoAvailableResourcesError()
        {
            _notificationService.Publish(
                "There is no available resources to complete this call. Please try again later",
                NotificationLevel.Error,
                true);
        }

        /// <summary>
        /// Both type tests run independently; either kind of target is reported to the connection
        /// strategy as a failed request with an empty result callback, and any other type is
        /// ignored.
        /// </summary>
        private void Release(IConnectionUnderlying target)
        {
            if (target is SipIntercomCallInfo info)
            {
                ButtonStore.Value.OnConnectionStrategyInvoke<IntercomConnection, SipDynamicIntercomConnectionResult>(new SipDynamicIntercomConnectionRequest(info, IntercomInvokeMode.ConnectCallRequestResponseFailed, null, InvokeSource.None)
                {
                    ExecuteResult = r =>
                    {
                    }
                });
            }

            if (target is SipDynamicIntercomViewModel viewModel)
            {
                ButtonStore.Value.OnConnectionStrategyInvoke<IntercomConnection, SipDynamicIntercomConnectionResult>(new SipDynamicIntercomConnectionRequest(viewModel, IntercomInvokeMode.ConnectCallRequestResponseFailed, null, InvokeSource.None)
                {
                    ExecuteResult = r =>
                    {
                    }
                });
            }
        }

        /// <summary>
        /// Builds a peer-to-peer, auto-answering, latching iCM button. Popup and voice recording
        /// follow the user's general preferences.
        /// </summary>
        private ButtonArr GetButtonArr(string c9ref, string buttonLabel)
        {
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
                LastUpdated = string.Format("{0:yyyy-MM-ddTHH:mm:ss}.000+000", DateTime.Now),
                RecordingOption = UserPreferenceCacheService.General.VoiceRecording ? RecordingOption.VoiceOnly : RecordingOption.None//respect preference for sip.
            };
        }

        /// <summary>
        /// Same as GetButtonArr but with no label, and PeerToPeer and AutoAnswer are left at
        /// ButtonArr's defaults.
        /// </summary>
        private ButtonArr GetGroupDynamicIntercomButtonArr(string c9ref)
        {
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
                LastUpdated = string.Format("{0:yyyy-MM-ddTHH:mm:ss}.000+000", DateTime.Now),
                RecordingOption = UserPreferenceCacheService.General.VoiceRecording ? RecordingOption.VoiceOnly : RecordingOption.None//respect preference for sip.
            };
        }

        #region Add SIP Intercom From History
        /// <summary>
        /// POSTs a new dial-plan appearance for the invite's dial plan with the given label. Only
        /// when the call succeeds and returns at least one item is a speed dial built from the
        /// first item, added to SipSpeedDials, placed on the page, sent to the cloud hub as the
        /// full list, and announced with the page number.
        /// </summary>
        public async Task AddSipIntercomFromCallHistory(IntercomRecentInviteItem inviteItem, string buttonLabel, bool isLatching, IPage page)
        {
            var requestContentFormUrlEncoded = new Dictionary<string, string>
            {
                {"cmd", "sipDialPlanAppearance"},
                {"action", "sip"},
                {"dialPlan", inviteItem.DialPlan},
                {"firmId", _userInfoCacheService.Value.LoginInfo.FirmId.ToString()},
                {"label", buttonLabel}
            };

            var responseMessage = await _restCallService.PostAsync<SipDynamicIntercomStaticButton>(requestContentFormUrlEncoded, $"Error creating SIP Dynamic Intercom button. buttonlabel={buttonLabel}", true);

            if (responseMessage.IsSuccessStatusCode && responseMessage.Data.FirstOrDefault() is {} data)
            {
                var speedDial = new SipDynamicIntercomSpeedDialModel(_logService, this, data, _dialogService, _cloudHubService, AudioDeviceManager, _userInfoCacheService, ButtonStore.Value, _dispatcherProvider, _restCallService, _notificationService, _uiClickModeService);
                SipSpeedDials.Add(speedDial);

                await PaginationService.Value.AddItem(speedDial, page);
                _cloudHubService.SetupButtons(SipSpeedDials);
                _notificationService.Publish(string.Format("Intercom added on page {0}.", page.Number), NotificationLevel.Info, true);
            }
        }
        #endregion
    }
}

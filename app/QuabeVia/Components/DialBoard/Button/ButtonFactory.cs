/*
 * Turns the provisioned button list from user info into button view models, choosing the type from
 * each button's call type string and resolving it from the Prism container. Any button whose
 * C9RefNum is already in the button store is returned as it is, so repeated calls do not create
 * duplicates. After all buttons are created, the bulk setup prepares broadcast groups, initializes
 * button and group states, connects to the device and hands every button and group to the cloud
 * hub. Group and SIP dynamic intercoms are created on demand, start self-destructing at once, and
 * are registered straight away.
 */
namespace QuabeVia.Components.DialBoard.Button
{
    using C9ButtonBoard.Contracts.Services;
    using C9CallTypes.Group.Contracts;
    using C9CallTypes.Intercom;
    using C9CallTypes.Intercom.Contracts;
    using C9CallTypes.Intercom.Contracts.Connection;
    using C9CallTypes.Intercom.Contracts.Services.UserService;
    using C9CallTypes.RingDown;
    using C9CallTypes.ShoutDown;
    using C9CallTypes.TvAudio;
    using C9CloudHub.Contracts.Services;
    using C9Logging.Contracts;
    using MineTra.Contracts;
    using DrameNix.Common;
    using DrameNix.Common.Components.Gateway;
    using DrameNix.Common.Components.UserPreferences;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.ProductType;

    using Prism.Ioc;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.ConstrainedExecution;

    public class ButtonFactory : IButtonFactory
    {
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IButtonStore _buttonStore;
        private readonly IContainerProvider _container;
        private readonly IGroupStore _groupStore;
        private readonly ILogService _logService;
        private readonly IPrivacyService _privacyService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ICloudHubService _cloudHubService;
        private readonly ITraderProductTypeService _productTypeService;

        public ButtonFactory(ILogService logService, IContainerProvider container,
            IUserPreferenceCacheService userPreferenceCacheService,
            IUserInfoCacheService userInfoCacheService,
            IButtonStore buttonStore, IGroupStore groupStore, IButtonBoardService buttonBoardService, IPrivacyService privacyService,
            ICloudHubService cloudHubService, ITraderProductTypeService productTypeService)
        {
            _logService = logService;
            _container = container;
            _userPreferenceCacheService = userPreferenceCacheService;
            _userInfoCacheService = userInfoCacheService;
            _buttonStore = buttonStore;
            _groupStore = groupStore;
            _buttonBoardService = buttonBoardService;
            _privacyService = privacyService;
            _cloudHubService = cloudHubService;
            _productTypeService = productTypeService;
        }

        public void CreateAndSetupButtons()
        {
            // With no user info, no buttons are created and none of the later group, board, device
            // or cloud hub setup runs.
            if (_userInfoCacheService.Value is null) return;

            foreach (var button in _userInfoCacheService.Value.ButtonArr)
            {
                // Don't create intercom button for product types that do not support it 
                if (!_productTypeService.CurrentProductType.AllowIntercom && string.Equals(button.VcType, "iCM"))
                    continue; // this call type is not supported by the product type

                var createdButton = CreateAndSetupButton(button);
                // Buttons that already exist also come back non-null and are logged. Unsupported
                // types and multicast hoots return null and are not logged.
                if (createdButton is not null)
                {
                    _logService.Log(LogLevel.Verbose, $"ButtonARR - C9Ref: {button.C9RefNum}, RecordingOption: {button.RecordingOption}");
                }
            }

            // Groups are set up before button and group states are initialized, and the device
            // connection happens only after both.
            _groupStore.SetupBroadcastGroups();
            _buttonBoardService.InitializeButtonAndGroupStates();
            _buttonBoardService.ConnectToDevice();
            // The cloud hub gets one sequence built from buttons and groups, each seen as an
            // IDialPadItem. Union drops items that compare equal.
            _cloudHubService.SetupButtons(_buttonStore.Buttons.Union(_groupStore.Groups.OfType<IDialPadItem>()));
        }

        public ButtonViewModel CreateAndSetupButton(ButtonArr button)
        {
            // The lookup is by C9RefNum. Because of the "as" cast, a stored item with that
            // reference that is not a ButtonViewModel gives null, and a new button is created.
            var existingButton = _buttonStore.Buttons.FirstOrDefault(x => x.C9RefNum.Equals(button.C9RefNum)) as ButtonViewModel;
            if (existingButton != null)
            {
                return existingButton;
            }

            // Call types match exactly and are case-sensitive. The guarded "hoot" case comes
            // before the plain one, so only non-multicast hoots get a view model.
            switch (button.VcType)
            {
                case "sPK":
                    existingButton = _container.Resolve<ShoutDownViewModel>();
                    break;
                case "sVC":
                    existingButton = _container.Resolve<RingDownViewModel>();
                    break;
                case "iCM":
                    existingButton = _container.Resolve<IntercomViewModel>();
                    break;
                case "hoot" when ButtonArrHelper.IsNonMultiCastHootButton(button):
                    existingButton = _container.Resolve<C9CallTypes.Hoot.NonMultiCastHootViewModel>();
                    break;
                case "hoot":
                    _logService.Warn("Multicast Hoot ignored during provisioning: " + button.C9RefNum + ".");
                    return null;
                case "tv":
                    existingButton = _container.Resolve<TvAudioViewModel>();
                    break;
                // An unknown call type is logged as an error, and nothing is added to the store.
                default:
                    _logService.Error("Error. Calltype not supported on this version " + button.VcType);
                    return null;
            }
            // The button is initialized before it is added, so the store never holds an
            // uninitialized button.
            existingButton.InitializeUserInterface(_userInfoCacheService.Value, button);
            _buttonStore.AddButton(existingButton);

            return existingButton;
        }

        /// <summary>
        /// If a button with this C9RefNum is already a DynamicGroupIntercomViewModel, it is
        /// returned unchanged and the direction, note, users, device and rejoin mode passed in are
        /// ignored.
        /// </summary>
        public IDynamicGroupIntercomViewModel CreateGroupDynamicIntercom(ButtonArr button, bool isOutgoing, string note, ICollection<IDynamicIntercomUser> users = null, AudioDeviceTarget device = AudioDeviceTarget.None, RejoinDynamicGroupIntercomMode rejoinMode = RejoinDynamicGroupIntercomMode.No)
        {
            var existingButton = _buttonStore.Buttons.FirstOrDefault(x => x.C9RefNum.Equals(button.C9RefNum)) as DynamicGroupIntercomViewModel;
            if (existingButton is not null)
            {
                return existingButton;
            }

            // Direction and rejoin mode are set and self-destruct begins before the user
            // interface, members and gateway are initialized. The gateway gets the global mute
            // preference and the privacy service's default.
            existingButton = _container.Resolve<DynamicGroupIntercomViewModel>();
            existingButton.IsOutgoing = isOutgoing;
            existingButton.RejoinMode = rejoinMode;
            existingButton.BeginSelfDestruct();
            existingButton.InitializeUserInterface(_userInfoCacheService.Value, button, note, device);
            existingButton.SetupMembers(_userInfoCacheService.Value, users);
            existingButton.InitializeGateway(_userPreferenceCacheService.General.GlobalMute, _privacyService.IsPrivacyDefaultOn, false, true);

            // The new intercom is registered with the store, the button board service and the
            // cloud hub, in that order.
            _buttonStore.AddButton(existingButton);
            _buttonBoardService.ButtonCreated(existingButton);
            _cloudHubService.AddButton(existingButton);
            return existingButton;
        }

        /// <summary>
        /// Follows the same pattern as the group intercom, with three differences: the call info is
        /// stored before initialization, the privacy argument to the gateway is fixed at false, and
        /// the button board service is not notified.
        /// </summary>
        public ISipDynamicIntercomViewModel CreateSipDynamicIntercom(ButtonArr button, bool isOutgoing, ISipIntercomCallInfo callInfo)
        {

            var existingButton = _buttonStore.Buttons.FirstOrDefault(x => x.C9RefNum.Equals(button.C9RefNum)) as SipDynamicIntercomViewModel;
            if (existingButton is not null)
            {
                return existingButton;
            }

            existingButton = _container.Resolve<SipDynamicIntercomViewModel>();
            existingButton.Request = callInfo;
            existingButton.IsOutgoing = isOutgoing;
            existingButton.BeginSelfDestruct();
            existingButton.InitializeUserInterface(_userInfoCacheService.Value, button);
            existingButton.InitializeGateway(_userPreferenceCacheService.General.GlobalMute, false, false, true);


            _buttonStore.AddButton(existingButton);
            _cloudHubService.AddButton(existingButton);
            return existingButton;
        }
    }
}

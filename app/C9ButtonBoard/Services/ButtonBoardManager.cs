/*
 * Connects PBX call and registration events to the button board service. The constructor
 * subscribes to PbxRegistrationComplete, so registration changes are forwarded whether or not
 * Setup has run. Setup resolves the call manager from the container and attaches four call
 * handlers, each of which forwards the call item to UpdatePbxItem. TearDown detaches those
 * handlers and clears the manager. TearDown expects an earlier Setup, because it uses _callManager
 * without checking it.
 */
using System.Collections.Generic;
using System.Linq;
using C9ButtonBoard.Contracts.Common;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.Pbx.Contracts.Services;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9CallTypes.Pbx.Events;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts.Contacts;
using Prism.Events;
using Prism.Ioc;
using PbxCallItem = C9CallTypes.Pbx.Contracts.IPbxCallItem;

namespace C9ButtonBoard.Services {
    public class ButtonBoardManager : IButtonBoardManager {
        private readonly IButtonBoardService _buttonBoardService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IContainerProvider _containerProvider;

        private readonly IEventAggregator _eventAggregator;
        
        private ICallManager _callManager;
        private IExtensionService _extensionsService;

        public ButtonBoardManager(IButtonBoardService buttonBoardService, IUserPreferenceCacheService userPreferenceCacheService, IEventAggregator eventAggregator, IContainerProvider containerProvider) {
            _buttonBoardService = buttonBoardService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _eventAggregator = eventAggregator;
            _containerProvider = containerProvider;

            _eventAggregator.GetEvent<PbxRegistrationComplete>().Subscribe(OnRegistration);
        }

        public bool PbxInitialized { get; private set; }

        private void CallManagerOnCallConnected(PbxCallItem callModel) {
            this.CallChanged(callModel);
        }

        private void CallManagerOnCallUpdate(PbxCallItem callModel) {
            this.CallChanged(callModel);
        }

        private void CallManagerOnEndCall(PbxCallItem callModel) {
            // Only the end-of-call path passes isRemove as true. Update and connect use the
            // default false.
            this.CallChanged(callModel, true);
        }

        private void CallChanged(PbxCallItem callModel, bool isRemove = false) {
            _buttonBoardService.UpdatePbxItem(callModel, isRemove);
        }

        private void CallManagerOnCallFailed(PbxCallItem callModel, string text) {
            // Failures use the UpdatePbxItem overload that takes the failure text instead of a
            // remove flag.
            _buttonBoardService.UpdatePbxItem(callModel, text);
        }

        private void ContactsRepositoryOnContactListChanged(List<IContactInfo> contactInfos) {
            _buttonBoardService.RefreshPbx(contactInfos, null);
        }

        private void OnRegistration(RegistrationStatusInfo registrationStatusInfo) {
            // Registration events are ignored unless the configured dial tone product is
            // ClickToCall.
            if (_userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.ClickToCall) return;
            var pbxRegistered = registrationStatusInfo.RegistrationStatusLevel == RegistrationStatusLevel.Registered;
            // The provider counts as Cisco when its name contains "cisco" in any letter case. A
            // null or empty provider gives false.
            var isCisco = !string.IsNullOrEmpty(_userPreferenceCacheService.Pbx.Provider) &&
                          _userPreferenceCacheService.Pbx.Provider.ToLowerInvariant().Contains("cisco");
            _buttonBoardService.RefreshPbx(pbxRegistered, isCisco);
        }

        public void Setup(IList<IContactInfo> contacts, IList<IExtension> extensions)
        {
            // The null check stops repeated Setup calls from attaching the handlers twice. After
            // TearDown clears _callManager, the next Setup resolves it and subscribes again.
            if (_callManager == null)
            {
                _callManager = _containerProvider.Resolve<ICallManager>();
                _callManager.CallUpdate += CallManagerOnCallUpdate;
                _callManager.CallFailed += CallManagerOnCallFailed;
                _callManager.CallConnected += CallManagerOnCallConnected;
                _callManager.EndCall += CallManagerOnEndCall;
            }

            // The flag is set before the refresh, so code running during RefreshPbx already sees
            // the PBX as initialized.
            PbxInitialized = true;
            _buttonBoardService.RefreshPbx(contacts, extensions);
        }

        public void TearDown()
        {
            PbxInitialized = false;
            _callManager.CallUpdate -= CallManagerOnCallUpdate;
            _callManager.CallConnected -= CallManagerOnCallConnected;
            _callManager.EndCall -= CallManagerOnEndCall;
            _callManager.CallFailed -= CallManagerOnCallFailed;
            _extensionsService = null;
            _callManager = null;
        }
    }
}

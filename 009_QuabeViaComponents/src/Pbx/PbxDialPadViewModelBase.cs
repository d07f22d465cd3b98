/*
 * Abstract base for PBX dial-pad buttons. It holds the PBX manager, the button store and the
 * button's current call model, and subclasses supply Connect. The constructor wires two commands:
 * a volume refresh that updates the cloud-hub button and shows a scaled call-well volume, and a
 * privacy toggle that is forwarded to the manager. HardwarePress acts only on key-down. It either
 * completes a pending conference or runs the button's invoke command.
 */
using C9RemoteContracts.Components.GamePlan;
using DrameNix.Common;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Pbx.Models;
using DrameNix.Contracts;
using Prism.Commands;
using System.Windows.Input;
using MineTra.Contracts;
using DalbeDex.Common;
using DalbeDex.Common.Components.CallManager;


namespace QuabeVia.Components.Pbx
{
    public abstract class PbxDialPadViewModelBase : DialPadItem, IPbxDialPadItem
    {
        protected readonly IButtonStore ButtonStore;
        private ICallModel _callModel;

        protected abstract void Connect(object o);
        
        private LeftRightSearchActions _currentLRSearchAction;

        protected PbxDialPadViewModelBase(IPbxManager pbxManager, IButtonStore buttonStore, IUIClickModeService uiClickModeService)
        {
            UIClickModeService = uiClickModeService;
            ButtonStore = buttonStore;
            PbxManager = pbxManager;
            // Every derived button starts as latching.
            IsLatching = true;

            VolumeRefreshedCommand = new DelegateCommand(() =>
            {
                PbxManager.CloudHubService.UpdateButton(this, false);
                if (CallModel != null)
                {
                    // The call volume is scaled by 0.3 and truncated, so 50 becomes 15 and 3
                    // becomes 0.
                    PbxManager.CloudHubService.TryDisplayCallWellVolumeMode(this, (int)(CallModel.Volume * 0.3));
                }
            });

            TogglePrivacyCommand = new DelegateCommand(() => PbxManager.TogglePrivacy());
        }

        public override CallType CallType { get; } = CallType.Internal;

        public IPbxManager PbxManager { get; }

        public LeftRightSearchActions CurrentLRSearchAction
        {
            get { return _currentLRSearchAction; }
            set { SetProperty(ref _currentLRSearchAction, value); }
        }

        public virtual ICallModel CallModel
        {
            get { return _callModel; }
            set { SetProperty(ref _callModel, value); }
        }

        public ICommand VolumeRefreshedCommand { get; }
        public ICommand TogglePrivacyCommand { get; }

        public override bool CanSearchResultToggle => true;

        /// <summary>
        /// Returns false on every path, both on key-up and after acting.
        /// </summary>
        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            if (!isKeyDown)
            {
                return false;
            }

            // if button press is from favorites, and is a single leg conference call; the press action should accept the conference rather than invoke button
            if (fromFavorites && PbxManager.CallStore.ConferenceLeg1 != null && PbxManager.CallStore.ConferenceLeg2 == null && CallModel?.CallState == CallUiStates.ConnectedActive)
            {
                PbxManager.CompleteConference(CallModel, InvokeSource.Button);
            }
            else
            {
                InvokeCommand.Execute(true);
            }

            return false;
        }
    }
}

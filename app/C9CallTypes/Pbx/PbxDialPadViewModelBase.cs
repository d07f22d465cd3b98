/*
 * Base for Pbx dial-pad buttons. It holds the PBX manager, button store and cloud hub service,
 * fixes CallType to Pbx, and starts with latching on. It builds the volume-refresh and privacy
 * commands. Derived classes supply Connect and may override CallModel. HardwarePress turns a
 * physical key-down into either a conference completion or the button's InvokeCommand.
 */
using System.Runtime.CompilerServices;
using System.Windows.Input;
using MineTra.Contracts;
using Prism.Commands;
using C9CallTypes.Pbx.Services.PbxServices;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using C9CallTypes.Pbx.Contracts;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CloudHub.Contracts.Services;

namespace C9CallTypes.Pbx
{
    public abstract class PbxDialPadViewModelBase : DialPadItem, IPbxDialPadItem
    {
        protected readonly IButtonStore ButtonStore;
        protected readonly ICloudHubService CloudHubService;


        private ICallModel _callModel;
        private LeftRightSearchActions _currentLRSearchAction;

        protected abstract void Connect(object o);

        protected PbxDialPadViewModelBase(IPbxManager pbxManager, IButtonStore buttonStore, ICloudHubService cloudHubService, IUIClickModeService uiClickModeService)
        {
            UIClickModeService = uiClickModeService;
            ButtonStore = buttonStore;
            CloudHubService = cloudHubService;
            PbxManager = pbxManager;
            // Latching starts on; the appearance subclass rejects ToggleIsLatching, so there it
            // stays on.
            IsLatching = true;

            VolumeRefreshedCommand = new DelegateCommand(() =>
            {
                CloudHubService.UpdateButton(this, false);
                if (CallModel != null)
                {
                    // The volume is scaled by 0.3 and truncated by the int cast, so 55 gives 16.5
                    // and is shown as 16. Nothing is shown when no call is attached.
                    CloudHubService.TryDisplayCallWellVolumeMode(this, (int)(CallModel.Volume * 0.3));
                }
            });

            TogglePrivacyCommand = new DelegateCommand(() =>
            {
                PbxManager.TogglePrivacy();
            });
        }

        public override CallType CallType
        {
            get { return CallType.Pbx; }
        }

        public IPbxManager PbxManager { get; }

        public LeftRightSearchActions CurrentLRSearchAction
        {
            get { return _currentLRSearchAction; }
            set { SetProperty(ref _currentLRSearchAction, value); }
        }

        public virtual ICallModel CallModel
        {
            get { return _callModel; }
            set
            {
                SetProperty(ref _callModel, value);
            }
        }

        public ICommand VolumeRefreshedCommand { get; }
        public ICommand TogglePrivacyCommand { get; }

        public override bool CanSearchResultToggle
        {
            get { return true; }
        }

        public bool HardwarePress(bool isKeyDown, HardwareType hardwareType, bool isLatching = false, AudioDeviceTarget? audioDeviceTarget = null, bool fromFavorites = false)
        {
            if (isKeyDown)
            {
                // A pending conference is completed only when all of these hold: the press comes
                // from favorites, the first leg exists, the second leg is still empty, and the
                // attached call is in the Complete state. Any other key-down falls through to
                // InvokeCommand.
                if (fromFavorites && PbxManager.CallStore.ConferenceLeg1 != null && PbxManager.CallStore.ConferenceLeg2 == null && CallModel is IPbxReadWriteProperties conference && conference.CallState == Contracts.Services.PbxServices.Models.CallUiStates.Complete)
                {
                    PbxManager.CompleteConference(CallModel, InvokeSource.OffHook);
                }
                else
                {
                    // Passes true, which the appearance subclass's Connect reads as an off-hook
                    // press.
                    this.InvokeCommand.Execute(true);
                }
            }

            // Key-up presses do nothing, and the result is false on every path.
            return false;
        }
    }
}

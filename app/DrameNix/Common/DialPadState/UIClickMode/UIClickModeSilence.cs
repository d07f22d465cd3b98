/*
 * Silence click mode, which lasts for one action. The next action toggles silence on a button with
 * volume control, then returns the service to normal mode. While the mode is loaded, the silence
 * function key shows as in progress. Unloading sets it back to idle.
 */
using DrameNix.Common.FunctionKeys;

namespace DrameNix.Common.DialPadState.UIClickMode
{
    public class UIClickModeSilence : UIClickModeBase
    {
        public override UIClickMode Mode => UIClickMode.Silence;

        public override void Invoke(
            IUIClickModeService service,
            IDialPadItem dialPadItem,
            object parameter)
        {
            // Unlike recording mode, a click on a button without volume control runs no default
            // action; it only leaves the mode.
            if (dialPadItem is IVolumeControl volumeControl)
            {
                volumeControl.ToggleSilence();
            }
            service.ChangeMode(UIClickMode.Normal);
        }

        public override void HardwareInvoke(IUIClickModeService service, IHardwareButtonPressAware hardwareButtonPressAware, bool isPressed, HardwareType hardware, bool isLatching)
        {
            if (hardwareButtonPressAware is IVolumeControl volumeControl)
            {
                // Only the press toggles silence; the release ends the mode.
                if(isPressed)
                    volumeControl.ToggleSilence();
            }
            else
            {
                // Buttons without volume control get the default hardware handling for both press
                // and release.
                base.HardwareInvoke(service, hardwareButtonPressAware, isPressed, hardware, isLatching);
            }

            if (!isPressed)
                service.ChangeMode(UIClickMode.Normal);

        }
        public override void OnLoaded(IUIClickModeService uiClickModeService)
        {
            uiClickModeService.FunctionKeyService.UpdateFunctionKeyState(
                MappedFunctionKey.Silence,
                FunctionState.InProgress);
        }

        public override void OnUnloaded(IUIClickModeService uiClickModeService)
        {
            uiClickModeService.FunctionKeyService.UpdateFunctionKeyState(
                MappedFunctionKey.Silence,
                FunctionState.Idle);
        }
    }
}

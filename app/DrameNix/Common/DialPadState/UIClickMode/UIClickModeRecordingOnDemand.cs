/*
 * Recording-on-demand click mode, which lasts for one action. The next action toggles recording on
 * a recording-aware button, or falls back to the default action, and then returns the service to
 * normal mode. While the mode is loaded, the recording function key shows as in progress.
 * Unloading, which ChangeMode triggers, sets the key back to idle.
 */
using DrameNix.Common.FunctionKeys;

namespace DrameNix.Common.DialPadState.UIClickMode
{
    public class UIClickModeRecordingOnDemand : UIClickModeBase
    {
        public override UIClickMode Mode => UIClickMode.RecordingOnDemand;

        public override void Invoke(
            IUIClickModeService service,
            IDialPadItem dialPadItem,
            object parameter)
        {
            if(dialPadItem is IRecordingOnDemandAware recordingOnDemandAware)
            {
                recordingOnDemandAware.ToggleRecording(ToggleRecordingFrom.RecordingOnDemandButton, false);
            }
            else
            {
                base.Invoke(service, dialPadItem, parameter);
            }
            
            // Switching back runs OnUnloaded, so the function key returns to idle after a single
            // click.
            service.ChangeMode(UIClickMode.Normal);
        }

        public override void OnLoaded(IUIClickModeService uiClickModeService)
        {
            uiClickModeService.FunctionKeyService.UpdateFunctionKeyState(
                MappedFunctionKey.RecordingOnDemand,
                FunctionState.InProgress);
        }

        public override void OnUnloaded(IUIClickModeService uiClickModeService)
        {
            uiClickModeService.FunctionKeyService.UpdateFunctionKeyState(
                MappedFunctionKey.RecordingOnDemand,
                FunctionState.Idle);
        }

        public override void HardwareInvoke(IUIClickModeService service, IHardwareButtonPressAware hardwareButtonPressAware, bool isPressed, HardwareType hardware, bool isLatching)
        {
            if (hardwareButtonPressAware is IRecordingOnDemandAware recordingOnDemandAware)
            {
                // Only the press toggles recording. The second argument is true when the press
                // came from CloudHub hardware.
                if(isPressed)
                    recordingOnDemandAware.ToggleRecording(ToggleRecordingFrom.RecordingOnDemandButton, hardware == HardwareType.CloudHub);
            }
            else
            {
                base.HardwareInvoke(service, hardwareButtonPressAware, isPressed, hardware, isLatching);
            }

            // The release ends the mode, so a press and release pair toggles once and then leaves
            // the mode. For other buttons, the release still reaches the default handler first.
            if (!isPressed)
                service.ChangeMode(UIClickMode.Normal);
        }
    }
}

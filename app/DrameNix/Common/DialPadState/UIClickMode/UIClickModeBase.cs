/*
 * Default click-mode behaviour that concrete modes override. The load and unload hooks do nothing,
 * a screen click runs the item's InvokeAction, and a hardware press goes straight to the button's
 * HardwarePress.
 */
namespace DrameNix.Common.DialPadState.UIClickMode
{
    public abstract class UIClickModeBase : IUIClickMode
    {
        public abstract UIClickMode Mode { get; }

        public virtual void OnLoaded(IUIClickModeService uiClickModeService)
        {
            
        }

        public virtual void OnUnloaded(IUIClickModeService uiClickModeService)
        {
            
        }

        public virtual void Invoke(IUIClickModeService service, IDialPadItem dialPadItem, object parameter)
        {
            
            // Requires the item to have set InvokeAction.
            dialPadItem.InvokeAction(parameter);
                        
        }

        public virtual void HardwareInvoke(IUIClickModeService service, IHardwareButtonPressAware hardwareButtonPressAware, bool isPressed, HardwareType hardware, bool isLatching)
        {
            hardwareButtonPressAware.HardwarePress(isPressed, hardware, isLatching);
        }
    }
}

/*
 * One click-handling mode. It reports which UIClickMode it is and receives the service on load and
 * unload. It handles both on-screen dial pad clicks and hardware button presses.
 */
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState.UIClickMode
{
	public interface IUIClickMode
	{
		UIClickMode Mode { get; }

		void OnLoaded(IUIClickModeService uiClickModeService);

		void OnUnloaded(IUIClickModeService uiClickModeService);

		void Invoke(IUIClickModeService service, IDialPadItem dialPadItem, object parameter);

		void HardwareInvoke(IUIClickModeService service, IHardwareButtonPressAware dialPadItem, bool isPressed,
			HardwareType hardware, bool isLatching);
	}
}

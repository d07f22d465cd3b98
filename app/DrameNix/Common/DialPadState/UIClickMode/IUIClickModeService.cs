/*
 * Routes dial pad clicks and hardware presses and holds the current UIClickMode, which ChangeMode
 * switches. It also exposes the function key service.
 */
using MineTra.Contracts;
using DrameNix.Common.FunctionKeys;

namespace DrameNix.Common.DialPadState.UIClickMode
{
	public interface IUIClickModeService
	{
		void Invoke(IDialPadItem dialPadItem, object parameter);

		void HardwareInvoke(IUIClickModeService service, IHardwareButtonPressAware dialPadItem, bool isPressed,
			HardwareType hardware, bool isLatching);

		void ChangeMode(UIClickMode mode);

		IFunctionKeyService FunctionKeyService { get; }

		UIClickMode Mode { get; }
	}
}

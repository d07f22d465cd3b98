/*
 * Holds the current click mode and forwards screen and hardware actions to it. Modes are resolved
 * from the container by their enum name, so each mode needs a registration under that name.
 * ChangeMode unloads the old mode before it resolves and loads the new one, so modes can update
 * function-key state.
 */
using DrameNix.Common.FunctionKeys;
using Prism.Ioc;

namespace DrameNix.Common.DialPadState.UIClickMode
{
    public class UIClickModeService : IUIClickModeService
    {
        private readonly IContainerProvider _container;

        public UIClickModeService(IContainerProvider container, IFunctionKeyService functionKeyService)
        {
            _container = container;
            FunctionKeyService = functionKeyService;
            // Starts in Normal without calling OnLoaded.
            _mode = _container.Resolve<IUIClickMode>(UIClickMode.Normal.ToString());
        }

        private IUIClickMode _mode;

        public void Invoke(IDialPadItem dialPadItem, object parameter)
        {
            _mode.Invoke(this, dialPadItem, parameter);
        }

        /// <summary>
        /// Forwards the service argument as given, not this instance.
        /// </summary>
        public void HardwareInvoke(IUIClickModeService service, IHardwareButtonPressAware dialPadItem, bool isPressed, HardwareType hardware, bool isLatching)
        {
            _mode.HardwareInvoke(service, dialPadItem, isPressed, hardware, isLatching);
        }

        public void ChangeMode(UIClickMode mode)
        {
            // Requesting the current mode does nothing, so the unload and load hooks never run for
            // a same-mode change.
            if(mode == Mode) return;
            _mode.OnUnloaded(this);
            _mode = _container.Resolve<IUIClickMode>(mode.ToString());
            _mode.OnLoaded(this);
        }

        public UIClickMode Mode => _mode.Mode;
        public IFunctionKeyService FunctionKeyService { get; }
    }
}

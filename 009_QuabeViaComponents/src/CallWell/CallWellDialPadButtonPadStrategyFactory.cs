/*
 * Maps a dial pad mode to the strategy that carries out its send, paste and tone behaviour. Both
 * strategies are built once in the constructor and the same instances are returned on every call.
 * All pads served by one factory therefore share them, including any state those strategies hold.
 */
using DrameNix.Common;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Contracts;
using DrameNix.Common.CallWell;
using QuabeVia.Components.ExtensionAppearances;
using DrameNix.Common.Components.UserPreferences;
using C9Logging.Contracts;

namespace QuabeVia.Components.CallWell
{
    public class CallWellDialPadButtonPadStrategyFactory : ICallWellDialPadButtonPadStrategyFactory
    {
        private readonly IUIClickModeService _uiClickModeService;
        private readonly ICallWellDialPadButtonPadStrategy _newCallModeStrategy;
        private readonly ICallWellDialPadButtonPadStrategy _dialToneModeStrategy;

        public CallWellDialPadButtonPadStrategyFactory(ILogService logService, ISpeedDialExtensionManagerFactory dialExtensionManagerFactory,
            ITaskFactory taskFactory, IDispatcherProvider dispatcherProvider, IUserPreferenceCacheService userPreferenceCacheService, IUIClickModeService uiClickModeService)
        {
            _uiClickModeService = uiClickModeService;
            _newCallModeStrategy = new NewCallModeStrategy(logService, dialExtensionManagerFactory, uiClickModeService, taskFactory, dispatcherProvider, userPreferenceCacheService);
            _dialToneModeStrategy = new DialToneModeStrategy(dialExtensionManagerFactory, uiClickModeService);
        }
        /// <summary>
        /// DialTone returns the dial tone strategy. NewCall, and any mode not listed, returns the
        /// new call strategy.
        /// </summary>
        public ICallWellDialPadButtonPadStrategy GetStrategy(DialPadButtonPadMode mode)
        {
            switch (mode)
            {
                case DialPadButtonPadMode.NewCall:
                    return _newCallModeStrategy;
                case DialPadButtonPadMode.DialTone:
                    return _dialToneModeStrategy;
            }
            return _newCallModeStrategy;
        }
    }
}

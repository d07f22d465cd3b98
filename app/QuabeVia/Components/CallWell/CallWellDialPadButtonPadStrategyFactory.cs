/*
 * Builds the new-call and dial-tone strategies once from the injected services, then hands back
 * one of them for each requested dial pad mode. Because GetStrategy returns stored instances, the
 * pad passes itself into each strategy call instead of the strategy holding a pad.
 */
using C9CallTypes.CloudDialTone.CallWell;
using C9Logging.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.DispatcherProvider;
using QuabeVia.Components.ExtensionAppearances;
using DrameNix.Common.Components.Ringer;

namespace QuabeVia.Components.CallWell
{
    /// <summary>
    /// Builds each strategy once, so every dial pad shares the same instances.
    /// </summary>
    public class CallWellDialPadButtonPadStrategyFactory : ICallWellDialPadButtonPadStrategyFactory
    {
        private readonly IUIClickModeService _uiClickModeService;
        private readonly ICallWellDialPadButtonPadStrategy _newCallModeStrategy;
        private readonly ICallWellDialPadButtonPadStrategy _dialToneModeStrategy;

        public CallWellDialPadButtonPadStrategyFactory(
            ILogService logService,
            ISpeedDialExtensionManagerFactory dialExtensionManagerFactory,
            ITaskFactory taskFactory,
            IDispatcherProvider dispatcherProvider,
            IUserPreferenceCacheService userPreferenceCacheService,
            IUIClickModeService uiClickModeService,
            ISoundPlayer soundPlayer
        )
        {
            _uiClickModeService = uiClickModeService;
            // Only the new-call strategy gets the logging, task, dispatcher, preference and sound
            // services; the dial-tone strategy is built from just the extension manager and click
            // mode service.
            _newCallModeStrategy = new NewCallModeStrategy(logService, dialExtensionManagerFactory, uiClickModeService, taskFactory, dispatcherProvider, userPreferenceCacheService, soundPlayer);
            _dialToneModeStrategy = new DialToneModeStrategy(dialExtensionManagerFactory, uiClickModeService);
        }

        public ICallWellDialPadButtonPadStrategy GetStrategy(DialPadButtonPadMode mode)
        {
            // For example, two pads both in DialTone mode receive the very same
            // _dialToneModeStrategy object.
            switch (mode)
            {
                case DialPadButtonPadMode.NewCall:
                    return _newCallModeStrategy;
                case DialPadButtonPadMode.DialTone:
                    return _dialToneModeStrategy;
                // Any mode other than DialTone falls back to the new-call strategy.
                default:
                    return _newCallModeStrategy;
            }
        }
    }
}

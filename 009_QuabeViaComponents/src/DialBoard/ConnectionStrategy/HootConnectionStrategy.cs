/*
 * Handles a hoot press. Execute resolves the audio device and drops the request when none is
 * available. It then chooses ExecuteMultiPress or ExecuteNonMultiPress from the multi-press
 * preference.
 */
using DrameNix.Contracts;
using DrameNix.Common.DialPadState.InvokeAction;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Framework;
using DrameNix.Common.Framework.Logging;
using C9Logging.Contracts;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public partial class HootConnectionStrategy : ConnectionStrategyBase<HootConnectionRequest, HootConnectionResult>
    {
        private readonly ILogService _logService;
        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        public HootConnectionStrategy(
            ILogService logService,
            IConnectionStore connectionStore,
            IAudioDeviceManager audioDeviceManager,
            IUserPreferenceCacheService userPreferenceCacheService) : base(audioDeviceManager)
        {
            _logService = logService;
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.HootConnectionStrategy;

        public override HootConnectionResult Execute(HootConnectionRequest request)
        {
            // The request's target device wins; otherwise the default device for CallType.Hoot is
            // used.
            var targetDevice = request.TargetDevice ?? _audioDeviceManager.GetDefaultDevice(CallType.Hoot);

            // Only None is rejected here, whereas the group strategy also checks usability. No
            // device-failed notification is raised on this drop.
            if (targetDevice == AudioDeviceTarget.None)
            {
                return new HootConnectionResult()
                {
                    Outcome = ConnectionResultOutcome.Drop
                };
            }

            // The preference is read on every Execute, so a change applies to the next press
            // without recreating the strategy.
            var multiple = _userPreferenceCacheService.General.IsMultiPressEnabled;

            return multiple 
                ? ExecuteMultiPress(request, targetDevice) 
                : ExecuteNonMultiPress(request, targetDevice);
        }
    }
}

using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Connection;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using C9StateMachine;
using QuabeVia.Components.DialBoard.ConnectionStrategy;

namespace C9CallTypes.Intercom.Connection
{
    /// <summary>
    /// Strategy for intercom requests; it adds no Execute override, so behaviour comes entirely
    /// from the base class.
    /// </summary>
    public class IntercomConnectionStrategy : ConnectionStrategyBase<IntercomConnectionRequest, IntercomConnectionResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ILogService _logService;

        public IntercomConnectionStrategy(IConnectionStore connectionStore,
            IAudioDeviceManager audioDeviceManager,
            IUserPreferenceCacheService userPreferenceCacheService,
            ILogService logService)
            : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
            _logService = logService;
        }

        /// <summary>
        /// Must match the StrategyType of IntercomConnectionRequest so requests are routed to this
        /// strategy.
        /// </summary>
        public override ConnectionStrategyType StrategyType
        {
            get
            {
                return ConnectionStrategyType.IntercomRequest;
            }
        }
    }
}

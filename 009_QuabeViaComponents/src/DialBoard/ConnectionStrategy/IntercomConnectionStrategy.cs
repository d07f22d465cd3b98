/*
 * Defines the strategy that pairs IntercomConnectionRequest with IntercomConnectionResult through
 * the generic ConnectionStrategyBase and reports IntercomConnectionStrategy as its StrategyType.
 * It keeps the connection store, audio device manager, user preference cache and log service that
 * it receives when it is built.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using C9Logging.Contracts;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class IntercomConnectionStrategy : ConnectionStrategyBase<IntercomConnectionRequest, IntercomConnectionResult>
    {

        #region Fields

        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly ILogService _logService;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The audio device manager is passed to the base constructor and is also kept in this
        /// class's own field, so both hold the same instance.
        /// </summary>
        public IntercomConnectionStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager, IUserPreferenceCacheService userPreferenceCacheService, ILogService logService) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
            _logService = logService;
        }

        #endregion Constructors

        #region Properties

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.IntercomConnectionStrategy;

        #endregion Properties
    }
}

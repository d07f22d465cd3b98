/*
 * Defines the strategy that pairs SipIntercomConnectionRequestRequest with its result type through
 * ConnectionStrategyBase and reports SipIntercomRequest as its StrategyType. It keeps the
 * connection store, the audio device manager and the user preference cache that it receives.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class SipIntercomConnectionRequestStrategy : ConnectionStrategyBase<SipIntercomConnectionRequestRequest, SipIntercomConnectionRequestResult>
    {
        #region Fields

        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The audio device manager is passed to the base and also kept in this class's own field.
        /// </summary>
        public SipIntercomConnectionRequestStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager, IUserPreferenceCacheService userPreferenceCacheService) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        #endregion Constructors

        #region Properties

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.SipIntercomRequest;

        #endregion Properties
    }
}

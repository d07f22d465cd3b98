/*
 * Sends a cloud dial-tone box-on request down one of two execution paths, picked by the user's
 * multi-press preference, and passes the request's own target device along. The logger, connection
 * store, audio device manager and preference cache are kept in fields for the class's execution
 * methods to use.
 */
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.DialBoard.ConnectionStrategy;

namespace C9CallTypes.CloudDialTone.Connection
{
    public partial class CdtBoxOnConnectionStrategy : ConnectionStrategyBase<CdtBoxOnConnectionRequest, CdtBoxOnConnectionResult>
    {
        private readonly ILogService _logService;

        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        /// <summary>
        /// The audio device manager goes both to the base class and to a field of this class.
        /// </summary>
        public CdtBoxOnConnectionStrategy(ILogService logService, IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager,
            IUserPreferenceCacheService userPreferenceCacheService) : base(audioDeviceManager)
        {
            _logService = logService;
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public override CdtBoxOnConnectionResult Execute(CdtBoxOnConnectionRequest request)
        {
            // The multi-press preference is read on every execution, so a change to it applies to
            // the next key press without rebuilding the strategy.
            if (_userPreferenceCacheService.General.IsMultiPressEnabled)
            {
                // The target device is passed exactly as the request holds it, and may be null,
                // since nothing here resolves it.
                return ExecuteMultiPress(request, request.TargetDevice);
            }

            return ExecuteNonMultiPress(request, request.TargetDevice);
        }

        /// <summary>
        /// CdtBoxOnConnectionRequest.StrategyType returns this same value.
        /// </summary>
        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneBoxOnStrategy;
    }
}

/*
 * Handles CdtBoxOn requests by choosing one of two execution paths from the user's multi-press
 * preference. Either path receives the request together with its target device.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Contracts;
using C9Logging.Contracts;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public partial class CdtBoxOnConnectionStrategy : ConnectionStrategyBase<CdtBoxOnConnectionRequest, CdtBoxOnConnectionResult>
    {
        private readonly ILogService _logService;
        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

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
            // The preference is read from the cache on every call, so a changed setting applies
            // from the next press on.
            if (_userPreferenceCacheService.General.IsMultiPressEnabled)
            {
                return ExecuteMultiPress(request, request.TargetDevice);
            }
            return ExecuteNonMultiPress(request, request.TargetDevice);
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtBoxOn;
    }
}

/*
 * Runs a hoot connection request in three steps. It chooses an audio device, returns an audio
 * error when no device is available, and otherwise passes the request and the chosen device to the
 * multi-press or non-multi-press path, depending on the user's general preference.
 */
using MineTra.Contracts;
using C9CallTypes.Hoot.Contracts;
using C9Logging.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Components.Audio;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public partial class HootConnectionStrategy : ConnectionStrategyBase<HootConnectionRequest, HootConnectionResult>
    {
        private readonly ILogService _logService;
        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        /// <summary>
        /// The audio device manager goes to the base and is also kept here for the default-device
        /// lookup in Execute.
        /// </summary>
        public HootConnectionStrategy(ILogService logService, IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager, IUserPreferenceCacheService userPreferenceCacheService) : base(audioDeviceManager)
        {
            _logService = logService;
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.Hoot;


        public override HootConnectionResult Execute(HootConnectionRequest request)
        {
            // A device given on the request wins; otherwise falls back to the default device for
            // hoot calls.
            var device = request.TargetDevice ?? _audioDeviceManager.GetDefaultDevice(CallType.Hoot);
            // For example, a request with no TargetDevice whose hoot default is None ends here.
            // The result has only the PresentAudioError outcome, and ToConnect stays null.
            if (device == AudioDeviceTarget.None)
            {
                return new HootConnectionResult { Outcome = ConnectionResultOutcome.PresentAudioError };
            }

            // The preference is read on every call, so a changed setting applies to the next
            // request. Both paths receive the device that was already resolved, so they never see
            // None.
            return _userPreferenceCacheService.General.IsMultiPressEnabled ? ExecuteMultiPress(request, device) : ExecuteNonMultiPress(request, device);
        }
    }
}

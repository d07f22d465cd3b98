/*
 * Resolves the device for a shout-down request and rejects requests whose device cannot be used.
 * Valid requests go to ExecuteMultiPress or ExecuteNonMultiPress, depending on the multi-press
 * preference. The audio device manager is not kept here; it is read back through the base's
 * AudioDeviceManager property.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using DrameNix.Contracts;
using DrameNix.Models.UserPreferences;
using C9Logging.Contracts;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public partial class ShoutDownConnectionStrategy : ConnectionStrategyBase<ShoutDownConnectionRequest, ShoutDownConnectionResult>
    {
        #region Fields

        private readonly ILogService _logService;
        private readonly IConnectionStore _connectionStore;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// The audio device manager goes only to the base constructor.
        /// </summary>
        public ShoutDownConnectionStrategy(ILogService logService, IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager, IUserPreferenceCacheService userPreferenceCacheService) : base(audioDeviceManager)
        {
            _logService = logService;
            _connectionStore = connectionStore;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        #endregion Constructors

        #region Properties

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.ShoutDown;

        #endregion Properties

        #region Public Interface

        public override ShoutDownConnectionResult Execute(ShoutDownConnectionRequest request)
        {
            var matched = _connectionStore.Match(request.Source.C9RefNum) as ShoutDownConnection;
            // Device order: request.TargetDevice first, then PreSelectedDevice unless it is None.
            // Otherwise the request's selected device is converted, with the default shout-down
            // device passed as an argument.
            var targetDevice = request.TargetDevice ?? (AudioDeviceManager.PreSelectedDevice != AudioDeviceTarget.None ? AudioDeviceManager.PreSelectedDevice : request.AudioDeviceSelected.ToAudioDeviceTarget(AudioDeviceManager.GetDefaultDevice(CallType.ShoutDown)));

            // A device that cannot be used fails only for a new call. When a connection already
            // matches, the usability check is skipped and only None fails.
            if (targetDevice == AudioDeviceTarget.None || (matched == null && !AudioDeviceManager.IsDeviceUsable(targetDevice)))
            {
                // The failure notification is sent before the DeviceFailed result is returned,
                // including when the device is None.
                AudioDeviceManager.UpdateNotificationsDeviceFailed(targetDevice, true);
                return new ShoutDownConnectionResult()
                {
                    Outcome = ConnectionResultOutcome.DeviceFailed
                };
            }

            // Both paths receive the device already resolved, so neither needs to check it again.
            if (_userPreferenceCacheService.General.IsMultiPressEnabled)
            {
                return ExecuteMultiPress(request, targetDevice);
            }
            else
            {
                return ExecuteNonMultiPress(request, targetDevice);
            }
        }
        #endregion Public Interface
    }
}

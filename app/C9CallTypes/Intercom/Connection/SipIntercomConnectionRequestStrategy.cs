/*
 * Resolves a device for a SIP intercom call request and opens a new connection on it in Request
 * mode. It neither looks up nor releases any connection already stored under the same reference
 * number. The result either holds the new connection with Success or holds nothing with Failed.
 */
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
    /// Strategy for SIP intercom call requests: opens the request's connection on its device.
    /// </summary>
    public class SipIntercomConnectionRequestStrategy : ConnectionStrategyBase<SipIntercomConnectionRequestRequest, SipIntercomConnectionRequestResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        /// <summary>
        /// The audio device manager goes to the base class and is also kept here for the device
        /// fallback.
        /// </summary>
        public SipIntercomConnectionRequestStrategy(IConnectionStore connectionStore,
            IAudioDeviceManager audioDeviceManager,
            IUserPreferenceCacheService userPreferenceCacheService)
            : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public override ConnectionStrategyType StrategyType
        {
            get
            {
                // Matches the request's strategy type, which pairs this strategy with
                // SipIntercomConnectionRequestRequest.
                return ConnectionStrategyType.SipIntercomRequestRequest;
            }
        }

        /// <summary>
        /// The device is the requested one, else the call's own, else the intercom default; with
        /// none the request fails and nothing is connected.
        /// </summary>
        public override SipIntercomConnectionRequestResult Execute(SipIntercomConnectionRequestRequest request)
        {
            var result = new SipIntercomConnectionRequestResult();
            // A call device of None counts as unset: with no requested device and a call device of
            // None, the intercom default from the audio device manager is used.
            var device = request.TargetDevice
                         ?? (request.Source.DeviceTarget != AudioDeviceTarget.None ? request.Source.DeviceTarget
                             : _audioDeviceManager.GetTargetDevice(CallType.Intercom));

            // None can only remain if the default lookup also returns None.
            if (device == AudioDeviceTarget.None)
            {
                result.Outcome = ConnectionResultOutcome.Failed;
                // Returning early leaves ToConnect null, so nothing is created in the store.
                return result;
            }

            result.ToConnect = _connectionStore.CreateIntercomConnection(device, request.Source, IntercomMode.Request);
            // Success is set only once the store has created the connection.
            result.Outcome = ConnectionResultOutcome.Success;
            return result;
        }
    }
}

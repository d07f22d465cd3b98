/*
 * Turns a ring-down request into a RingDownConnectionResult. It finds any existing ring-down
 * connection with the same C9RefNum, picks a target device, then branches on the invoke mode and
 * on whether that connection exists and is active. Along the way it takes connections out of the
 * connection store and asks the store to create new ones. The returned result lists what to
 * connect, hold or release. The outcome is DeviceFailed when no device is found and Success
 * otherwise.
 */
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.Models;
using C9CallTypes.RingDown.Contracts;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public class RingDownConnectionStrategy : ConnectionStrategyBase<RingDownConnectionRequest, RingDownConnectionResult>
    {

        #region Fields

        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        #endregion Fields

        #region Constructors

        public RingDownConnectionStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager, IUserPreferenceCacheService userPreferenceCacheService) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        #endregion Constructors

        #region Properties

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.RingDown;

        #endregion Properties

        #region Public Interface

        public override RingDownConnectionResult Execute(RingDownConnectionRequest request)
        {
            // Because of the "as" cast, a stored connection of another type with the same C9RefNum
            // counts as no existing connection. The device is then chosen in one of three ways.
            // Toggle on an active existing connection takes the existing device, or the ring-down
            // default when RememberDeviceOnHeldCalls is off, and ignores request.TargetDevice.
            // AutoHoldPreviousCall or PrioritiseNewCall, where the existing connection was made by
            // Toggle, tries request.TargetDevice, then PreSelectedDevice, then
            // RingDownDefaultDevice when TempDisableHandset is set, and finally the existing
            // device. Every other case uses request.TargetDevice or GetTargetDevice.
            var existing = _connectionStore.Match(request.Source.C9RefNum) as RingDownConnection;

            // Determine device
            var targetDevice =
                request.InvokeMode == RingDownInvokeMode.Toggle && existing != null && existing.IsActive
                // When toggling a held call via the Toggle button, we will use the remembered device.
                ? (_userPreferenceCacheService.General.RememberDeviceOnHeldCalls ? existing.Device : _audioDeviceManager.GetDefaultDevice(CallType.RingDown))
                : ((request.InvokeMode == RingDownInvokeMode.AutoHoldPreviousCall || request.InvokeMode == RingDownInvokeMode.PrioritiseNewCall) && existing != null && existing.InvokeMode == RingDownInvokeMode.Toggle
                    ? (request.TargetDevice ?? (_audioDeviceManager.PreSelectedDevice != AudioDeviceTarget.None ? _audioDeviceManager.PreSelectedDevice
                        : (_audioDeviceManager.TempDisableHandset ? _audioDeviceManager.RingDownDefaultDevice : existing.Device)))
                    : request.TargetDevice ?? _audioDeviceManager.GetTargetDevice(CallType.RingDown));

            var result = new RingDownConnectionResult();

            // Check a device was found.
            if (targetDevice == AudioDeviceTarget.None)
            {
                // The store has not been changed at this point, so a failed device choice leaves
                // every connection as it was.
                result.Outcome = ConnectionResultOutcome.DeviceFailed;
                return result;
            }

            // User prefs
            bool autoHold = _userPreferenceCacheService.Pbx.AutoHold;

            // With no existing connection, only AutoHoldPreviousCall and PrioritiseNewCall build
            // anything. Any other mode, such as Toggle or HideCall, returns Success with an empty
            // result.
            if (existing == null)
            {
                // This is a new RingDown call.
                if (request.InvokeMode == RingDownInvokeMode.AutoHoldPreviousCall
                    || request.InvokeMode == RingDownInvokeMode.PrioritiseNewCall)
                {
                    // Hold or release all active calls on the target device.
                    foreach (var other in _connectionStore.RemoveActiveConnections(targetDevice))
                    {
                        // Each connection removed from the target device is passed to the base
                        // helper together with the AutoHold preference, which fills the result's
                        // lists.
                        SetupHoldOrReleaseResult(_connectionStore, targetDevice, other, result, autoHold);
                    }

                    // Created only after the other active calls have been removed from the target
                    // device.
                    var connection = _connectionStore.CreateRingDownConnection(targetDevice, request.Source, request.InvokeMode);
                    
                    result.ToConnect = connection;
                }
            }
            else
            {
                // Otherwise, the RDIL is already connected. It stays in the store when it is
                // already active on the target device and PrioritiseNewCall is asked again.
                if (!(request.InvokeMode == RingDownInvokeMode.PrioritiseNewCall && existing.IsActive && targetDevice == existing.Device))
                    _connectionStore.RemoveConnection(existing);

                // The branches below are tried in order and the first match wins. For example,
                // AutoHoldPreviousCall on an already active connection releases it.
                // PrioritiseNewCall on an active connection on the same device matches none of
                // them, so the connection stays in the store and the result is Success with
                // nothing in it.
                if (request.InvokeMode == RingDownInvokeMode.AutoHoldPreviousCall && existing.IsActive)
                {
                    // Release the RingDown connection.
                    result.ToRelease.Add(existing);
                }
                else if ((request.InvokeMode == RingDownInvokeMode.PrioritiseNewCall 
                    || request.InvokeMode == RingDownInvokeMode.AutoHoldPreviousCall) && !existing.IsActive)
                {
                    // Hold or release all active calls on the target device.
                    foreach (var other in _connectionStore.RemoveActiveConnections(targetDevice))
                    {
                        // This branch covers an inactive existing connection under either mode.
                        // Other calls on the target device are set aside and the call is
                        // reconnected as new.
                        SetupHoldOrReleaseResult(_connectionStore, targetDevice, other, result, autoHold);   
                    }

                    var connection = _connectionStore.CreateRingDownConnection(targetDevice, request.Source, request.InvokeMode);
                    
                    result.ToConnect = connection;
                }
                else if (request.InvokeMode == RingDownInvokeMode.PrioritiseNewCall && targetDevice != existing.Device)
                {
                    // Hold or release all active calls on the target device.
                    foreach (var other in _connectionStore.RemoveActiveConnections(targetDevice))
                    {
                        SetupHoldOrReleaseResult(_connectionStore, targetDevice, other, result, autoHold);
                    }

                    // Reached only for PrioritiseNewCall on an active connection on a different
                    // device. The old connection was already removed from the store above.
                    var connection = _connectionStore.CreateRingDownConnection(targetDevice, request.Source, request.InvokeMode);

                    // New device set
                    result.ToConnect = connection;
                    // This is the only place IsSwitchingDevice is set.
                    result.IsSwitchingDevice = true;
                }
                else if (request.InvokeMode == RingDownInvokeMode.HideCall)
                {
                    // HideCall releases the existing connection whether or not it is active, and
                    // the connection has already been removed from the store.
                    result.ToRelease.Add(existing);
                }
                else if (request.InvokeMode == RingDownInvokeMode.Toggle)
                {
                    // Toggle puts a new connection into ToHold, on the device chosen above, in
                    // place of the removed one.
                    result.ToHold.Add(_connectionStore.CreateRingDownConnection(targetDevice, request.Source, request.InvokeMode));
                }
            }

            // Success is set even when no list was filled.
            result.Outcome = ConnectionResultOutcome.Success;

            // The flag is copied so that the result carries it to whoever handles the result.
            result.RecordingOnDemand = request.RecordingOnDemand;

            return result;
        }

        #endregion Public Interface
    }
}

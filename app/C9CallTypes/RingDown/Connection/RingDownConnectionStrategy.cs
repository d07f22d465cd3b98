/*
 * Turns a ring-down request into a connection result. It first resolves the target device from the
 * invoke mode, the existing connection for the same button and the audio/user preferences, failing
 * when no device is available. It then edits the connection store and fills the result: displaced
 * active calls on the device are handed to the base hold/release helper, the button's connection
 * is removed and recreated in its new mode, or it is queued to release or hold. The store is
 * changed directly inside Execute, before anyone acts on the result.
 */
using C9CallTypes.RingDown.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using MineTra.Contracts;


namespace C9CallTypes.RingDown.Connection
{
    public class RingDownConnectionStrategy : ConnectionStrategyBase<RingDownConnectionRequest, RingDownConnectionResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        public RingDownConnectionStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager, IUserPreferenceCacheService userPreferenceCacheService) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.Modal;

        public override RingDownConnectionResult Execute(RingDownConnectionRequest request)
        {
            // The store is searched by the source button's C9RefNum. A match that is not a
            // RingDownConnection is treated as absent.
            var currentConnection = _connectionStore.Match(request.Source.C9RefNum) as RingDownConnection;
            AudioDeviceTarget targetDevice;

            // Holding an active line keeps its current device only when the user prefers to
            // remember devices on held calls. Otherwise the ring-down default device is used.
            if (request.InvokeMode == RingDownInvokeMode.JustHold && currentConnection != null && currentConnection.IsActive)
            {
                targetDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls
                    ? currentConnection.Device
                    : _audioDeviceManager.GetDefaultDevice(CallType.RingDown);
            }
            else if (request.InvokeMode == RingDownInvokeMode.Held || request.InvokeMode == RingDownInvokeMode.Active)
            {
                // When resuming a JustHold line, the device is chosen in order: the explicit
                // target, then a pre-selected device other than None, then the ring-down default
                // if the handset is temporarily disabled, and finally the held line's old device.
                // With no held line, it is the explicit target or the audio manager's ring-down
                // target.
                targetDevice = currentConnection != null && currentConnection.InvokeMode == RingDownInvokeMode.JustHold
                    ? request.TargetDevice ?? (_audioDeviceManager.PreSelectedDevice != AudioDeviceTarget.None
                        ? _audioDeviceManager.PreSelectedDevice
                        : (_audioDeviceManager.TempDisableHandset
                            ? _audioDeviceManager.RingDownDefaultDevice
                            : currentConnection.Device))
                    : request.TargetDevice ?? _audioDeviceManager.GetTargetDevice(CallType.RingDown);
            }
            else
            {
                // Release, and JustHold on a missing or already held line, also fall back to the
                // explicit target or the ring-down target device.
                targetDevice = request.TargetDevice ?? _audioDeviceManager.GetTargetDevice(CallType.RingDown);
            }
            

            var result = new RingDownConnectionResult();
            // With no usable device, the result fails before the store is touched.
            if (targetDevice == AudioDeviceTarget.None)
            {
                result.Outcome = ConnectionResultOutcome.Failed;

                return result;
            }

            // Read once and passed to each displaced connection, so all connections moved off the
            // device get the same hold-or-release treatment.
            var autoHold = _userPreferenceCacheService.Pbx.AutoHold;

            // With no existing line, only Held or Active create a connection. Release or JustHold
            // return Success with empty lists.
            if (currentConnection == null)
            {
                if (request.InvokeMode == RingDownInvokeMode.Held || request.InvokeMode == RingDownInvokeMode.Active)
                {
                    // Every active call on the target device is removed from the store and passed
                    // to the base helper before the ring-down connection is created there.
                    var active = _connectionStore.RemoveActiveConnections(targetDevice);

                    foreach (var activeConnection in active)
                        SetupHoldOrReleaseResult(_connectionStore, targetDevice, activeConnection, result, autoHold);

                    result.ToConnect = _connectionStore.CreateRingDownConnection(targetDevice, request.Source, request.InvokeMode);
                }
            }
            else
            {
                // The current connection is removed first, unless it is already active on the target
                // device and Active is asked again; each branch that keeps the line
                // adds a fresh connection back with the new mode.
                if (!(request.InvokeMode == RingDownInvokeMode.Active && currentConnection.IsActive && targetDevice == currentConnection.Device))
                    _connectionStore.RemoveConnection(currentConnection);

                // Asking for Held on an active line releases it. The connection was already
                // removed above and no replacement is created.
                if (request.InvokeMode == RingDownInvokeMode.Held && currentConnection.IsActive)
                {
                    result.ToRelease.Add(currentConnection);
                }
                else if ((request.InvokeMode == RingDownInvokeMode.Active || request.InvokeMode == RingDownInvokeMode.Held)
                        && !currentConnection.IsActive)
                {
                    // Resumes a JustHold line, in Held or Active mode, on the resolved device,
                    // clearing that device first as in the new-line case.
                    var active = _connectionStore.RemoveActiveConnections(targetDevice);

                    foreach (var activeConnection in active)
                        SetupHoldOrReleaseResult(_connectionStore, targetDevice, activeConnection, result, autoHold);

                    var toConnect = _connectionStore.CreateRingDownConnection(targetDevice, request.Source, request.InvokeMode);

                    
                    result.ToConnect = toConnect;
                }
                else if (request.InvokeMode == RingDownInvokeMode.Active && targetDevice != currentConnection.Device)
                {
                    // Active on a different device moves the line. For example, active on the
                    // handset and asked for on a speaker: the speaker's calls are displaced, a new
                    // Active connection is made there, and IsSwitchingDevice is set.
                    var active = _connectionStore.RemoveActiveConnections(targetDevice);

                    foreach (var activeConnection in active)
                        SetupHoldOrReleaseResult(_connectionStore, targetDevice, activeConnection, result, autoHold);

                    var toConnect = _connectionStore.CreateRingDownConnection(targetDevice, request.Source, request.InvokeMode);

                    result.ToConnect = toConnect;
                    result.IsSwitchingDevice = true;
                }
                else if (request.InvokeMode == RingDownInvokeMode.Release)
                {
                    // The connection is already out of the store. Listing it here lets the caller
                    // tear the line down.
                    result.ToRelease.Add(currentConnection);
                }
                else if (request.InvokeMode == RingDownInvokeMode.JustHold)
                {
                    // JustHold rebuilds the connection in JustHold mode on the resolved device and
                    // lists it under ToHold. Because JustHold is inactive, it no longer occupies
                    // that device.
                    var toConnect = _connectionStore.CreateRingDownConnection(targetDevice, request.Source, request.InvokeMode);
                    result.ToHold.Add(toConnect);
                }
            }

            // Success also covers cases where no branch acted, such as Active asked again on the
            // device the line already uses: nothing is removed and nothing is created.
            result.Outcome = ConnectionResultOutcome.Success;
            result.RecordingOnDemand = request.RecordingOnDemand;

            return result;
        }
    }
}

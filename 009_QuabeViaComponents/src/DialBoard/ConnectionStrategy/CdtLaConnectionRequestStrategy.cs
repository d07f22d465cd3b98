/*
 * Places the first leg of a dialled call on an audio device and clears that device for it. Execute
 * picks a target device from the invoke mode, any existing connection with the same reference,
 * user preferences and the audio device manager. An existing leg 1 can then override that choice.
 * If the device is unusable it fails. Otherwise active connections on the device are removed and
 * either held, released or kept, and a new connection is created in Dial mode.
 */
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    /// <summary>
    /// Handles CdtlaConnectionRequest which represents the first CDTECS leg when a number is dialed
    /// </summary>
    public class CdtLaConnectionRequestStrategy : ConnectionStrategyBase<CdtLaConnectionRequestRequest, CdtLaConnectionRequestResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        public CdtLaConnectionRequestStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager,
            IUserPreferenceCacheService userPreferenceCacheService) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }

        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CdtLaConnectionRequest;

        public override CdtLaConnectionRequestResult Execute(CdtLaConnectionRequestRequest request)
        {
            // In a held state keep the device it was on if the user preference is yes
            AudioDeviceTarget targetDevice;

            // Re-invoking an active call in Held mode keeps its device when
            // RememberDeviceOnHeldCalls is on, and otherwise falls back to the default device.
            if (request.InvokeMode == CloudDialToneInvokeMode.Held && _connectionStore.Match(request.Source.C9RefNum) is CloudDialToneConnection existingConnection && existingConnection.IsActive)
            {
                targetDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls
                    ? existingConnection.Device
                    : _audioDeviceManager.GetDefaultDevice(CallType.CloudDialTone);
            }
            else if (((request.InvokeMode == CloudDialToneInvokeMode.Normal || request.InvokeMode == CloudDialToneInvokeMode.MonitorMode) &&
                      _connectionStore.Match(request.Source.C9RefNum) is CloudDialToneConnection preExistingConn && preExistingConn.InvokeMode == CloudDialToneInvokeMode.Held))
            {
                // Resuming a held call: an explicit target wins, then the pre-selected device
                // unless it is None, then the device the held call was on.
                targetDevice = request.TargetDevice ?? (_audioDeviceManager.PreSelectedDevice != AudioDeviceTarget.None ?
                    _audioDeviceManager.PreSelectedDevice : preExistingConn.Device);
            }
            else
            {
                // All other cases use the explicit target, or the manager's target device for
                // CloudDialTone.
                targetDevice = request.TargetDevice ?? _audioDeviceManager.GetTargetDevice(CallType.CloudDialTone);
            }

            var result = new CdtLaConnectionRequestResult();
            var autoHold = _userPreferenceCacheService.Pbx.AutoHold;

            if (request.Source == null)
            {
                result.Outcome = ConnectionResultOutcome.Succeed;
                return result;
            }

            if (request.Source is CdtExtensionAppearanceRequest cdtExtensionAppearanceRequest)
            {
                // An existing leg 1 can move the new call onto leg 1's device and changes which
                // connections are kept below.
                var cdtLeg1Connection = _connectionStore.GetCloudDialToneLeg1();
                var hasAttendantPriority = false;

                if (cdtLeg1Connection != null)
                {
                    // Searches for another CloudDialTone connection already on leg 1's device.
                    // Finding none means the new dial joins that device; finding one sets
                    // hasAttendantPriority.
                    var isOnSameDevice = _connectionStore.GetAllConnections().FirstOrDefault(c => 
                        c.ConnectionType == CallType.CloudDialTone && c.Device == cdtLeg1Connection.Device && c != cdtLeg1Connection);

                    if (isOnSameDevice == null)
                    {
                        targetDevice = cdtLeg1Connection.Device;
                        
                        if (cdtLeg1Connection.Underlying is ICdtExtensionAppearanceModel extLeg1)
                        {
                            // Passing true stops leg 1's transfer hold timer, and BoxOnInfo is
                            // then cleared, since the new dial now pairs with leg 1.
                            extLeg1.StopTransferHoldTimer(true);
                        }
                        cdtExtensionAppearanceRequest.BoxOnInfo = null;
                    }
                    else
                    {
                        hasAttendantPriority = true;
                    }
                }

                // Runs after the leg 1 override, so leg 1's device is also checked. A failure
                // leaves every connection in the store untouched.
                if (targetDevice == AudioDeviceTarget.None || !_audioDeviceManager.IsDeviceUsable(targetDevice) )
                {
                    _audioDeviceManager.UpdateNotificationsDeviceFailed(targetDevice, true);
                    result.Outcome = ConnectionResultOutcome.Fail;
                    return result;
                }

                // The matches are copied with ToList before the loop removes connections from the
                // store it is enumerating.
                foreach (var connection in _connectionStore.GetAllConnections().Where(c => c.IsActive && c.Device == targetDevice).ToList())
                {
                    if (connection is CloudDialToneConnection cdtConnection)
                    {
                        // ManualConf and Transfer connections stay on the device unless
                        // hasAttendantPriority is set. For example, a Transfer-mode leg 1 alone on
                        // its device survives for the new dial to join.
                        if ((cdtConnection.InvokeMode != CloudDialToneInvokeMode.ManualConf && cdtConnection.InvokeMode != CloudDialToneInvokeMode.Transfer) || hasAttendantPriority)
                        {
                            _connectionStore.RemoveConnection(cdtConnection);
                            SetupHoldOrReleaseResult(_connectionStore, targetDevice, cdtConnection, result, autoHold);
                        }
                    }
                    else if (connection is CloudDialToneBoxOnConnection)
                    {
                        // Box-on connections go through the same hold-or-release helper as
                        // CloudDialTone connections; other connection types are always released.
                        _connectionStore.RemoveConnection(connection);
                        SetupHoldOrReleaseResult(_connectionStore, targetDevice, connection, result, autoHold);
                    }
                    else
                    {
                        _connectionStore.RemoveConnection(connection);
                        result.ToRelease.Add(connection);
                    }
                }
                
                // Created only after the device has been cleared, in Dial mode, on whichever
                // target device the steps above settled on.
                result.ToConnect = _connectionStore.CreateCloudDialToneConnection(targetDevice,
                    request.Source, CloudDialToneInvokeMode.Dial);
            }

            // Reached both when the source is not a CdtExtensionAppearanceRequest and after a
            // successful dial; the first case creates no connection.
            result.Outcome = ConnectionResultOutcome.Succeed;

            return result;
        }
    }
}

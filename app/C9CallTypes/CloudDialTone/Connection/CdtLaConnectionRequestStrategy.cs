/*
 * Chooses the audio device for a cloud dial tone line-appearance request and records in the result
 * what must change for a new line to connect there. Execute first picks a device from the invoke
 * mode, the connection matched by the source reference number and user preferences. If the request
 * has a source, leg one's device may override that choice. The device is then checked as usable,
 * active connections on it are removed from the store and routed to the result, and a SelectLine
 * connection is created. The store is changed directly, while the result lists what callers must
 * act on.
 */
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using System.Linq;

namespace C9CallTypes.CloudDialTone.Connection
{
    public class CdtLaConnectionRequestStrategy : ConnectionStrategyBase<CdtLaConnectionRequestRequest, CdtLaConnectionRequestResult>
    {
        private readonly IConnectionStore _connectionStore;
        private readonly IAudioDeviceManager _audioDeviceManager;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;

        public CdtLaConnectionRequestStrategy(IConnectionStore connectionStore, IAudioDeviceManager audioDeviceManager, IUserPreferenceCacheService userPreferenceCacheService) : base(audioDeviceManager)
        {
            _connectionStore = connectionStore;
            _audioDeviceManager = audioDeviceManager;
            _userPreferenceCacheService = userPreferenceCacheService;
        }
        public override ConnectionStrategyType StrategyType => ConnectionStrategyType.CloudDialToneLaRequestStrategy;

        public override CdtLaConnectionRequestResult Execute(CdtLaConnectionRequestRequest request)
        {
            AudioDeviceTarget targetDevice;

            // The cast gives null when the match is not a CloudDialToneConnection, which sends the
            // choice to the final else branch.
            var cloudDialToneConnection = _connectionStore.Match(request.Source.C9RefNum) as CloudDialToneConnection;
            if (request.InvokeMode == CloudDialToneInvokeMode.ReconnectHeldCall && cloudDialToneConnection != null &&
                cloudDialToneConnection.IsActive)
            {
                // Reconnecting an active held call keeps its previous device when the preference
                // asks for that; otherwise it uses the default device for cloud dial tone.
                targetDevice = _userPreferenceCacheService.General.RememberDeviceOnHeldCalls
                    ? cloudDialToneConnection.Device
                    : _audioDeviceManager.GetDefaultDevice(CallType.CloudDialTone);
            }
            else if ((request.InvokeMode == CloudDialToneInvokeMode.LineAppearanceTransferAttended ||
                      request.InvokeMode == CloudDialToneInvokeMode.LineAppearanceCallPickup) &&
                     cloudDialToneConnection != null && cloudDialToneConnection.InvokeMode == CloudDialToneInvokeMode.TransferConsultation)
            {
                // For an attended transfer or pickup coming from a transfer consultation, an
                // explicit request device wins. Next comes the pre-selected device, unless it is
                // Unknown, and last the consultation connection's own device.
                targetDevice = request.TargetDevice ?? (_audioDeviceManager.PreSelectedDevice != AudioDeviceTarget.Unknown
                    ? _audioDeviceManager.PreSelectedDevice
                    : cloudDialToneConnection.Device);
            }
            else
            {
                targetDevice = request.TargetDevice ?? _audioDeviceManager.GetTargetDevice(CallType.CloudDialTone);
            }

            var result = new CdtLaConnectionRequestResult();

            // Read once and passed to every SetupHoldOrReleaseResult call in the loop below.
            var autoHold = _userPreferenceCacheService.Pbx.AutoHold;

            if (request.Source != null)
            {
                var leg1 = _connectionStore.GetCloudDialToneLeg1();
                bool hasConferenceLegWithSameDevice = false;
                if (leg1 != null)
                {
                    // Looks for a different cloud dial tone connection on leg one's device;
                    // FirstOrDefault returns at most one, despite the plural name.
                    var otherConnections = _connectionStore.GetAllConnections().FirstOrDefault(c =>
                        c.ConnectionType == CallType.CloudDialTone &&
                        c.Device == leg1.Device &&
                        c != leg1);
                    if (otherConnections == null)
                    {
                        // With leg one alone on its device, the new line goes to that device and
                        // overrides the choice made above. The transfer hold timer is stopped when
                        // the underlying model supports it, and the source's BoxOnInfo is cleared.
                        targetDevice = leg1.Device;
                        ((leg1.Underlying as ICdtExtensionAppearanceModel))?.StopTransferHoldTimer(true);
                        request.Source.BoxOnInfo = null;
                    }
                    else
                    {
                        // A conference leg shares leg one's device, so in the loop below even
                        // Answered or StandBy connections on the target are removed.
                        hasConferenceLegWithSameDevice = true;
                    }
                }

                // Checked after the leg one override, so the device validated is the one finally
                // used. On failure nothing has been removed or created yet.
                if (targetDevice == AudioDeviceTarget.Unknown || !_audioDeviceManager.IsDeviceUsable(targetDevice))
                {
                    _audioDeviceManager.UpdateNotificationsDeviceFailed(targetDevice, true);

                    result.Outcome = ConnectionResultOutcome.Failed;
                    return result;
                }
                // ToList takes a snapshot, so removing connections inside the loop does not change
                // the sequence being enumerated.
                foreach (var existingConnection in _connectionStore.GetAllConnections().Where(c => c.IsActive && c.Device == targetDevice).ToList())
                {
                    if (existingConnection is CloudDialToneConnection connection)
                    {
                        // Answered or StandBy cloud dial tone connections stay on the device
                        // unless a conference leg shares leg one's device.
                        if (!(connection.InvokeMode == CloudDialToneInvokeMode.Answered ||
                              connection.InvokeMode == CloudDialToneInvokeMode.StandBy) || hasConferenceLegWithSameDevice)
                        {
                            _connectionStore.RemoveConnection(existingConnection);
                            SetupHoldOrReleaseResult(_connectionStore, targetDevice, existingConnection, result, autoHold);
                        }
                    }
                    else if (existingConnection is CloudDialToneBoxOnConnection)
                    {
                        _connectionStore.RemoveConnection(existingConnection);
                        SetupHoldOrReleaseResult(_connectionStore, targetDevice, existingConnection, result, autoHold);
                    }
                    else
                    {
                        // Connections of other kinds go straight to release without the hold
                        // setup.
                        _connectionStore.RemoveConnection(existingConnection);
                        result.ToRelease.Add(existingConnection);
                    }
                }

                result.ToConnect = _connectionStore.CreateCloudDialToneConnection(targetDevice, request.Source, CloudDialToneInvokeMode.SelectLine);
            }

            // Also reached when Source is null: the result is Success with no connection to
            // connect.
            result.Outcome = ConnectionResultOutcome.Success;

            return result;
        }
    }
}

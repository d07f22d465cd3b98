/*
 * Works out what toggling the dynamic group intercom dial pad on one audio device should do. The
 * result is returned as a ConnectionRegistrationResult for the caller to carry out, while the
 * connection store is changed along the way. OnToggleDynamicGroupIntercomDialPad reads the dial
 * pad service and the store. When the pad takes over the device, it removes the device's active
 * connections and sorts each one into ToHold or ToRelease through SetupHoldOrReleaseResult. The
 * result also carries the chosen dial pad mode, any warning and the devices in use.
 */
using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.DialPadState.Models;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.ExtensionAppearances;

namespace QuabeVia.Components.CallWell
{
    class DialPadStrategy
    {
        private readonly IConnectionStore _connectionStore;
        private readonly ISpeedDialExtensionManagerFactory _sdeFactory;
        private readonly ITraderDialPadService _dialPadService;
        private readonly IAudioDeviceManager _audioDeviceManager;

        public DialPadStrategy(
            IConnectionStore connectionStore,
            ISpeedDialExtensionManagerFactory sdeFactory,
            ITraderDialPadService dialPadService,
            IAudioDeviceManager audioDeviceManager
        )
        {
            _connectionStore = connectionStore;
            _sdeFactory = sdeFactory;
            _dialPadService = dialPadService;
            _audioDeviceManager = audioDeviceManager;
        }

        public ConnectionRegistrationResult OnToggleDynamicGroupIntercomDialPad(
            ToggleIntercomDialPadFrom toggleFrom,
            AudioDeviceTarget device,
            IEnumerable<string> users,
            bool cdtAutoHold)
        {
            var result = new ConnectionRegistrationResult();

            var isDisplayingDynamicGroupIntercomDialPadWellItem = _dialPadService.DialPadItem is CallWellDynamicGroupIntercomDialPadItem;

            var dialPadResult = new DynamicGroupIntercomDialPadActionResult
            {
                TargetDevice = device
            };

            // A toggle from outside the dial pad view while this device already shows the dynamic
            // group intercom pad closes it at once. This early return leaves the store untouched
            // and fills neither the hold and release lists nor DeviceInUse.
            if (_dialPadService.OpenPosition == device && isDisplayingDynamicGroupIntercomDialPadWellItem && toggleFrom != ToggleIntercomDialPadFrom.DialPadView)
            {
                dialPadResult.ActionMode = DynamicGroupIntercomDialPadMode.Close;
                result.DialPadResult = dialPadResult;
                return result;
            }

            // Opening from the dial pad view always clears the device: every active connection on
            // it is removed and held or released, and the call history users go into the result.
            if (toggleFrom == ToggleIntercomDialPadFrom.DialPadView)
            {
                var activeConnections = _connectionStore.RemoveActiveConnections(device);

                foreach (var activeConnection in activeConnections)
                {
                    SetupHoldOrReleaseResult(device, activeConnection, result, cdtAutoHold);
                }

                dialPadResult.CallHistoryUsers = users;
                dialPadResult.ActionMode = DynamicGroupIntercomDialPadMode.DoubleClick;
            }
            else
            {
                // An active dynamic group intercom on this device whose view model is an extension
                // intercom is reused: the pad opens on it and nothing is removed.
                var activeDGIConnection = _connectionStore.GetAllConnections()
                    .OfType<IntercomConnection>()
                    .FirstOrDefault(c =>
                        c.ConnectionType == CallType.Intercom
                        && c.Device == device
                        && c.IsActive
                        && c.IntercomMode == IntercomMode.DynamicGroup
                        && (c.Underlying as IIntercomViewModel)?.IntercomType == IntercomType.Extension);

                if (activeDGIConnection != null)
                {
                    dialPadResult.ActionMode = DynamicGroupIntercomDialPadMode.Open;
                    dialPadResult.ActiveConnection = activeDGIConnection;
                }
                else
                {
                    // Without such a connection the device is cleared as in the dial pad view
                    // case, but no call history users are passed.
                    var activeConnections = _connectionStore.RemoveActiveConnections(device);

                    foreach (var activeConnection in activeConnections)
                    {
                        SetupHoldOrReleaseResult(device, activeConnection, result, cdtAutoHold);
                    }

                    dialPadResult.ActionMode = DynamicGroupIntercomDialPadMode.DoubleClick;
                }
            }

            // Usability is checked after the connections were removed. When the mode below turns
            // into Close, the removed connections are therefore still listed in ToHold and
            // ToRelease.
            var isDeviceUsable = _audioDeviceManager.IsDeviceUsable(dialPadResult.TargetDevice);
            if (!isDeviceUsable)
            {
                // Failure follows the device type.
                _audioDeviceManager.UpdateNotificationsDeviceFailed(dialPadResult.TargetDevice, false);
            }

            // Only the DoubleClick mode is downgraded; an Open on an unusable device keeps its
            // mode and gets only the failure notification above.
            if (dialPadResult.ActionMode == DynamicGroupIntercomDialPadMode.DoubleClick && !isDeviceUsable)
            {
                dialPadResult.ActionMode = DynamicGroupIntercomDialPadMode.Close;
                dialPadResult.NotificationActionResult = new NotificationActionResult(NotificationLevel.Warning, "Device is not usable");
            }

            foreach (var deviceUseKeypair in _connectionStore.GetAllUsedDevices())
            {
                // The first value for each device key wins, and the ContainsKey check keeps Add
                // from throwing on a repeated key.
                if (!result.DeviceInUse.ContainsKey(deviceUseKeypair.Key))
                {
                    result.DeviceInUse.Add(deviceUseKeypair.Key, deviceUseKeypair.Value);
                }
            }

            result.DialPadResult = dialPadResult;
            return result;
        }

        /// <summary>
        /// Decides for each removed connection whether it is held or released. The type checks run
        /// in this order and the first match decides.
        /// </summary>
        private void SetupHoldOrReleaseResult(AudioDeviceTarget targetDevice, IConnection activeConnection, ConnectionRegistrationResult result, bool cdtAutoHold)
        {
            var dialToneConnection = activeConnection as CloudDialToneConnection;
            if (dialToneConnection != null)
            {
                // A plain cloud dial tone connection is held if it was invoked by toggle or soft
                // dial, or if its appearance model can hold and auto hold is on. It is held as a
                // new box-on connection created from it in Boxon mode; otherwise it is released.
                if (dialToneConnection.InvokeMode == CloudDialToneInvokeMode.ToggleDial
                    || dialToneConnection.InvokeMode == CloudDialToneInvokeMode.SoftDial
                    || ((dialToneConnection.Underlying as ICdtExtensionAppearanceModel)?.CanHold == true && cdtAutoHold))
                {
                    result.ToHold.Add(_connectionStore.CreateFrom(
                        dialToneConnection,
                        targetDevice,
                        CloudDialToneInvokeMode.Boxon));
                    return;
                }

                result.ToRelease.Add(activeConnection);
                return;
            }
          
            var boxOnConnection = activeConnection as CloudDialToneBoxOnConnection;
            if (boxOnConnection != null)
            {
                // An existing box-on connection is recreated on the incoming call device in
                // ActiveDial mode before the original goes on the release list.
                _connectionStore.CreateCloudDialToneBoxOnConnection(
                    _audioDeviceManager.IncomingCallDevice,
                    boxOnConnection.Underlying,
                    CloudDialToneBoxedOnInvokeMode.ActiveDial);
                result.ToRelease.Add(activeConnection);
                return;
            }

            var group = activeConnection as GroupConnection;
            if (group != null)
            {
                // For a group, only its box-on children are recreated this way; the group itself
                // is released whole.
                foreach (var onConnection in group.Children.OfType<CloudDialToneBoxOnConnection>())
                {
                    _connectionStore.CreateCloudDialToneBoxOnConnection(
                        _audioDeviceManager.IncomingCallDevice,
                        onConnection.Underlying,
                        CloudDialToneBoxedOnInvokeMode.ActiveDial);
                }

                result.ToRelease.Add(activeConnection);
                return;
            }

            // Any other connection type is released.
            result.ToRelease.Add(activeConnection);
            return;
        }
    }
}

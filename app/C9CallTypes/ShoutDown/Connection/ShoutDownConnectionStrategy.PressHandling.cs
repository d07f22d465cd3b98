// Stands in for the press handling of ShoutDownConnectionStrategy, the half of the partial class that Execute calls and no part holds,
// written from the view model's presses and result handling: Down and Start open the shout on the device, Up and Stop release it,
// Momentary toggles it (a latching key-down, a click); an open shout asked onto another device switches device. With multi-press off,
// the other active lines on the device are held or released first by the auto-hold preference, as the ring-down strategy does.
using MineTra.Contracts;
using C9CallTypes.Composite.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace C9CallTypes.ShoutDown.Connection;

public partial class ShoutDownConnectionStrategy
{
    private ShoutDownConnectionResult ExecuteMultiPress(ShoutDownConnectionRequest request, AudioDeviceTarget device) => Press(request, device, false);

    private ShoutDownConnectionResult ExecuteNonMultiPress(ShoutDownConnectionRequest request, AudioDeviceTarget device) => Press(request, device, true);

    private ShoutDownConnectionResult Press(ShoutDownConnectionRequest request, AudioDeviceTarget device, bool takeDevice)
    {
        var result = new ShoutDownConnectionResult { Outcome = ConnectionResultOutcome.Success };
        var current = _connectionStore.Match(request.Source.C9RefNum) as ShoutDownConnection;
        var connect = request.InvokeMode == CompositeInvokeMode.Down || request.InvokeMode == CompositeInvokeMode.Start
                      || (request.InvokeMode == CompositeInvokeMode.Momentary && current == null);

        if (!connect)
        {
            if (current != null)
            {
                _connectionStore.RemoveConnection(current);
                result.ToRelease.Add(current);
            }

            return result;
        }

        if (current != null)
        {
            if (current.Device == device)
                return result;

            _connectionStore.RemoveConnection(current);
            result.IsSwitchingDevice = true;
        }

        if (takeDevice)
        {
            foreach (var active in _connectionStore.RemoveActiveConnections(device))
                SetupHoldOrReleaseResult(_connectionStore, device, active, result, _userPreferenceCacheService.Pbx.AutoHold);
        }

        result.ToConnect = _connectionStore.CreateShoutDownConnection(device, request.Source, request.InvokeMode);
        return result;
    }
}

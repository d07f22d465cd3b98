// Stands in for the press handling of HootConnectionStrategy, the half of the partial class that Execute calls and no part holds,
// written from the view model's presses and result handling: Connect opens the hoot's talk path on the device, Disconnect releases it,
// Toggle does whichever the line is not; a talk path asked onto another device moves there. No talk path leaves the line listening.
// With multi-press off, the other active lines on the device are held or released first by the auto-hold preference, as the ring-down
// strategy does.
using MineTra.Contracts;
using C9CallTypes.Composite.Contracts;
using C9CallTypes.Hoot.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace QuabeVia.Components.DialBoard.ConnectionStrategy
{
    public partial class HootConnectionStrategy
    {
        private HootConnectionResult ExecuteMultiPress(HootConnectionRequest request, AudioDeviceTarget device) => Press(request, device, false);

        private HootConnectionResult ExecuteNonMultiPress(HootConnectionRequest request, AudioDeviceTarget device) => Press(request, device, true);

        private HootConnectionResult Press(HootConnectionRequest request, AudioDeviceTarget device, bool takeDevice)
        {
            var result = new HootConnectionResult { Outcome = ConnectionResultOutcome.Success };
            var current = _connectionStore.Match(request.Source.C9RefNum) as IHootConnection;
            var connect = request.InvokeMode == CompositeInvokeMode.Connect
                          || (request.InvokeMode == CompositeInvokeMode.Toggle && current == null);

            if (current != null)
            {
                if (connect && current.Device == device)
                {
                    result.ToConnect = current;
                    return result;
                }

                _connectionStore.RemoveConnection(current);
                if (!connect)
                {
                    result.ToRelease.Add(current);
                    return result;
                }

                result.IsSwitchingDevice = true;
            }
            else if (!connect)
            {
                return result;
            }

            if (takeDevice)
            {
                foreach (var active in _connectionStore.RemoveActiveConnections(device))
                    SetupHoldOrReleaseResult(_connectionStore, device, active, result, _userPreferenceCacheService.Pbx.AutoHold);
            }

            result.ToConnect = _connectionStore.CreateHootConnection(device, request.Source, request.InvokeMode);
            return result;
        }
    }
}

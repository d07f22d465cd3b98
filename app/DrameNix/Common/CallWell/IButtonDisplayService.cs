/*
 * Exposes the microphone and left and right handset call well items, and can enumerate all call
 * wells. It rebuilds them from the dial pad service, the connection list and an action result, and
 * finds one by audio device target.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.CallWell
{
    public interface IButtonDisplayService : INotifyPropertyChanged
    {
        ICallWellItem Microphone { get; }
        ICallWellItem LeftHandset { get; }
        ICallWellItem RightHandset { get; }
        IEnumerable<ICallWellItem> GetAllCallWells();
        void CalculateCallWellItems(ITraderDialPadService dialPadService, IList<IConnection> connections, IDialPadActionResult dialPadActionResult);
        ICallWellItem GetCallWellItemByDevice(MineTra.Contracts.AudioDeviceTarget device);
        void UpdateIsReady(IConnectionUnderlying underlying);
        void OnLogOn();
    }
}

/*
 * Declares the service that keeps the microphone, left handset and right handset call wells and
 * recomputes them from the connection list and a dial pad action result. It also raises property
 * change notifications and exposes the dial pad service.
 */
using System.Collections.Generic;
using System.ComponentModel;
using MineTra.Contracts;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.CallWell
{
    public interface IButtonDisplayService : INotifyPropertyChanged
    {
        ITraderDialPadService DialPadService { get; }
        ICallWellItem Microphone { get; }
        ICallWellItem LeftHandset { get; }
        ICallWellItem RightHandset { get; }

        IEnumerable<ICallWellItem> GetAllCallWells();
        void CalculateCallWellItems(IList<IConnection> connections, IDialPadActionResult dialPadActionResult);
        ICallWellItem GetCallWellItemByDevice(AudioDeviceTarget device);
        void UpdateIsReady(IConnectionUnderlying underlying);
        void OnLogOn();
    }
}

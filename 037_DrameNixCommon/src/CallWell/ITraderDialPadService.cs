/*
 * Declares the trader dial pad service. It holds the current dial pad item and the
 * AudioDeviceTarget it is open on, opens from an action result plus all connections, and clears or
 * backspaces per device.
 */
using System.Collections.Generic;
using MineTra.Contracts;
using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.CallWell
{
    public interface ITraderDialPadService
    {
        ICallWellDialPadItem DialPadItem { get; }

        AudioDeviceTarget OpenPosition { get; }
        void ExecuteOpenDialPadAction(IDialPadActionResult dialPadActionResult, IList<IConnection> allConnections);
        void Close();
        string GetSelectedExtension();
        void ClearDialPad(AudioDeviceTarget device);
        void DialPadBackSpace(AudioDeviceTarget device);
        bool IsDialPadOpen();
        ICallWellDialToneDialPadItem GetCallWellDialToneDialPadItem();
    }
}

/*
 * Builds the call well item for a device from the current item and the live connection list.
 */
using System.Collections.Generic;

using MineTra.Contracts;

using DrameNix.Common.DialPadState.CallConnections;

namespace DrameNix.Common.CallWell
{
    public interface ICallWellStrategyFactory
    {
        ICallWellItem GenerateCallWellItem(ICallWellItem currentCallWellItem, IList<IConnection> connections, AudioDeviceTarget device);
    }
}

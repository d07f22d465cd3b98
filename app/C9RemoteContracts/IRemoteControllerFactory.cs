// Stands in for the factory contract that RemoteControllerFactory implements and
// RemoteControllerManager calls: the links for the APIs named at login.
using System.Collections.Generic;

namespace C9RemoteContracts
{
    public interface IRemoteControllerFactory
    {
        IEnumerable<IRemoteController> CreateRemoteControllers(IEnumerable<ControllerInfo> controllerInfo);
    }
}

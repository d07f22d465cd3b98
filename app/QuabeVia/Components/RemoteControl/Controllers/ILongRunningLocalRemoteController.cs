// Stands in for the contract of the local link that LocalRemoteController implements: a remote
// controller that takes local long-running handlers.
using C9RemoteContracts;

namespace QuabeVia.Components.RemoteControl.Controllers
{
    public interface ILongRunningLocalRemoteController : IRemoteController
    {
        void AttachHandler(ILocalLongRunningHandler handler);
    }
}

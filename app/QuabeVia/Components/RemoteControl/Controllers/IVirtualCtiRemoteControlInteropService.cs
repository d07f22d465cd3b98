// Stands in for IVirtualCtiRemoteControlListener and IVirtualCtiRemoteControlInteropService, which no
// part holds: the messages that VirtualCtiRemoteControlInteropService hands on to its listeners.
namespace QuabeVia.Components.RemoteControl.Controllers
{
    using DrariRia.Dto;

    public interface IVirtualCtiRemoteControlListener
    {
        void AddIncomingMessage(object message);

        void ActiveStatusMessageAction(ActiveStatus activeStatus);

        void InitiateCall(string c9RefNum, bool privacyOn);

        void ReleaseCall(string c9RefNum);

        void AddStatusMessage<T>(string c9RefNumber, T message) where T : class;
    }

    public interface IVirtualCtiRemoteControlInteropService : IVirtualCtiRemoteControlListener
    {
        void RegisterListener(IVirtualCtiRemoteControlListener listener);

        void UnRegisterListener(IVirtualCtiRemoteControlListener listener);
    }
}

// Stands in for the DrameNix.Common.RemoteControl controller manager interface, which no part holds;
// written from RemoteControllerManager in QuabeVia RemoteControl/Controllers, which implements it,
// and from its callers.
using System.Threading.Tasks;
using C9RemoteContracts;
using DrariRia.Dto;

namespace DrameNix.Common.RemoteControl
{
    /// <summary>
    /// Owns the remote control links of a login session and sends messages and rejects over them.
    /// </summary>
    public interface IRemoteControllerManager
    {
        void Login();

        Task LogOffAsync();

        Task Restart();

        void Send(object arg);

        void SendReject(RejectMessage message);

        bool CanSend<TV>() where TV : class;

        IRemoteController GetVirtualController();

        bool RemoveVirtualController();
    }
}

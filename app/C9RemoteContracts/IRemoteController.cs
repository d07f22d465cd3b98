// Stands in for the remote controller contracts that the QuabeVia remote control's links implement
// and its manager and factory hold them by: a link starts, stops and is disposed; a sending link
// says which messages it can send and sends them, or sends a broadcaster's prepared message on its
// queue; T names the message type a link carries.
using System;
using System.Threading.Tasks;

namespace C9RemoteContracts
{
    public interface IRemoteController : IDisposable
    {
        void Start();

        Task Stop();
    }

    public interface IRemoteControllerSend : IRemoteController
    {
        void Send(object message);

        bool CanSend(object arg);

        bool CanSend<TV>() where TV : class;
    }

    public interface IRemoteControllerSend<T> : IRemoteControllerSend
    {
        void SendMessageOnQueue(IRemoteMessageBroadcaster broadCaster, T message);
    }

    public interface IRemoteControllerReceive<T> : IRemoteController
    {
    }
}

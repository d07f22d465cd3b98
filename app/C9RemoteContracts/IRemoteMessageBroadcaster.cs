// Stands in for the broadcaster contracts that the remote control's message broadcasters implement
// and its sending links hold them by: which messages a broadcaster takes, the outgoing message it
// prepares from one, and the send result it is told of.
namespace C9RemoteContracts
{
    public interface IRemoteMessageBroadcaster
    {
        bool CanSend(object arg);

        bool CanSend<TV>() where TV : class;

        bool AppendToSendQueue(object remoteEventToSend);

        object Prepare(object message);

        void ProcessSendResult(bool sendSuccess, object outgoingMessage);
    }

    public interface IRemoteMessageBroadcaster<T, TK> : IRemoteMessageBroadcaster
    {
    }
}

// Stands in for the handler contracts of the remote control: a message handler says which received
// messages it takes and runs on them; a long-running one also polls, starts and stops; a local
// long-running one starts, stops and runs once; a state-aware one sends its state again when the
// link connects.
using System.Threading;
using System.Threading.Tasks;

namespace C9RemoteContracts
{
    public interface IRemoteMessageHandler
    {
        bool CanHandle(object arg);

        void Execute(object remoteMessageReceived, CancellationToken ct);
    }

    public interface IRemoteMessageHandler<T> : IRemoteMessageHandler
    {
    }

    public interface ILongRunnable
    {
        void ExecutePoll(CancellationToken ct);

        void Start();

        void Stop();
    }

    public interface ILocalLongRunningHandler
    {
        void Start();

        void Stop();

        Task<bool> Execute(CancellationToken ct);
    }

    public interface IStateAwareHandler
    {
        void GenerateMessageAndSend();
    }
}

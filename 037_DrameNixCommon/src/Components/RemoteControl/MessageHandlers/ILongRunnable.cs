// Stands in for ILongRunnable, which no part holds: a remote message handler that the websocket
// controller also polls, starts and stops.
using System.Threading;

namespace DrameNix.Common.Components.RemoteControl.MessageHandlers
{
    public interface ILongRunnable
    {
        void ExecutePoll(CancellationToken ct = default(CancellationToken));
        void Start();
        void Stop();
    }
}

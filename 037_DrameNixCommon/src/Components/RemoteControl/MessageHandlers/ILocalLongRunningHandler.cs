// Stands in for ILocalLongRunningHandler, which no part holds: the polling loop that
// LocalLongRunningHandlerBase implements and the remote message handlers start, stop and run.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace DrameNix.Common.Components.RemoteControl.MessageHandlers
{
    public interface ILocalLongRunningHandler
    {
        void Start();
        void Stop();
        TimeSpan Interval { get; }
        Task<bool> Execute(CancellationToken ct);
    }
}

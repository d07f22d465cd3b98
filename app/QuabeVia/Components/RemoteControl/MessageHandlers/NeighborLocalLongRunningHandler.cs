/*
 * Runs a neighbor refresh every 20 minutes by queuing it on the dispatcher and reporting the
 * outcome through a task. Execute only queues the work, and its task finishes once the dispatcher
 * has run the refresh.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.RemoteControl;
using DrameNix.Common.Components.RemoteControl.MessageHandlers;
using DrameNix.Common.DispatcherProvider;
using QuabeVia.Components.Neighbor;
using DrameNix.Common.Concurrency;
using C9Logging.Contracts;

namespace QuabeVia.Components.RemoteControl.MessageHandlers
{
    /// <summary>
    /// Periodic neighbor refresh on a 20-minute interval, run on the dispatcher thread.
    /// </summary>
    public class NeighborLocalLongRunningHandler : LocalLongRunningHandlerBase
    {
        private readonly IDynamicNeighborService _dynamicNeighborService;
        private readonly IDispatcherProvider _dispatcherProvider;

        public NeighborLocalLongRunningHandler(IDynamicNeighborService neighborService, IDispatcherProvider dispatcherProvider, ITaskFactory taskFactory, ILogService logService) : base(TimeSpan.FromMinutes(20), taskFactory, logService)
        {
            _dynamicNeighborService = neighborService;
            _dispatcherProvider = dispatcherProvider;
        }

        public override Task<bool> Execute(CancellationToken ct)
        {
            var tcs = new TaskCompletionSource<bool>();
            // BeginInvoke queues the lambda and returns at once, so Execute never blocks; the task
            // stays pending until the dispatcher runs the lambda.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    // The refresh is called without awaiting, inside the try, so the task ends as
                    // soon as it returns or throws.
                    _dynamicNeighborService.OnReceiveRealTimeUpdate();
                    // Result is always true once the refresh returns; if it throws, the task is
                    // faulted with that exception.
                    tcs.SetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            }));
            // Returned before the refresh has run; callers see the outcome only through this task.
            return tcs.Task;
        }
    }
}

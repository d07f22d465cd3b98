/*
 * Refreshes extension divert status through the ICdtManager as a long-running local job. The
 * reload is marshalled onto the UI dispatcher, and its outcome is exposed as a task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.RemoteControl.MessageHandlers;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DispatcherProvider;

namespace QuabeVia.Components.RemoteControl.MessageHandlers
{
    public class CdtDivertLocalLongRunningHandler : LocalLongRunningHandlerBase
    {
        private readonly ICdtManager _cdtManager;
        private readonly IDispatcherProvider _dispatcherProvider;

        public CdtDivertLocalLongRunningHandler(ICdtManager cdtManager, IDispatcherProvider dispatcherProvider, ITaskFactory taskFactory, ILogService logService)
            : base(TimeSpan.FromMinutes(20), taskFactory, logService)
        {
            _cdtManager = cdtManager;
            _dispatcherProvider = dispatcherProvider;
        }

        public override Task<bool> Execute(CancellationToken ct)
        {
            // Bridges the dispatcher callback to an awaitable task: BeginInvoke returns at once,
            // so the caller awaits this source instead of the queued work.
            var tcs = new TaskCompletionSource<bool>();

            // The async lambda runs on the dispatcher; the returned task completes only when the
            // reload finishes. An exception from the reload faults the task.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    await _cdtManager.LoadExtensionDivertStatus();
                    // The result is always true on success; failure is reported only through the
                    // exception path below.
                    tcs.TrySetResult(true);
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            }));

            return tcs.Task;
        }
    }
}

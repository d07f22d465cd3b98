/*
 * Runs the invitation request as a long-running local job. The base class is given a 20-minute
 * TimeSpan along with the task factory and log service. Each Execute marshals the invitation call
 * onto the UI dispatcher and bridges its async result back to the caller through a
 * TaskCompletionSource.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DrameNix.Common.Components.RemoteControl;
using DrameNix.Common.Components.RemoteControl.MessageHandlers;
using DrameNix.Common.Concurrency;
using C9Logging.Contracts;
using DrameNix.Common.DispatcherProvider;
using QuabeVia.Components.RequestInvitation;
using C9RemoteContracts;

namespace QuabeVia.Components.RemoteControl.MessageHandlers
{
    public class InvitationLocalLongRunningHandler : LocalLongRunningHandlerBase
    {
        private readonly IInvitationService _invitationService;
        private readonly IDispatcherProvider _dispatcherProvider;

        public InvitationLocalLongRunningHandler(IInvitationService invitationService, IDispatcherProvider dispatcherProvider, ITaskFactory taskFactory, ILogService logService) : base(TimeSpan.FromMinutes(20), taskFactory, logService)
        {
            _invitationService = invitationService;
            _dispatcherProvider = dispatcherProvider;
        }

        /// <summary>
        /// Returns before the invitation runs, because BeginInvoke only queues the work on the
        /// dispatcher.
        /// </summary>
        public override Task<bool> Execute(CancellationToken ct)
        {
            var tcs = new TaskCompletionSource<bool>();
            // The returned task completes only when the dispatcher runs the async lambda and the
            // invitation call finishes; if that call throws, the task faults with that exception.
            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(async () =>
            {
                try
                {
                    // The first argument is null, and ct is passed on to the invitation call
                    // unchanged.
                    var success = await _invitationService.InvitationInvoke(null, ct);
                    tcs.SetResult(success);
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

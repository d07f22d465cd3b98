/*
 * Reacts to neighbor notifications by asking the dynamic neighbor service to refresh on the
 * dispatcher thread, and exposes the same refresh as a poll. Start and Stop simply drive the
 * injected long-running handler. The notification content is never read, so ExecutePoll passing
 * null behaves the same as a real notification.
 */
using System.Threading;
using DrameNix.Common.Components.RemoteControl.MessageHandlers;
using DrameNix.Common.DispatcherProvider;
using QuabeVia.Components.Neighbor;
using DrariRia.Dto.Neighbor;
using C9RemoteContracts;

namespace QuabeVia.Components.RemoteControl.MessageHandlers
{
    public class NeighborRemoteMessageHandler : RemoteMessageHandlerBase<NeighborNotification>, ILongRunnable
    {
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IDynamicNeighborService _dynamicNeighborService;
        private readonly ILocalLongRunningHandler _longRunnable;

        public NeighborRemoteMessageHandler(IDispatcherProvider dispatcherProvider, IDynamicNeighborService neighborService, ILocalLongRunningHandler longRunnable)
        {
            _dispatcherProvider = dispatcherProvider;
            _dynamicNeighborService = neighborService;
            _longRunnable = longRunnable;
        }

        public override void Execute(NeighborNotification remoteEventReceived, CancellationToken ct)
        {
            // BeginInvoke queues the refresh and returns at once. ct is not consulted, so
            // cancelling it does not stop a refresh that is already queued.
            _dispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() => { _dynamicNeighborService.OnReceiveRealTimeUpdate(); }));
        }

        public void ExecutePoll(CancellationToken ct = default(CancellationToken))
        {
            Execute(null, ct);
        }

        /// <summary>
        /// The lifecycle is delegated entirely to the injected handler; this class keeps no timer
        /// or state of its own.
        /// </summary>
        public void Start()
        {
            _longRunnable.Start();
        }

        public void Stop()
        {
            _longRunnable.Stop();
        }
    }
}

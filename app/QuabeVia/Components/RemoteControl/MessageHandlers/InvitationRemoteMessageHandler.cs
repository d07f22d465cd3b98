/*
 * Passes the circuit types affected by an invitation notification to the invitation service on the
 * UI dispatcher. The handler can also be polled, or started and stopped as a long-running job.
 * Start and Stop only forward to the injected local long-running handler.
 */
using System;
using System.Threading;
using DrariRia.Dto;
using DrariRia.Dto.Invitation;
using C9RemoteContracts;
using DrameNix.Common.Components.RemoteControl.MessageHandlers;
using DrameNix.Common.DispatcherProvider;
using QuabeVia.Components.RequestInvitation;

namespace QuabeVia.Components.RemoteControl.MessageHandlers
{
    public class InvitationRemoteMessageHandler : RemoteMessageHandlerBase<InvitationNotification>, ILongRunnable
    {
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IInvitationService _invitationService;
        private readonly ILocalLongRunningHandler _longRunnable;

        public InvitationRemoteMessageHandler(IDispatcherProvider dispatcherProvider, IInvitationService invitationService, ILocalLongRunningHandler longRunnable)
        {
            _dispatcherProvider = dispatcherProvider;
            _invitationService = invitationService;
            _longRunnable = longRunnable;
        }

        public override void Execute(InvitationNotification remoteEventReceived, CancellationToken ct)
        {
            // The null-conditional lets ExecutePoll pass a null notification, in which case the
            // invitation service receives null circuit types.
            var invitationsChanged = remoteEventReceived?.CircuitTypesAffected;

            _dispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The cancellation token is captured and handed to the service when the queued
                // call runs; it is not checked before queuing.
                _invitationService.InvitationInvoke(invitationsChanged, ct);
            }));
        }

        public void ExecutePoll(CancellationToken ct = default)
        {
            Execute(null, ct);
        }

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

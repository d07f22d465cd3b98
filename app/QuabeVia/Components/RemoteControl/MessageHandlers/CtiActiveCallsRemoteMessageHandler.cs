/*
 * Answers an active-status request with one ActiveStatus message. The message snapshots the remote
 * status of every busy tracking button plus the ICdtManager's statuses and is queued for
 * broadcast. The snapshot is built on the gateway queue, so Execute returns before anything is
 * sent. GenerateMessageAndSend reuses the same path with no request, for callers that push status
 * unprompted.
 */
using System.Linq;
using System.Threading;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9Logging.Contracts;
using MineTra.Contracts;
using DrariRia.Dto;
using C9RemoteContracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DialPadState;
using Prism.Ioc;

namespace QuabeVia.Components.RemoteControl.MessageHandlers
{
    public class CtiActiveCallsRemoteMessageHandler : CtiRemoteMessageHandlerBase<ActiveStatusRequest>, IStateAwareHandler
    {
        private readonly IRemoteMessageBroadcaster _activeStatusBroadcaster;
        private readonly IGatewayService _gatewayService;
        private readonly ICdtManager _cdtManager;

        public CtiActiveCallsRemoteMessageHandler(
            IButtonStore buttonStore,
            IContainerProvider container,
            IRemoteMessageBroadcaster activeStatusBroadcaster,
            IGatewayService gatewayService,
            ICdtManager cdtManager,
            ILogService logService)
            : base(buttonStore, container, logService)
        {
            _activeStatusBroadcaster = activeStatusBroadcaster;
            _gatewayService = gatewayService;
            _cdtManager = cdtManager;
        }

        public override void Execute(ActiveStatusRequest remoteEventReceived, CancellationToken ct)
        {
            _gatewayService.RunOnGatewayQueue(_ =>
            {
                // Busy buttons that do not implement IRemoteStatusTracker are dropped here, and
                // trackers whose GetRemoteStatus returns null are skipped below.
                var trackers = ButtonStore.Buttons
                    .Where(x => x.IsBusy)
                    .OfType<IRemoteStatusTracker>();

                var currentCallStatus = new ActiveStatus
                {
                    ActiveStatusRequest = remoteEventReceived,
                    ActiveCalls =
                    {
                        trackers
                            .Select(b => b.GetRemoteStatus())
                            .Where(x => x != null)
                            .Concat(_cdtManager.GetRemoteStatus())
                    }
                };

                _activeStatusBroadcaster.AppendToSendQueue(currentCallStatus);
            });
        }

        public void GenerateMessageAndSend()
        {
            // Passes a null request, so the resulting ActiveStatus carries no originating request.
            Execute(null, CancellationToken.None);
        }
    }
}

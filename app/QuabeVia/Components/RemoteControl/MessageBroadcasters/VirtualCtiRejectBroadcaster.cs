/*
 * Forwards RejectMessage objects to the virtual CTI interop service, keyed by connection reference
 * number, instead of sending them over a connection. Prepare returns null, so no outgoing message
 * or retry exists for a reject.
 */
using DrariRia.Dto;
using QuabeVia.Components.RemoteControl.Controllers;
using C9RemoteContracts;
using C9RemoteCtiSocket.Model;

namespace QuabeVia.Components.RemoteControl.MessageBroadcasters
{
    public class VirtualCtiRejectBroadcaster : RemoteMessageBroadcasterBase<RejectMessage, OutgoingMessage>
    {
        private readonly IVirtualCtiRemoteControlInteropService _virtualCtiRemoteController;

        public VirtualCtiRejectBroadcaster(IVirtualCtiRemoteControlInteropService virtualCtiRemoteController) : base(null)
        {
            _virtualCtiRemoteController = virtualCtiRemoteController;
        }

        protected override void AppendToSendQueue(RejectMessage remoteMessageToSend)
        {
            // The reject must carry a ConnectionId, because its reference number is read with no
            // null check.
            _virtualCtiRemoteController.AddStatusMessage(remoteMessageToSend.ConnectionId.C9RefNumber, remoteMessageToSend);
        }

        public override OutgoingMessage Prepare(RejectMessage message)
        {
            return null;
        }
    }
}

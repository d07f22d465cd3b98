/*
 * Routes ActiveStatus messages straight to the virtual CTI interop service instead of a network
 * sender. The base receives a null sender and Prepare returns null, so no OutgoingMessage is built
 * and no retry is ever tracked.
 */
using DrariRia.Dto;
using QuabeVia.Components.RemoteControl.Controllers;
using C9RemoteContracts;
using C9RemoteCtiSocket.Model;

namespace QuabeVia.Components.RemoteControl.MessageBroadcasters
{
    public class VirtualCtiActiveStatusBroadcaster : RemoteMessageBroadcasterBase<ActiveStatus, OutgoingMessage>
    {
        private readonly IVirtualCtiRemoteControlInteropService _virtualCtiRemoteController;

        public VirtualCtiActiveStatusBroadcaster(IVirtualCtiRemoteControlInteropService virtualCtiRemoteController) : base(null)
        {
            _virtualCtiRemoteController = virtualCtiRemoteController;
        }

        protected override void AppendToSendQueue(ActiveStatus remoteMessageToSend)
        {
            _virtualCtiRemoteController.ActiveStatusMessageAction(remoteMessageToSend);
        }

        public override OutgoingMessage Prepare(ActiveStatus message)
        {
            return null;
        }
    }
}

/*
 * Hands CallStatus messages to the virtual CTI interop service under a key that identifies the
 * call. No sender or retry is involved, because the base receives null and Prepare returns
 * nothing.
 */
using DrariRia.Dto;
using QuabeVia.Components.RemoteControl.Controllers;
using C9RemoteContracts;
using C9RemoteCtiSocket.Model;

namespace QuabeVia.Components.RemoteControl.MessageBroadcasters
{
    public class VirtualCtiCallStatusBroadcaster : RemoteMessageBroadcasterBase<CallStatus, OutgoingMessage>
    {
        private readonly IVirtualCtiRemoteControlInteropService _virtualCtiRemoteController;

        public VirtualCtiCallStatusBroadcaster(IVirtualCtiRemoteControlInteropService virtualCtiRemoteController) : base(null)
        {
            _virtualCtiRemoteController = virtualCtiRemoteController;
        }

        protected override void AppendToSendQueue(CallStatus remoteMessageToSend)
        {
            // The key follows the same rule as the CTI call-status retry lookup: the line
            // appearance when dial-tone info is present, otherwise the connection reference
            // number.
            if (remoteMessageToSend.DialToneInfo != null)
                _virtualCtiRemoteController.AddStatusMessage(remoteMessageToSend.DialToneInfo.Appearance, remoteMessageToSend);
            else
                _virtualCtiRemoteController.AddStatusMessage(remoteMessageToSend.ConnectionId.C9RefNumber, remoteMessageToSend);
        }

        public override OutgoingMessage Prepare(CallStatus message)
        {
            return null;
        }
    }
}

/*
 * Sends RejectMessage objects and registers a retry for each prepared OutgoingMessage. Unlike the
 * active and call status broadcasters it stops no earlier retries, so several rejects can be
 * pending at once, each removed only when ProcessSendResult settles it.
 */
using DrariRia.Dto;
using C9RemoteContracts;
using C9RemoteCtiSocket.Model;

namespace QuabeVia.Components.RemoteControl.MessageBroadcasters
{
    public class CtiRejectBroadcaster : RemoteMessageBroadcasterBase<RejectMessage, OutgoingMessage>
    {
        public CtiRejectBroadcaster(IRemoteControllerSend<OutgoingMessage> controller) : base(controller)
        {
        }

        protected override void AppendToSendQueue(RejectMessage remoteMessageToSend)
        {
            Sender.Send(remoteMessageToSend);
        }

        public override OutgoingMessage Prepare(RejectMessage message)
        {
            if (message == null)
                return null;
            var outMessage = new OutgoingMessage { Reject = message };
            RetryList.Add(new MessageRetry<OutgoingMessage>(outMessage, Sender, this, 5));
            return outMessage;
        }
    }
}

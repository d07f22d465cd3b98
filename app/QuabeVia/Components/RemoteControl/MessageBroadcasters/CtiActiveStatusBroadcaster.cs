/*
 * Sends ActiveStatus messages through the controller and wraps each prepared one in an
 * OutgoingMessage tracked for retry. Preparing a new status first stops and drops every pending
 * retry, so at most one active-status retry is outstanding.
 */
using DrariRia.Dto;
using C9RemoteContracts;
using C9RemoteCtiSocket.Model;

namespace QuabeVia.Components.RemoteControl.MessageBroadcasters
{
    public class CtiActiveStatusBroadcaster : RemoteMessageBroadcasterBase<ActiveStatus, OutgoingMessage>
    {
        public CtiActiveStatusBroadcaster(IRemoteControllerSend<OutgoingMessage> controller) : base(controller)
        {
        }

        protected override void AppendToSendQueue(ActiveStatus remoteMessageToSend)
        {
            Sender.Send(remoteMessageToSend);
        }

        public override OutgoingMessage Prepare(ActiveStatus message)
        {
            // A null status returns null and leaves existing retries untouched.
            if (message == null)
                return null;
            foreach (var retry in RetryList)
                retry.StopRetry();
            RetryList.Clear();
            var outMessage = new OutgoingMessage { ActiveStatus = message };
            RetryList.Add(new MessageRetry<OutgoingMessage>(outMessage, Sender, this, 5));
            return outMessage;
        }
    }
}

/*
 * Sends CallStatus messages and tracks each prepared OutgoingMessage for retry, one per call. A
 * new status for the same line appearance or connection reference stops and replaces the first
 * matching retry, while retries for other calls stay pending.
 */
using System.Linq;
using DrariRia.Dto;
using C9RemoteContracts;
using C9RemoteCtiSocket.Model;

namespace QuabeVia.Components.RemoteControl.MessageBroadcasters
{
    public class CtiCallStatusBroadcaster : RemoteMessageBroadcasterBase<CallStatus, OutgoingMessage>
    {
        public CtiCallStatusBroadcaster(IRemoteControllerSend<OutgoingMessage> controller) : base(controller)
        {
        }

        protected override void AppendToSendQueue(CallStatus remoteMessageToSend)
        {
            // The argument is already typed as CallStatus, so this check only rejects null.
            if (!CanSend(remoteMessageToSend))
                return;
            Sender.Send(remoteMessageToSend);
        }

        public override OutgoingMessage Prepare(CallStatus message)
        {
            if (message == null)
                return null;
            // Cleanup runs before the new retry is added, so the lookup cannot match the message
            // being prepared.
            CleanupExistingRetries(message);
            var outMessage = new OutgoingMessage { CallStatus = message };
            RetryList.Add(new MessageRetry<OutgoingMessage>(outMessage, Sender, this, 5));
            return outMessage;
        }

        private void CleanupExistingRetries(CallStatus message)
        {
            // Keyed by appearance when dial-tone info is present, otherwise by connection
            // reference; a retry whose message lacks the matching part is skipped in this lookup.
            var findRetry = message.DialToneInfo != null
                ? RetryList.FirstOrDefault(r => r.Message.CallStatus.DialToneInfo != null && r.Message.CallStatus.DialToneInfo.Appearance == message.DialToneInfo.Appearance)
                : RetryList.FirstOrDefault(r => r.Message.CallStatus.ConnectionId != null && r.Message.CallStatus.ConnectionId.C9RefNumber == message.ConnectionId.C9RefNumber);
            // With no match, as for the first status of a call, nothing is stopped.
            if (findRetry == null) 
                return;
            findRetry.StopRetry();
            RetryList.Remove(findRetry);
        }
    }
}

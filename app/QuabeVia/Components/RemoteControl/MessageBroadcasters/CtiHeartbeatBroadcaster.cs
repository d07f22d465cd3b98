/*
 * Wraps HeartBeatPing messages in an OutgoingMessage and sends them with no retry tracking.
 * ProcessSendResult therefore finds no retry for a heartbeat, and a failed heartbeat is not
 * repeated by this broadcaster.
 */
using DrariRia.Dto;
using C9RemoteContracts;

namespace QuabeVia.Components.RemoteControl.MessageBroadcasters
{
    public class CtiHeartbeatBroadcaster : RemoteMessageBroadcasterBase<HeartBeatPing, OutgoingMessage>
    {
        public CtiHeartbeatBroadcaster(IRemoteControllerSend<OutgoingMessage> controller) : base(controller)
        {
        }

        protected override void AppendToSendQueue(HeartBeatPing remoteMessageToSend)
        {
            Sender.Send(remoteMessageToSend);
        }

        public override OutgoingMessage Prepare(HeartBeatPing message)
        {
            if (message == null)
                return null;
            return new OutgoingMessage { HeartBeatPing = message };
        }
    }
}

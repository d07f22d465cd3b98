/*
 * Carries the service's heartbeat reply over WCF: whether RPC is running, a channel state string
 * and an I/O error flag. Each is marked DataMember so the DataContractSerializer sends it.
 */
using System.Runtime.Serialization;

namespace C9RecordingTransmitContract
{
    [DataContract]
    public class TransmitHeartBeatMessage
    {
        public TransmitHeartBeatMessage(bool isRpcRunning, string channelState, bool isIoError = false)
        {
            IsRpcRunning = isRpcRunning;
            ChannelState = channelState;
            IsIoError = isIoError;
        }

        [DataMember]
        public bool IsRpcRunning { get; set; }
        [DataMember]
        public string ChannelState { get; set; }
        [DataMember]
        public bool IsIoError { get; set; }
    }
}

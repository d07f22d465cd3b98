/*
 * Defines the net.pipe WCF contract for a local recording-transmit service. Clients can configure
 * or drop its RPC link, set a recording directory, fetch logs and query channel and heartbeat
 * status. The file also holds the log severity levels and pipe addresses that both sides share.
 */
using System.ServiceModel;

namespace C9RecordingTransmitContract
{
    public enum LogType
    {
        Info = 0,
        Warning = 1,
        Error = 2
    }
    public static class Constants
    {
        public const string ServiceName = "C9RecordingTransmitService";
        public const string Service = "service";
        /// <summary>
        /// ProxyEndpoint is ServiceEndpoint plus the Service segment, and ServiceProxy dials this
        /// longer address.
        /// </summary>
        public const string ProxyEndpoint = "net.pipe://localhost/C9RecordingTransmitService/service";
        public const string ServiceEndpoint = "net.pipe://localhost/C9RecordingTransmitService";
    }
    [ServiceContract(SessionMode= SessionMode.Allowed)]
    public interface IRecordingTransmitContract
    {
        [OperationContract]
        void SetRpc(string ip, string port, string cert, int keepAliveTimeMs, int keepAliveTimeoutMs);
        [OperationContract]
        void SetRecordingDirectory(string dir);
        [OperationContract]
        void DisconnectRpc();
        [OperationContract]
        string GetLogs();
        [OperationContract]
        bool CheckChannelStatus();
        [OperationContract]
        TransmitHeartBeatMessage CheckHeartBeat();
    }
}

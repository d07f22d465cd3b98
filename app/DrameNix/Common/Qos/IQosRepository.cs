// Stands in for the DrameNix.Common.Qos repository interface, which no part holds; written from its
// callers: the gateway service hands it the media QoS reports and the user status, and the PBX QoS
// stats services hand it their call statistics.
using System;
using System.Threading.Tasks;

namespace DrameNix.Common.Qos
{
    /// <summary>
    /// Takes the quality of service data and the user's QoS status for reporting.
    /// </summary>
    public interface IQosRepository
    {
        Task AddQosData(string qosData);

        void SetUserStatus(int status, string statusMsg, string statusMsgDetail, DateTime timeUtc);
    }
}

// Stands in for QosRepository, which CommonModule registers and no part holds: it takes the QoS
// reports of the media engine and the PBX calls and the user's QoS status, and hands them to the
// remote log, as the program does with its other reports.
using System;
using System.Threading.Tasks;
using C9Logging.Contracts;

namespace DrameNix.Common.Qos
{
    public class QosRepository : IQosRepository
    {
        private readonly ILogService _logService;

        public QosRepository(ILogService logService)
        {
            _logService = logService;
        }

        public Task AddQosData(string qosData)
        {
            _logService.Info("qos=" + qosData, Loggers.Remote);
            return Task.CompletedTask;
        }

        public void SetUserStatus(int status, string statusMsg, string statusMsgDetail, DateTime timeUtc)
        {
            _logService.Info($"qosUserStatus={status} statusMsg='{statusMsg}' statusMsgDetail='{statusMsgDetail}' timeUtc={timeUtc:o}", Loggers.Remote);
        }
    }
}

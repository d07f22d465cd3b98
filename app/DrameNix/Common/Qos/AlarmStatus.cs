// Stands in for the DrameNix.Common.Qos alarm status, which no part holds; written from the gateway
// service, which fills it from a QoS service report and passes its parts to IQosRepository.
namespace DrameNix.Common.Qos
{
    /// <summary>
    /// The user's QoS alarm: a status code with its message and detail.
    /// </summary>
    public class AlarmStatus
    {
        public int status { get; set; }

        public string statusMsg { get; set; }

        public string statusMsgDetail { get; set; }
    }
}

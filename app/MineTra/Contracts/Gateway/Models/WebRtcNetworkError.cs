/*
 * Reports a WebRTC network error by peer id, rate and socket object name.
 */
namespace MineTra.Contracts.Gateway.Models
{
    public class WebRtcNetworkError
    {
        public string Pid { get; set; }
        public string Rate { get; set; }
        public string SoName { get; set; }
    }
}

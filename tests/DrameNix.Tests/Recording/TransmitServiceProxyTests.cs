/*
 * Checks that, with no transmit service to reach, the proxy from ServiceProxyWrappper.Instance
 * returns its failure as a JSON log array holding one error entry, reports the channel down and
 * gives no heartbeat.
 */
using System.Linq;
using C9RecordingTransmitContract;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DrameNix.Tests.Recording
{
    public class TransmitServiceProxyTests
    {
        [Fact]
        public void AnUnreachableTransmitServiceGivesOneErrorLogEntryAndNoChannelOrHeartbeat()
        {
            var proxy = ServiceProxyWrappper.Instance();

            var logs = JArray.Parse(proxy.GetLogs());

            Assert.Equal((int)LogType.Error, (int)logs.Single()["LogType"]);
            Assert.StartsWith("Exception calling GetLogs through proxy", (string)logs.Single()["Message"]);
            Assert.False(proxy.CheckChannelStatus());
            Assert.Null(proxy.CheckHeartBeat());
        }
    }
}

using DrameNix.Common.Components.Core;
using Xunit;

namespace DrameNix.Tests.Common
{
    public class NetworkConnectivityServiceTests
    {
        // A probe tells either that no link is up, or that one is, with the kind of link.
        [Fact]
        public void AProbeReportsEitherNoConnectionOrAnAvailableLinkWithItsKind()
        {
            int available = 0, none = 0, links = 0;
            using (var service = new NetworkConnectivityService())
            {
                service.InternetAvailable += () => available++;
                service.NoInternetConnection += () => none++;
                service.WiredInternetAvailable += args => links++;
                service.WirelessInternetAvailable += args => links++;

                service.ProbeInternetConnection();
            }

            Assert.Equal(1, available + none);
            Assert.Equal(available == 1, links > 0);
        }
    }
}

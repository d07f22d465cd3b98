using DrameNix.Common.Models;
using DrameNix.Common.ProductType;
using Prism.Ioc;
using Xunit;
using Edition = DrameNix.Common.ProductType.ProductType;

namespace DrameNix.Tests.Common
{
    // The edition the back end names sets the switches; a Symphony login forces Instant Voice
    // onto it, which grants nothing that either edition withholds.
    public class ProductTypeTests
    {
        private static ITraderProductType Initialize(Edition edition, bool isSymphonyLogin)
        {
            var service = new TraderProductTypeService(new TraderProductTypeFactory(),
                Answers.For<IApplicationParameters>(("get_ProductType", (Edition?)edition)), Answers.For<IContainerProvider>());
            service.OnInitializeProductType(isSymphonyLogin);
            return service.CurrentProductType;
        }

        [Fact]
        public void ASymphonyLoginForcesInstantVoiceOntoTheEditionHeld()
        {
            var trader = Initialize(Edition.Trader, false);
            var enforced = Initialize(Edition.Trader, true);

            Assert.Equal(Edition.InstantVoiceEnforced, enforced.ProductType);
            Assert.True(trader.AllowMultiPress && trader.AllowBroadcastGroups);
            Assert.False(enforced.AllowMultiPress || enforced.AllowBroadcastGroups || enforced.AllowCreateExternalShoutRingConnection);
            Assert.Equal(0, enforced.MaxExternalShoutRingCount);
            Assert.True(enforced.ShouldDisplaySettings);
        }

        [Theory]
        [InlineData(Edition.Ambient, false, Edition.Ambient)]
        [InlineData(Edition.InstantVoice, false, Edition.InstantVoice)]
        [InlineData(Edition.InstantVoice, true, Edition.InstantVoice)]   // already Instant Voice: nothing to force
        public void TheNewerEditionsGrantNoMoreThanDesk(Edition edition, bool isSymphonyLogin, Edition expected)
        {
            var current = Initialize(edition, isSymphonyLogin);
            var desk = Initialize(Edition.Desk, false);

            Assert.Equal(expected, current.ProductType);
            Assert.Equal((desk.AllowBroadcastGroups, desk.AllowMultiPress, desk.AllowDirectory, desk.MaxExternalShoutRingCount),
                (current.AllowBroadcastGroups, current.AllowMultiPress, current.AllowDirectory, current.MaxExternalShoutRingCount));
        }
    }
}

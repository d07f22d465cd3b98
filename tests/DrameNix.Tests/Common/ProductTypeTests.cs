/*
 * Builds the product type service over a fake parameter source that names the edition, then
 * initializes it with or without isSymphonyLogin. It then compares the switches of the product
 * type that results. With the flag, a Trader edition becomes InstantVoiceEnforced: multi-press,
 * broadcast groups and external shout-ring connections are off and their count is 0, but settings
 * still show.
 */
using DrameNix.Common.Models;
using DrameNix.Common.ProductType;
using DrameNix.Tests.Components;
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
                Fake.Of<IApplicationParameters>((name, args) => name == "get_ProductType" ? (Edition?)edition : null), Fake.Of<IContainerProvider>());
            // Initialization runs before CurrentProductType is read.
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
    }
}

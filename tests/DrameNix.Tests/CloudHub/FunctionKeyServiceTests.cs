/*
 * Builds a function key service from fakes alone and sends one key state before any log on,
 * checking that no key list comes into being.
 */
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.FunctionKeys;
using DrameNix.Common.ProductType;
using DrameNix.Tests.Components;
using Prism.Ioc;
using Xunit;

namespace DrameNix.Tests.CloudHub
{
    public class FunctionKeyServiceTests
    {
        // A key state that arrives before log on, when no keys are offered, is dropped.
        [Fact]
        public void AStateUpdateBeforeLogOnIsDropped()
        {
            var service = new FunctionKeyService(Fake.Of<ILogService>(), Fake.Of<IContainerProvider>(),
                Fake.Of<ICloudHubSettingsService>(), Fake.Of<IUserPreferenceCacheService>(), Fake.Of<ITraderProductTypeService>());

            service.UpdateFunctionKeyState(MappedFunctionKey.DndIntercom, FunctionState.On);

            // A null AllFunctionKeys shows that the update created no key list.
            Assert.Null(service.AllFunctionKeys);
        }
    }
}

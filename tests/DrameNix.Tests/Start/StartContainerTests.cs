using DrameNix;
using C9Theme;
using DrameNix.Common.Components.Core;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using DrameNix.Common.Wpf.Config;
using Prism.Ioc;
using Prism.Unity;
using Xunit;

namespace DrameNix.Tests.Start
{
    public class StartContainerTests
    {
        [Fact]
        public void The_start_registers_the_root_service_of_each_job()
        {
            var container = new UnityContainerExtension();
            var parameters = new ApplicationParameters(null, null, 0, null, false, false, false, null, false, false, null, null, false, null, null, false, false, false, null, false, null, null, null, null);
            Bootstrapper.ActivateServices(container, Bootstrapper.RegisterServices(container, new DispatcherProvider(null), new AppSettingsService(), null, parameters));

            Assert.Same(parameters, container.Resolve<IApplicationParameters>());
            Assert.NotNull(container.Resolve<IEnvironmentService>());
            Assert.NotNull(container.Resolve<IAssemblyService>());
        }
    }
}

using DrameNix;
using C9Theme;
using DrameNix.Common;
using DrameNix.Common.Components.Core;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using DrameNix.Common.Wpf.Config;
using Prism.Ioc;
using Prism.Unity;
using Unity;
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
            var autoActiveTypes = Bootstrapper.RegisterServices(container, new DispatcherProvider(null), new AppSettingsService(), null, parameters);
            new C9DependencyBuilderHost(container, new C9ServiceLocator(), container, ref autoActiveTypes).RegisterModule<QuabeVia.QuabeViaAutofacModule>();
            Bootstrapper.ActivateServices(container, new System.Collections.Generic.List<System.Type>());

            Assert.Same(parameters, container.Resolve<IApplicationParameters>());
            Assert.NotNull(container.Resolve<IEnvironmentService>());
            Assert.NotNull(container.Resolve<IAssemblyService>());
            // The jobs' roots that the program's module registers: media, sign-in, CloudHub, the button store, recording.
            Assert.True(container.Instance.IsRegistered<DrameNix.Common.Components.Gateway.IGatewayService>());
            Assert.True(container.Instance.IsRegistered<QuabeVia.Components.Authentication.LoginServices.ILoginManager>());
            Assert.True(container.Instance.IsRegistered<C9CloudHub.Contracts.Services.ICloudHubService>());
            Assert.True(container.Instance.IsRegistered<DrameNix.Common.DialPadState.IButtonStore>());
            Assert.True(container.Instance.IsRegistered<DrameNix.Common.Components.RecordingIndicator.IRecordingIndicatorService>());
        }
    }
}

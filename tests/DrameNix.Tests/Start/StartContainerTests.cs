/*
 * Builds the program's container as its start does, but without WPF, and then tries to resolve
 * every registered service. Bootstrapper.RegisterServices fills a UnityContainerExtension and
 * returns the auto-activated types. C9DependencyBuilderHost then loads the listed modules into the
 * same container. Services that need WPF are registered as factories that throw
 * PlatformNotSupportedException. Build counts failures caused by WPF or Windows-only libraries as
 * passes, so the test fails only on services that break for another reason.
 */
using System;
using System.IO;
using System.Linq;
using C9ButtonBoard.Contracts.Services;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9ButtonBoard.Contracts.Services.Mapping;
using C9Logging.Contracts;
using DrameNix;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.SocketObjectMonitor;
using DrameNix.Common.Wpf.Config;
using DrameNix.Contracts.Pagination;
using DrameNix.Tests.Pbx;
using Prism.Events;
using Prism.Ioc;
using Prism.Regions;
using Prism.Unity;
using QuabeVia.Components.VoiceRecording;
using QuabeVia.Wpf;
using QuabeVia.Wpf.Components.CallWell;
using Unity;
using Xunit;

namespace DrameNix.Tests.Start
{
    public class StartContainerTests
    {
        [Fact]
        public void The_start_builds_every_service_whose_building_needs_no_WPF()
        {
            // Prism's application registers its own services before the program's RegisterTypes.
            var container = new UnityContainerExtension();
            container.RegisterSingleton<IEventAggregator, EventAggregator>();
            container.RegisterSingleton<IRegionManager, RegionManager>();
            // Application parameters are read from an empty argument list.
            var autoActiveTypes = Bootstrapper.RegisterServices(container, new DispatcherProvider(null), new AppSettingsService(), CallManagerTests.Fake.Of<ILogService>(), Bootstrapper.ReadApplicationParameters(new string[0]));
            // autoActiveTypes is passed by ref, so module registration can add to the types that
            // are resolved first.
            var builder = new C9DependencyBuilderHost(container, new C9ServiceLocator(), container, ref autoActiveTypes);
            builder.RegisterModule<QuabeVia.QuabeViaAutofacModule>();
            // 033's QuabeViaAutofacModuleWpf needs WPF to load: its modules that load without it. What its other
            // modules and the App register and the services here take stands in throwing, as WPF does here.
            builder.RegisterModule<VoiceRecordingModuleWpf>();
            builder.RegisterModule<CallWellModuleWpf>();
            builder.RegisterModule<C9SymphonyIntegration.SymphonyIntegrationModule>();
            builder.RegisterModule<QuabeViaAutofacModuleApi>();
            // These registrations come after the WPF-free modules and before PbxModule. Under
            // Unity, a later registration of a type replaces an earlier one.
            foreach (var type in new[] { typeof(ISocketObjectMonitorService), typeof(IButtonBoardService), typeof(IButtonBoardMappingService), typeof(IButtonBoardPreferenceService), typeof(IPaginationService), typeof(ICallHistoryService), typeof(IShellVisibilityService) })
                container.Instance.RegisterFactory(type, _ => throw new PlatformNotSupportedException("WPF"));
            builder.RegisterModule<C9CallTypes.Pbx.PbxModule>();
            // Settings are loaded before any resolve, matching the start.
            container.Resolve<IApplicationSettingsCacheService>().Load();

            // As CreateShell does, the auto-activated services first; then every registration.
            var services = autoActiveTypes.Select(type => (type, (string)null))
                .Concat(container.Instance.Registrations.Where(r => !r.RegisteredType.IsGenericTypeDefinition).Select(r => (r.RegisteredType, r.Name)));

            // Open generic registrations are filtered out above because they cannot be resolved
            // without type arguments. Each failure names the type and the registration name.
            Assert.Empty(services.Select(service => Build(container, service.Item1, service.Item2)).Where(failure => failure != null));
        }

        /// <summary>Null when the service is built, or when building it needs WPF or a Windows-only library.</summary>
        private static string Build(IContainerProvider container, Type type, string name)
        {
            try
            {
                container.Resolve(type, name);
                return null;
            }
            catch (Exception e)
            {
                // Walks the whole InnerException chain because the container wraps the
                // constructor's exception. A missing assembly whose file name starts with
                // "Presentation" counts as WPF.
                for (var inner = e; inner != null; inner = inner.InnerException)
                    if (inner is PlatformNotSupportedException || inner is DllNotFoundException || (inner as FileNotFoundException)?.FileName?.StartsWith("Presentation") == true)
                        return null;
                // Any other failure is reported with the outer exception's message.
                return $"{type} [{name}]: {e.Message}";
            }
        }
    }
}

/*
 * Registers the CloudHub WPF services and views with the dependency builder. The virtual hub
 * service, view and view model, the status service and the USB child device checker are each bound
 * to their interface as one shared instance.
 */
using C9CloudHub.Wpf.VirtualCloudHub;
using DrameNix.Common;
using QuabeVia.Components.Settings.CloudHub;

namespace C9CloudHub.Wpf
{
    public class CloudHubModuleWpf : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<VirtualCloudHubService>().As<IVirtualCloudHubService>().SingleInstance();
            builder.RegisterType<QuabeVia.Components.ButtonBoard.CloudHub.VirtualCloudHubView>().As<IVirtualCloudHubView>().SingleInstance();
            builder.RegisterType<QuabeVia.Components.ButtonBoard.CloudHub.VirtualCloudHubViewModel>().As<IVirtualCloudHubViewModel>().SingleInstance();
            builder.RegisterType<C9CloudHub.Wpf.CloudHubStatusService>().As<C9CloudHub.Contracts.Services.ICloudHubStatusService>().SingleInstance();
            builder.RegisterType<Net48UsbChildDeviceChecker>().As<C9CloudHub.Contracts.IUsbChildDeviceChecker>().SingleInstance();
            // These two settings views are registered by their concrete type only, with no
            // interface mapping and no SingleInstance call.
            builder.RegisterType<QuabeVia.Components.Settings.CloudHub.CloudHubSettingsView>();
            builder.RegisterType<QuabeVia.Components.Settings.CloudHub.CloudHubVersionMismatchSettingsView>();
        }
    }
}

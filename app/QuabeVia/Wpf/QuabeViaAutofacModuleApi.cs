/*
 * Registers the WPF-side service implementations with the dependency builder. Each registration
 * maps one concrete type to one interface as a single shared instance, so every consumer of that
 * interface gets the same object.
 */
using DrameNix.Common;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.OS;
using DrameNix.Common.Components.Ringer;
using DrameNix.Common.UserInterfaceControl;
using DrameNix.Contracts.Services;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.ButtonBoard;
using QuabeVia.Components.DialBoard;
using QuabeVia.OS;
using QuabeVia.Wpf.Components.Authentication;
using QuabeVia.Wpf.Services;

namespace QuabeVia.Wpf
{
    public class QuabeViaAutofacModuleApi : IC9ServiceModule
    {
        public void Load(C9DependencyBuilderHost builder)
        {
            builder.RegisterType<BusylightService>().As<IBusyLightService>().SingleInstance();
            builder.RegisterType<AudioPlayerFactory>().As<IAudioPlayerFactory>().SingleInstance();
            builder.RegisterType<RecordingServiceManager>().As<IRecordingServiceManager>().SingleInstance();
            // Only this registration is marked AutoActivate, so the service is created when the
            // container is built rather than on its first resolve. Its constructor therefore runs
            // at startup even if nothing requests ISystemService.
            builder.RegisterType<SystemService>().As<ISystemService>().SingleInstance().AutoActivate();
            builder.RegisterType<SystemIOPermissionService>().As<ISystemIOPermissionService>().SingleInstance();
            builder.RegisterType<SystemIOService>().As<ISystemIOService>().SingleInstance();
            builder.RegisterType<SystemUsbService>().As<ISystemUsbService>().SingleInstance();
            builder.RegisterType<LogonLogoffServiceApi>().As<ILogonLogoffServiceApi>().SingleInstance();
            builder.RegisterType<WpfUserInterfaceControlService>().As<IUserInterfaceControlService>().SingleInstance().SingleInstance();
            builder.RegisterType<Cloud9DeviceInteropService>().As<ICloud9DeviceInteropService>().SingleInstance();
        }
    }
}

/*
 * Registers the application settings services with the dependency builder, each as a single shared
 * instance: the default and override INI settings file services, the settings file manager, the
 * settings cache and the proxy adapter.
 */
namespace DrameNix.Common.Components.ApplicationConfiguration;

public class ApplicationConfigurationModule : IC9ServiceModule
{
    public void Load(C9DependencyBuilderHost builder)
    {
        builder.RegisterType<IniApplicationSettingsFileService>().As<IApplicationSettingsFileService<IDefaultApplicationSettings>>().SingleInstance();
        builder.RegisterType<IniOverrideApplicationSettingsFileService>().As<IVdiAwareApplicationSettingFileService<IOverriddenApplicationSettings>>().SingleInstance();
        builder.RegisterType<ApplicationSettingFileManager>().As<IApplicationSettingFileManager>().SingleInstance();
        // The cache service and proxy adapter are also marked AutoActivate, unlike the three
        // registrations above.
        builder.RegisterType<ApplicationSettingsCacheService>().As<IApplicationSettingsCacheService>().SingleInstance().AutoActivate();
        builder.RegisterType<ProxyAdapter>().As<IProxyAdapter>().SingleInstance().AutoActivate();
    }
}

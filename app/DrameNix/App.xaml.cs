namespace DrameNix;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Wpf.Config;

using QuabeVia;
using QuabeVia.Components.Authentication;
using QuabeVia.Components.ErrorHandling;
using QuabeVia.Wpf;

using C9CallTypes.Pbx;

using Prism.Ioc;
using Prism.Modularity;
using Prism.Unity;

/// <summary>
///     The program's start: registers the services, the views and the modules in the Unity
///     container, then creates the shell through it.
/// </summary>
[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
public partial class App : PrismApplication
{
    private List<Type> _autoActiveTypes;

    protected override void RegisterTypes(IContainerRegistry containerRegistry)
    {
        // The options that the program's callers pass on its command line.
        var applicationParameters = Bootstrapper.ReadApplicationParameters(Environment.GetCommandLineArgs().Skip(1).ToArray());
        var dispatcherProvider = new DispatcherProvider(new WpfDispatcher(this.Dispatcher));
        var appSettingsService = new AppSettingsService();
        var logService = Bootstrapper.CreateLogService(dispatcherProvider, appSettingsService);
        this._autoActiveTypes = Bootstrapper.RegisterServices(containerRegistry, dispatcherProvider, appSettingsService, logService, applicationParameters);

        var autoActiveTypes = this._autoActiveTypes;
        var builder = new C9DependencyBuilderHost(containerRegistry, new C9ServiceLocator(), this.Container, ref autoActiveTypes);
        builder.RegisterModule<QuabeViaAutofacModule>();
        builder.RegisterModule<QuabeViaAutofacModuleWpf>();
        builder.RegisterModule<PbxModule>();
        containerRegistry.RegisterSingleton<IApplicationSizeService, ApplicationSizeService>();
        containerRegistry.RegisterSingleton<ILoginDependencySetupService, LoginDependencySetupService>();
        containerRegistry.RegisterSingleton<IShellVisibilityService, ShellVisibilityService>();
        containerRegistry.RegisterSingleton<IShellViewModel, ShellViewModel>();
        containerRegistry.RegisterDialog<PathDisplayer, PathDisplayerViewModel>();
        // No module registers the program's dialog service, which the layout editor and many views take.
        containerRegistry.RegisterSingleton<DrameNix.Common.Services.IDialogService, DrameNix.Common.Services.DialogService>();
        // The settings are loaded before anything built from here on reads them.
        this.Container.Resolve<IApplicationSettingsCacheService>().Load();
        // The login views are registered for the login type the settings give, before the shell is
        // created; they take the shell's services registered above.
        this.Container.Resolve<ILoginDependencySetupService>().Setup(builder);
    }

    protected override void ConfigureModuleCatalog(IModuleCatalog moduleCatalog)
    {
        moduleCatalog.AddModule<QuabeViaPrismModule>();
    }

    protected override Window CreateShell()
    {
        Bootstrapper.ActivateServices(this.Container, this._autoActiveTypes);
        return this.Container.Resolve<Shell>();
    }
}

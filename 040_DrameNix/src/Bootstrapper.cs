namespace DrameNix;

using System;
using System.Collections.Generic;

using C9Logging.Contracts;

using C9Theme;

using DrameNix.Common;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Models;
using DrameNix.Contracts;

using Prism.Ioc;

/// <summary>
///     Registers the program's services in the container, apart from the views, so that the
///     container can be built without WPF's Application.
/// </summary>
public static class Bootstrapper
{
    /// <summary>
    ///     The log service is created first, on the UI thread's dispatcher: its constructor sets
    ///     LogService.Instance, which many classes read.
    /// </summary>
    public static ILogService CreateLogService(IDispatcherProvider dispatcherProvider, IAppSettingsService appSettingsService)
    {
        return new LogService(dispatcherProvider, appSettingsService, NLog.LogLevel.Debug);
    }

    /// <summary>
    ///     Returns the list into which the modules put the types to build at start.
    /// </summary>
    public static List<Type> RegisterServices(IContainerRegistry containerRegistry, IDispatcherProvider dispatcherProvider, IAppSettingsService appSettingsService, ILogService logService, IApplicationParameters applicationParameters)
    {
        containerRegistry.RegisterInstance<IDispatcherProvider>(dispatcherProvider);
        containerRegistry.RegisterInstance<IAppSettingsService>(appSettingsService);
        containerRegistry.RegisterInstance<ILogService>(logService);
        containerRegistry.RegisterInstance<IApplicationParameters>(applicationParameters);
        containerRegistry.RegisterSingleton<IEnvironmentService, EnvironmentService>();
        // No module registers the assembly service, which the PBX recording service, the updater and
        // the call-type view models ask for.
        containerRegistry.RegisterSingleton<IAssemblyService, AssemblyService>();

        return new List<Type>();
    }

    /// <summary>
    ///     Builds the services that the modules mark to run from launch.
    /// </summary>
    public static void ActivateServices(IContainerProvider containerProvider, List<Type> autoActiveTypes)
    {
        foreach (var type in autoActiveTypes)
        {
            containerProvider.Resolve(type);
        }
    }
}

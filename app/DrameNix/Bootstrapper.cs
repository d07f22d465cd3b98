namespace DrameNix;

using System;
using System.Collections.Generic;
using System.Net;
using System.Security;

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
    ///     Reads the options that the program's callers pass: the relaunch after an update
    ///     (<c>-r &lt;rest server&gt; -s:&lt;sso token&gt;</c>), the Squirrel restart (<c>-s:&lt;sso token&gt;</c>)
    ///     and the automation library (<c>-a</c>, <c>-r &lt;rest server&gt;</c>, <c>-b &lt;bearer server&gt;</c>,
    ///     <c>-u &lt;user&gt; -p &lt;password&gt;</c>). Any other argument is passed over, and what is not given
    ///     keeps its default.
    /// </summary>
    public static ApplicationParameters ReadApplicationParameters(string[] args)
    {
        string userName = null, restServer = null, ssoToken = null, bearerServer = null;
        SecureString password = null;
        var automationMode = false;
        for (var i = 0; i < args.Length; i++)
        {
            var value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "-a": automationMode = true; break;
                case "-r": restServer = value; i++; break;
                case "-b": bearerServer = value; i++; break;
                case "-u": userName = value; i++; break;
                case "-p": password = new NetworkCredential(string.Empty, value).SecurePassword; i++; break;
                default:
                    if (args[i].StartsWith("-s:"))
                        ssoToken = args[i].Substring(3);
                    break;
            }
        }

        return new ApplicationParameters(userName, password, 0, restServer, false, false, false, ssoToken, false, automationMode, null, null, false, null, bearerServer, false, false, false, null, false, null, null, null, null);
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

/*
 * Builds the Unity container once per process, starting WinAppDriver first, and registers
 * configuration, trader instance pool and activity record manager as container singletons.
 */
using C9Automation.ConfigurationManagement;
using C9Automation.Instances;
using C9Automation.Services.ActivityRecordMonitor;
using System;
using Unity;

namespace C9Automation
{
    public class C9AutomationBootLoader
    {
        private static UnityContainer _container;

        public static IUnityContainer Load => new Lazy<IUnityContainer>(() =>
        {
            RegisterBuild();
            return _container;
        }).Value;

        private static void RegisterBuild()
        {
            // Each call to Load builds a new Lazy and comes back here, so this check returns the
            // existing container instead of registering again.
            if (_container != null) return;

            Utils.Utils.StartWinAppDriver();           
            _container = new UnityContainer();
            _container.RegisterType<IAutomationConfiguration, ConfigurationManagement.Configuration>(TypeLifetime.Singleton);
            _container.RegisterType<ITraderInstancePool, TraderInstancePool>(TypeLifetime.Singleton);
            _container.RegisterType<IActivityRecordManager, ActivityRecordManager>(TypeLifetime.Singleton);
        }        

    }
}

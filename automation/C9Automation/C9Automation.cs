/*
 * Exposes the automation entry point as a thin facade that forwards each operation to the trader
 * instance pool, except starting WinAppDriver, which goes to Utils. The static Instance property
 * resolves the pool from the boot loader's container, so the first access also builds that
 * container and launches WinAppDriver. Callers take trader instances from the pool and hand them
 * back, choosing whether each may be reused.
 */
using C9Automation.Instances;
using System;
using System.Diagnostics;
using Unity;
using IAutomationConfiguration = C9Automation.ConfigurationManagement.IAutomationConfiguration;

namespace C9Automation
{
    public class C9Automation : IC9AutomationApi
    {
        private readonly ITraderInstancePool _traderInstancePool;

        public C9Automation(ITraderInstancePool traderInstancePool)
        {
            _traderInstancePool = traderInstancePool;
        }

        private static IUnityContainer Container => C9AutomationBootLoader.Load;

        /// <summary>
        /// Each access builds a new Lazy and reads it at once, so every access creates a new
        /// facade; all of them wrap the pool the container resolves, which is registered as a
        /// singleton.
        /// </summary>
        public static IC9AutomationApi Instance => new Lazy<IC9AutomationApi>(() => new C9Automation(Container.Resolve<ITraderInstancePool>())).Value;

        public ITraderInstancePool GetTraderInstancePool() => _traderInstancePool;
        public IAutomationConfiguration GetConfiguration() => _traderInstancePool.Configuration;
        public ITraderInstance StartTraderInstance()
        {
            return _traderInstancePool.GetLoggedOutTraderInstance();
        }

        public void ReturnTraderInstances(bool canBeReused, params ITraderInstance[] instances)
        {
            _traderInstancePool.ReturnTraderInstances(canBeReused, instances);
        }

        public void ReturnTraderInstance(bool canBeReused, ITraderInstance instance, bool quitSession = true)
        {
            _traderInstancePool.ReturnTraderInstance(canBeReused, instance, quitSession);
        }

        public void TerminatePoolInstances()
        {
            _traderInstancePool.TerminatePoolInstances();
        }

        public void TerminateActiveInstances()
        {
            _traderInstancePool.TerminateActiveInstances();
        }

        public Process StartWinAppDriver()
        {
            return Utils.Utils.StartWinAppDriver();
        }
    }
}

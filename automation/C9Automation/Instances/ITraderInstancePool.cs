// Stands in for C9Automation.Instances.ITraderInstancePool, which the parts name but do not hold: written from its implementers and callers.
using C9Automation.ConfigurationManagement;
using System.Collections.Generic;
namespace C9Automation.Instances
{
    public interface ITraderInstancePool
    {
        List<ITraderInstance> GetActivePool();
        IAutomationConfiguration Configuration { get; }
        ITraderInstance GetLoggedOutTraderInstance();
        void ReturnTraderInstance(bool canBeReused, ITraderInstance instance, bool quitSession = true);
        void ReturnTraderInstances(bool canBeReused, params ITraderInstance[] instances);
        void TerminateActiveInstances();
        void TerminatePoolInstances();
    }
}

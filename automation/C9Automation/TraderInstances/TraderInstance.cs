// Stands in for C9Automation.TraderInstances.TraderInstance, which TraderSession starts and stops but the parts do not hold:
// the SimpleInstanceManager of the program that ConfigurationService finds, started with the arguments it configures.
using C9Automation.Configuration;
using C9UIAutomation;

namespace C9Automation.TraderInstances
{
    public class TraderInstance : SimpleInstanceManager
    {
        public TraderInstance() : base(ConfigurationService.GetDrameNixExePath(), ConfigurationService.GetStartArgs(ConfigurationService.EnvironmentConfig))
        {
        }
    }
}

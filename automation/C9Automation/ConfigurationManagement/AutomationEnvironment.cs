// Stands in for C9Automation.ConfigurationManagement.AutomationEnvironment, which the parts name but do not hold: written from AutomationEnvironmentService.
namespace C9Automation.ConfigurationManagement
{
    public enum AutomationEnvironment
    {
        Dev1,

        Dev2,

        Dev3,

        Dev300,

        Dev4,

        Qa1,

        Qa2,

        Qa3,

        Prod
    }
}

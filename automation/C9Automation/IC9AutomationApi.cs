// Stands in for C9Automation.IC9AutomationApi, which the parts name but do not hold: written from its implementers and callers.
namespace C9Automation
{
    public interface IC9AutomationApi
    {
    }
}

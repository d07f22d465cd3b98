// Stands in for C9Automation.ConfigurationManagement.IUserCollection, which the parts name but do not hold: written from its implementers and callers.
namespace C9Automation.ConfigurationManagement
{
    public interface IUserCollection
    {
    }
}

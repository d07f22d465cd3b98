// Stands in for C9Automation.ConfigurationManagement.ITraderCredentials, which the parts name but do not hold: written from its implementers and callers.
using CredIdentifier = C9Automation.Sessions.CredIdentifiers.CredIdentifier;
namespace C9Automation.ConfigurationManagement
{
    public interface ITraderCredentials
    {
        CredIdentifier InstanceIdentifier { get; set; }
        string Password { get; set; }
        string Username { get; set; }
    }
}

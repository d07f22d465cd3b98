// Stands in for the dynamic group intercom member contract: the members DynamicGroupCallMember implements and its callers read.
namespace C9CallTypes.Intercom.Contracts
{
    public interface IDynamicGroupCallMember
    {
        string UserName { get; }

        string Email { get; }

        DynamicIntercomConnectionStatus ConnectedStatus { get; }
    }
}

// Stands in for the broadcast group code: None, then the eight groups that GroupStore numbers from 1.
namespace C9CallTypes.Group.Contracts
{
    public enum BroadcastGroupCode
    {
        None,
        Group1,
        Group2,
        Group3,
        Group4,
        Group5,
        Group6,
        Group7,
        Group8
    }
}

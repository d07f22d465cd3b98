// Stands in for BroadcastGroupCode, which no part holds: the group broadcast button a group belongs
// to. The callers take the number of a group code as its group number (Group3 is "G3"), and None
// for no group.
namespace DrameNix.Common.DialPadState
{
    public enum BroadcastGroupCode
    {
        None = 0,
        Group1 = 1,
        Group2 = 2,
        Group3 = 3,
        Group4 = 4,
        Group5 = 5,
        Group6 = 6,
        Group7 = 7,
        Group8 = 8
    }
}

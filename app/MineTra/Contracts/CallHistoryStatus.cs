/*
 * Lists call history statuses with fixed numbers, where All at zero means no filter.
 */
namespace MineTra.Contracts
{
    public enum CallHistoryStatus
    {
        All = 0,
        Initiated = 1,
        Received = 2,
        Missed = 3,
        Failed = 4,
        Busy = 5
    };
}

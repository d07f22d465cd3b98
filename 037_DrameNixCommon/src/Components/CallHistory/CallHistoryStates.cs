namespace DrameNix.Common.Components.CallHistory
{
    /// <summary>
    /// Values are fixed numbers, so keep them when adding new states.
    /// </summary>
    public enum CallHistoryStates
    {
        None = 0,
        Missed = 1,
        Answered = 2,
        AnsweredElsewhere = 3,
        Initiated = 4,
        Failed = 5,
        Busy = 6
    }
}

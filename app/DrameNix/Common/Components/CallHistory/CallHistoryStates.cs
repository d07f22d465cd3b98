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
        Busy = 6,

        // Members below are added from the callers: the same values under the names they use.
        Dialing = Initiated,
        Outgoing = Initiated,
        OutgoingCallAnswered = Initiated,
        MissedCall = Missed,
        IncomingCallMissed = Missed,
        FailedCall = Failed,
        Connected = Answered,
        Accepted = Answered,
        IncomingCallAnswered = Answered
    }
}

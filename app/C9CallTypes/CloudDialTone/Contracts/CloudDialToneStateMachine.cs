namespace C9CallTypes.CloudDialTone.Contracts
{
    /// <summary>
    /// Which call arrangement a line appearance is in: a plain call, a supervised or peer
    /// conference leg, boxed on, or unsupervised.
    /// </summary>
    public enum CloudDialToneStateMachine
    {
        Normal,

        Leg1Supervisor,

        Leg2Supervisor,

        Leg1Peer,

        Leg2Peer,

        BoxOn,

        Unsupervised,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        GroupListen,
        PrivateHold,
    }
}

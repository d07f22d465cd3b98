namespace C9CallTypes.Pbx.Contracts.Connection
{
    /// <summary>
    /// Defines the essential invoke modes used to implement
    /// pbx operations.
    /// </summary>
    public enum PbxInvokeMode
    {
        /// <summary>Indicates target a new connection.</summary>
        Connect = 0,

        /// <summary>Indicates release the target connection.</summary>
        Release = 1,

        /// <summary>Indicates transfer handoff.</summary>
        TransferHold = 2,

        /// <summary>Indicates transfer handoff to be part of a conference call.</summary>
        ConferenceHold = 3,

        /// <summary>Indicates hold target connection</summary>
        Hold = 4,

        /// <summary>Indicates an error involving the connection</summary>
        Error = 5,

        // Members below are added from the callers.
        Active,
        AddToHold,
        Autoanswer,
        Conference,
        ConsultationHold,
        ExclusiveHold,
        ForceRelease,
        Held,
        JoinConference,
        Leg,
        Mute,
        Remain,
        Transfer,
        Unknown
    }
}

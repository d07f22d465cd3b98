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
        AddToHold,
        Autoanswer,
        ConsultationHold,
        Held,
        Leg,
        Remain,
        Unknown,

        // The modes below are the ones above under the names their senders and readers use: the
        // SIP service asks for Active, Transfer, Conference and ForceRelease, the connection strategy
        // reads Connect, the call well groups the connected leg (Mute) and the held first leg
        // (ExclusiveHold, JoinConference).
        Active = Connect,
        Mute = Connect,
        Transfer = TransferHold,
        ExclusiveHold = TransferHold,
        Conference = ConferenceHold,
        JoinConference = ConferenceHold,
        ForceRelease = Error,

        // Added from the callers: no part holds these values; their numbers are this build's own.
        // The CloudHub transfer call well releases a one-touch leg without asking first.
        OneTouch = 13
    }
}

namespace DrameNix.Common.Automation
{
    /// <summary>
    /// Explicit values let button states be passed as integers, so existing numbers must stay
    /// fixed.
    /// </summary>
    public enum ButtonState
    {
        Offline = 0,

        Idle = 1,

        Active = 2,

        AllBusy = 3,

        IBusy = 4,

        IRing = 5,

        GRing = 6,

        UHold = 7,

        UConferenceHold = 8,

        UTransferHold = 9,

        IHold = 10,

        AllHold = 11,

        ConferenceHold = 12,

        TransferHold = 13,

        UBusyHootShoutDownIntercom = 14,

        PreRing = 15,

        URing = 16,

        /// <summary>
        /// Numbering differs from CallWellState, so map by name, not by value.
        /// </summary>
        UOnlineUBusy = 17, //the button is online but the user is single call busy 

        PRing = 18 //partial ring: only part of the multicast ring is playing because the user is not at the start of the audio stream when the ring starts
    }
}

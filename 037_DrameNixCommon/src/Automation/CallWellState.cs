/*
 * Call well states numbered 0 to 17. Many names match ButtonState members but carry other numbers,
 * so casting between the two changes meaning: URing here is 2, which casts to ButtonState.Active.
 */
namespace DrameNix.Common.Automation
{
    public enum CallWellState
    {
        Offline = 0,

        Idle = 1,

        URing = 2,

        IHold = 3,

        UHold = 4,

        IRing = 5,

        AllBusy = 6,

        PRing = 7,

        GRing = 8,

        UBusy = 9,

        UBusyHootShoutDownIntercom = 10,

        TransferHold = 11,

        ConferenceHold = 12,

        TransferPlaceHold = 13,

        AllHold = 14,

        UTransferHold = 15,

        UConferenceHold = 16,

        UOnlineUBusy = 17
    }
}

/*
 * Lists every kind of button the board can show, from call lines such as ShoutDown, RingDown and
 * Intercom to control keys such as GotoPage, SilenceAll and ReleaseAll.
 */
namespace C9ButtonBoard.Contracts
{
    /// <summary>
    /// Values are implicit and count from zero in declaration order, so inserting or reordering a
    /// member shifts the number of every member after it.
    /// </summary>
    public enum ButtonType
    {
        None,
        ShoutDown,
        RingDown,
        Intercom,
        Hoot,
        SpeedDial,
        Group,
        Float,
        PbxExtension,
        GotoPage,
        PlaybackCall,
        DialPadLaunch,
        SilenceAllAudioBoardcast,
        IntercomDirectory,
        SilenceAll,
        FocusMode,
        ShoutDownAdjustVolume,
        ShoutDownSilence,
        ShoutDownSilenceAdjustVolumeToggle,
        RingDownPrivacy,
        Conference,
        C2CMute,
        C2CPrivacy,
        IntercomDnd,
        HandsetToggle,
        ReleaseAll,
        CdtExtension,
        CdtSpeedDial,
        CdtBoxOn,
        Index,
        C2CDnd,
    }
}

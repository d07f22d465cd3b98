/*
 * Modes a CloudHub page can show, pairing activity or all-button layouts with call well, volume,
 * history or firmware views.
 */
namespace DrameNix.Common.DialPadState.CloudHub {
    public enum PageMode {
        ActivityAllButtons,
        AllButtonCallWell,
        AllButtonFloat,
        ActivityCallWell,
        ActivityGoTo,
        ActivityAdjustVolume,
        ActivitySilence,
        ActivityRecordingOnDemand,
        Firmware,
        ActivityHistory
    }
}

namespace DrameNix.Common.Pbx.Models
{
    /// <summary>
    /// The U-prefixed states mark a call that is shown in the UI although its setup may be
    /// incomplete.
    /// </summary>
    public enum CallUiStates
    {
        None,
        Online,
        UOnline, // User is online but things may not be connected propertly.
        PreRing, // On Barged Call.
        Ring,
        URing, // User is in a Ring state, whether the call is properly setup or not.
        Hold,
        UHold,
        TransferHold,
        ConferenceHold,
        TransferPlaceHold
    }
}

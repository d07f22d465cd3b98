namespace DrameNix.Common.CallWell
{
    /// <summary>
    /// The tab we are currently on in the dial pad
    /// </summary>
    public enum DialPadTab
    {
        /// <summary>
        /// Tabs of the dial pad; DialPad comes first and so is the default value of an unset field.
        /// </summary>
        DialPad,
        ActiveCalls,
        Recents,
        SpeedDial
    }
}

namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Kind of intercom.
    /// </summary>
    public enum IntercomType
    {
        Standard,
        Dynamic,
        Sip
    }
}

namespace C9CallTypes.Intercom.Contracts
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

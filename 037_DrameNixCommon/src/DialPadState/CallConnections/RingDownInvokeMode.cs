namespace C9CallTypes.RingDown.Contracts
{
    /// <summary>
    /// How a ring-down request is invoked; it fills the TK type argument of IConnectionRequest.
    /// </summary>
    public enum RingDownInvokeMode
    {
        Automatic,
        Connect,
        Release,
        Hold,
        ForceConnect,
        ReleaseCall,
        JustHold,
        Held,
        Active,
        AutoAnswer
    }
}

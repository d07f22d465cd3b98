namespace DrameNix.Common.DialPadState.CallConnections
{
    /// <summary>
    /// Invoke modes of a composite connection.
    /// </summary>
    public enum CompositeInvokeMode
    {
        Automatic,
        Connect,
        Release
    }
}

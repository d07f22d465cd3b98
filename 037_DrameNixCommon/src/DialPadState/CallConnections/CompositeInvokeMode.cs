namespace C9CallTypes.Composite.Contracts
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

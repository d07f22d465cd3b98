namespace DrameNix.Contracts
{
    /// <summary>
    /// Dial pad mode.
    /// </summary>
    public enum DialPadMode
    {
        Closed,
        NewCall,
        DialTone
    }
}

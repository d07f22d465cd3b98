namespace DrameNix.Contracts
{
    /// <summary>
    /// Dial pad mode.
    /// </summary>
    public enum DialPadMode
    {
        Closed,
        NewCall,
        DialTone,

        // Added from the callers: the dial pad of a dynamic group call, in which the new call pad plays no local key tones.
        Dynamic
    }
}

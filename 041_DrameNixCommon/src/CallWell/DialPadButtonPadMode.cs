namespace DrameNix.Common.CallWell
{
    /// <summary>
    /// Selects how the call well dial pad behaves; NewCall is the default value because it is
    /// declared first.
    /// </summary>
    public enum DialPadButtonPadMode
    {
        //Traditional call mode, nothing seleted
        NewCall,
        // Dial tone mode, the cursor will go into a connection, will not be able to select owner
        //Must have a selected extension
        DialTone
    }
}

namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Target state of a button press.
    /// </summary>
    public enum InvokeMode
    {
        /// <summary>
        /// Presses the button either into hold or release depending
        /// </summary>
        Automatic,

        /// <summary>
        /// Presses the button into active
        /// </summary>
        Connect,

        /// <summary>
        /// Presses the button into standby
        /// </summary>
        Release,

        /// <summary>
        /// Presses the button into hold
        /// </summary>
        Hold,
    }
}

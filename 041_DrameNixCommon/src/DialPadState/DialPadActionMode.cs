namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// What the dial pad is currently doing; None falls back to showing ungrouped calls.
    /// </summary>
    public enum DialPadActionMode
    {
        /// <summary>
        /// The dial pad is not doing anything, show the persistent ungrouped calls
        /// </summary>
        None,

        /// <summary>
        /// Dial pad opening
        /// </summary>
        Open,

        /// <summary>
        /// Dial pad is closing
        /// </summary>
        Close
    }
}

namespace DrameNix.Common.FunctionKeys
{
    /// <summary>
    /// Left to right buttons on the preference screen that are displayed
    /// </summary>
    public enum FunctionKeys
    {
        /// <summary>
        /// Positions in left to right order.
        /// </summary>
        Left,
        Middle,
        Right
    }
}

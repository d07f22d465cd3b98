namespace DrameNix.Common.FunctionKeys
{
    /// <summary>
    /// State types for the UI button
    /// </summary>
    public enum FunctionState
    {
        // Default states
        Off,
        /// <summary>
        /// Off and On are steady states; Preselect and Ptt are transitional.
        /// </summary>
        On,
        // Transition states
        Preselect,
        Ptt
    }
}

namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// WE need multi left right actions in multiple languages
    /// that mean the UI is stating a search key differently
    /// and if we are editing the search we need to be able to invole this
    /// </summary>
    public enum LeftRightSearchActions
    {
        /// <summary>
        /// Which side action is active, or None.
        /// </summary>
        None,
        Left,
        Right
    }
}

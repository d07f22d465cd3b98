namespace DrameNix.Common.DialPadState
{
    /// <summary>
    /// Provided for componenta that want to be nested in the left dial pad
    /// the results
    /// </summary>
    public interface ISearchResult
    {
        /// <summary>
        /// Lower or higher values decide result order.
        /// </summary>
        int SortPriority { get; }

        /// <summary>
        /// Heading under which the result is grouped.
        /// </summary>
        string ResultHeader { get; }

        /// <summary>
        /// Is at all navigatable to, i.e. they have a method to handle selecting it
        /// </summary>
        bool IsSelectable { get; }
    }
}

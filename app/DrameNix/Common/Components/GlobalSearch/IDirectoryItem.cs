namespace DrameNix.Common.Components.GlobalSearch
{
    /// <summary>
    /// A search result that can be matched to its directory entry by id.
    /// </summary>
    public interface IDirectoryItem
    {
        /// <summary>
        /// Get the same id that being used in stlx
        /// </summary>
        string StlxId { get; }
    }
}

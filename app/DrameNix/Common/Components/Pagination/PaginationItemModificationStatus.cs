namespace DrameNix.Common.Components.Pagination
{
    /// <summary>
    /// Edit state of an item adapter.
    /// </summary>
    public enum PaginationItemModificationStatus
    {
        Assigned,
        Unassigned,
        Pending,
        // Added from the callers: no part holds these values; their numbers are this build's own.
        Added
    }
}

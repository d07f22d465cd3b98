namespace DrameNix.Common.Components.Pagination
{
    /// <summary>
    /// Edit state of an item adapter.
    /// </summary>
    public enum PaginationItemModificationStatus
    {
        Assigned,
        Unassigned,
        Pending
    }
}

/*
 * Wraps an IPaginationItem for autocomplete. It adds the modification status, selection, a page
 * number and the pages where the line appears.
 */
using System.Collections.Generic;
using DrameNix.Common.Controls.AutoComplete;
using DrameNix.Contracts.Pagination;

namespace DrameNix.Common.Components.Pagination
{
    public interface IPaginationItemAdapter : IAutoCompletable, IMultiAutoCompletable
    {
        PaginationItemModificationStatus Status { get; set; }
        IPaginationItem PaginationItem { get; set; }
        bool IsSelected { get; set; }
        int PageNumber { get; set; }
        List<int> LineAppearancePages { get; set; }
        string GetId();
    }
}

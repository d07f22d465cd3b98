/*
 * Holds what a drag carries: either a list of pagination items or a single page, plus the
 * pagination service. The constructor used fixes DragDropMode and fills only the matching member,
 * so Items is null in page mode and Page is null in item mode.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DrameNix.Contracts.Pagination;

namespace DrameNix.Common.Components.Pagination
{
    public class DragDropData
    {
        public DragDropData(IList<IPaginationItem> items, IPaginationService paginationService)
        {
            PaginationService = paginationService;
            DragDropMode = DragDropMode.Item;
            Items = new ObservableCollection<IPaginationItem>(items);
        }

        public DragDropData(IPage page, IPaginationService paginationService)
        {
            PaginationService = paginationService;
            Page = page;
            DragDropMode = DragDropMode.Page;
        }

        public IPaginationService PaginationService { get; }

        public IPage Page { get; }

        public DragDropMode DragDropMode { get; set; }

        public ObservableCollection<IPaginationItem> Items { get; }
    }
}

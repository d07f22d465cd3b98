/*
 * Declares a page of pagination items. It acts as both a drag source and a drop target, so it
 * takes part in GongSolutions drag and drop. It tracks its number, its position flags and its free
 * space, and offers item operations: add, delete, replace, insert at an index, and swap.
 */
using System.Collections.ObjectModel;
using DrameNix.Common.Components.Pagination;
using C9CloudHub.Contracts.Elements.Pages;
using GongSolutions.Wpf.DragDrop;

namespace DrameNix.Contracts.Pagination
{
    public interface IPage : IDragSource, IDropTarget
    {
        PageDropMode PageDropMode { get; set; }

        int Number { get; set; }

        ObservableCollection<IPaginationItem> Items { get; set; }

        bool IsFirst { get; set; }

        bool IsLast { get; set; }

        /// <summary>
        /// HasSpace, AvailableSpace and IsBlank are get-only and reflect the page's current items.
        /// </summary>
        bool HasSpace { get; }

        /// <summary>
        /// Number of blank slots on the page.
        /// </summary>
        int AvailableSpace { get; }

        bool IsBlank { get; }

        void DeleteItem(IPaginationItem targetItem);

        string Name { get; set; }

        string DisplayName { get; }
        bool IsSelectedForDrag { get; set; }

        void AddItem(IPaginationItem itemToAdd);

        void Replace(IPaginationItem toReplace, IPaginationItem newItem);

        void InsertNewItem(int index, IPaginationItem paginationItem);

        /// <summary>
        /// This produces a static IPageCloudHubCache snapshot of the page.
        /// </summary>
        IPageCloudHubCache GenerateStaticCloudHubCache();

        void Swap(IPaginationItem itemOne, IPaginationItem itemTwo);

        bool IsFavorite { get; }
    }
}

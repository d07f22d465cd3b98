namespace DrameNix.Common.Components.Pagination
{
    using System.ComponentModel;
    using DrameNix.Common.DialPadState;
    using GongSolutions.Wpf.DragDrop;
    using IPaginationItem = DrameNix.Contracts.Pagination.IPaginationItem;

    /// <summary>
    /// Pagination item that can take part in drag and drop
    /// </summary>
    public interface IDragDropPaginationItem : IPaginationItem, INotifyPropertyChanged, ISearchResult, IDragDropItem, IDragSource, IDropTarget
    {
        /// <summary>
        /// Marks the item as part of the current drag selection.
        /// </summary>
        bool IsSelectedForDrag { get; set; }
        /// <summary>
        /// The drop methods this item allows. SelectedDropMethod should be one of them.
        /// </summary>
        DropMethods DropMethods { get; set; }
        SelectedDropMethod SelectedDropMethod { get; set; }
    }
}

namespace DrameNix.Common.Components.Pagination
{
    using GongSolutions.Wpf.DragDrop;

    /// <summary>
    /// Says whether single items or whole pages are being dragged.
    /// </summary>
    public enum DragDropMode
    {
        None,
        Item,
        Page
    }

    /// <summary>
    /// Base handler (No Type)
    /// </summary>
    public interface IDragDropHandler : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Chooses between the item and page code paths, so it must be set before a drag begins.
        /// </summary>
        DragDropMode DragDropMode { get; set; }
        void DragCancelled();
        DragDropResult Drop(IPaginationLayoutEditService paginationLayoutEditService);
        /// <summary>
        /// Clears the handler's drag state so the next drag starts fresh.
        /// </summary>
        void Reset();

        /// <summary>
        /// Whether a page dragging an item would have pages float to favorites or drop the item into many pages
        /// </summary>
        bool CanDragToFlipPage { get; set; }
    }

    /// <summary>
    /// Delegate management for UI and logic
    /// </summary>
    public interface IDragDropHandler<in T> : IDragDropHandler, System.ComponentModel.INotifyPropertyChanged
        where T : IDragDropItem
    {
        /// <summary>
        /// Sources are appended on focus and removed on leaving, so StartDrag only sees items that
        /// are currently tracked.
        /// </summary>
        void AppendDragSource(T item);
        void StartDrag(T item, IDragInfo dragInfo);
        void RemoveDragSource(T item);
        void DragOver(T item, IDropInfo dropInfo);
    }
}

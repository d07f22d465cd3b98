namespace DrameNix.Common.Components.Pagination
{
    using GongSolutions.Wpf.DragDrop;
    using IPage = DrameNix.Contracts.Pagination.IPage;

    /// <summary>
    /// Abstract implementation of a connection page for the floats control
    /// </summary>
    public interface IDragDropPage : IPage, IDragDropItem, IDragSource, IDropTarget
    {
        /// <summary>
        /// If the item is selected for dragging
        /// </summary>
        bool IsSelectedForDrag { get; set; }

        /// <summary>
        /// The possible drop methods
        /// </summary>
        PageDropMode PageDropMode { get; set; }
    }
}

/*
 * Defines the drag-and-drop handler that the layout editor uses. The non-generic part holds the
 * mode and the lifecycle calls: cancel, drop and reset.
 */
using System.ComponentModel;
using GongSolutions.Wpf.DragDrop;

namespace DrameNix.Common.Components.Pagination
{
    public interface IDragDropHandler : INotifyPropertyChanged
    {
        DragDropMode DragDropMode { get; set; }
        void DragCancelled();
        DragDropResult Drop(IPaginationLayoutEditService paginationLayoutEditService);
        void Reset();
        bool CanDragToFlipPage { get; set; }

    }

    /// <summary>
    /// The in modifier makes T contravariant, so a handler for a base type can be used where a
    /// handler for a derived type is expected.
    /// </summary>
    public interface IDragDropHandler<in T> : IDragDropHandler
    {
        void AppendDragSource(T item);
        void StartDrag(T item, IDragInfo dragInfo);
        void RemoveDragSource(T item);
        void DragOver(T item, IDropInfo dropInfo);
    }
}

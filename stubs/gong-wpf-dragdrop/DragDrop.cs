// Stand-in for the drag and drop handler interfaces of gong-wpf-dragdrop (GongSolutions.Wpf.DragDrop):
// only the members that DrameNix's drag sources, drop targets and drop behaviours use.
using System;
using System.Windows;

namespace GongSolutions.Wpf.DragDrop
{
    /// <summary>
    /// What is being dragged, as the drag source fills it in when a drag starts.
    /// </summary>
    public interface IDragInfo
    {
        object Data { get; set; }

        DragDropEffects Effects { get; set; }
    }

    /// <summary>
    /// Where and what is being dropped, handed to the drop target.
    /// </summary>
    public interface IDropInfo
    {
        object Data { get; }

        DragDropEffects Effects { get; set; }

        Point DropPosition { get; }

        UIElement VisualTarget { get; }
    }

    public interface IDragSource
    {
        void StartDrag(IDragInfo dragInfo);

        bool CanStartDrag(IDragInfo dragInfo);

        void Dropped(IDropInfo dropInfo);

        void DragCancelled();

        bool TryCatchOccurredException(Exception exception);
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);

        void Drop(IDropInfo dropInfo);
    }

    /// <summary>
    /// Drop information built from a WPF drag event. The data is the drag source's when one is
    /// given, else the event's data object.
    /// </summary>
    public class DropInfo : IDropInfo
    {
        public DropInfo(object sender, DragEventArgs e, IDragInfo dragInfo)
        {
            VisualTarget = sender as UIElement;
            DropPosition = VisualTarget != null ? e.GetPosition(VisualTarget) : default(Point);
            Data = dragInfo != null ? dragInfo.Data : e.Data;
        }

        public object Data { get; }

        public DragDropEffects Effects { get; set; }

        public Point DropPosition { get; }

        public UIElement VisualTarget { get; }
    }
}

/*
 * Attaches to any framework element and forwards that element's preview drop events to a bindable
 * IDropTarget. The WPF drag arguments are wrapped in a GongSolutions DropInfo, so the target's
 * Drop handler can be shared with that library's drag-and-drop code.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using GongSolutions.Wpf.DragDrop;

namespace QuabeVia.Components.DialBoard
{
    [ExcludeFromCodeCoverage]
    public class DropBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty DropTargetProperty = DependencyProperty.Register(
            "DropTarget", typeof(IDropTarget), typeof(DropBehavior), new PropertyMetadata(null));

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewDrop += AssociatedObjectOnPreviewDrop;
            AssociatedObject.PreviewMouseUp += AssociatedObjectOnPreviewMouseUp;
        }

        private void AssociatedObjectOnPreviewMouseUp(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
        }

        public IDropTarget DropTarget
        {
            get => (IDropTarget)GetValue(DropTargetProperty);
            set => SetValue(DropTargetProperty, value);
        }

        private void AssociatedObjectOnPreviewDrop(object sender, DragEventArgs e)
        {
            // A null DropTarget means the drop is ignored. The behavior itself is passed as the
            // sender, and no drag info is supplied.
            DropTarget?.Drop(new DropInfo(this, e, null));
        }
    }
}

/*
 * Forwards drop events on the attached element to a bound gong-wpf-dragdrop IDropTarget. Each raw
 * DragEventArgs is wrapped in a DropInfo with this behavior as the sender. If DropTarget is
 * unbound, drops are ignored.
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
            nameof(DropTarget), typeof(IDropTarget), typeof(DropBehavior), new PropertyMetadata(null));

        protected override void OnAttached()
        {
            base.OnAttached();
            // PreviewDrop tunnels, so the drop target is called before any Drop handlers on the
            // element or its children.
            this.AssociatedObject.PreviewDrop += this.AssociatedObjectOnPreviewDrop;
            this.AssociatedObject.PreviewMouseUp += this.AssociatedObjectOnPreviewMouseUp;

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
            // The event is not marked handled, so the bubbling Drop still runs after the target
            // has processed it.
            DropTarget?.Drop(new DropInfo(this, e, null));
        }
    }
}

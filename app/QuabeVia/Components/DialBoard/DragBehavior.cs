/*
 * Starts a Move drag-and-drop that carries the element's DataContext once the left button is
 * pressed on the element and the pointer then moves 3 units or more on either axis. The start
 * point is recorded on a left press. It is cleared on any release, on mouse enter, on a non-left
 * press and after each drag, so every drag needs a fresh press.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace QuabeVia.Components.DialBoard
{
    [ExcludeFromCodeCoverage]
    public class DragBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Null means no drag is armed; a value is the press position relative to the element.
        /// </summary>
        private Point? _startPoint;

        private Point? StartPoint
        {
            get => _startPoint;
            set
            {
                _startPoint = value;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            this.AssociatedObject.PreviewMouseDown += this.AssociatedObjectOnPreviewMouseDown;
            this.AssociatedObject.PreviewMouseMove += this.AssociatedObjectOnPreviewMouseMove;
            this.AssociatedObject.PreviewMouseUp += (sender, args) => StartPoint = null;
            // Entering the element clears a press that began elsewhere, so moving in with the
            // button held does not start a drag.
            this.AssociatedObject.MouseEnter += (sender, args) =>
            {
                StartPoint = null;
            };
        }

        private void AssociatedObjectOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (StartPoint != null)
            {
                var pos = e.GetPosition(this.AssociatedObject);

                // From a press at (10,10), moving to (12,13) starts a drag because Y changed by 3;
                // moving to (12,12) does not.
                if (Math.Abs(pos.X - StartPoint.Value.X) >= 3 ||
                    Math.Abs(pos.Y - StartPoint.Value.Y) >= 3)
                {
                    // DoDragDrop does not return until the drag ends, so the start point is
                    // cleared only after the drop completes.
                    DragDrop.DoDragDrop(this.AssociatedObject, this.AssociatedObject.DataContext, DragDropEffects.Move);
                    StartPoint = null;
                }
                
            }
        }

        private void AssociatedObjectOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed && e.ChangedButton == MouseButton.Left)
            {
                StartPoint = e.GetPosition(this.AssociatedObject);
            }
            else
            {
                // A right or middle press disarms any pending drag.
                StartPoint = null;
            }

        }
    }
}

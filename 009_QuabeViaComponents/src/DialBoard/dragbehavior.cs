/*
 * Starts a move drag of an element's DataContext once the left button has been pressed on the
 * element and the pointer has then moved far enough. StartPoint records the press position. It is
 * cleared on mouse up, on mouse enter and after each drag, so every drag needs a fresh press
 * inside the element.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.DialBoard
{
    [ExcludeFromCodeCoverage]
    public class DragBehavior : Behavior<FrameworkElement>
    {
        private Point? _startPoint;

        private Point? StartPoint
        {
            get { return _startPoint;}
            set
            {
                _startPoint = value;
            }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewMouseDown += AssociatedObjectOnPreviewMouseDown;
            AssociatedObject.PreviewMouseMove += AssociatedObjectOnPreviewMouseMove;
            AssociatedObject.PreviewMouseUp += (sender, args) =>
            {
                StartPoint = null;
            };

            AssociatedObject.MouseEnter += (sender, args) =>
            {
                StartPoint = null;
            };
        }
        
        private void AssociatedObjectOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (!StartPoint.HasValue) return;

            var currentPoint = StartPoint.Value;

            var mousePoint = e.GetPosition(AssociatedObject);

            // Movement under 3 units on both axes is treated as part of a click. From a press at
            // (10, 10), a move to (12, 14) starts a drag because Y changed by 4.
            if (Math.Abs(mousePoint.X - currentPoint.X) < 3 && Math.Abs(mousePoint.Y - currentPoint.Y) < 3)
            {
                return;
            }

            // DoDragDrop returns only when the drag ends, so StartPoint is reset after the drop
            // has completed.
            DragDrop.DoDragDrop(AssociatedObject, AssociatedObject.DataContext, DragDropEffects.Move);

            StartPoint = null;
        }


        private void AssociatedObjectOnPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ButtonState == MouseButtonState.Pressed && e.ChangedButton == MouseButton.Left)
            {
                StartPoint = e.GetPosition(AssociatedObject);
            }
            else
            {
                StartPoint = null;
            }
        }
    }
}

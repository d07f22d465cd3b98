/*
 * Clears a bindable IsOpenFlag when the user clicks outside the attached element anywhere inside
 * the enclosing MainView, or presses Escape while the element has focus. On attach, the behaviour
 * walks up the logical parents to find the MainView and hooks its tunnelling mouse-down event. On
 * detach, it removes the handlers again.
 */
using System.Diagnostics.CodeAnalysis;

namespace QuabeVia.Components.DialBoard
{
    using GongSolutions.Wpf.DragDrop.Utilities;
    using MahApps.Metro.Controls;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interactivity;

    [ExcludeFromCodeCoverage]
    public class ClosePopupBehaviour : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Bound flag that shows whether the popup is open; it defaults to false and this behaviour
        /// only ever sets it to false.
        /// </summary>
        public static readonly DependencyProperty IsOpenFlagProperty =
            DependencyProperty.Register("IsOpenFlag"
                , typeof(bool)
                , typeof(ClosePopupBehaviour)
                , new PropertyMetadata(false)
                );

        private MainView _parent;


        public bool IsOpenFlag
        {
            get => (bool)GetValue(IsOpenFlagProperty);
            set => SetValue(IsOpenFlagProperty, value);
        }


        protected override void OnAttached()
        {
            base.OnAttached();

            var parent = AssociatedObject.Parent;
            // Follows logical Parent links, not the visual tree, until it reaches a MainView.
            while (!(parent is MainView))
            {
                //Walk up the parents
                parent = ((FrameworkElement)parent).Parent;
            }

            System.Windows.DependencyObject parentObject = AssociatedObject.GetVisualAncestor<MetroWindow>();


            AssociatedObject.PreviewKeyDown += AssociatedObjectOnKeyDown;

            if (parent is MainView mainView)
            {
                _parent = mainView;
                // Hooked as a preview event on the MainView, so every click in the window is seen
                // before the controls under the pointer.
                _parent.PreviewMouseDown += MouseDown;
            }
        }

        /// <summary>
        /// Does nothing while the flag is false. A click strictly inside the element's bounds is
        /// let through. Any other click closes the flag and is marked handled, so the control under
        /// the pointer does not get that click. For an element 200 wide, a click at X=250 closes
        /// it, and so does one at exactly X=0.
        /// </summary>
        private void MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsOpenFlag)
            {
                e.Handled = false;
                return;
            }

            Point relativePoint = e.GetPosition(AssociatedObject);
            if (relativePoint.X > 0 && relativePoint.Y > 0 && relativePoint.X < AssociatedObject.ActualWidth &&
                relativePoint.Y < AssociatedObject.ActualHeight)
            {
                e.Handled = false;
                return;
            }

            IsOpenFlag = false;
            e.Handled = true;
        }

        private void LostFocus(object sender, RoutedEventArgs e)
        {
            IsOpenFlag = false;
            e.Handled = true;
        }


        /// <summary>
        /// Only Escape closes; other keys pass through untouched.
        /// </summary>
        private void AssociatedObjectOnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                IsOpenFlag = false;
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.LostFocus -= LostFocus;
            AssociatedObject.PreviewKeyDown -= AssociatedObjectOnKeyDown;
            _parent.PreviewMouseDown -= MouseDown;
            base.OnDetaching();
        }
    }
}

/*
 * Clears a bound IsOpenFlag to close a popup-like element. This happens when the user presses
 * Escape inside the element, or clicks anywhere in the enclosing MainView outside its bounds.
 * OnAttached walks up the parent chain to the MainView and listens to its tunneling
 * PreviewMouseDown. That way every click in that view is seen before the clicked element receives
 * it.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using GongSolutions.Wpf.DragDrop.Utilities;
using MahApps.Metro.Controls;

namespace QuabeVia.Components.DialBoard
{
    /// <summary>
    /// Close popup e.g. menu, listbox etc.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class ClosePopupBehaviour : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Bound open state. The code here only ever sets it to false; opening is left to whatever
        /// the flag is bound to.
        /// </summary>
        public static readonly DependencyProperty IsOpenFlagProperty = DependencyProperty.Register("IsOpenFlag", typeof (bool), typeof (ClosePopupBehaviour), new PropertyMetadata(default(bool)));

        public bool IsOpenFlag
        {
            get => (bool) GetValue(IsOpenFlagProperty);
            set => SetValue(IsOpenFlagProperty, value);
        }

        private MainView _parent;

        protected override void OnAttached()
        {
            base.OnAttached();
            
            var parent = AssociatedObject.Parent;
            // Follows logical Parent links, not the visual tree, until a MainView is reached.
            while (parent is not MainView)
            {
                parent = ((FrameworkElement)parent).Parent;
            }

            var window = AssociatedObject.GetVisualAncestor<MetroWindow>();

            AssociatedObject.PreviewKeyDown += AssociatedObjectOnKeyDown;

            if(parent is MainView mainView)
            {
                _parent = mainView;
                _parent.PreviewMouseDown += MouseDown;
            }
        }

        private void MouseDown(object sender, MouseButtonEventArgs e)
        {
            //if the bound flag is closed, don't do anything
            if (!IsOpenFlag)
            {
                e.Handled = false;
                return;
            }
            
            //get the position of the click to see if its within the bounds of the associated object
            var pos = e.GetPosition(AssociatedObject);
            // Bounds test in the element's own coordinates, using strict comparisons. For a 200 by
            // 100 element, a click at (50, 40) leaves it open, while (250, 40) or an edge point
            // with X = 0 closes it.
            if (pos.X > 0 && pos.Y > 0 && pos.X < AssociatedObject.ActualWidth && pos.Y < AssociatedObject.ActualHeight)
            {
                e.Handled = false;
                return;
            }
            
            //close the popup if it not handled
            IsOpenFlag = false;
            // Marking the preview event handled stops the closing click from also reaching the
            // control under the pointer.
            e.Handled = true;
        }


        private void LostFocus(object sender, RoutedEventArgs e)
        {
            IsOpenFlag = false;
            e.Handled = true;
        }

        private void AssociatedObjectOnKeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
                IsOpenFlag = false;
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

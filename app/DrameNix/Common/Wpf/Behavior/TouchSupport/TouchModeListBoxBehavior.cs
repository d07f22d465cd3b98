/*
 * While an ItemsControl is loaded in touch mode, hooks the Win32 messages of its hosting window
 * and passes each one to TouchSupportScrollViewer.ProcessTouchMessage with the control's scroll
 * viewer and vertical scroll bar. The hook is added on Loaded and removed on Unloaded or when the
 * behavior detaches. _hookAdded keeps both steps from running twice.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using System.Windows.Interop;
using DrameNix.Common.Wpf.TouchSupport;
using C9Theme;

namespace DrameNix.Common.Wpf.Behavior.TouchSupport
{
    public sealed class TouchModeListBoxBehavior : System.Windows.Interactivity.Behavior<ItemsControl>
    {
        private HwndSource _hwndSource;
        private ScrollViewer _scrollViewer;
        private ScrollBar _verticalScrollBar;
        private bool _hookAdded;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Loaded += OnLoaded;
            AssociatedObject.Unloaded += OnUnloaded;
        }

        protected override void OnDetaching()
        {
            RemoveHook();

            AssociatedObject.Loaded -= OnLoaded;
            AssociatedObject.Unloaded -= OnUnloaded;

            base.OnDetaching();
        }
        
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Touch mode is checked only at load. A control loaded while touch mode is off gets no
            // hook until it is loaded again.
            if (!ScalingProvider.Instance.TouchModeEnabled)
            {
                return;
            }

            AddHook();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            RemoveHook();
        }

        private void AddHook()
        {
            if (_hookAdded)
            {
                return;
            }

            // The source is the window that hosts the control, so the hook receives messages for
            // that whole window.
            if (!(PresentationSource.FromVisual(AssociatedObject) is HwndSource hwndSrc))
            {
                return;
            }

            AssociatedObject.ApplyTemplate();
            // Tries the template parts named PART_ScrollViewer and DG_ScrollViewer in that order,
            // then the first ScrollViewer anywhere below the control. If none is found, no hook is
            // added.
            _scrollViewer =
                AssociatedObject.Template?.FindName("PART_ScrollViewer", AssociatedObject) as ScrollViewer ??
                AssociatedObject.Template?.FindName("DG_ScrollViewer", AssociatedObject) as ScrollViewer ??
                FindVisualChild<ScrollViewer>(AssociatedObject);
            if (_scrollViewer == null)
            {
                return;
            }

            _scrollViewer.ApplyTemplate();
            // Stays null when the scroll viewer's template has no part with this name, and is
            // passed on as null.
            _verticalScrollBar = _scrollViewer.Template?.FindName("PART_VerticalScrollBar", _scrollViewer) as ScrollBar;

            _hwndSource = hwndSrc;
            _hwndSource.AddHook(WndProc);
            _hookAdded = true;
        }

        private void RemoveHook()
        {
            if (!_hookAdded)
            {
                return;
            }

            _hwndSource?.RemoveHook(WndProc);
            if (_scrollViewer != null)
            {
                TouchSupportScrollViewer.RemoveScrollViewer(_scrollViewer);
            }
            _hwndSource = null;
            _scrollViewer = null;
            _verticalScrollBar = null;
            _hookAdded = false;
        }

        /// <summary>
        /// Once the scroll viewer is cleared, returns zero without touching handled, so the window
        /// processes the message normally.
        /// </summary>
        private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            if (_scrollViewer == null)
            {
                return System.IntPtr.Zero;
            }

            return TouchSupportScrollViewer.ProcessTouchMessage(msg, wParam, ref handled,
                _scrollViewer, _verticalScrollBar);
        }

        /// <summary>
        /// Depth-first search that tests each child before its descendants. For example, if the
        /// first child is a Border holding a ScrollViewer and the second child is itself a
        /// ScrollViewer, the one inside the Border is returned. Returns null when none is found.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            var count = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T t)
                {
                    return t;
                }

                var found = FindVisualChild<T>(child);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}

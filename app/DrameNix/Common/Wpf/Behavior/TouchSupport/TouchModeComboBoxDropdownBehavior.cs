/*
 * Hooks the Win32 messages of a ComboBox's drop-down window while it is open in touch mode, and
 * passes each one to TouchSupportComboBox.ProcessTouchMessage along with the drop-down's scroll
 * viewer and vertical scroll bar. Opening and closing the drop-down queue AddHook and RemoveHook
 * on the dispatcher at Loaded priority, while detaching removes the hook at once. AddHook fills
 * the fields together and RemoveHook clears them together, and _hookAdded keeps either from
 * running twice.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using DrameNix.Common.Wpf.TouchSupport;
using C9Theme;

namespace DrameNix.Common.Wpf.Behavior.TouchSupport
{
    public sealed class TouchModeComboBoxDropdownBehavior : System.Windows.Interactivity.Behavior<ComboBox>
    {
        private HwndSource _hwndSource;
        private ScrollViewer _scrollViewer;
        private System.Windows.Controls.Primitives.ScrollBar _verticalScrollBar;
        private bool _hookAdded;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.DropDownOpened += OnDropDownOpened;
            AssociatedObject.DropDownClosed += OnDropDownClosed;
        }

        protected override void OnDetaching()
        {
            RemoveHook();

            AssociatedObject.DropDownOpened -= OnDropDownOpened;
            AssociatedObject.DropDownClosed -= OnDropDownClosed;

            base.OnDetaching();
        }

        private void OnDropDownOpened(object sender, EventArgs e)
        {
            // Touch mode is read only when the drop-down opens. With it off, no hook is added, and
            // the RemoveHook queued on close returns early.
            if (!ScalingProvider.Instance.TouchModeEnabled)
            {
                return;
            }

            // The popup content may not be in a window yet when DropDownOpened fires. Deferring to
            // Loaded priority gives it time to get one, since AddHook stops if there is no
            // HwndSource.
            AssociatedObject.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(AddHook));
        }

        private void OnDropDownClosed(object sender, EventArgs e)
        {
            AssociatedObject.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(RemoveHook));
        }

        private void AddHook()
        {
            if (_hookAdded)
            {
                return;
            }

            AssociatedObject.ApplyTemplate();
            var popup = AssociatedObject.Template?.FindName("PART_Popup", AssociatedObject) as System.Windows.Controls.Primitives.Popup;
            if (popup?.Child == null)
            {
                return;
            }

            var hwndSrc = PresentationSource.FromVisual(popup.Child) as HwndSource;
            if (hwndSrc == null)
            {
                return;
            }

            // Prefers the template's DropDownScrollViewer and falls back to the first ScrollViewer
            // found under the popup content. If neither is found, no hook is added.
            _scrollViewer = AssociatedObject.Template?.FindName("DropDownScrollViewer", AssociatedObject) as ScrollViewer
                         ?? FindVisualChild<ScrollViewer>(popup.Child);
            if (_scrollViewer == null)
            {
                return;
            }

            _scrollViewer.PanningMode = PanningMode.None;
            _hwndSource = hwndSrc;
            _scrollViewer.ApplyTemplate();
            _verticalScrollBar = _scrollViewer.Template?.FindName("PART_VerticalScrollBar", _scrollViewer)
                             as System.Windows.Controls.Primitives.ScrollBar;

            _hwndSource.AddHook(WndProc);
            _hookAdded = true;
        }

        private void RemoveHook()
        {
            if (!_hookAdded)
            {
                return;
            }

            // A new delegate built from the same method compares equal to the one that was added,
            // so this call removes that hook.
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

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (_scrollViewer == null)
            {
                return IntPtr.Zero;
            }

            return TouchSupportComboBox.ProcessTouchMessage(msg, wParam, ref handled, _scrollViewer, _verticalScrollBar);
        }

        /// <summary>
        /// Depth-first search that tests each child before its descendants and returns the first
        /// match, or null when the subtree has none.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent)
            where T : DependencyObject
        {
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T t)
                {
                    return t;
                }

                var nested = FindVisualChild<T>(child);
                if (nested != null)
                {
                    return nested;
                }
            }

            return null;
        }
    }
}

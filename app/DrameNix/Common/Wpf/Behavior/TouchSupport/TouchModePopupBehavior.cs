/*
 * Hooks the Win32 messages of a Popup's own window while it is open in touch mode. Each message
 * goes to TouchSupportPopup.ProcessTouchMessage together with the popup and the first ScrollViewer
 * in its content. Opened and Closed queue AddHook and RemoveHook on the dispatcher at Loaded
 * priority, while detaching removes the hook at once. Removing the hook also calls
 * TouchSupportPopup.RemovePopup for this popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using DrameNix.Common.Wpf.TouchSupport;
using C9Theme;

namespace DrameNix.Common.Wpf.Behavior.TouchSupport
{
    public sealed class TouchModePopupBehavior : System.Windows.Interactivity.Behavior<Popup>
    {
        private HwndSource _hwndSource;
        private ScrollViewer _scrollViewer;
        private bool _hookAdded;
        
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.Opened += OnPopupOpened;
            AssociatedObject.Closed += OnPopupClosed;
        }

        protected override void OnDetaching()
        {
            RemoveHook();
            
            AssociatedObject.Opened -= OnPopupOpened;
            AssociatedObject.Closed -= OnPopupClosed;

            base.OnDetaching();
        }

        private void OnPopupOpened(object sender, EventArgs e)
        {
            if (!ScalingProvider.Instance.TouchModeEnabled)
            {
                return;
            }

            // Deferred so the popup's child can be placed in its window before AddHook asks for
            // its HwndSource. Without one, AddHook returns and no hook is added.
            AssociatedObject.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(AddHook));
        }
        
        private void OnPopupClosed(object sender, EventArgs e)
        {
            // Queued at the same priority as AddHook, so an open followed quickly by a close still
            // runs the two steps in that order.
            AssociatedObject.Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(RemoveHook));
        }
        
        private void AddHook()
        {
            if (_hookAdded)
            {
                return;
            }

            if (AssociatedObject.Child == null)
            {
                return;
            }

            if (!(PresentationSource.FromVisual(AssociatedObject.Child) is HwndSource hwndSrc))
            {
                return;
            }

            _hwndSource = hwndSrc;
            // May be null when the content holds no ScrollViewer. The hook is still added, and
            // WndProc passes the null on.
            _scrollViewer = FindScrollViewer(AssociatedObject.Child);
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
            _scrollViewer = null;
            _hwndSource = null;
            // Runs only when a hook was added, after the hook and the fields are cleared.
            TouchSupportPopup.RemovePopup(AssociatedObject);
            _hookAdded = false;
        }

        private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            return TouchSupportPopup.ProcessTouchMessage(msg, wParam, ref handled,
                AssociatedObject, _scrollViewer);
        }

        /// <summary>
        /// Depth-first search that returns the first ScrollViewer, testing each child before its
        /// descendants, or null if there is none.
        /// </summary>
        private static ScrollViewer FindScrollViewer(DependencyObject parent)
        {
            var childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is ScrollViewer sv)
                {
                    return sv;
                }

                var found = FindScrollViewer(child);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}

/*
 * Hooks the Win32 messages of the window hosting a ScrollViewer while it is visible in touch mode.
 * Each message goes to TouchSupportScrollViewer.ProcessTouchMessage with the viewer and its
 * vertical scroll bar. Becoming visible adds the hook, and becoming hidden or detaching removes
 * it, with _hookAdded guarding both.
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
    public sealed class TouchModeScrollViewerBehavior : System.Windows.Interactivity.Behavior<ScrollViewer>
    {
        private HwndSource _hwndSource;
        private ScrollBar _verticalScrollBar;
        private bool _hookAdded;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.IsVisibleChanged += OnIsVisibleChanged;
        }

        protected override void OnDetaching()
        {
            RemoveHook();

            AssociatedObject.IsVisibleChanged -= OnIsVisibleChanged;

            base.OnDetaching();
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding always removes the hook, whether or not touch mode is on, while showing adds
            // one only in touch mode.
            if (!(bool)e.NewValue)
            {
                RemoveHook();
                return;
            }

            if (!ScalingProvider.Instance.TouchModeEnabled)
            {
                return;
            }

            AddHook();
        }

        private void AddHook()
        {
            if (_hookAdded)
            {
                return;
            }

            if (!(PresentationSource.FromVisual(AssociatedObject) is HwndSource hwndSrc))
            {
                return;
            }

            _hwndSource = hwndSrc;
            AssociatedObject.ApplyTemplate();
            // Null when the template has no part with this name, and passed to ProcessTouchMessage
            // as null.
            _verticalScrollBar = AssociatedObject.Template?.FindName("PART_VerticalScrollBar", AssociatedObject) as ScrollBar;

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
            _verticalScrollBar = null;
            _hwndSource = null;
            // Called after the hook is gone, so no further message reaches this scroll viewer
            // through the behavior.
            TouchSupportScrollViewer.RemoveScrollViewer(AssociatedObject);
            _hookAdded = false;
        }

        private nint WndProc(nint hwnd, int msg, nint wParam, nint lParam, ref bool handled)
        {
            return TouchSupportScrollViewer.ProcessTouchMessage(msg, wParam, ref handled, AssociatedObject, _verticalScrollBar);
        }
    }
}

/*
 * Extension helpers for touch handling on WPF elements. They convert screen coordinates to element
 * coordinates and hit test them, get the window handle, detect editable text boxes, and walk the
 * visual tree for interactive children or an enclosing ItemsControl. The private
 * TryPointFromScreen guards every coordinate conversion.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;

namespace DrameNix.Common.Wpf.TouchSupport
{
    public static class FrameworkElementExtensions
    {
        /// <summary>
        /// Checks whether the provided point (in screen coordinates) is inside the element
        /// </summary>
        public static bool IsPointInsideElement(this FrameworkElement element, int pointerX, int pointerY)
        {
            if (!element.TryPointFromScreen(pointerX, pointerY, out var point))
            {
                return false;
            }

            // InputHitTest returns null when nothing hit-test visible lies under the point.
            var isPointInsideElement = element.InputHitTest(point);

            return isPointInsideElement != null;
        }

        public static nint GetHwnd(this FrameworkElement element)
        {
            // Returns zero when the element is not hosted in a window, for example before it is
            // loaded.
            return (PresentationSource.FromVisual(element) as HwndSource)?.Handle ?? System.IntPtr.Zero;
        }

        /// <summary>
        /// Returns whether this <see cref="FrameworkElement"/> represents
        /// a text box that is active for user input
        /// </summary>
        public static bool IsEditableTextBox(this FrameworkElement sender, [NotNullWhen(true)] out TextBox textBox)
        {
            // The box must be enabled, not read-only and input method enabled; otherwise textBox
            // is null and the result is false.
            if (sender is TextBox box && sender.IsEnabled && !box.IsReadOnly && sender.IsInputMethodEnabled)
            {
                textBox = box;
                return true;
            }
            else
            {
                textBox = default;
                return false;
            }
        }

        public static bool IsPointOverInteractiveChild(this FrameworkElement element, int pointerX, int pointerY)
        {
            if (!element.TryPointFromScreen(pointerX, pointerY, out var point))
                return false;

            if (element.InputHitTest(point) is not DependencyObject hit)
                return false;

            // Walks from the hit element up toward element but stops before reaching it, so
            // element itself is never checked.
            for (var cur = hit; cur != null && cur != element; cur = VisualTreeHelper.GetParent(cur))
            {
                // Scrubber Shenanigans
                if (cur is Slider slider)
                {
                    // A disabled slider does not count, and the walk continues to its ancestors.
                    if (slider.IsEnabled) return true;
                    continue;
                }

                // A scroll viewer counts only when its content exceeds its viewport in at least
                // one direction.
                if (cur is ScrollViewer sv &&
                    (sv.ScrollableWidth > 0 || sv.ScrollableHeight > 0))
                    return true;
            }

            return false;
        }

        public static ItemsControl FindItemsControlParent(this FrameworkElement element)
        {
            // Starts from the parent, so element itself is never returned; the result is the
            // nearest ItemsControl ancestor, or null if there is none.
            for (DependencyObject parent = VisualTreeHelper.GetParent(element);
                parent != null;
                parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is ItemsControl itemsControl)
                {
                    return itemsControl;
                }
            }

            return null;
        }


        private static bool TryPointFromScreen(this FrameworkElement element, int pointerX, int pointerY, out Point point)
        {
            // PointFromScreen throws when the element has no presentation source, so a
            // disconnected element returns false with a default point.
            if (PresentationSource.FromVisual(element) == null)
            {
                point = default;
                return false;
            }

            point = element.PointFromScreen(new Point(pointerX, pointerY));

            return true;
        }
    }
}

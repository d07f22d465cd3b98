/*
 * Keeps an open popup tied to its window as the window moves, resizes or changes state. It closes
 * the popup at once when it would fall outside the window or outside the screen's working area.
 * The hooks are added after the popup loads, once its parent's window can be found. Each event
 * runs the same boundary check, which otherwise re-applies the popup's offset so the popup follows
 * its placement target.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Interactivity;

namespace DrameNix.Common.Behavior
{
    public class MaintainPopupPositionBehavior : Behavior<Popup>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            // Queued on the dispatcher so the parent and its window can be looked up after loading
            // finishes; without a parent FrameworkElement or a window, nothing is hooked.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                FrameworkElement placementTarget = AssociatedObject?.Parent as FrameworkElement;
                if (placementTarget == null) return;

                var window = Window.GetWindow(placementTarget);
                if (window == null) return;

                window.StateChanged += (object o, EventArgs args) => CheckPopupBoundaries(window);
                window.LocationChanged += (object o, EventArgs args) => CheckPopupBoundaries(window);
                window.SizeChanged += (object o, SizeChangedEventArgs args) => CheckPopupBoundaries(window);
                AssociatedObject.Opened += (object o, EventArgs args) => CheckPopupBoundaries(window);
            }));
        }

        /// <summary>
        /// Returns false when it closes the popup, and true otherwise, including when the popup is
        /// already closed.
        /// </summary>
        private bool CheckPopupBoundaries(Window window)
        {
            if (AssociatedObject.IsOpen)
            {
                var source = PresentationSource.FromVisual(window);
                Matrix toDevice = source?.CompositionTarget?.TransformToDevice ?? Matrix.Identity;
                // Window position and size are in device-independent units, so they are scaled to
                // pixels to match PointToScreen. Example at 150% scaling (M11 = M22 = 1.5): Left
                // 100, Top 100, 800 by 600 becomes a rectangle at (150, 150) of 1200 by 900, and a
                // popup Width of 200 becomes 300 pixels.
                Rect windowBounds = Rect.Transform(new Rect(new Point(window.Left, window.Top), new Size(window.ActualWidth, window.ActualHeight)), toDevice);
                // The popup rectangle uses its offsets from PlacementTarget (or its parent when no
                // target is set) and its set Width and Height. Both must be real numbers, not NaN,
                // for the checks to work.
                UIElement target = AssociatedObject.PlacementTarget ?? AssociatedObject.Parent as UIElement;
                Rect popupBounds = new Rect(target.PointToScreen(new Point(AssociatedObject.HorizontalOffset, AssociatedObject.VerticalOffset)), new Size(AssociatedObject.Width * toDevice.M11, AssociatedObject.Height * toDevice.M22));

                if (!windowBounds.Contains(popupBounds))
                {
                    InstantClosePopup(AssociatedObject);
                    return false;
                }

                var popupDrawingRectangle = new System.Drawing.Rectangle(new System.Drawing.Point(Convert.ToInt32(popupBounds.TopLeft.X), Convert.ToInt32(popupBounds.TopLeft.Y)), new System.Drawing.Size(Convert.ToInt32(popupBounds.Width), Convert.ToInt32(popupBounds.Height)));
                // GetWorkingArea returns the working area, excluding the taskbar, of the screen
                // that holds most of the rectangle, so a popup spanning two screens is judged
                // against one of them.
                var screenArea = System.Windows.Forms.Screen.GetWorkingArea(popupDrawingRectangle);
                if (!screenArea.Contains(popupDrawingRectangle))
                {
                    InstantClosePopup(AssociatedObject);
                    return false;
                }

                PositionPopup(AssociatedObject);
                return true;
            }

            return true;
        }

        /// <summary>
        /// Moving HorizontalOffset away and back forces the popup to recompute its placement;
        /// setting the same value alone would raise no property change and leave it where it was.
        /// </summary>
        private void PositionPopup(Popup popup)
        {
            if (popup.IsOpen == true) // Maintains menu position
            {
                double hOffset = popup.HorizontalOffset;
                popup.HorizontalOffset = hOffset + 1;
                popup.HorizontalOffset = hOffset;
            }
        }

        /// <summary>
        /// The animation is switched off only for this close, so the popup vanishes at once, then
        /// restored so later openings still animate.
        /// </summary>
        private void InstantClosePopup(Popup popup)
        {
            var anim = popup.PopupAnimation;
            popup.PopupAnimation = PopupAnimation.None;
            popup.IsOpen = false;
            popup.PopupAnimation = anim;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
        }
    }
}

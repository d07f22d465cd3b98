/*
 * Turns mouse down, up and leave on a FrameworkElement into a touch-mode press cycle. A press sets
 * a pressed flag and highlights the element, a release after a press calls the abstract OnTap, and
 * leaving the element clears both. Every event is first checked with IsInteractionAllowed, which
 * by default requires touch mode. Subclasses can tighten that check or override each step, and
 * they can use ApplyHighlight and ClearHighlight to keep the highlight shown past the release.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using C9Theme;

namespace DrameNix.Common.Wpf.Behavior.TouchSupport
{
    public abstract class TouchModePressableBehavior : System.Windows.Interactivity.Behavior<FrameworkElement>
    {
        /// <summary>
        /// Looked up once from the application resources when the type is first used, so later
        /// changes to that resource do not reach this brush. FindResource throws if the key is
        /// missing.
        /// </summary>
        private static readonly Brush HighlightBrush =
            (Brush)Application.Current.FindResource(MetroPalette.HoverBackgroundBrush);

        /// <summary>
        /// True from a press until the next release or leave. Only a release while it is set
        /// produces a tap.
        /// </summary>
        private bool _isPressed;

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.MouseDown += HandleMouseDown;
            AssociatedObject.MouseUp += HandleMouseUp;
            AssociatedObject.MouseLeave += HandleMouseLeave;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.MouseUp -= HandleMouseUp;
            AssociatedObject.MouseDown -= HandleMouseDown;
            AssociatedObject.MouseLeave -= HandleMouseLeave;
            // Removes any highlight still shown, so detaching does not leave the element painted.
            ClearHighlight();
            _isPressed = false;

            base.OnDetaching();
        }

        private void HandleMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (!IsInteractionAllowed())
            {
                return;
            }

            OnPointerPressed(e);
        }

        private void HandleMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!IsInteractionAllowed())
            {
                return;
            }

            OnPointerReleased(e);
        }

        private void HandleMouseLeave(object sender, MouseEventArgs e)
        {
            if (!IsInteractionAllowed())
            {
                return;
            }

            OnPointerLeft();
        }

        protected virtual void OnPointerPressed(MouseButtonEventArgs e)
        {
            _isPressed = true;
            ApplyHighlight();
        }

        protected virtual void OnPointerReleased(MouseButtonEventArgs e)
        {
            // The release is marked handled even when no press preceded it.
            e.Handled = true;
            if (!_isPressed)
            {
                return;
            }

            _isPressed = false;
            // The highlight is not cleared here; OnTap decides. A context menu, for example, keeps
            // the highlight until it closes.
            OnTap();
        }

        protected virtual void OnPointerLeft()
        {
            _isPressed = false;
            ClearHighlight();
        }

        protected virtual bool IsInteractionAllowed()
        {
            return C9Theme.ScalingProvider.Instance.TouchModeEnabled;
        }

        protected abstract void OnTap();

        protected void ApplyHighlight()
        {
            // Only Panel, Control and Border get the highlight, and any other element type is left
            // unchanged. A Border also gets its border brush set.
            switch (AssociatedObject)
            {
                case Panel panel: panel.Background = HighlightBrush;
                    break;
                case Control control: control.Background = HighlightBrush;
                    break;
                case Border border:
                    border.Background = HighlightBrush;
                    border.BorderBrush = HighlightBrush;
                    break;
            }
        }

        protected void ClearHighlight()
        {
            switch (AssociatedObject)
            {
                // ClearValue drops the local value, so the style or default background shows again
                // instead of a fixed brush.
                case Panel panel: panel.ClearValue(Panel.BackgroundProperty);
                    break;
                case Control control: control.ClearValue(Control.BackgroundProperty);
                    break;
                case Border border:
                    border.ClearValue(Border.BackgroundProperty);
                    border.ClearValue(Border.BorderBrushProperty);
                    break;
            }
        }
    }
}

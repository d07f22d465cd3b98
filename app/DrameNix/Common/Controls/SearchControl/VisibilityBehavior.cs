/*
 * Clears the attached SearchControl whenever it becomes hidden, so the popup closes and the text
 * empties; becoming visible again does nothing.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace DrameNix.Common.Controls.SearchControl
{
    public class VisibilityBehavior : Behavior<DrameNix.Common.Controls.SearchControl.SearchControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.IsVisibleChanged += AssociatedTextBoxVisible;
        }

        private void AssociatedTextBoxVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!AssociatedObject.IsVisible)
            {
                // Clear also schedules one throttled filter with empty text through SearchSection.
                AssociatedObject.Clear();
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.IsVisibleChanged -= AssociatedTextBoxVisible;
        }
    }
}

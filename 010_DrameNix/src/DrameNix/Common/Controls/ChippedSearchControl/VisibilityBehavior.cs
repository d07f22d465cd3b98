/*
 * Clears the attached ChippedSearchControl each time it stops being visible, using an
 * IsVisibleChanged handler added on attach and removed on detach.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace DrameNix.Common.Controls.ChippedSearchControl
{
    public class VisibilityBehavior : Behavior<ChippedSearchControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.IsVisibleChanged += AssociatedTextBoxVisible;
        }

        private void AssociatedTextBoxVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The event fires on both transitions; only hiding triggers Clear, and becoming
            // visible does nothing.
            if (!AssociatedObject.IsVisible)
            {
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

/*
 * Calls Clear on a ChippedSearchControl each time it stops being visible.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using MahApps.Metro.Controls;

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
            // IsVisibleChanged fires in both directions, so the check limits clearing to the hide
            // transition.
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

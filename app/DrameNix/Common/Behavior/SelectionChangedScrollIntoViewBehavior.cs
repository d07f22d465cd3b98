/*
 * Keeps a list box's selected item on screen by scrolling to it whenever the selection changes.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;


namespace DrameNix.Common.Behavior
{
    public class SelectionChangedScrollIntoViewBehavior : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectionChanged += AssociatedObjectOnSelectionChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.SelectionChanged -= AssociatedObjectOnSelectionChanged;
        }

        private void AssociatedObjectOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection has nothing to scroll to, so it is skipped.
            if (AssociatedObject.SelectedItem != null)
                AssociatedObject.ScrollIntoView(AssociatedObject.SelectedItem);
        }
    }
}

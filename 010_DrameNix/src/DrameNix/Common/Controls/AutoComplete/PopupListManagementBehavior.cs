/*
 * Attached to a ListBox, this behavior scrolls the newly selected item into view on every
 * selection change, so a selection made from code outside the visible area comes on screen; a
 * cleared (null) selection causes no scrolling.
 */
using DrameNix.Common.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace DrameNix.Common.Controls.AutoComplete
{
    [ExcludeFromCodeCoverage]
    public class PopupListManagementBehavior : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += AssociatedObjectOnSelectionChanged;
        }

        private void AssociatedObjectOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            if (this.AssociatedObject.SelectedItem != null)
            {
                this.AssociatedObject.ScrollIntoView(this.AssociatedObject.SelectedItem);
            }
        }
    }
}

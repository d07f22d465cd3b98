/*
 * A ListBox behaviour that keeps the selected entry visible. Once it is attached, each selection
 * change scrolls the list until the newly selected item is in view.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using System.Windows.Interactivity;


namespace DrameNix.Common.Controls.AutoComplete
{
    [ExcludeFromCodeCoverage]
    public class PopupListManagementBehavior : Behavior<ListBox>
    {
        #region Overrides

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.SelectionChanged += AssociatedObjectOnSelectionChanged;
        }

        #endregion

        #region Private Methods

        private void AssociatedObjectOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            // Clearing the selection also raises SelectionChanged, with no selected item, so
            // scrolling is skipped in that case.
            if (AssociatedObject.SelectedItem != null)
            {
                AssociatedObject.ScrollIntoView(AssociatedObject.SelectedItem);
            }
        }
        #endregion
    }
}

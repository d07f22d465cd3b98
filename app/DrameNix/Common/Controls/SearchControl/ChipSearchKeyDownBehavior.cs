/*
 * Keyboard navigation for a search popup. It listens to the text box's PreviewKeyDown and acts
 * only while SearchControl.IsPopupOpen: Down and Up move the selection forward or back, Return
 * chooses the selected item, and Escape clears the search. SearchControl must be set before any
 * key arrives, because it is read without a null check.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.Controls.WatermarkTextBoxControl;

namespace DrameNix.Common.Controls.SearchControl
{
    [ExcludeFromCodeCoverage]
    public class ChipSearchKeyDownBehavior : Behavior<WatermarkTextBox>
    {
        public static readonly DependencyProperty ChippedSearchControlProperty =
            DependencyProperty.Register(nameof(SearchControl), typeof(DrameNix.Common.Controls.SearchControl.SearchControl),
                typeof(ChipSearchKeyDownBehavior),
                new PropertyMetadata(null));

        public DrameNix.Common.Controls.SearchControl.SearchControl SearchControl
        {
            get => (DrameNix.Common.Controls.SearchControl.SearchControl) GetValue(ChippedSearchControlProperty);
            set => SetValue(ChippedSearchControlProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            // PreviewKeyDown tunnels, so these keys reach the behavior before the text box acts on
            // them.
            AssociatedObject.PreviewKeyDown += AssociatedObjectOnKeyDown;
        }

        private void AssociatedObjectOnKeyDown(object sender, KeyEventArgs e)
        {
            if (SearchControl.IsPopupOpen)
            {
                if (e.Key == Key.Down)
                {
                    // Up and Down are left unhandled, so the text box still receives them.
                    SearchControl.ChangeSelectedItem(true);
                }
                else
                {
                    if (e.Key == Key.Up)
                    {
                        SearchControl.ChangeSelectedItem(false);
                    }
                    else
                    {
                        if (e.Key == Key.Return)
                        {
                            if (SearchControl.SelectedItem != null)
                            {
                                // SelectItemCommand forwards the item to SelectSearchItemCommand
                                // when that command allows it, and then clears, which closes the
                                // popup.
                                SearchControl.SelectItemCommand.Execute(SearchControl.SelectedItem);
                            }

                            // Return is swallowed even when nothing is selected.
                            e.Handled = true;
                        }
                        else
                        {
                            if (e.Key == Key.Escape)
                            {
                                SearchControl.Clear();

                                e.Handled = true;
                            }
                        }
                    }
                }
            }
        }

        protected override void OnDetaching()
        {
            AssociatedObject.PreviewKeyDown -= AssociatedObjectOnKeyDown;

            base.OnDetaching();
        }
    }
}

/*
 * Keyboard handling for the text box of a ChippedSearchControl, run on PreviewKeyDown before the
 * text box processes the key. With the popup open, Up and Down move the selection, Return commits
 * the selected item through InnerSelectItemCommand, and Escape clears the control. With the popup
 * closed and the section text empty, Return runs ExecuteCommand and Backspace removes the last
 * chip that is not a ChippedSearchSection. Any other key is left unhandled and reaches the text
 * box. The target control is supplied through a dependency property so it can be bound.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.Controls.WatermarkTextBoxControl;

namespace DrameNix.Common.Controls.ChippedSearchControl
{
    [ExcludeFromCodeCoverage]
    public class ChipSearchKeyDownBehavior : Behavior<WatermarkTextBox>
    {
        /// <summary>
        /// Registered as a dependency property so XAML can bind the owning control onto the
        /// behavior.
        /// </summary>
        public static readonly DependencyProperty ChippedSearchControlProperty = DependencyProperty.Register(
            nameof(ChippedSearchControl), typeof(ChippedSearchControl), typeof(ChipSearchKeyDownBehavior), new PropertyMetadata(default(ChippedSearchControl)));


        public ChippedSearchControl ChippedSearchControl
        {
            get { return (ChippedSearchControl)GetValue(ChippedSearchControlProperty); }
            set { SetValue(ChippedSearchControlProperty, value); }
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewKeyDown += AssociatedObjectOnKeyDown;
        }

        /// <summary>
        /// ChippedSearchControl must be set before any key arrives, since it is dereferenced
        /// without a null check.
        /// </summary>
        private void AssociatedObjectOnKeyDown(object sender, KeyEventArgs e)
        {
            // popup is open, navigate the popup with the keyboard
            if (ChippedSearchControl.IsPopupOpen)
            {
                if (e.Key == Key.Down)
                {
                    ChippedSearchControl.ChangeSelectedItem(true);
                    e.Handled = true;
                }
                else if (e.Key == Key.Up)
                {
                    ChippedSearchControl.ChangeSelectedItem(false);
                    e.Handled = true;
                }
                else if (e.Key == Key.Return)
                {
                    if (ChippedSearchControl.SelectedItem != null)
                    {
                        ChippedSearchControl.InnerSelectItemCommand.Execute(ChippedSearchControl.SelectedItem);
                    }

                    // Return is marked handled even with no selection so the text box never
                    // receives it while the popup is open.
                    e.Handled = true;
                }
                else if (e.Key == Key.Escape)
                {
                    ChippedSearchControl.Clear();
                    e.Handled = true;
                }

                // Returning here keeps popup keys from falling into execute mode; unhandled keys
                // still reach the text box.
                return;
            }

            // popup is NOT open, presumably in "execute mode" lets handle that
            if (String.IsNullOrEmpty(ChippedSearchControl.ChippedSearchSection.Text))
            {
                if (e.Key == Key.Return)
                {
                    ChippedSearchControl.ExecuteCommand.Execute(ChippedSearchControl.ExecuteCommandParameter);

                    e.Handled = true;
                }
                else if (e.Key == Key.Back)
                {
                    // remove the last selectedItem
                    // as long as it isn't a ChippedSearchSection
                    // - we don't want to allow you to lose the context
                    var itemToRemove = ChippedSearchControl.InnerSelectedItems.LastOrDefault(x => !(x is ChippedSearchSection));

                    if (itemToRemove != null)
                    {
                        ChippedSearchControl.RemoveLastSelectedItem(itemToRemove);
                    }

                    // Backspace is swallowed even when only sections remain and nothing is
                    // removed.
                    e.Handled = true;
                }
            }
        }

        protected override void OnDetaching()
        {
            // Unsubscribing before base.OnDetaching ensures the handler is removed while
            // AssociatedObject is still available.
            AssociatedObject.PreviewKeyDown -= AssociatedObjectOnKeyDown;
            base.OnDetaching();
        }

    }
}

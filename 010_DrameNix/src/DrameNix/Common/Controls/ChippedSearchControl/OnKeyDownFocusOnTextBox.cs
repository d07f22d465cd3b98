/*
 * Moves focus into the WatermarkTextBox in the last item of an ItemsControl whenever the left
 * mouse button is released over the control. The handler is attached in OnAttached and removed in
 * OnDetaching.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using MahApps.Metro.Controls;
using DrameNix.Common.Controls.WatermarkTextBoxControl;

namespace DrameNix.Common.Controls.ChippedSearchControl
{
    public class OnKeyDownFocusOnTextBox : Behavior<ItemsControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewMouseLeftButtonUp += AssociatedObjectOnMouseDown;
        }

        /// <summary>
        /// Despite its name, this runs on the preview left-button-up event and defers the focus
        /// change through the dispatcher, so the element under the pointer cannot take focus
        /// afterwards.
        /// </summary>
        private void AssociatedObjectOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var totalItems = AssociatedObject.Items.Count;
            // With no items nothing is scheduled and the event is left unhandled.
            if (totalItems > 0)
                Dispatcher.BeginInvoke((Action)(() =>
                {
                    TreeHelper.FindChildren<WatermarkTextBox>(AssociatedObject.ItemContainerGenerator
                            .ContainerFromIndex(totalItems - 1), true)
                        .FirstOrDefault()
                        ?.Focus();
                    e.Handled = true;
                }));
        }
        
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObjectOnMouseDown;
        }
    }
}

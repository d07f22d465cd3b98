/*
 * Moves focus to the WatermarkTextBox inside the last item's container of an ItemsControl whenever
 * the left mouse button is released over the control. The lookup is deferred through the
 * dispatcher, and nothing happens when the control has no items.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.Controls.WatermarkTextBoxControl;
using MahApps.Metro.Controls;

namespace DrameNix.Common.Controls.ChippedSearchControl
{
    public class OnKeyDownFocusOnTextBox : Behavior<ItemsControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.PreviewMouseLeftButtonUp += AssociatedObjectOnMouseDown;
        }

        private void AssociatedObjectOnMouseDown(object sender, MouseButtonEventArgs e)
        {
            var totalItems = AssociatedObject.Items.Count;
            if(totalItems > 0){
                Dispatcher.BeginInvoke((Action) (() =>          
                {
                    var primaryButton = AssociatedObject.ItemContainerGenerator
                        .ContainerFromIndex(totalItems-1).FindChildren<WatermarkTextBox>( true).FirstOrDefault();
                    primaryButton?.Focus();
                    e.Handled = true;
                }));
            }
        }
        
        protected override void OnDetaching()
        {
            base.OnDetaching();
            
            AssociatedObject.PreviewMouseLeftButtonUp -= AssociatedObjectOnMouseDown;
        }
    }
}

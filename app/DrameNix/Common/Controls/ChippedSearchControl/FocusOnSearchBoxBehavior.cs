/*
 * Keeps the last item of an ItemsControl in view and focused. When the Items collection changes,
 * it focuses the WatermarkTextBox found inside the last item's container; on Loaded and on
 * becoming visible it only scrolls that container into view. All work is queued on the dispatcher,
 * and OnDetaching removes each handler OnAttached adds.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using DrameNix.Common.Controls.WatermarkTextBoxControl;
using MahApps.Metro.Controls;

namespace DrameNix.Common.Controls.ChippedSearchControl
{
    public class FocusOnSearchBoxBehavior : Behavior<ItemsControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.IsVisibleChanged += AssociatedTextBoxVisible;
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
            if (AssociatedObject.Items is INotifyCollectionChanged collection)
            {
                collection.CollectionChanged += SelectedItemsCollectionChanged;
            }
        }
        
        private void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The count is read now, but the lookup runs later through BeginInvoke, giving the
            // container for the new last item a chance to be generated first.
            var totalItems = AssociatedObject.Items.Count;
            if(totalItems > 0){
                Dispatcher.BeginInvoke((Action) (() =>          
                {
                    var primaryButton = AssociatedObject.ItemContainerGenerator
                        .ContainerFromIndex(totalItems-1).FindChildren<WatermarkTextBox>(true).FirstOrDefault();
                    if (primaryButton != null)
                    {
                        // Focus is set on the element and with Keyboard.Focus, then the box is
                        // scrolled into view.
                        primaryButton.Focus(); //focus first - bring into view
                        Keyboard.Focus(primaryButton);
                        primaryButton.BringIntoView();
                    }
                }));
            }
        }

        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            var totalItems = AssociatedObject.Items.Count;

            if(totalItems > 0){
                Dispatcher.BeginInvoke((Action) (() =>
                {
                    (AssociatedObject.ItemContainerGenerator.ContainerFromIndex(totalItems-1) as FrameworkElement)?.BringIntoView();
                }));
            }
        }
        
        private void AssociatedTextBoxVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reacts only when the control becomes visible; hiding does nothing.
            if (AssociatedObject.IsVisible)
            {
                var totalItems = AssociatedObject.Items.Count;

                Dispatcher.BeginInvoke((Action) (() =>
                {
                    (AssociatedObject.ItemContainerGenerator.ContainerFromIndex(totalItems-1) as FrameworkElement)?.BringIntoView();
                }));
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.IsVisibleChanged -= AssociatedTextBoxVisible;
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            if (AssociatedObject.Items is INotifyCollectionChanged collection)
            {
                collection.CollectionChanged -= SelectedItemsCollectionChanged;
            }
        }
    }
}

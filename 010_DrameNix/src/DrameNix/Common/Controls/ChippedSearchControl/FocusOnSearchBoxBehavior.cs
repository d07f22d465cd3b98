/*
 * Keeps the last item of an ItemsControl in view and, when the item collection changes, moves
 * keyboard focus into the WatermarkTextBox inside that last item's container. On attach it hooks
 * three events: Loaded and IsVisibleChanged only scroll the last container into view, while
 * collection changes also focus the text box. Each handler defers its work through
 * Dispatcher.BeginInvoke so the item containers can be generated before they are looked up.
 * OnDetaching removes the same three handlers, so the behavior must be detached to release the
 * control's events.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using MahApps.Metro.Controls;
using DrameNix.Common.Controls.WatermarkTextBoxControl;

namespace DrameNix.Common.Controls.ChippedSearchControl
{
    public class FocusOnSearchBoxBehavior : Behavior<ItemsControl>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.IsVisibleChanged += AssociatedTextBoxVisible;
            AssociatedObject.Loaded += AssociatedObjectOnLoaded;
            // The pattern check subscribes only when the Items collection raises change
            // notifications.
            if (AssociatedObject.Items is INotifyCollectionChanged itemsControlItems)
            {
                itemsControlItems.CollectionChanged += SelectedItemsCollectionChanged;
            }
        }

        private void SelectedItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The count is captured now and used inside the deferred call, so the index targets
            // the last item as it stood when the event fired, e.g. 3 items gives index 2.
            var totalItems = AssociatedObject.Items.Count;
            // An empty collection is skipped because index -1 has no container.
            if (totalItems > 0)
                Dispatcher.BeginInvoke((Action) (() =>
                {
                    // Only the first WatermarkTextBox found under the last container is used; if
                    // the container is not generated yet, the lookup yields nothing and focus is
                    // left alone.
                    var watermarkTextBox =
                            TreeHelper
                                .FindChildren<WatermarkTextBox>(
                                    AssociatedObject.ItemContainerGenerator.ContainerFromIndex(totalItems - 1), true)
                                .FirstOrDefault();
                    
                    if (watermarkTextBox != null)
                    {
                        // Focus sets logical focus and Keyboard.Focus then sets keyboard focus
                        // explicitly so typing goes to this box.
                        watermarkTextBox.Focus();
                        Keyboard.Focus(watermarkTextBox);
                        watermarkTextBox.BringIntoView();
                    }
                }));
        }


        private void AssociatedObjectOnLoaded(object sender, RoutedEventArgs e)
        {
            var totalItems = AssociatedObject.Items.Count;
            if (totalItems > 0)
                Dispatcher.BeginInvoke((Action) (() =>
                {
                    (AssociatedObject.ItemContainerGenerator.ContainerFromIndex(totalItems - 1) as FrameworkElement)?.BringIntoView();
                }));
        }

        private void AssociatedTextBoxVisible(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisibleChanged fires on both showing and hiding; only the transition to visible
            // scrolls.
            if (AssociatedObject.IsVisible)
            {
                var totalItems = AssociatedObject.Items.Count;
                if (totalItems == 0)
                    return;
                
                // have to wait till it's loaded
                Dispatcher.BeginInvoke((Action) (() =>
                {
                    (AssociatedObject.ItemContainerGenerator.ContainerFromIndex(totalItems - 1) as FrameworkElement)
                        ?.BringIntoView();
                }));
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.IsVisibleChanged -= AssociatedTextBoxVisible;
            AssociatedObject.Loaded -= AssociatedObjectOnLoaded;
            if (AssociatedObject.Items is INotifyCollectionChanged itemsControlItems)
            {
                itemsControlItems.CollectionChanged -= SelectedItemsCollectionChanged;
            }
        }
    }
}

/*
 * Chooses between the duo and row templates for top-level virtual hub rows, and any other item
 * gets null.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    using System.Windows;
    using System.Windows.Controls;
    using C9CloudHub.Wpf.VirtualCloudHub;

    public class VirtualCloudHubTemplateSelector : DataTemplateSelector
    {
        public DataTemplate RowTemplate { get; set; }

        public DataTemplate DuoTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The duo check runs first and the first match wins, so swapping the checks would
            // change the template for an item that matches both.
            if (item is VirtualCloudHubRowDuoDisplay duoDisplay)
            {
                return this.DuoTemplate;
            }

            if (item is VirtualCloudHubRowDisplay rowDisplay)
            {
                return this.RowTemplate;
            }

            return null;
        }
    }
}

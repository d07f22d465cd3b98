/*
 * Maps each button packet in a duo display to its data template by runtime type, and the first
 * match wins. Unmatched items, including null, get NullTemplate instead of a null return.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    using System.Windows;
    using System.Windows.Controls;
    using C9CloudHub.Contracts.Packets;

    public class VirtualCloudHubDuoTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ButtonTemplate { get; set; }

        public DataTemplate ButtonSimpleTemplate { get; set; }

        public DataTemplate HistoryButtonTemplate { get; set; }

        public DataTemplate ClearTemplate { get; set; }

        public DataTemplate NullTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ButtonUsbPacket)
            {
                return this.ButtonTemplate;
            }

            if (item is ButtonSimpleUsbPacket)
            {
                return this.ButtonSimpleTemplate;
            }

            if (item is HistoryButtonUsbPacket)
            {
                return this.HistoryButtonTemplate;
            }

            // A RemoveButtonPacket is shown with ClearTemplate.
            if (item is RemoveButtonPacket)
            {
                return this.ClearTemplate;
            }

            // A null item also ends here, because every type check fails on null.
            return this.NullTemplate;
        }
    }
}

/*
 * Picks the WPF data template for each packet in a call-well list by the packet's runtime type.
 * Volume packets are split further by their Type field, and unmatched items get null so WPF uses
 * its default presentation.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    using System.Windows;
    using System.Windows.Controls;
    using C9CloudHub.Contracts.Packets;

    public class VirtualCloudHubCallWellTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CallWellTemplate { get; set; }

        public DataTemplate SimpleCallWellTemplate { get; set; }

        public DataTemplate BlankRowTemplate { get; set; }

        public DataTemplate VolumeDataTemplate { get; set; }

        public DataTemplate VolumeRightDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The checks run in this order and the first match wins, so reordering them changes
            // the template for any item that passes more than one check.
            if (item is SimpleCallWellUsbPacket)
            {
                return this.SimpleCallWellTemplate;
            }

            if (item is RowUsbPacket)
            {
                return this.CallWellTemplate;
            }

            if (item is BlankRowPacket)
            {
                return this.BlankRowTemplate;
            }

            if (item is VolumeUsbPacket volumeItem)
            {
                // Type 0 gets VolumeDataTemplate, and every other value gets
                // VolumeRightDataTemplate.
                if (volumeItem.Type == 0)
                {
                    return this.VolumeDataTemplate;
                }

                return this.VolumeRightDataTemplate;
            }

            return null;
        }
    }
}

/*
 * Picks WPF data templates for virtual cloud hub items by testing each item's runtime type in a
 * fixed order. One selector handles display rows, one handles the items inside a duo row, and one
 * handles call-well rows. The templates are plain settable properties, so they are assigned from
 * XAML. A selector that returns null lets WPF fall back to its default presentation.
 */
using System.Windows;
using System.Windows.Controls;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Common.DialPadState.CloudHub.Packet;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public class VirtualCloudHubTemplateSelector : DataTemplateSelector
    {
        public DataTemplate RowTemplate { get; set; }
        public DataTemplate DuoTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The duo test comes before the row test, so an item that passes both tests gets
            // DuoTemplate.
            if (item is VirtualCloudHubRowDuoDisplay)
                return DuoTemplate;
            if (item is VirtualCloudHubRowDisplay)
                return RowTemplate;
            // Any other item gets null, so no template from this selector applies.
            return null;
        }
    }


    public class VirtualCloudHubDuoTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ButtonTemplate { get; set; }
        public DataTemplate ButtonSimpleTemplate { get; set; }
        public DataTemplate HistoryButtonTemplate { get; set; }
        public DataTemplate ClearTemplate { get; set; }
        public DataTemplate NullTemplate { get; set; }

        /// <summary>
        /// Unlike the other two selectors, this one never returns null: any item that matches none
        /// of the four packet types, including null, gets NullTemplate.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is ButtonUsbPacket)
                return ButtonTemplate;
            if (item is ButtonSimpleUsbPacket)
                return ButtonSimpleTemplate;
            if (item is HistoryButtonUsbPacket)
                return HistoryButtonTemplate;
            if (item is RemoveButtonPacket)
                return ClearTemplate;
            return NullTemplate;
        }
    }

    public class VirtualCloudHubCallWellTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CallWellTemplate { get; set; }
        public DataTemplate SimpleCallWellTemplate { get; set; }
        public DataTemplate BlankRowTemplate { get; set; }
        public DataTemplate VolumeDataTemplate { get; set; }
        public DataTemplate VolumeRightDataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // SimpleCallWellUsbPacket is tested before RowUsbPacket, so an item that passes both
            // tests gets the simple template.
            if (item is SimpleCallWellUsbPacket)
                return SimpleCallWellTemplate;
            if (item is RowUsbPacket)
                return CallWellTemplate;
            if (item is BlankRowPacket)
                return BlankRowTemplate;
            if (item is VolumeUsbPacket)
            {
                // A Type of 0 selects the left-hand volume template, and every other value selects
                // the right-hand one.
                if (((VolumeUsbPacket) item).Type == 0)
                    return VolumeDataTemplate;
                return VolumeRightDataTemplate;
            }
            return null;
        }
    }
}

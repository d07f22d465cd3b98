/*
 * Chooses the template for a contact list entry: PBX speed dial view models first, then cloud dial
 * tone speed dial view models, then plain contacts, with null for anything else. If an item
 * matches more than one check, the first match wins.
 */
using System.Windows;
using System.Windows.Controls;
using DalbeDex.Common.Models;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.Pbx;

namespace QuabeVia.Components.CallWell
{
    public class ContactTemplateSelector : DataTemplateSelector
    {
        public DataTemplate PbxSpeedDialTemplate { get; set; }
        public DataTemplate CdtSpeedDialTemplate { get; set; }
        public DataTemplate ContactTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is IPbxSpeedDialViewModel)
            {
                return PbxSpeedDialTemplate;
            }
            if (item is ICdtSpeedDialViewModel)
            {
                return CdtSpeedDialTemplate;
            }
            if (item is ContactInfo)
            {
                return ContactTemplate;
            }

            return null;
        }
    }
}

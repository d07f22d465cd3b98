/*
 * Chooses the dial pad template for a call well item. Dial tone items get the dial tone template,
 * dynamic group intercom items get their own, and any other item gets null.
 */
using System.Windows;
using System.Windows.Controls;
using DrameNix.Common.CallWell;

namespace QuabeVia.Components.CallWell
{
    public class CallWellDialPadItemTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DialToneDialPadTemplate { get; set; }
        public DataTemplate DynamicGroupIntercomTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // If an item implements both interfaces, the dial tone check wins.
            if (item is ICallWellDialToneDialPadItem)
            {
                return DialToneDialPadTemplate;
            }

            if (item is ICallWellDynamicGroupIntercomDialPadItem)
            {
                return DynamicGroupIntercomTemplate;
            }

            return null;
        }
    }
}

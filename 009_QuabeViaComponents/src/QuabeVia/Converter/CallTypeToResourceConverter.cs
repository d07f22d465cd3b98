/*
 * Picks an icon resource for a dial pad item by its CallType, looking it up by key through
 * Application.Current.FindResource. For extension and CDT extension call types, the item's
 * concrete interface further selects the key. Values that are not IDialPadItem, and call types
 * without a case, return Binding.DoNothing, so the target keeps its current value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.Cdt;
using QuabeVia.Components.Pbx;
using MineTra.Contracts;

namespace QuabeVia.Converter
{
    [ValueConversion(typeof(CallType), typeof(Object))]
    public class CallTypeToResourceConverter : CachedMarkupExtension, IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            var item = value as IDialPadItem;
            if (item == null)
            {
                return Binding.DoNothing;
            }

            switch (item.CallType)
            {
                case CallType.BroadcastLocal:
                    return Application.Current.FindResource("Speaker");
                case CallType.BellRinger:
                    return Application.Current.FindResource("Bell");
                case CallType.Intercom:
                    return Application.Current.FindResource("Intercom");
                case CallType.BroadcastGroup:
                    return Application.Current.FindResource("UserGroup");
                case CallType.Hoot:
                    return Application.Current.FindResource("Hoot");
                // BroadcastAll and BroadcastTv share the "SpeakerBroadcast" resource.
                case CallType.BroadcastAll:
                case CallType.BroadcastTv:
                    return Application.Current.FindResource("SpeakerBroadcast");
                // Extension items are tested in order. An IPbxExtensionAppearanceViewModel gets
                // "ClickToCall", an IPbxSpeedDialViewModel gets "Dialpad", and any other item gets
                // "ClickToCall2". An item implementing both interfaces takes the first match.
                case CallType.Extension:
                    if (value is IPbxExtensionAppearanceViewModel)
                        return Application.Current.FindResource("ClickToCall");

                    if (value is IPbxSpeedDialViewModel)
                        return Application.Current.FindResource("Dialpad");

                    return Application.Current.FindResource("ClickToCall2");
                // CDT extension items get "ClickToCall" when they are an
                // ICdtExtensionAppearanceModel and "Dialpad" in every other case.
                case CallType.CdtExtension:
                    if (value is ICdtExtensionAppearanceModel)
                        return Application.Current.FindResource("ClickToCall");

                    return Application.Current.FindResource("Dialpad");
                default:
                    return Binding.DoNothing;
            }
        }

        /// <summary>
        /// Converting back never writes to the binding source.
        /// </summary>
        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

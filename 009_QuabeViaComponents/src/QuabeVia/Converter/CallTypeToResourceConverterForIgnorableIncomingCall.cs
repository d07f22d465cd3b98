/*
 * Maps a raw CallType value to an icon resource for an incoming call, looked up by key through
 * Application.Current.FindResource. Both extension kinds share "ClickToCall", with no further
 * check of the item type.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using MineTra.Contracts;

namespace QuabeVia.Converter
{
    [ValueConversion(typeof(CallType), typeof(Object))]
    public class CallTypeToResourceConverterForIgnorableIncomingCall : CachedMarkupExtension, IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            // A null value is treated like a Connection call and gets the "Signal" resource.
            if (value == null)
            {
                return Application.Current.FindResource("Signal");
            }

            // A non-null value that is not a CallType, or a CallType with no case below, falls
            // through to Binding.DoNothing and leaves the target unchanged.
            if (value is CallType item)
            {
                switch (item)
                {
                    case CallType.Connection:
                        return Application.Current.FindResource("Signal");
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
                    case CallType.Extension:
                    case CallType.CdtExtension:
                        return Application.Current.FindResource("ClickToCall");
                }
            }


            return Binding.DoNothing;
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

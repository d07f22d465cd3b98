/*
 * Maps a GlobalSearchItemType to an icon resource for a search result, looked up by key through
 * Application.Current.FindResource. Values of any other type, and enum members without a case,
 * return Binding.DoNothing, so the target keeps its current value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using QuabeVia.Components.GlobalSearch;

namespace QuabeVia.Converter
{
    public class GlobalSearchItemTypeToResourceConverter : CachedMarkupExtension, IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is GlobalSearchItemType target)
            {
                switch (target)
                {
                    // ShoutDown and BoxOn both resolve to the "Speaker" resource through two
                    // separate cases.
                    case GlobalSearchItemType.ShoutDown:
                        return Application.Current.FindResource("Speaker");
                    case GlobalSearchItemType.BoxOn:
                        return Application.Current.FindResource("Speaker");
                    case GlobalSearchItemType.RingDown:
                        return Application.Current.FindResource("Bell");
                    case GlobalSearchItemType.Intercom:
                        return Application.Current.FindResource("Intercom");
                    case GlobalSearchItemType.BroadcastGroup:
                        return Application.Current.FindResource("UserGroup");
                    case GlobalSearchItemType.Hoot:
                        return Application.Current.FindResource("Hoot");
                    case GlobalSearchItemType.TvAudio:
                        return Application.Current.FindResource("SpeakerBroadcast");
                    case GlobalSearchItemType.Extension:
                        return Application.Current.FindResource("ClickToCall");
                    case GlobalSearchItemType.SpeedDial:
                        return Application.Current.FindResource("Dialpad");
                    // Connection items use "SlimAdd". No call type converter in this document uses
                    // that key.
                    case GlobalSearchItemType.Connection:
                        return Application.Current.FindResource("SlimAdd");
                    default:
                        return Binding.DoNothing;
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

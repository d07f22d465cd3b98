/*
 * Turns a drag-and-drop outcome into the icon shown during a drag, fetched from the application
 * resources by key. Some outcomes share an icon: Insert and Move both show ArrowRight, and Swap
 * and Replace both show Swap.
 */
using System;
using System.Windows;
using System.Windows.Data;

using DrameNix.Common.Converters;

using QuabeVia.Components.Community.Pagination.Adapters;

namespace QuabeVia.Converter
{
    [ValueConversion(typeof(DropResult), typeof(object))]
    public class DragDropResultToResourceConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-DropResult value skips the switch, and so does a DropResult outside
            // the six listed members. Both end at Binding.DoNothing.
            if (value is DropResult)
            {
                switch ((DropResult)value)
                {
                    // FindResource throws when a key is missing from the resources, so every key
                    // used here has to exist.
                    case DropResult.Undecided: return Application.Current.FindResource("AltArrowRight");
                    case DropResult.Invalid: return Application.Current.FindResource("NoEntry");
                    case DropResult.Insert: return Application.Current.FindResource("ArrowRight");
                    case DropResult.Move:   return Application.Current.FindResource("ArrowRight");
                    case DropResult.Swap: return Application.Current.FindResource("Swap");
                    case DropResult.Replace: return Application.Current.FindResource("Swap");

                }
            }
            // Binding.DoNothing keeps the icon already shown instead of clearing it.
            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

/*
 * Turns a DropResult into short English hint text for drag and drop. It has the same cases as the
 * icon converter, so each result gets a text and an icon. Null, other types and unnamed enum
 * values return Binding.DoNothing.
 */
namespace QuabeVia.Converter
{
    using System;
    using System.Windows.Data;

    using DrameNix.Common.Converters;
    using QuabeVia.Components.Community.Pagination.Adapters;

    [ValueConversion(typeof(DropResult), typeof(string))]
    public class DragDropResultToStringConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DropResult)
            {
                switch ((DropResult)value)
                {
                    case DropResult.Undecided:
                        // An empty string clears the hint, whereas DoNothing would leave the
                        // previous text showing.
                        return string.Empty;
                    case DropResult.Invalid:
                        return "cannot drop here";
                    case DropResult.Insert:
                        return "insert here";
                    case DropResult.Move:
                        return "move here";
                    case DropResult.Replace:
                        return "replace this";
                    case DropResult.Swap:
                        return "swap with this";
                    default:
                        break;
                }
            }

            // Also reached through the default case for unnamed enum values.
            return Binding.DoNothing;
        }

        /// <summary>
        /// Writing back is ignored.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => Binding.DoNothing;
    }
}

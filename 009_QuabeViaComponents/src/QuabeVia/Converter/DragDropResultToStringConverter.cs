/*
 * Gives the caption text for a drag-and-drop outcome, the text counterpart of the icon converter
 * above for the same DropResult values. Unlike the icons, Replace and Swap get different captions.
 */
using System;
using System.Windows.Data;

using DrameNix.Common.Converters;

using QuabeVia.Components.Community.Pagination.Adapters;

namespace QuabeVia.Converter
{
    [ValueConversion(typeof(DropResult), typeof(string))]
    public class DragDropResultToStringConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is DropResult)
            {
                switch ((DropResult)value)
                {
                    // Undecided returns an empty string, which clears the caption. Unknown input
                    // returns Binding.DoNothing instead and leaves the old caption in place.
                    case DropResult.Undecided: return string.Empty;
                    case DropResult.Invalid: return "cannot drop here";
                    case DropResult.Insert: return "insert here";
                    case DropResult.Move:   return "move here";
                    case DropResult.Replace: return "replace this";
                    case DropResult.Swap: return "swap with this";
                }
            }

            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

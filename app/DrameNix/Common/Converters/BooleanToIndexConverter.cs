/*
 * Maps a boolean to a selection index and back: true becomes 0, anything else 1. A static Instance
 * is shared for use from code.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DrameNix.Common.Converters
{
    public class BooleanToIndexConverter : CachedMarkupExtension, IValueConverter
    {
        public static BooleanToIndexConverter Instance { get; }

        static BooleanToIndexConverter ()
        {
            Instance = new BooleanToIndexConverter();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast throws if value is non-null but not a bool.
            if(value != null && (bool)value)
                return 0;
            return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int index;
            // Index 1 gives false and any other integer gives true. Text that is not an integer
            // returns the int 0, not a bool.
            if (int.TryParse(value.ToString(), out index))
            {
                return !(index == 1);
            }
            return 0;
        }
    }
}

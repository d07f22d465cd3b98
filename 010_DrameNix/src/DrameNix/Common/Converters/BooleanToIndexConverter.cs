/*
 * Maps a boolean to a selection index: true gives 0, and false or null gives 1. The static
 * Instance lets code use it without markup.
 */
namespace DrameNix.Common.Converters;

using System;
using System.Globalization;
using System.Windows.Data;

public class BooleanToIndexConverter : CachedMarkupExtension, IValueConverter
{
    public static BooleanToIndexConverter Instance { get; }

    static BooleanToIndexConverter()
    {
        Instance = new BooleanToIndexConverter();
    }

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value != null && (bool)value == true ? 0 : 1;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // ConvertBack reads the value's text. Index 1 gives false, and any other parsed integer,
        // including 0 or 2, gives true.
        if (int.TryParse(value.ToString(), out int inputValue))
        {
            return inputValue == 1 ? false : true;
        }

        return 0;
    }
}

/*
 * Turns a boolean into one of two configurable strings and back. Convert parses the value's text,
 * so a true bool or the text "True" gives TrueString. Null, false or unparsable text gives
 * FalseString.
 */
namespace DrameNix.Common.Converters;
using System;
using System.Globalization;
using System.Windows.Data;

[ValueConversion(typeof(bool), typeof(string))]
public class BooleanToStringConverter : CachedMarkupExtension, IValueConverter
{
    public string TrueString { get; set; }

    public string FalseString { get; set; }


    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null)
        {
            return FalseString;
        }

        bool result = false;
        // A failed parse leaves result false, so non-boolean input falls through to FalseString.
        bool.TryParse(value.ToString(), out result);

        if (!result)
        {
            return FalseString;
        }
        else
        {
            return TrueString;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        // Concatenating with an empty string turns null into empty text, so null and empty both
        // map back to false.
        if (string.IsNullOrEmpty(value + ""))
        {
            return false;
        }

        // Matching is case-sensitive against TrueString, so it reverses Convert.
        return value.ToString().Equals(TrueString);
    }
}

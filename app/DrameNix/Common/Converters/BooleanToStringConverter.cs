/*
 * Converts a boolean to one of two configurable strings and maps text back to a boolean.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DrameNix.Common.Converters
{
    [ValueConversion(typeof(bool), typeof(string))]
    public class BooleanToStringConverter : CachedMarkupExtension, IValueConverter
    {
        public string TrueString { set; get; }
        public string FalseString { set; get; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return FalseString;
            }
            
            // Parsing the text lets a "True" string work like a bool. Anything unparsable, such as
            // "yes", falls back to FalseString.
            var status = false;
            bool.TryParse(value.ToString(), out status);

            if (!status)
            {
                return FalseString;
            }
            
            return TrueString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the exact TrueString maps back to true; null or empty gives false.
            return string.IsNullOrEmpty(value?.ToString()) ? false : value.ToString().Equals(TrueString);
        }
    }
}

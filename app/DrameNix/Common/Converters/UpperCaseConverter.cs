/*
 * Upper-cases bound strings with the binding's culture and passes every other value, null
 * included, through unchanged; ConvertBack is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace DrameNix.Common.Converters
{
    public class UpperCaseConverter : CachedMarkupExtension, IValueConverter
    {
        public static UpperCaseConverter Instance { get; private set; }

        static UpperCaseConverter()
        {
            Instance = new UpperCaseConverter();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value)
            {
                case string str:
                    // Casing follows the culture, so under Turkish culture "i" becomes "İ".
                    return str.ToUpper(culture);
                default:
                    return value;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
       
    }
}

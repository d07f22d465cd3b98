/*
 * WPF value converters for one-way display bindings. One turns a comma-separated name into one
 * line per part, and the other formats a whole number of seconds as minutes and zero-padded
 * seconds. In both, ConvertBack returns Binding.DoNothing, so edits are never pushed back to the
 * source.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Common.Converters
{
    public class NameToMultiLineNameConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or empty input gives null; otherwise each comma becomes Environment.NewLine, so
            // "Smith,John" is shown on two lines.
            string str = value!=null? value.ToString() : null;
            if (!string.IsNullOrEmpty(str))
            {
                string concatenatedName = str.Replace(",", Environment.NewLine);
                if (string.IsNullOrEmpty(concatenatedName))
                {
                    return null;
                }
                else
                {
                    return concatenatedName;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    public class SecondToMinsPlusSecondsConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxes to int, so the bound value must be a boxed int. For example, 125 gives
            // seconds 5 and minutes 2, producing "2:05"; 59 gives "0:59".
            var val = (int)value;
            var seconds = val % 60;
            var minutes = Math.Floor(val / 60.0);
            var paddedSeconds = (seconds < 10 ? "0" : "") + seconds;
            return minutes + ":" + paddedSeconds;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

/*
 * Formats a timestamp as a relative age when it falls within the last hour, and as a full date and
 * time otherwise.
 */
using System;
using System.Windows;
using System.Windows.Data;

using DrameNix.Common.Converters;

namespace QuabeVia.Converter
{
    public class DateTimeStringFormatConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            // Any non-null value must be a boxed DateTime for this unboxing cast.
            var val = (DateTime)value;

            // For example, a value 59 minutes old prints "59 mins ago", while one 61 minutes old
            // prints its full date.
            if (val >= DateTime.Now - TimeSpan.FromHours(1))
            {
                var minutesAgo = (int)(DateTime.Now - val).TotalMinutes;

                // Ages under a minute truncate to 0 and are shown as 1, so a value 40 seconds old
                // gives "1 mins ago".
                if (minutesAgo == 0)
                {
                    minutesAgo = 1;
                }

                return string.Format("{0} mins ago", minutesAgo);
            }

            return string.Format("{0:yyyy-MM-dd HH:mm:ss}", val);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

/*
 * Turns a bound DateTime into display text: times within the last hour read as "N mins ago", older
 * ones as a yyyy-MM-dd HH:mm:ss timestamp, and null or unset input leaves the target unchanged;
 * converting back does nothing.
 */
using System;
using System.Globalization;

namespace C9CallTypes.Intercom.Wpf.Converters
{
    public class DateTimeStringFormatConverter : DrameNix.Common.Converters.CachedMarkupExtension, System.Windows.Data.IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value == null || value == System.Windows.DependencyProperty.UnsetValue) return System.Windows.Data.Binding.DoNothing;

            var dateTime = (DateTime) value;
            if (dateTime >= DateTime.Now - TimeSpan.FromHours(1))
            {
                var totalTime = (int)(DateTime.Now - dateTime).TotalMinutes;

                // Minutes are truncated, so anything under a minute old gives 0 and is shown as "1
                // mins ago" instead.
                if (totalTime == 0) totalTime = 1;

                return $"{totalTime} mins ago";
            }
            return $"{dateTime:yyyy-MM-dd HH:mm:ss}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Windows.Data.Binding.DoNothing;
        }

        #endregion
    }
}

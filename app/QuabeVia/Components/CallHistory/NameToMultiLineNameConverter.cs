/*
 * One-way WPF converter that splits a comma-separated name over several lines. Null or empty input
 * yields null, and ConvertBack leaves the source unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.CallHistory
{
    public class NameToMultiLineNameConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var data = value != null ? value.ToString() : null;

            if (string.IsNullOrEmpty(data))
                return null;

            // Each comma becomes a line break, with no trimming, so "Smith, John" becomes "Smith"
            // and " John" on two lines.
            var tmp = data.Replace(",", Environment.NewLine);

            if (string.IsNullOrEmpty(tmp))
                return null;

            return tmp;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

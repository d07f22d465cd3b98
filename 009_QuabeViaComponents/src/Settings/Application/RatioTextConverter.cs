/*
 * One-way WPF converter that shows a ratio as a percentage, e.g. 0.75 becomes "75%". Null, empty
 * or unset input leaves the target unchanged, and ConvertBack never writes back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Settings.Application
{
    public class RatioTextConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || String.IsNullOrEmpty(value.ToString()) || value == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }
            // Non-numeric text makes double.Parse throw a FormatException.
            return (double.Parse(value.ToString()) * 100).ToString()+'%';
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

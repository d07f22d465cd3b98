/*
 * Shows a fraction as percentage text in one-way bindings. For example, 0.25 becomes "25%".
 */
using DrameNix.Common.Converters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace QuabeVia.Components.Settings.Application
{
    public class RatioTextConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The null check comes first, so ToString is never called on null. UnsetValue is
            // checked separately because its text is not empty. In all three cases DoNothing
            // leaves the target as it is.
            if (value == null || string.IsNullOrEmpty(value.ToString()) || value == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            // Parses with the thread's current culture, not the culture argument. Text that is not
            // a number throws FormatException.
            double percent = double.Parse(value.ToString()) * 100;
            return percent + "%";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Edits in the target are never written back to the source.
            return Binding.DoNothing;
        }
    }
}

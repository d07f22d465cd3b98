/*
 * Turns a bound boolean into the label "Conference" for true and "Transfer" for false, and into an
 * empty string while the binding has no value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.CallWell
{
    public class ConferenceTextConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue)
            {
                return string.Empty;
            }

            // Any non-null value other than a bool throws InvalidCastException on this cast.
            if ((bool)value)
            {
                return "Conference";
            }

            return "Transfer";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning Binding.DoNothing leaves the source unchanged if the binding ever pushes a
            // value back.
            return Binding.DoNothing;
        }
    }
}

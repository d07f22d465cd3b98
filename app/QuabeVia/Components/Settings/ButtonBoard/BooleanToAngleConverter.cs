/*
 * One-way WPF converter mapping true to an angle of 0 and false to -90, both returned as boxed
 * ints.
 */
using DrameNix.Common.Converters;
using System;
using System.Globalization;
using System.Windows.Data;

namespace QuabeVia.Components.Settings.ButtonBoard
{
    public class BooleanToAngleConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {

            // The direct cast throws for a null or non-bool value.
            return (bool)(value) ? 0 : -90;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

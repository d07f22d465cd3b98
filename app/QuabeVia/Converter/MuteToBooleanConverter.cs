/*
 * Gives true for an integer volume below CutoffVolume and false for an unset value or any larger
 * volume; converting back does nothing.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace QuabeVia.Converter
{
    [ValueConversion(typeof(int), typeof(bool))]
    public class MuteToBooleanConverter : DrameNix.Common.Converters.CachedMarkupExtension, IValueConverter
    {
        public const int CutoffVolume = 1;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
            {
                return false;
            }
            // The value must be a boxed int. With CutoffVolume 1, a volume of 0 gives true and any
            // volume of 1 or more gives false.
            return (int)value < CutoffVolume;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

/*
 * Turns an integer volume into a Visibility for WPF bindings. Volumes below CutoffVolume show the
 * element, while larger volumes or an unset value collapse it, and converting back is ignored.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace QuabeVia.Converter
{
    [ValueConversion(typeof(int), typeof(bool))]
    public class MuteToVisibilityConverter : DrameNix.Common.Converters.CachedMarkupExtension, IValueConverter
    {
        public const int CutoffVolume = 1;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == DependencyProperty.UnsetValue)
            {
                return Visibility.Collapsed;
            }
            // The value must be a boxed int. With CutoffVolume 1, a volume of 0 gives Visible and
            // 1 or more gives Collapsed.
            return (int)value < CutoffVolume ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

/*
 * Shows a mute indicator when an integer volume falls below CutoffVolume and hides it otherwise.
 */
using System;
using System.Windows;
using System.Windows.Data;

using DrameNix.Common.Converters;

namespace QuabeVia.Converter
{
    [ValueConversion(typeof(int), typeof(bool))]
    public class MuteToVisibilityConverter : CachedMarkupExtension, IValueConverter
    {
        /// <summary>
        /// With a cutoff of 1, only volumes of 0 or less count as muted, so a volume of 1 hides the
        /// indicator.
        /// </summary>
        public const int CutoffVolume = 1;

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An unset binding hides the indicator instead of leaving it as it was. Any other
            // value must be a boxed int.
            if (value == DependencyProperty.UnsetValue)
            {
                return Visibility.Collapsed;
            }
            return ((int)value < CutoffVolume) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

/*
 * Flips the Visibility returned by UsableToVisibilityConverter, so an element shows exactly when
 * that converter would hide it; the static Instance lets bindings share one converter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DrameNix.Common.Converters
{
    public class InvertedUsableToVisibilityConverter : CachedMarkupExtension, IValueConverter
    {
        private readonly UsableToVisibilityConverter _converter = new UsableToVisibilityConverter();

        public static InvertedUsableToVisibilityConverter Instance { get; }

        static InvertedUsableToVisibilityConverter()
        {
            Instance = new InvertedUsableToVisibilityConverter();
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only Visible becomes Collapsed; any other result, Hidden included, becomes Visible.
            return ((Visibility)_converter.Convert(value, targetType, parameter, culture)) == Visibility.Visible
                ? Visibility.Collapsed
                : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

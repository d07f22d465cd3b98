/*
 * Gives the opposite visibility of UsableToVisibilityConverter by delegating to it and flipping
 * the result, for one-way bindings.
 */
namespace QuabeVia.Components.DialBoard
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using DrameNix.Common.Converters;

    public class InvertedUsableToVisibilityConverter : CachedMarkupExtension, IValueConverter
    {
        public static InvertedUsableToVisibilityConverter Instance { get; } = new InvertedUsableToVisibilityConverter();

        private readonly UsableToVisibilityConverter _converter = new UsableToVisibilityConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Visible becomes Collapsed and any other result becomes Visible, so an inner Hidden
            // also ends up Visible. The cast needs the inner converter to return a Visibility.
            return (Visibility)_converter.Convert(value, targetType, parameter, culture) == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Reverse conversion is ignored, so the binding is one-way.
            return Binding.DoNothing;
        }
    }
}

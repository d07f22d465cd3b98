/*
 * One-way WPF converter that turns true into the application resource keyed
 * MetroPalette.HighlightBrush, and anything else, including false, null or a non-bool, into the
 * TransparentBrush resource. FindResource throws if a key is missing, and ConvertBack returns
 * Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using C9Theme;

namespace QuabeVia.Components.Settings.ButtonBoard
{
    public class BoolToBackgroundConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool boolValue && boolValue)
            {
                return System.Windows.Application.Current.FindResource(MetroPalette.HighlightBrush);
            }
            return System.Windows.Application.Current.FindResource(MetroPalette.TransparentBrush);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

/*
 * One-way WPF converter giving full opacity 1.0 for true and half opacity 0.5 for false;
 * ConvertBack leaves the source unchanged.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using MahApps.Metro;

namespace QuabeVia.Components.Settings.ButtonBoard
{
    public class BooleanToOpacityConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-bool value makes the cast throw.
            return (bool) value ? 1D : 0.5D;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

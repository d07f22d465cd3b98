/*
 * Hides board entries of the Separator and GoToPage call button types by returning Collapsed, and
 * shows every other type. It is a one-way converter, since ConvertBack returns Binding.DoNothing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Settings.ButtonBoard.CallButtons
{
    public class CallButtonTypeToVisibilityConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed CallButtonType; any other type makes the cast throw.
            if ((CallButtonType) value == CallButtonType.Separator ||
                (CallButtonType) value == CallButtonType.GoToPage)
                return Visibility.Collapsed;
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

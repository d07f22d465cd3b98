/*
 * Converts a Border to a bool for XAML bindings: true when its Name is "Bd", otherwise false.
 * Converting back does nothing.
 */
using System.Windows.Controls;
using DrameNix.Common.Converters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    public class AncestorConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Border border = value as Border;

            // The name comparison is exact and case-sensitive, so a Border named "bd" yields
            // false.
            return border.Name == "Bd";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

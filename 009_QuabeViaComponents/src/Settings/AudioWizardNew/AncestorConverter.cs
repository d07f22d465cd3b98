/*
 * Returns true when the bound value, cast to Border, is named "Bd"; a value that is not a Border
 * makes the cast throw, and ConvertBack leaves the source untouched.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
    public class AncestorConverter: CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
           return ((Border)value).Name=="Bd";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

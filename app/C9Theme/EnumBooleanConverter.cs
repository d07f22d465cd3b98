/*
 * Converts to true when the bound value equals the converter parameter, or when both are null. It
 * converts back to the parameter only when the target reports true; any other value returns
 * Binding.DoNothing and leaves the source unchanged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace C9Theme;

[ExcludeFromCodeCoverage]
public class EnumBooleanConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value == null && parameter == null)
        {
            return true;
        }

        if (value == null || parameter == null)
        {
            return false;
        }

        return value.Equals(parameter);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return value.Equals(true) ? parameter : Binding.DoNothing;
    }
}

/*
 * One-way converter from an enum value to the name of its member, returning an empty string for
 * null.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;

namespace C9Theme;

[ExcludeFromCodeCoverage]
public class EnumToStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        try
        {
            // A value that is not an enum makes Enum.GetName throw; the catch below then falls
            // through to an empty string.
            return value != null ? Enum.GetName(value.GetType(), value) : string.Empty;
        }
        catch
        {
            // ignored
        }

        return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        return Binding.DoNothing;
    }
}

/*
 * Decides whether a text element is shown. It is Visible only when the flag at index 1 is false
 * and the string at index 0 has non-whitespace content.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.VirtualCtiRemoteControl;

public class NullOrEmptyToVisibilityConverter : CachedMarkupExtension, IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Inputs that bindings have not supplied yet collapse the element before either cast runs.
        if (values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue)
        {
            return Visibility.Collapsed;
        }

        var value = (string)values[0];
        var collectionsVisible = (bool)values[1];
        
        if (!collectionsVisible && !string.IsNullOrWhiteSpace(value))
        {
            return Visibility.Visible;
        }

        return Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

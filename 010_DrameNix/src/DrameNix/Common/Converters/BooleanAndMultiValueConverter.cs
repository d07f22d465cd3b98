namespace DrameNix.Common.Converters;

using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

/// <summary>
/// A multi-value converter that performs a logical AND operation on a collection of boolean values.
/// </summary>
public class BooleanAndMultiValueConverter : CachedMarkupExtension, IMultiValueConverter
{
    /// <inheritdoc />
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
 // Any value that is not a boxed true, null included, makes the result false; an empty array gives
 // true.
 if (values != null)
            return values.All(b => b is true);
        return false;
    }

    /// <inheritdoc />
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

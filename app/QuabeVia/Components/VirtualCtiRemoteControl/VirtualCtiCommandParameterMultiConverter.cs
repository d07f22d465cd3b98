/*
 * Packs the first two bound values and the converter parameter into a new three-element array. The
 * first two slots follow the order in which InitiateCallCommand reads its string and bool.
 * Converting back is unsupported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using DrameNix.Common.Converters;

namespace QuabeVia.Components.VirtualCtiRemoteControl;

public class VirtualCtiCommandParameterMultiConverter : CachedMarkupExtension, IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        return new[] {values[0], values[1], parameter}.Clone();
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}

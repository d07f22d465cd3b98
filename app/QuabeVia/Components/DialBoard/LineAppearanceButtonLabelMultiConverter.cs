/*
 * Turns two bound values into a line appearance button label by passing their string forms to
 * C2CExtensions.LineAppearanceButtonLabel.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using QuabeVia.Components.Pbx;
using C9CallTypes.Pbx.Utility;

namespace QuabeVia.Components.DialBoard
{
    public class LineAppearanceButtonLabelMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Any(v => Equals(v, DependencyProperty.UnsetValue)))
            {
                return Binding.DoNothing;
            }

            // Null elements reach the helper as null strings rather than stopping the conversion.
            // A null array or any unset value returns Binding.DoNothing.
            return C2CExtensions.LineAppearanceButtonLabel(values[0]?.ToString(), values[1]?.ToString());
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

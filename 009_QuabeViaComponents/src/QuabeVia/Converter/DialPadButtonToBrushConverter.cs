/*
 * Picks the background brush for one dial pad button. It uses three bound values and the button's
 * own enum value, which arrives as the converter parameter. A selected or toggled state wins over
 * mouse-over, and mouse-over wins over the transparent brush.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using DrameNix.Common.Converters;

using C9Theme;

namespace QuabeVia.Converter
{
    public class DialPadButtonToBrushConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // While any binding is still unset, the target gets false instead of a brush.
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return false;
            }

            var selectedButtonValue = (DrameNix.Common.CallWell.DialPadButtonPadButtonEnum)values[0];
            var buttonValue = (DrameNix.Common.CallWell.DialPadButtonPadButtonEnum)parameter;

            var isToggled = (bool)values[1];
            var isMouseOver = (bool)values[2];

            // Equals compares the boxed enum values. So when values[0] and the parameter hold the
            // same member, the toggled brush is shown even if isToggled is false.
            return (Equals(selectedButtonValue, buttonValue) || isToggled)
                ? Application.Current.FindResource(MetroPalette.ToggledBackgroundBrush)
                : (isMouseOver)
                    ? Application.Current.FindResource(MetroPalette.HoverBackgroundBrush)
                    : Application.Current.FindResource(MetroPalette.TransparentBrush);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

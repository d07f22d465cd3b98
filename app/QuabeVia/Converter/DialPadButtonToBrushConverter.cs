/*
 * Picks the background brush for one dial pad button from the selected button, the speaker mode
 * flag and the hover flag. The converter parameter identifies which button is being drawn. Toggled
 * beats hover, and hover beats transparent. Each brush is looked up by its palette key in
 * application resources.
 */
namespace QuabeVia.Converter
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    using DrameNix.Common.Converters;
    using DrameNix.Common.CallWell;
    using C9Theme;

    public class DialPadButtonToBrushConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!values.Any(v => v == DependencyProperty.UnsetValue))
            {
                var selectedButton = (DialPadButtonPadButtonEnum)values[0];
                // The parameter must be a boxed DialPadButtonPadButtonEnum; any other type fails
                // the cast.
                var currentButton = (DialPadButtonPadButtonEnum)parameter;
                var hasSpeakerMode = (bool)values[1];
                var mouseOver = (bool)values[2];

                // While speaker mode is on, every button gets the toggled brush, not only the
                // selected one.
                if (Equals(selectedButton, currentButton) || hasSpeakerMode)
                {
                    return Application.Current.FindResource(MetroPalette.ToggledBackgroundBrush);
                }

                if (mouseOver)
                {
                    return Application.Current.FindResource(MetroPalette.HoverBackgroundBrush);
                }

                return Application.Current.FindResource(MetroPalette.TransparentBrush);
            }

            // When any bound value is unset, the result is the boolean false rather than a brush.
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) => throw new NotSupportedException();
    }
}

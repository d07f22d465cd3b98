// Written from its callers, the virtual console's blink behaviours: the brush of a packet's colour
// field, named by the converter parameter (BackgroundColor, BlinkBackgroundColor,
// BlinkIconBackgroundColor), as the LED background converter picks it.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace C9CloudHub.Wpf.VirtualCloudHub.Converters
{
    public class FieldToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue || parameter == null) return Binding.DoNothing;

            return CloudHubBrushes.Brushes[0xFFFFFF & (int) value.GetReflectedField<uint>(parameter.ToString())];
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

/*
 * Turns CloudHub button and LED data into WPF display values: icon resources, icon brushes, cancel
 * visibility, LED opacity, flat or animated LED colors and background brushes. Each converter
 * reads a field of the bound object named by the converter parameter, using GetReflectedField, and
 * maps it through the CloudHubSettings tables or the application resources. The icon converters
 * take the resource key or the color from the text of the Icon enum name, so they depend on the
 * underscores in those names. Multi-value converters expect the source object first and, for icon
 * arrays, an index second. Single-value ConvertBack returns Binding.DoNothing; multi-value
 * ConvertBack throws.
 */
using DrameNix.Common.Converters;
using DrameNix.Common.DialPadState.CloudHub;
using C9Theme;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Packet = DrameNix.Common.DialPadState.CloudHub.Packet;

namespace QuabeVia.Components.ButtonBoard.CloudHub.VirtualCloubHubConverters
{
    public class FieldToSingleIconConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue || parameter == null)
            {
                return Binding.DoNothing;
            }

            // The parameter names a byte field on value, and the byte is cast to Icon. A byte with
            // no matching member still casts, and its ToString gives the number.
            CloudHubSettings.Icon icon = (CloudHubSettings.Icon)value.GetReflectedField<byte>(parameter.ToString());
            if (icon == CloudHubSettings.Icon.None)
            {
                return null;
            }

            // The resource key is the part of the enum name before the first underscore; a name
            // A_B_C looks up the resource A.
            string[] splittedKey = icon.ToString().Split('_');
            if (splittedKey.Length != 0)
            {
                return Application.Current.FindResource(splittedKey[0]);
            }

            return null;
        }


        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    public class FieldToIconConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or UnsetValue among the values, or a missing parameter, leaves the target
            // unchanged.
            if (values == null || values.Any(v => v == null || v == DependencyProperty.UnsetValue) || parameter == null)
            {
                return Binding.DoNothing;
            }

            // values[0] carries a byte array field named by the parameter, and values[1] is an
            // index parsed from its string form. With index 2, the third byte is taken. A
            // non-numeric index makes int.Parse throw, and an index past the end throws
            // IndexOutOfRangeException.
            CloudHubSettings.Icon icon = (CloudHubSettings.Icon)values[0].GetReflectedField<byte[]>(parameter.ToString())[int.Parse(values[1].ToString())];
            if (icon == CloudHubSettings.Icon.None)
            {
                return null;
            }

            string[] splittedKey = icon.ToString().Split('_');
            if (splittedKey.Length != 0)
            {
                return Application.Current.FindResource(splittedKey[0]);
            }

            return null;
        }

        public object[] ConvertBack(object
            value, Type[] targetTypes,
            object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class FieldToIconBrushConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Any(v => v == null || v == DependencyProperty.UnsetValue) || parameter == null)
            {
                return Binding.DoNothing;
            }

            CloudHubSettings.Icon icon = (CloudHubSettings.Icon)values[0].GetReflectedField<byte[]>(parameter.ToString())[int.Parse(values[1].ToString())];
            // None falls back to the theme foreground brush, as does any name with neither marker
            // below.
            if (icon == CloudHubSettings.Icon.None)
            {
                return Application.Current.FindResource(MetroPalette.ForegroundBrush);
            }

            // The color comes from the lower-cased enum name. _blue_ is checked before _red_, so a
            // name containing both gets the blue brush.
            if (icon.ToString().ToLowerInvariant().Contains("_blue_"))
            {
                // Colors maps a Color to a uint. That uint, cast to int and not masked here, is
                // the key into Brushes.
                return CloudHubSettings.Brushes[(int)CloudHubSettings.Colors[CloudHubSettings.Color.Blue]];
            }

            if (icon.ToString().ToLowerInvariant().Contains("_red_"))
            {
                return CloudHubSettings.Brushes[(int)CloudHubSettings.Colors[CloudHubSettings.Color.Red]];
            }

            return Application.Current.FindResource(MetroPalette.ForegroundBrush);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class FieldToIconCancelVisibilityConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Any(v => v == null || v == DependencyProperty.UnsetValue) || parameter == null)
            {
                return Binding.DoNothing;
            }

            CloudHubSettings.Icon icon = (CloudHubSettings.Icon)values[0].GetReflectedField<byte[]>(parameter.ToString())[int.Parse(values[1].ToString())];

            // Visible only when the lower-cased icon name ends with _mute; None and all other
            // icons collapse.
            return icon.ToString().ToLowerInvariant().EndsWith("_mute") ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class FieldToByteIconBrushConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue || parameter == null)
            {
                return Binding.DoNothing;
            }

            // Reads a single byte field instead of an array entry and checks only for _blue_. Red
            // names, None and everything else get the foreground brush.
            CloudHubSettings.Icon icon = (CloudHubSettings.Icon)value.GetReflectedField<byte>(parameter.ToString());
            if (icon.ToString().ToLowerInvariant().Contains("_blue_"))
            {
                return CloudHubSettings.Brushes[(int)CloudHubSettings.Colors[CloudHubSettings.Color.Blue]];
            }

            return Application.Current.FindResource(MetroPalette.ForegroundBrush);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    public class LedToOpacityConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue || parameter == null)
            {
                return Binding.DoNothing;
            }

            CloudHubSettings.Intensity rawIntensity = CloudHubSettings.Intensity.Off;
            // The named field holds an LED packet. Its raw Intensity is matched against the values
            // of the Intensities table to recover the Intensity key.
            Packet.LedDataUsbPacket packet = value.GetReflectedField<Packet.LedDataUsbPacket>(parameter.ToString());
            // The first key whose table value equals the packet's intensity wins. With no match,
            // rawIntensity stays Off.
            foreach (CloudHubSettings.Intensity item in CloudHubSettings.Intensities.Keys)
            {
                if (CloudHubSettings.Intensities[item] == packet.Intensity)
                {
                    rawIntensity = item;
                    break;
                }
            }

            // Dim, Low and Medium give 0.2, 0.5 and 0.8. Off, an unmatched intensity and any other
            // level fall through to full opacity 1.
            switch (rawIntensity)
            {
                case CloudHubSettings.Intensity.Dim:
                    return 0.2;
                case CloudHubSettings.Intensity.Low:
                    return 0.5;
                case CloudHubSettings.Intensity.Medium:
                    return 0.8;
            }

            return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    public class LedToColorConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue || parameter == null)
            {
                return Binding.DoNothing;
            }

            Packet.LedDataUsbPacket packet = value.GetReflectedField<Packet.LedDataUsbPacket>(parameter.ToString());
            // Equal main and blink colors mean no blinking, so a flat brush is returned. Its key
            // is the color's low 24 bits, so 0xFF00FF00 becomes 0x00FF00.
            if (packet.Color == packet.BlinkColor)
            {
                return CloudHubSettings.Brushes[0xFFFFFF & (int)packet.Color];
            }

            // Otherwise a new brush fades from Color to BlinkColor, one cycle taking BlinkRate
            // seconds, so a rate of 0.5 gives half-second cycles. AutoReverse is not set, so each
            // repeat jumps back to From.
            System.Windows.Media.Animation.ColorAnimation animation = new System.Windows.Media.Animation.ColorAnimation();
            // GetColor returns null for a color missing from the Colors table, and that end of the
            // animation is then left unset.
            animation.From = GetColor(0xFFFFFFu & packet.Color);
            animation.To = GetColor(0xFFFFFFu & packet.BlinkColor);
            animation.Duration = new Duration(TimeSpan.FromSeconds(packet.BlinkRate));
            animation.RepeatBehavior = System.Windows.Media.Animation.RepeatBehavior.Forever;

            System.Windows.Media.SolidColorBrush brush = new System.Windows.Media.SolidColorBrush();
            brush.BeginAnimation(System.Windows.Media.SolidColorBrush.ColorProperty, animation);

            return brush;
        }

        /// <summary>
        /// Returns a color only when the masked value is one of the Colors table values. The uint
        /// is read as ARGB through System.Drawing, but only red, green and blue are kept, so the
        /// result is opaque; 0x0000FF gives R 0, G 0, B 255.
        /// </summary>
        private System.Windows.Media.Color? GetColor(uint color)
        {
            if (CloudHubSettings.Colors.ContainsValue(color))
            {
                foreach (CloudHubSettings.Color item in CloudHubSettings.Colors.Keys)
                {
                    if (CloudHubSettings.Colors[item] == color)
                    {
                        System.Drawing.Color display = System.Drawing.Color.FromArgb((int)color);
                        return System.Windows.Media.Color.FromRgb(display.R, display.G, display.B);
                    }
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    public class LedBackgroundConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Unlike the other converters, missing inputs return the transparent brush instead of
            // leaving the target unchanged.
            if (values == null || values.Any(v => v == null || v == DependencyProperty.UnsetValue) || parameter == null)
            {
                return CloudHubSettings.Brushes[0xFFFFFF & (int)CloudHubSettings.Colors[CloudHubSettings.Color.Transparent]];
            }

            Packet.LedDataUsbPacket packet;
            object rawPacket = values[0];
            // A first value that is not an LED packet also returns the transparent brush.
            if (rawPacket is Packet.LedDataUsbPacket)
            {
                packet = (Packet.LedDataUsbPacket)rawPacket;
            }
            else
            {
                return CloudHubSettings.Brushes[0xFFFFFF & (int)CloudHubSettings.Colors[CloudHubSettings.Color.Transparent]];
            }

            // values[1] must be a bool, or the cast throws InvalidCastException. Unchecked shows
            // the blink color and checked shows the main color, each masked to 24 bits to form the
            // Brushes key.
            bool isChecked = (bool)values[1];
            if (!isChecked)
            {
                return CloudHubSettings.Brushes[0xFFFFFF & (int)packet.BlinkColor];
            }
            else
            {
                return CloudHubSettings.Brushes[0xFFFFFF & (int)packet.Color];
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

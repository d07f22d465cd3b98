/*
 * Turns an LedDataUsbPacket into a brush. The packet is read by reflection from the bound object
 * through the field named by the parameter. If the main and blink colors are equal, it returns the
 * shared brush for that color. Otherwise it builds a new SolidColorBrush whose Color is animated
 * from the main color to the blink color over BlinkRate seconds, repeating forever.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media.Animation;
using DrameNix.Common.Converters;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Wpf.VirtualCloudHub.Converters
{
    public class LedToColorConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || value == DependencyProperty.UnsetValue || parameter == null) return Binding.DoNothing;

            var led = value.GetReflectedField<Contracts.Packets.LedDataUsbPacket>(parameter.ToString());

            // The comparison uses the unmasked values, while the brush index uses only the low 24
            // bits.
            if (led.Color == led.BlinkColor)
                return CloudHubBrushes.Brushes[0xFFFFFF & (int) led.Color];

            // Each call with differing colors creates a new brush and animation. Without
            // AutoReverse, each repeat jumps back to From. Example: BlinkRate 2 gives a two-second
            // fade per cycle.
            var sb = new ColorAnimation
            {
                From = GetColor(0xFFFFFFu & led.Color),
                To = GetColor(0xFFFFFFu & led.BlinkColor),
                Duration = new Duration(TimeSpan.FromSeconds(led.BlinkRate)),
                RepeatBehavior = RepeatBehavior.Forever
            };

            var brush = new System.Windows.Media.SolidColorBrush();

            brush.BeginAnimation(System.Windows.Media.SolidColorBrush.ColorProperty, sb);

            return brush;
        }

        private System.Windows.Media.Color? GetColor(uint color)
        {
            // Returns null when the masked value is not among the Colors values. A null From or To
            // makes the animation use the brush's base color for that end.
            if (Colors.ContainsValue(color))
                foreach (var c in Colors.Keys)
                {
                    if (Colors[c] != color) continue;

                    var col = System.Drawing.Color.FromArgb((int) color);

                    // Only R, G and B are kept, so the resulting color is always fully opaque.
                    return System.Windows.Media.Color.FromRgb(col.R, col.G, col.B);
                }

            return null;
        }

        /// <summary>
        /// Returning DoNothing leaves the source untouched on a two-way update.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

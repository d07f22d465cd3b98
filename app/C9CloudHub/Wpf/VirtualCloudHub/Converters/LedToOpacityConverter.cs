/*
 * Maps an LED packet's raw Intensity byte to an opacity. The byte is matched against the
 * Intensities values to find its Intensity key. Low, Medium and High give 0.2, 0.5 and 0.8, and
 * any other key gives 1.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using static C9CloudHub.Contracts.CloudHubSettings;

namespace C9CloudHub.Wpf.VirtualCloudHub.Converters
{
    public class LedToOpacityConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or unset input, or a null parameter, leaves the target unchanged.
            if (value == null || value == DependencyProperty.UnsetValue || parameter == null) return Binding.DoNothing;

            // The converter parameter names the packet field read by reflection from the bound
            // object.
            var led = value.GetReflectedField<Contracts.Packets.LedDataUsbPacket>(parameter.ToString());

            var intensity = Intensity.None;

            // The first key whose value matches wins; a byte with no match stays None.
            foreach (var i in Intensities.Keys)
            {
                if (Intensities[i] != led.Intensity) continue;

                intensity = i;
                break;
            }

            // Example: if the byte equals the value stored for Medium, the result is 0.5. A byte
            // that matches no entry stays None and falls through to 1.
            switch (intensity)
            {
                case Intensity.Low:
                    return 0.2;
                case Intensity.Medium:
                    return 0.5;
                case Intensity.High:
                    return 0.8;
            }

            // Off (None) gives full opacity 1.
            return 1;
        }

        /// <summary>
        /// Updates from the target never reach the source.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

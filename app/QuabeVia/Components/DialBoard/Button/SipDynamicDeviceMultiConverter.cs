/*
 * Multi-binding converter that chooses which audio device target to show as short text. It prefers
 * values[0], then values[1], and falls back to values[2], skipping any binding that is still
 * unset.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using MineTra.Contracts;

using DrameNix.Common.Converters;

namespace QuabeVia.Components.DialBoard.Button
{
    public class SipDynamicDeviceMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[2] is the required fallback; when it or the whole array is missing,
            // Binding.DoNothing leaves the target property unchanged.
            if (values == null || !values.Any() || values[2] == DependencyProperty.UnsetValue)
            {
                return Binding.DoNothing;
            }

            var favoriteOrFallbackValue = (AudioDeviceTarget)values[2];

            if (values[0] == DependencyProperty.UnsetValue)
            {
                if (values[1] != DependencyProperty.UnsetValue)
                    return ((AudioDeviceTarget)values[1]).ToShortString();
                else
                    return favoriteOrFallbackValue.ToShortString();
            }
            else
            {
                return ((AudioDeviceTarget)values[0]).ToShortString();
            }
        }

        /// <summary>
        /// One-way only; the shown text is never converted back into a target.
        /// </summary>
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

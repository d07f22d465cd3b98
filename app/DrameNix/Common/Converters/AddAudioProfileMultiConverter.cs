/*
 * WPF multi-value converter that combines two flags and three device usability modes into one
 * boolean. Binding back is not supported.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Components.Audio;
using MineTra.Contracts;
using NLog;

namespace DrameNix.Common.Converters
{
    public class AddAudioProfileMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null array or any unset binding value gives false before any cast is tried.
            if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return false;
            }

            // Expects exactly six values in this order. A wrong type throws InvalidCastException,
            // and fewer values throw IndexOutOfRangeException.
            var isVm = (bool) values[0];
            var isAdm = (bool) values[1];
            var handsetMode = (DeviceUsableMode) values[2];
            var headsetMode = (DeviceUsableMode) values[3];
            var speakerFlag = (bool) values[4];
            var speakerPhoneMode = (DeviceUsableMode) values[5];

            // True when either flag is set or the handset or headset is NotUsable. The
            // speakerphone mode only counts when the speaker flag is true.
            return isVm ||
                   isAdm ||
                   handsetMode == DeviceUsableMode.NotUsable ||
                   headsetMode == DeviceUsableMode.NotUsable ||
                   (speakerFlag &&
                    speakerPhoneMode == DeviceUsableMode.NotUsable);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

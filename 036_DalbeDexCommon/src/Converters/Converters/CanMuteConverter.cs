/*
 * Maps a single bound CallUiStates value to whether muting is possible, using the CanMute
 * extension on that state.
 */
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace DalbeDex.Common.Converters.Converters
{
    [ValueConversion(typeof(CallUiStates), typeof(bool))]
    public class CanMuteConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and UnsetValue yield false before the unboxing cast is reached, because that
            // cast cannot handle either value.
            return value != null && value != DependencyProperty.UnsetValue && ((CallUiStates)value).CanMute();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing leaves the source untouched if the binding writes back.
            return Binding.DoNothing;
        }
    }
}

/*
 * Shows an element only while a call is CallPending or RemoteRinging; null, unset or any other
 * state collapses it.
 */
using System;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;

namespace DalbeDex.Common.Converters.Converters
{
    [ValueConversion(typeof(CallUiStates), typeof(Visibility))]
    public class PbxCallStateIsCallingConverter : CachedMarkupExtension, IValueConverter
    {
        /// <summary>
        /// The null and unset checks come before the cast, which would otherwise throw on them.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {            
            return value != null && value != DependencyProperty.UnsetValue && ((CallUiStates)value == CallUiStates.CallPending || (CallUiStates)value == CallUiStates.RemoteRinging)
                ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Binding.DoNothing leaves the source unchanged if a two-way binding writes back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

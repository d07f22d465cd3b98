/*
 * Shows an element only while the call state is Online; null, unset or any other state collapses
 * it.
 */
using System;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;

namespace DalbeDex.Common.Converters.Converters
{
    [ValueConversion(typeof(CallUiStates), typeof(Visibility))]
    public class PbxCallStateIsOnlineConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {            
            // Null and unset are tested first because the enum cast would throw on them.
            return value != null && 
                   value != DependencyProperty.UnsetValue && 
                   (CallUiStates)value == CallUiStates.Online
                ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Binding.DoNothing keeps the source unchanged on a write-back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

/*
 * Enables a dial pad button from the bound call UI state: true only for Held, HeldState and
 * Dialing, and false for every other state.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using DrameNix.Common.Converters;

namespace C9CallTypes.Pbx.Wpf.Converters
{
    public class CallStateDialPadButtonEnableConverter : CachedMarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or unset leaves the target unchanged rather than disabling the button.
            if (value == null || value == DependencyProperty.UnsetValue)
                return Binding.DoNothing;

            // Any value that is not a boxed CallUiStates makes this cast throw.
            var state = (CallUiStates)value;

            return state is CallUiStates.Held or CallUiStates.HeldState or CallUiStates.Dialing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

/*
 * Reports whether a call can be held or resumed by casting three bound values to CallModel and
 * asking CallModel.CanHoldOrResume; any unset input gives false.
 */
using C9CallTypes.Pbx.Services.CallManager;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DalbeDex.Common.Converters.Converters
{
    public class CanHoldOrResumeMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Needs at least five values; indexes 1 and 2 are not read.
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                // An unset value would fail the CallModel casts below, so the result falls back to
                // false.
                return false;
            }
            // Index 0 is the call, 3 the focused call and 4 the other call.
            var callModel = (CallModel)values[0];
            var callModelFocused = (CallModel)values[3];
            var callModelOther = (CallModel)values[4];

            return callModel.CanHoldOrResume(callModelFocused, callModelOther);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The converter is one-way only, so a two-way binding that writes back reaches this
            // throw.
            throw new NotImplementedException();
        }
    }
}

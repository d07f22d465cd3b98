/*
 * Reports whether a conference hold is possible by calling CanConferenceHold on the first bound
 * call model. The fourth and fifth bound values are passed as the focused and other calls. Any
 * unset value gives false.
 */
using C9CallTypes.Pbx.Services.CallManager;
using DrameNix.Common.Converters;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DalbeDex.Common.Converters.Converters
{
    public class ConferenceHoldMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return false;
            }
            // At least five values must be bound, because the fifth is read by index directly;
            // fewer values throw.
            var callModel = (CallModel)values[0];
            var callModelFocused = (CallModel)values[3];
            var callModelOther = (CallModel)values[4];

            return callModel.CanConferenceHold(callModelFocused, callModelOther);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

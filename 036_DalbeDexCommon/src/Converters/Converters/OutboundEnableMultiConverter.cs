/*
 * Multi-binding converter that enables outbound calling only when there is no overall, active or
 * held call and the hold-selected call is either absent or in the SoftKeyCycleCalling state.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;

namespace DalbeDex.Common.Converters.Converters
{
    public class OutboundEnableMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                // While any binding is unset the result is true, so the control stays enabled.
                return true;
            }

            var overallCallModel = (CallModel)values[0];
            var activeCallModel = (CallModel)values[1];
            var heldCallModel = (CallModel)values[2];
            var holdSelectedCallModel = (CallModel)values[3];

            // Example: with no overall, active or held call, a hold-selected call in
            // SoftKeyCycleCalling gives true. The same call in any other state gives false.
            var callStatus = holdSelectedCallModel == null
                             || holdSelectedCallModel.CallState == CallUiStates.SoftKeyCycleCalling;

            return callStatus 
                   && overallCallModel == null 
                   && activeCallModel == null 
                   && heldCallModel == null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Multi-binding converter that returns whether a hold transfer is allowed, as decided by
 * CanTransferHold on the first bound model. Any unset binding gives false.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using C9CallTypes.Pbx.Services.CallManager;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;

namespace DalbeDex.Common.Converters.Converters
{
    public class TransferHoldMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return false;
            }

            // Reads bindings 0, 3 and 4 as call models; bindings 1 and 2 take part only in the
            // unset check above.
            var isViewOnly = (CallModel)values[0];
            var heldCallModel = (CallModel)values[3];
            var holdSelectedCallModel = (CallModel)values[4];

            return isViewOnly.CanTransferHold(heldCallModel, holdSelectedCallModel);
        }

        /// <summary>
        /// One-way only; binding back throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

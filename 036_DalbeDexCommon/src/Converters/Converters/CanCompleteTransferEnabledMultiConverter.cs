/*
 * Decides, as a bool for a WPF multi-binding, whether completing a transfer is allowed. The first
 * three bound values are cast to CallModel and passed to CanCompleteTransfer on the first. Any
 * unset binding value, or an AdHoc invoke mode, short-circuits to false.
 */
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Converters;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DalbeDex.Common.Converters.Converters
{
    public class CanCompleteTransferEnabledMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // DependencyProperty.UnsetValue appears while a binding source is not yet resolved, so
            // returning false keeps the result negative until every value is available.
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return false;
            }

            var callModelTransferTarget = (CallModel)values[0];
            var callModelTransferFocused = (CallModel)values[1];
            var callModelTransferedFocused = (CallModel)values[2];

            // The invoke mode is only inspected when more than five values are bound, and it is
            // then read from the fourth slot. With five or fewer values the mode never blocks the
            // result.
            if (values.Length > 5)
            {
                if (values[3] is DrameNix.Common.DialPadState.PbxInvokeMode pbxInvokeMode)
                {
                    if (pbxInvokeMode == DrameNix.Common.DialPadState.PbxInvokeMode.AdHoc)
                    {
                        return false;
                    }
                }
            }

            return callModelTransferTarget.CanCompleteTransfer(callModelTransferFocused, callModelTransferedFocused);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

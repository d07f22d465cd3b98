/*
 * Produces Visible or Collapsed for a transfer-complete element from the same bound values and
 * checks as the bool variant. Any unset value or an AdHoc invoke mode collapses it; otherwise
 * CanCompleteTransfer on the target call decides.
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
    public class CanCompleteTransferMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return Visibility.Collapsed;
            }

            var callModelTransferTarget = (CallModel)values[0]; // target
            var callModelTransferFocused = (CallModel)values[1]; // focused
            var callModelTransferedFocused = (CallModel)values[2]; // other

            // As in the bool variant, the mode in the fourth value is consulted only when more
            // than five values are bound.
            if (values.Length > 5)
            {
                if (values[3] is DrameNix.Common.DialPadState.PbxInvokeMode pbxInvokeMode)
                {
                    if (pbxInvokeMode == DrameNix.Common.DialPadState.PbxInvokeMode.AdHoc)
                    {
                        return Visibility.Collapsed;
                    }
                }
            }

            return callModelTransferTarget.CanCompleteTransfer(callModelTransferFocused, callModelTransferedFocused) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Conversion is one-way, so a binding that pushes a value back through this converter
            // throws.
            throw new NotImplementedException();
        }
    }
}

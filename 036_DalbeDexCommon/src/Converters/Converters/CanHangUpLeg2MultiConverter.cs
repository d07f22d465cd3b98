/*
 * Reports whether the second leg of a call may be hung up. AdHoc invoke mode allows it outright;
 * otherwise the call must be in a state other than Disconnecting or Unknown. Any unset bound value
 * gives false.
 */
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace DalbeDex.Common.Converters.Converters
{
    public class CanHangUpLeg2MultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return false;
            }
            var callModel = (CallModel)values[0];

            // The mode is read from the third value only when at least three are bound. An AdHoc
            // mode returns true even for a disconnecting call.
            if (values.Length > 2)
            {
                if (values[2] is DrameNix.Common.DialPadState.PbxInvokeMode pbxInvokeMode)
                {
                    return pbxInvokeMode == DrameNix.Common.DialPadState.PbxInvokeMode.AdHoc || CanEndLeg2(callModel);
                }
            }

            return CanEndLeg2(callModel);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private bool CanEndLeg2(CallModel callModel)
        {
            // For example, a call in Disconnecting yields false, and so does one whose state is
            // still Unknown.
            return callModel.CallState != CallUiStates.Disconnecting && callModel.CallState != CallUiStates.Unknown;
        }
    }
}

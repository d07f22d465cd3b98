/*
 * Reports whether hang-up is available by asking the first bound call model whether it can hang up
 * relative to the second, the active leg. When a third value is an AdHoc invoke mode, hang-up is
 * allowed regardless.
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
    public class CanHangUpMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return false;
            }

            var callModelHangup = (CallModel)values[0];
            var callModelActiveLeg = (CallModel)values[1];

            if (values.Length > 2)
            {
                if (values[2] is DrameNix.Common.DialPadState.PbxInvokeMode pbxInvokeMode)
                {
                    // CanHangUp is evaluated first, so it still runs even when the AdHoc mode
                    // alone would make the result true.
                    return callModelHangup.CanHangUp(callModelActiveLeg) || pbxInvokeMode == DrameNix.Common.DialPadState.PbxInvokeMode.AdHoc;
                }
            }

            return callModelHangup.CanHangUp(callModelActiveLeg);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}

/*
 * Multi-binding converter that returns whether the hold-selected call can join a conference as its
 * first leg. It returns false while any bound value is still unset.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DalbeDex.Common.Components.CallManager;
using DrameNix.Common.Converters;
using DrameNix.Common.Pbx.Models;
using DalbeDex.Common.Components.Services.PbxServices;

namespace DalbeDex.Common.Converters.Converters
{
    public class ConferenceLeg1JoinMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return false;
            }

            // Inputs in order are the hold-selected call state, the hold-selected call model and
            // the overall call state. CanJoinConferenceAsLeg1 makes the decision.
            var holdSelectedCallState = (CallUiStates)values[0];
            var holdSelectedCallModel = (CallModel)values[1];
            var overallCallState = (CallUiStates)values[2];
           
            return holdSelectedCallModel.CanJoinConferenceAsLeg1(holdSelectedCallState, overallCallState);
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

/*
 * Applies the same test as ConferenceLeg1JoinMultiConverter, but returns Visible when the
 * hold-selected call can join a conference as first leg. It returns Collapsed otherwise, including
 * while any bound value is unset.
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
    public class ConferenceLeg1VisibilityMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return Visibility.Collapsed;
            }

            // Expects the bindings in the order hold-selected state, hold-selected model, overall
            // state; any other order fails these casts.
            var holdSelectedCallState = (CallUiStates)values[0];
            var holdSelectedCallModel = (CallModel)values[1];
            var overallCallState = (CallUiStates)values[2];

            return holdSelectedCallModel.CanJoinConferenceAsLeg1(holdSelectedCallState, overallCallState) ? Visibility.Visible : Visibility.Collapsed;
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

/*
 * Folds a RingDownState (values[0]) and a line-state flag (values[1]) into one bool.
 */
using DrameNix.Common.Converters;
using C9StateMachine;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace QuabeVia.Converter
{
    /// <summary>
    /// Converts RingDownState and RingDown.IsLineState to Boolean
    /// </summary>
    public class RingDownStateToBooleanMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any input is unset, the target keeps its current value.
            if (values.Any(x => x == DependencyProperty.UnsetValue))
                return Binding.DoNothing;

            var state = (RingDownState)values[0];
            var isLineState = (bool)values[1];

            // Idle, PRing, URing, AllBusy and IHold always give true. UBusy and UHold give true
            // only when the line-state flag is false; for example, UHold with the flag true gives
            // false.
            return state.IsIdle ||
                   state.IsPRing ||
                   state.IsURing ||
                   state.IsAllBusy ||
                   (state.IsUBusy && !isLineState) ||
                   state.IsIHold ||
                   (state.IsUHold && !isLineState);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

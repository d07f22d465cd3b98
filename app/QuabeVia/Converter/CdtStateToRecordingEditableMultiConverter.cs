/*
 * Decides whether recording can be toggled on demand, using a pause flag in values[0] and a cached
 * CDT state in values[1]. The pause flag is checked first and turns editing off whatever the state
 * is.
 */
using System;
using System.Globalization;
using System.Reactive;
using System.Windows;
using System.Windows.Data;

using DrameNix.Common.Converters;

using C9StateMachine;

using QuabeVia.Components.DialBoard.Button;

namespace QuabeVia.Converter
{
    [ValueConversion(typeof(CdtState), typeof(bool))]
    public class CdtStateToRecordingEditableMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A first value that is not a bool counts as not paused.
            if (values[0] is bool isPaused && isPaused == true)
            {
                return false;
            }

            // While no state is known yet, editing stays allowed.
            if (values[1] == null || values[1] == DependencyProperty.UnsetValue)
            {
                return true;
            }

            // A value of any other type returns Binding.DoNothing. Otherwise the state itself
            // gives the answer.
            if (!(values[1] is CdtState cachedState))
            {
                return Binding.DoNothing;
            }

            return cachedState.CanToggleRecordingOnDemand();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}

/*
 * Decides whether a priority indicator is shown from a multi-binding. values[0] must be true, and
 * then values[1] is tested against each line state type in turn; only certain states of each type
 * give Visible. If values[1] matches none of those types, an optional third value holding the call
 * type lets intercom calls decide by their CallUiStates. Missing, false or unmatched input gives
 * Collapsed.
 */
using C9CallTypes.Pbx.Contracts.Services.PbxServices.Models;
using MineTra.Contracts;
using DrameNix.Common.Converters;
using C9StateMachine;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace QuabeVia.Converter
{
    public class PriorityToVisibilityConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // With fewer than two values there is no priority flag and state to combine, so the
            // indicator stays hidden.
            if (values == null || values.Length < 2)
            {
                return Visibility.Collapsed;
            }

            // The as-cast to bool? yields null for an unset or non-boolean value, which also hides
            // the indicator.
            var hasPriority = values[0] as bool?;
            if (hasPriority == null || !hasPriority.Value)
            {
                return Visibility.Collapsed;
            }

            var intercomState = values[1] as IntercomState;
            if (intercomState != null)
            {
                return (intercomState.IsIdle || intercomState.IsURing) ? Visibility.Visible : Visibility.Collapsed;
            }

            var shoutState = values[1] as ShoutDownState;
            if (shoutState != null)
            {
                return (shoutState.IsActive || shoutState.IsUBusy) ? Visibility.Visible : Visibility.Collapsed;
            }

            var ringdownState = values[1] as RingDownState;
            if (ringdownState != null)
            {
                return (ringdownState.IsIdle || ringdownState.IsUBusy || ringdownState.IsURing) ? Visibility.Visible : Visibility.Collapsed;
            }

            var cdtState = values[1] as CdtState;
            if (cdtState != null)
            {
                return (cdtState.IsIdle || cdtState.IsURing) ? Visibility.Visible : Visibility.Collapsed;
            }

            // This is reached only when values[1] is none of the state types above. For an
            // intercom call type, Offline or URing shows the indicator and other CallUiStates hide
            // it, while a state that is not a CallUiStates shows it.
            if (values.Length > 2)
            {
                var type = values[2]; //callType
                switch (type)
                {
                    case CallType.Intercom:
                        var callState = values[1];
                        if (callState is CallUiStates)
                        {
                            switch ((CallUiStates)callState)
                            {
                                case CallUiStates.Offline:
                                case CallUiStates.URing:
                                    return Visibility.Visible;
                            }
                            return Visibility.Collapsed;
                        }
                        return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

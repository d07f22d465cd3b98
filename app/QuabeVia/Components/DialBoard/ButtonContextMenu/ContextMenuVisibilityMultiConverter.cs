/*
 * Multi-value converter that can only hide a dial-board button's context menu. Every path returns
 * either Binding.DoNothing, which keeps the target's current value, or Visibility.Collapsed. Slot
 * 0 holds a call state, slot 1 a flag, slot 2 the dial pad item and slot 3 an optional pagination
 * item. Items on a paged layout are judged by whether they float and whether their state is in
 * activities; other items are judged by whether their state is call-well ready.
 */
namespace QuabeVia.Components.DialBoard.ButtonContextMenu
{
    using DrameNix.Common.Components.Pagination;
    using DrameNix.Contracts.Pagination;
    using DrameNix.Common.Converters;
    using DrameNix.Common.DialPadState;
    using C9StateMachine;
    using QuabeVia.Components.DialBoard.Button;
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;

    public class ContextMenuVisibilityMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        /// <inheritdoc />
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values == null || !values.Any())
            {
                return Binding.DoNothing;
            }

            // If slot 1 is unset or not a bool, the current Visibility is left untouched. Reading it
            // fails if fewer than two values are bound, so at least four bindings are assumed here.
            if(!(values[1] is bool flag) || !flag)
            {
                return Binding.DoNothing;
            }

            // When slot 3 holds a pagination item, the rules in this block apply and the method
            // always returns from it. The check for unset values is made only on this path.
            if(values[3] is IPaginationItem paginationItem)
            {
                if(values.Any(v => v == DependencyProperty.UnsetValue))
                {
                    return Binding.DoNothing;
                }

                // Non-floating paged items keep their current visibility.
                if(paginationItem.IsFloat)
                {
                    // A floating item whose dial pad entry forbids floating is hidden before its
                    // call state is looked at.
                    if(values[2] is IDialPadItem dialPadItem && !dialPadItem.AllowFloat)
                    {
                        return Visibility.Collapsed;
                    }

                    // Only the four known state types are tested. Any other value in slot 0 falls
                    // through to DoNothing, leaving the menu as it was.
                    switch(values[0])
                    {
                        case ShoutDownState s:
                            return s.IsInActivities() ? Binding.DoNothing : Visibility.Collapsed;
                        case RingDownState r:
                            return r.IsInActivities() ? Binding.DoNothing : Visibility.Collapsed;
                        case HootState h:
                            return h.IsInActivities() ? Binding.DoNothing : Visibility.Collapsed;
                        case IntercomState ic:
                            return ic.IsInActivities() ? Binding.DoNothing : Visibility.Collapsed;
                    }
                }

                return Binding.DoNothing;
            }

            // Without a pagination item, a missing dial pad item hides the menu.
            if(values[2] == null)
            {
                return Visibility.Collapsed;
            }

            // An unlinked SIP dynamic intercom is hidden; a linked one goes on to the state check
            // below.
            if(values[2] is C9CallTypes.Intercom.SipDynamicIntercomViewModel sipDynamicIntercomViewModel)
            {
                if(!sipDynamicIntercomViewModel.Linked)
                {
                    return Visibility.Collapsed;
                }
            }

            // Here readiness is judged by IsCallWellReady, not by the IsInActivities check used
            // for floating items.
            switch(values[0])
            {
                case ShoutDownState s:
                    return s.IsCallWellReady() ? Binding.DoNothing : Visibility.Collapsed;
                case RingDownState r:
                    return r.IsCallWellReady() ? Binding.DoNothing : Visibility.Collapsed;
                case HootState h:
                    return h.IsCallWellReady() ? Binding.DoNothing : Visibility.Collapsed;
                case IntercomState ic:
                    return ic.IsCallWellReady() ? Binding.DoNothing : Visibility.Collapsed;
            }

            return Binding.DoNothing;
        }

        /// <inheritdoc />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way binding is supported.
            throw new NotSupportedException();
        }
    }
}

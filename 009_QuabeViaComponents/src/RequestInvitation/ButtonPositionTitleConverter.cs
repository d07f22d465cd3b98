/*
 * Picks the caption of the submit button on the button-position dialog from two bound values: the
 * connection state first and the dialog mode second. An unset state in Contact mode gives
 * "SUBMIT", a Connected state gives "DONE", and any other connection state gives "SUBMIT".
 * Anything else leaves the target unchanged. It converts one way only.
 */
using DrameNix.Common.Converters;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ConnectionState = DrameNix.Common.DialPadState.ConnectionState;

namespace QuabeVia.Components.RequestInvitation
{
    public class ButtonPositionTitleConverter : CachedMarkupExtension, IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // At least two values must be bound, because both indexes are read before any check.
            var state = values[0];
            var mode = values[1];
            if (
                    // Viewmodel not bound to view yet
                    state == DependencyProperty.UnsetValue &&
                    mode is ButtonPositionalMode buttonPositionalMode &&
                    // Is going to a contact button, not an invitation
                    (
                        buttonPositionalMode == ButtonPositionalMode.Contact
                    )
                )
            {
                return "SUBMIT";
            }

            if (state is ConnectionState connectionState)
            {
                return connectionState == ConnectionState.Connected ?
                    "DONE" :
                    "SUBMIT";
            }

            // This is reached when the state is neither a ConnectionState nor unset in Contact
            // mode, so the binding keeps its current value.
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}

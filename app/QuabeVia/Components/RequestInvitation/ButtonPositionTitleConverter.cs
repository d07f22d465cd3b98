/*
 * Chooses a button caption from a two-value multi-binding: a connection state first, then a button
 * positional mode. When the state is unset, the mode decides the caption; otherwise the state
 * decides. Conversion runs one way only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.RequestInvitation
{
    public class ButtonPositionTitleConverter : CachedMarkupExtension, IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Both indexes are read without a length check, so the binding must supply at least
            // two values.
            var connectionState = values[0];
            var buttonPositionalMode = values[1];

            // UnsetValue here means the state binding produced no value, so the mode is used
            // instead.
            if (connectionState == DependencyProperty.UnsetValue && buttonPositionalMode is ButtonPositionalMode)
            {
                var position = (ButtonPositionalMode) buttonPositionalMode;
                if (position == ButtonPositionalMode.Contact)
                {
                    return "SUBMIT";
                }
                if (position == ButtonPositionalMode.Extension)
                {
                    return "ADD";
                }
            }

            if (connectionState is ConnectionState)
            {
                var state = (ConnectionState) connectionState;
                if (state == ConnectionState.Approved)
                {
                    return "DONE";
                }
                // Every state other than Approved shows "SUBMIT".
                return "SUBMIT";
            }

            // Reached when neither branch returns, including an unset state with a mode other than
            // Contact or Extension; the target keeps its current value.
            return Binding.DoNothing;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}

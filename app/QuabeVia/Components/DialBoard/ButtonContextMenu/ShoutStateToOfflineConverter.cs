/*
 * Converts a shout-down state to whether it is offline, for one-way bindings.
 */
namespace QuabeVia.Components.DialBoard.ButtonContextMenu
{
    using DrameNix.Common.Converters;
    using C9StateMachine;
    using System;
    using System.Globalization;
    using System.Windows.Data;

    public class ShoutStateToOfflineConverter : CachedMarkupExtension, IValueConverter
    {
        /// <inheritdoc />
        public object Convert(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            if(value == null)
            {
                // A missing state counts as offline.
                return true;
            }

            // A value of any other type makes this cast throw.
            var shoutState = (ShoutDownState) value;
            return shoutState.IsOffline;
        }

        /// <inheritdoc />
        public object ConvertBack(object value, Type targetType, object? parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}

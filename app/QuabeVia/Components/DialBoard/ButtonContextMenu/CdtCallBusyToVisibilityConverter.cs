using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using C9StateMachine;

namespace QuabeVia.Components.DialBoard.ButtonContextMenu
{
    /// <summary>
    /// Collapses when the state is invalid, offline or idle. Any other value, including null or a
    /// value that is not a CdtState, gives Visible.
    /// </summary>
    public class CdtCallBusyToVisibilityConverter : CachedMarkupExtension, IValueConverter
    {
        #region Public Methods

        /// <summary>
        /// The convert.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>A visibility.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CdtState state)
            {
                if (state.IsInvalid || state.IsOffline || state.IsIdle)
                {
                    return Visibility.Collapsed;
                }
            }

            return Visibility.Visible;
        }

        /// <summary>
        /// The convert back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The converted value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
        #endregion Public Methods
    }
}

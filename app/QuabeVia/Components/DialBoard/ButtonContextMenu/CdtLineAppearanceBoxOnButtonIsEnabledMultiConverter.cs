using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using DrameNix.Common.Converters;
using C9StateMachine;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.DialBoard.ButtonContextMenu
{
    public class CdtLineAppearanceBoxOnButtonIsEnabledMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        #region Public Methods

        /// <summary>
        /// The convert.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>Whether the box-on button is enabled.</returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any binding that is not yet resolved gives null rather than a cast exception.
            if (values == null || values.Any(v => v == DependencyProperty.UnsetValue))
            {
                return null;
            }

            var cdtState = (CdtState)values[0];
            var boxLampState = (CdtBoxState)values[1];
            var boxButtonState = (CdtBoxState)values[2];
            var mode = (ClickHandlerMode)values[3];

            // Enabled only when the state is busy, the box button is on but its lamp is off, and
            // the click mode is Standard.
            return cdtState.IsUBusy && boxButtonState == CdtBoxState.BoxOn && boxLampState == CdtBoxState.Standard &&
                   Equals(mode, ClickHandlerMode.Standard);
        }

        /// <summary>
        /// The convert back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetTypes">The target types.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The converted values.</returns>
        /// <exception cref="NotSupportedException">When required.</exception>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion Public Methods
    }
}

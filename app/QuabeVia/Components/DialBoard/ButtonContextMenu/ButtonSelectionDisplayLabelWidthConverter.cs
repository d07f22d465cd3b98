namespace QuabeVia.Components.DialBoard.ButtonContextMenu
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using DrameNix.Common.Converters;

    /// <summary>
    /// The button selection display label width converter.
    /// </summary>
    public class ButtonSelectionDisplayLabelWidthConverter : CachedMarkupExtension, IValueConverter
    {
        #region Public Methods

        /// <summary>
        /// The convert.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The double adjusted to fit the image.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null width is ignored, and the target keeps its current value.
            if (value == null)
            {
                return Binding.DoNothing;
            }

            // The input must be a boxed double, or the cast throws. The result can be negative,
            // for example 80 gives -23.
            return (double)value - 103;
        }

        /// <summary>
        /// The convert back.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The converted value.</returns>
        /// <exception cref="NotSupportedException">When requested.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion Public Methods
    }
}

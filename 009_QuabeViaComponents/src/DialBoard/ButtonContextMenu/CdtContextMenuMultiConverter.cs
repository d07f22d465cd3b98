namespace QuabeVia.Components.DialBoard.ButtonContextMenu
{
    using System;
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using DrameNix.Common.Automation;
    using DrameNix.Common.Converters;
    using QuabeVia.Components.Pagination;

    /// <summary>
    /// The cdt context menu multi converter.
    /// </summary>
    public class CdtContextMenuMultiConverter : CachedMarkupExtension, IMultiValueConverter
    {
        #region Public Methods

        /// <summary>
        /// The convert.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="targetType">The target type.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <returns>The context menu.</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The values array is expected as: 0 show-selection flag, 1 open flag, 2 placement
            // border, 3 existing menu, 4 selection menu, 5 data context.
            if (values == null)
            {
                return null;
            }

            bool showMenu;
            var showSelectionMenu = values[0];
            if (showSelectionMenu is bool)
            {
                showMenu = (bool)showSelectionMenu;
            }
            else
            {
                // A value 0 that is not a bool, such as UnsetValue while bindings load, gives no
                // menu.
                return null;
            }

            if (showMenu)
            {
                if (!(values[4] is ContextMenu menu))
                {
                    return null;
                }

                menu.Placement = PlacementMode.Left;
                // These direct casts throw if values 1 or 2 are not a bool and a C9Border.
                menu.PlacementTarget = (C9Border)values[2];
                menu.IsOpen = (bool)values[1];
                menu.DataContext = values[5];
                return menu;
            }
            else if (values[3] is ContextMenu contextMenu)
            {
                return contextMenu;
            }

            // When no context menu is bound in slot 3, a new default line appearance menu is built
            // on each call.
            var cdtButtonRightClickMenu = new CdtButtonRightClickMenu();
            return cdtButtonRightClickMenu.CdtLineAppearanceContextMenu;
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
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion Public Methods
    }
}

/*
 * Attached properties that choose which resource context menu a Grid shows for a dial-pad item.
 * Setting LineAppearance or SpeedDial on a grid runs a change callback. The callback picks either
 * the speed-dial menu or the line-appearance menu and passes it to SetContextMenu. Because one
 * menu instance may be shared, the item and hidden flag are stored on each grid, and
 * OnContextMenuOpening applies them again every time a menu opens.
 */
using System.Windows;
using System.Windows.Controls;
using C9ButtonBoard.Contracts.Services;
using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common.DialPadState;

namespace C9CallTypes.CloudDialTone.Wpf.Utility
{
    public static class CdtContextMenu
    {
        public static readonly DependencyProperty ButtonBoardServiceProperty =
            DependencyProperty.RegisterAttached("ButtonBoardService", typeof(IButtonBoardService),
                typeof(CdtContextMenu),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, SetButtonBoard));

        public static readonly DependencyProperty LineAppearanceProperty =
            DependencyProperty.RegisterAttached("LineAppearance", typeof(IDialPadItem), typeof(CdtContextMenu),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender,
                    LineAppearanceChanged));

        public static readonly DependencyProperty SpeedDialProperty =
            DependencyProperty.RegisterAttached("SpeedDial", typeof(IDialPadItem), typeof(CdtContextMenu),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender,
                    SpeedDialChanged));

        /// <summary>
        /// Private per-grid storage: the item the menu should bind to, and whether the menu should
        /// stay hidden.
        /// </summary>
        private static readonly DependencyProperty MenuItemProperty =
            DependencyProperty.RegisterAttached("MenuItem", typeof(object), typeof(CdtContextMenu), new PropertyMetadata(null));

        private static readonly DependencyProperty MenuHiddenProperty =
            DependencyProperty.RegisterAttached("MenuHidden", typeof(bool), typeof(CdtContextMenu), new PropertyMetadata(false));

        private static void LineAppearanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Grid grid) return;

            var oldCdtExtensionAppearanceModel = e.OldValue as ICdtExtensionAppearanceModel;
            // If the previous item had box-on info, the existing menu is hidden first. That hiding
            // lasts only if the method returns early below, because SetContextMenu makes the menu
            // visible again.
            if (oldCdtExtensionAppearanceModel?.BoxOnInfo != null && grid.ContextMenu != null)
            {
                grid.ContextMenu.Visibility = Visibility.Collapsed;
                grid.SetValue(MenuHiddenProperty, true);
            }

            // Returns when the new value is null, unless an old value existed and the grid has no
            // menu yet. In that case, the old value is used to build the menu.
            if (e.NewValue == null && !(e.OldValue != null && grid.ContextMenu == null))
                return;

            // A new value that is not an ICdtExtensionAppearanceModel gives null here. It then
            // falls into the line-appearance branch with a null data context.
            var newValue = e.NewValue != null
                ? e.NewValue as ICdtExtensionAppearanceModel
                : oldCdtExtensionAppearanceModel;

            if (newValue?.SpeedDial != null)
            {
                // FindResource searches the grid's resource lookup chain and throws if the key is
                // not found. The is check guards only the type.
                if (grid.FindResource("CdtSpeedDialContextMenu") is ContextMenu menu)
                {
                    SetContextMenu(grid, menu, newValue.SpeedDial);
                }
            }
            else if (grid.FindResource("CdtLineAppearanceContextMenu") is ContextMenu contextMenu)
            {
                SetContextMenu(grid, contextMenu, newValue);
            }
        }

        private static void SetButtonBoard(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Grid grid) return;

            // Reads back the value just set and stores it again as a local value on the grid.
            var buttonBoardService = GetButtonBoardService(grid);
            if (buttonBoardService != null) SetButtonBoardService(grid, buttonBoardService);
        }

        private static void SpeedDialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Grid grid) return;

            // Runs when the speed dial is cleared, or replaced while the grid already has a menu.
            // The grid then returns to the line-appearance menu, bound to its current
            // LineAppearance.
            if (e.NewValue == null || (e.OldValue != null && grid.ContextMenu != null))
            {
                var oldLineAppearance = GetLineAppearance(grid);

                if (grid.FindResource("CdtLineAppearanceContextMenu") is ContextMenu contextMenu)
                {
                    SetContextMenu(grid, contextMenu, oldLineAppearance);
                }
            }
        }

        /// <summary>
        /// The menu instance comes from resources and may be shared across grids, so the item and
        /// visibility are kept per grid and applied to the menu when it opens.
        /// </summary>
        private static void SetContextMenu(Grid grid, ContextMenu contextMenu, object e)
        {
            grid.ContextMenu = contextMenu;
            grid.ContextMenu.DataContext = e;
            grid.ContextMenu.Visibility = Visibility.Visible;
            grid.SetValue(MenuItemProperty, e);
            grid.SetValue(MenuHiddenProperty, false);
            // Removing the handler before adding it keeps exactly one subscription, even when this
            // method runs many times for the same grid.
            grid.ContextMenuOpening -= OnContextMenuOpening;
            grid.ContextMenuOpening += OnContextMenuOpening;
        }

        private static void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (sender is Grid grid && grid.ContextMenu != null)
            {
                // The stored item and hidden flag are applied to the menu again here, because
                // another grid may have changed the shared menu since this one was set up.
                grid.ContextMenu.DataContext = grid.GetValue(MenuItemProperty);
                grid.ContextMenu.Visibility = (bool)grid.GetValue(MenuHiddenProperty) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public static IDialPadItem GetLineAppearance(DependencyObject dp)
        {
            return (IDialPadItem)dp.GetValue(LineAppearanceProperty);
        }

        public static IButtonBoardService GetButtonBoardService(DependencyObject dp)
        {
            return (IButtonBoardService)dp.GetValue(ButtonBoardServiceProperty);
        }

        public static void SetLineAppearance(DependencyObject dp, IDialPadItem value)
        {
            dp.SetValue(LineAppearanceProperty, value);
        }

        public static void SetSpeedDial(DependencyObject dp, IDialPadItem value)
        {
            dp.SetValue(SpeedDialProperty, value);
        }

        public static void SetButtonBoardService(DependencyObject dp, IButtonBoardService value)
        {
            dp.SetValue(ButtonBoardServiceProperty, value);
        }
    }
}

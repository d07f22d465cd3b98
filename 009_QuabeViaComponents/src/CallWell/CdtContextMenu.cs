/*
 * Gives a Grid the cloud dial tone context menu for the item it shows, through attached
 * properties. Setting LineAppearance or SpeedDial looks up a ContextMenu resource and assigns it
 * to the grid: the speed dial menu when the appearance has a speed dial, and the line appearance
 * menu otherwise. A menu resource can be shared by many grids, so each grid stores its own menu
 * item and hidden flag in private attached properties. These are reapplied whenever its menu
 * opens.
 */
using System.Windows;
using System.Windows.Controls;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using QuabeVia.Components.Cdt;

namespace QuabeVia.Components.CallWell
{
    public static class CdtContextMenu
    {
        public static readonly DependencyProperty LineAppearanceProperty =
            DependencyProperty.RegisterAttached("LineAppearance", typeof(IDialPadItem), typeof(CdtContextMenu),
                new FrameworkPropertyMetadata(default(IDialPadItem), FrameworkPropertyMetadataOptions.AffectsRender, LineAppearanceChanged));
        public static readonly DependencyProperty SpeedDialProperty =
            DependencyProperty.RegisterAttached("SpeedDial", typeof(IDialPadItem), typeof(CdtContextMenu),
                new FrameworkPropertyMetadata(default(IDialPadItem), FrameworkPropertyMetadataOptions.AffectsRender, SpeedDialChanged));
        /// <summary>
        /// Holds the item for this grid's menu. It is reapplied as DataContext on opening, so a
        /// shared menu shows the item of the grid it opens on.
        /// </summary>
        private static readonly DependencyProperty MenuItemProperty =
            DependencyProperty.RegisterAttached("MenuItem", typeof(object), typeof(CdtContextMenu), new PropertyMetadata(null));
        /// <summary>
        /// Set when a replaced appearance had BoxOnInfo. It keeps the menu collapsed until
        /// SetContextMenu clears it.
        /// </summary>
        private static readonly DependencyProperty MenuHiddenProperty =
            DependencyProperty.RegisterAttached("MenuHidden", typeof(bool), typeof(CdtContextMenu), new PropertyMetadata(false));

        
        private static void LineAppearanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is Grid grid))
            {
                return;
            }

            // The old value decides hiding: the menu collapses when the appearance being replaced
            // had BoxOnInfo.
            var appearanceModel = e.OldValue as ICdtExtensionAppearanceModel;

            if (appearanceModel?.BoxOnInfo != null && grid.ContextMenu != null)
            {
                grid.ContextMenu.Visibility = Visibility.Collapsed;
                grid.SetValue(MenuHiddenProperty, true);
            }

            // A menu is assigned when a new appearance arrives. It is also assigned when the
            // appearance is cleared from a grid without a menu, and in that case the old
            // appearance is used.
            if (e.NewValue != null || (e.OldValue != null && grid.ContextMenu == null))
            {
                var licence = e.NewValue != null ? e.NewValue as ICdtExtensionAppearanceModel : appearanceModel;

                // An appearance with a speed dial gets the speed dial menu, with the speed dial as
                // its item. Otherwise the line appearance menu gets the appearance, which is null
                // when the new value is not an ICdtExtensionAppearanceModel.
                if (licence?.SpeedDial != null)
                {
                    var contextMenu = grid.FindResource("CdtSpeedDialContextMenu") as ContextMenu;

                    if (contextMenu != null)
                    {
                        SetContextMenu(grid, contextMenu, licence.SpeedDial);
                    }
                }
                else
                {
                    var contextMenu = grid.FindResource("CdtLineAppearanceContextMenu") as ContextMenu;

                    if (contextMenu != null)
                    {
                        SetContextMenu(grid, contextMenu, licence);
                    }
                }
            }
        }


        private static void SpeedDialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //line appearance grid context menu
            //Reset the context menu from the speedial one to the line appearance one
            if (!(d is Grid grid))
            {
                return;
            }

            // Clearing the speed dial, or replacing it on a grid that already has a menu, restores
            // the line appearance menu for the grid's current LineAppearance.
            if (e.NewValue == null || (e.OldValue != null && grid.ContextMenu != null))
            {
                var connection = GetLineAppearance(grid);
                var contextMenu = grid.FindResource("CdtLineAppearanceContextMenu") as ContextMenu;

                if (contextMenu != null)
                {
                    SetContextMenu(grid, contextMenu, connection);
                }
            }
        }

        /// <summary>
        /// The menu resource is shared, so the item is kept per grid and applied to the menu
        /// when it opens.
        /// </summary>
        private static void SetContextMenu(Grid grid, ContextMenu contextMenu, object e)
        {
            grid.ContextMenu = contextMenu;
            grid.ContextMenu.DataContext = e;
            grid.ContextMenu.Visibility = Visibility.Visible;
            grid.SetValue(MenuItemProperty, e);
            grid.SetValue(MenuHiddenProperty, false);
            // Removing the handler before adding it keeps one handler per grid however often a
            // menu is set.
            grid.ContextMenuOpening -= OnContextMenuOpening;
            grid.ContextMenuOpening += OnContextMenuOpening;
        }

        private static void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            if (sender is Grid grid && grid.ContextMenu != null)
            {
                grid.ContextMenu.DataContext = grid.GetValue(MenuItemProperty);
                grid.ContextMenu.Visibility = (bool)grid.GetValue(MenuHiddenProperty) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public static IDialPadItem GetLineAppearance(DependencyObject dp)
        {
            return (IDialPadItem)dp.GetValue(LineAppearanceProperty);
        }

        public static void SetLineAppearance(DependencyObject dp, IDialPadItem value)
        {
            dp.SetValue(LineAppearanceProperty, value);
        }
        
        public static void SetSpeedDial(DependencyObject dp, IDialPadItem value)
        {
            dp.SetValue(SpeedDialProperty, value);
        }
    }
}

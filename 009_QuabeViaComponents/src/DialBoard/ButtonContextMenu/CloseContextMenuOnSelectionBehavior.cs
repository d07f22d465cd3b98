/*
 * Closes the button-selection context menu once the user picks an item in the attached
 * auto-complete text box. The menu and the services arrive through dependency properties bound in
 * XAML. Only SelectedItem has a change callback, and that static callback reaches the behavior
 * instance through its DependencyObject argument.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using DrameNix.Common.Automation;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Controls.AutoComplete;

namespace QuabeVia.Components.DialBoard.ButtonContextMenu
{
    public class CloseContextMenuOnSelectionBehavior : Behavior<AutoCompleteTextBox>
    {
        #region Properties

        public ContextMenu ButtonSelectionContextMenu
        {
            get { return (ContextMenu)GetValue(ButtonSelectionContextMenuProperty); }
            set { SetValue(ButtonSelectionContextMenuProperty, value); }
        }

        public IPaginationItemAdapter SelectedItem
        {
            get { return (IPaginationItemAdapter)GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public IPaginationLayoutEditService PaginationLayoutEditService
        {
            get { return (IPaginationLayoutEditService)GetValue(PaginationLayoutEditServiceProperty); }
            set { SetValue(PaginationLayoutEditServiceProperty, value); }
        }

        public IPaginationItem PaginationItem
        {
            get { return (IPaginationItem)GetValue(PaginationItemProperty); }
            set { SetValue(PaginationItemProperty, value); }
        }

        #endregion Properties

        #region Dependency properties

        public static readonly DependencyProperty ButtonSelectionContextMenuProperty =
            DependencyProperty.Register("ButtonSelectionContextMenu", typeof(ContextMenu),
                typeof(CloseContextMenuOnSelectionBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty PaginationLayoutEditServiceProperty =
            DependencyProperty.Register("PaginationLayoutEditService", typeof(IPaginationLayoutEditService),
                typeof(CloseContextMenuOnSelectionBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty PaginationItemProperty =
            DependencyProperty.Register("PaginationItem", typeof(IPaginationItem),
                typeof(CloseContextMenuOnSelectionBehavior), new PropertyMetadata(null));

        /// <summary>
        /// Registering SelectedItemChanged here is what ties picking an item to closing the menu;
        /// the other properties carry no callback.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(IPaginationItemAdapter),
                typeof(CloseContextMenuOnSelectionBehavior),
                new PropertyMetadata(null, SelectedItemChanged));

        #endregion

        private static void SelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Clearing the selection, or setting a value of another type, leaves the menu as it
            // is.
            if (!(e.NewValue is IPaginationItemAdapter))
            {
                return;
            }

            var target = d as CloseContextMenuOnSelectionBehavior;

            // The menu is closed only when it is a C9ContextMenu. A plain ContextMenu, a missing
            // menu or a callback raised on another object type falls through without action.
            var contextMenu = target?.ButtonSelectionContextMenu as C9ContextMenu;
            if (contextMenu != null)
            {
                contextMenu.IsOpen = false;
            }
        }
    }
}

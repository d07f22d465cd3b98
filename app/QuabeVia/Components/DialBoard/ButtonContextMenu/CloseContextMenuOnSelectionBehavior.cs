/*
 * Behavior for an AutoCompleteTextBox that closes its button-selection context menu once an item
 * is chosen. The bindable properties are dependency properties set from XAML. SelectedItem carries
 * a change callback, which closes the menu when the new value is a pagination item adapter.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

using DrameNix.Common.Automation;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Controls.AutoComplete;
using DrameNix.Contracts.Pagination;

namespace QuabeVia.Components.DialBoard.ButtonContextMenu
{
    public class CloseContextMenuOnSelectionBehavior : Behavior<AutoCompleteTextBox>
    {
        public ContextMenu ButtonSelectionContextMenu
        {
            get => (ContextMenu)GetValue(ButtonSelectionContextMenuProperty);
            set => SetValue(ButtonSelectionContextMenuProperty, value);
        }

        /// <summary>
        /// Binding this to the text box's selection is what triggers closing; the callback fires
        /// only when the value actually changes.
        /// </summary>
        public IPaginationItemAdapter SelectedItem
        {
            get => (IPaginationItemAdapter)GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        /// <summary>
        /// These two are dependency properties with a null default; the change callback reads
        /// neither of them.
        /// </summary>
        public IPaginationLayoutEditService PaginationLayoutEditService
        {
            get => (IPaginationLayoutEditService)GetValue(PaginationLayoutEditServiceProperty);
            set => SetValue(PaginationLayoutEditServiceProperty, value);
        }

        public IPaginationItem PaginationItem
        {
            get => (IPaginationItem)GetValue(PaginationItemProperty);
            set => SetValue(PaginationItemProperty, value);
        }

        public static readonly DependencyProperty ButtonSelectionContextMenuProperty =
            DependencyProperty.Register(nameof(ButtonSelectionContextMenu), typeof(ContextMenu),
                typeof(CloseContextMenuOnSelectionBehavior),
                new PropertyMetadata(null));


        public static readonly DependencyProperty PaginationLayoutEditServiceProperty =
            DependencyProperty.Register(nameof(PaginationLayoutEditService), typeof(IPaginationLayoutEditService),
                typeof(CloseContextMenuOnSelectionBehavior),
                new PropertyMetadata(null));

        public static readonly DependencyProperty PaginationItemProperty =
            DependencyProperty.Register(nameof(PaginationItem), typeof(IPaginationItem),
                typeof(CloseContextMenuOnSelectionBehavior),
                new PropertyMetadata(null));

        /// <summary>
        /// SelectedItem is the only property registered with a change callback.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register(nameof(SelectedItem), typeof(IPaginationItemAdapter),
                typeof(CloseContextMenuOnSelectionBehavior),
                new PropertyMetadata(null, SelectedItemChanged));

        /// <summary>
        /// Each guard returns silently. A cleared or non-adapter value is ignored, so deselecting
        /// never closes the menu. The sender must be this behavior. The menu must be a
        /// C9ContextMenu; a plain ContextMenu is left open.
        /// </summary>
        private static void SelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(e.NewValue is IPaginationItemAdapter))
            {
                return;
            }

            if (d is not CloseContextMenuOnSelectionBehavior button)
            {
                return;
            }

            if (button.ButtonSelectionContextMenu is not C9ContextMenu contextMenu)
            {
                return;
            }

            // For example, picking an adapter in the auto-complete sets SelectedItem, this
            // callback runs, and the bound C9ContextMenu closes.
            contextMenu.IsOpen = false;
        }
    }
}

/*
 * Turns a left click on a button's Border into an edit action while the pagination layout is in
 * editing mode. Outside editing mode, or when the favorite page check for minimum floats fails,
 * the click is ignored. Otherwise the clicked item becomes the edit service's current item. In CDT
 * line appearance mode a new button is then created directly; in any other mode the bound
 * button-selection context menu opens centred on the border.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Pagination;

namespace QuabeVia.Components.DialBoard.ButtonContextMenu
{
    public class ClickToOpenContextMenuBehavior : Behavior<Border>
    {
        #region Properties

        public IPaginationLayoutEditService PaginationLayoutEditService
        {
            get { return (IPaginationLayoutEditService)GetValue(PaginationLayoutEditServiceProperty); }
            set { SetValue(PaginationLayoutEditServiceProperty, value); }
        }

        public IPaginationItem CurrentItem
        {
            get { return (IPaginationItem)GetValue(CurrentItemProperty); }
            set { SetValue(CurrentItemProperty, value); }
        }

        public ContextMenu ButtonSelectionContextMenu
        {
            get { return (ContextMenu)GetValue(ButtonSelectionContextMenuProperty); }
            set { SetValue(ButtonSelectionContextMenuProperty, value); }
        }

        #endregion

        #region Dependency properties

        public static readonly DependencyProperty PaginationLayoutEditServiceProperty =
            DependencyProperty.Register("PaginationLayoutEditService", typeof(IPaginationLayoutEditService),
                typeof(ClickToOpenContextMenuBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty ButtonSelectionContextMenuProperty =
            DependencyProperty.Register("ButtonSelectionContextMenu", typeof(ContextMenu),
                typeof(ClickToOpenContextMenuBehavior), new PropertyMetadata(null));

        public static readonly DependencyProperty CurrentItemProperty =
            DependencyProperty.Register("CurrentItem", typeof(IPaginationItem),
                typeof(ClickToOpenContextMenuBehavior), new PropertyMetadata(null));

        #endregion

        #region Protected Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            // The preview event tunnels, so the behavior sees the press before child elements of
            // the border handle it.
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObjectPreviewLeftMouseDown;
        }

        /// <summary>
        /// The associated object preview left mouse down.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The mouse button event args.
        /// </param>
        private void AssociatedObjectPreviewLeftMouseDown(object sender, RoutedEventArgs e)
        {
            // PaginationLayoutEditService must be bound before a click arrives, since it is read
            // here without a null check.
            if (!PaginationLayoutEditService.IsEditingMode)
            {
                return;
            }

            if (!PaginationLayoutEditService.CheckFavoritePageForMinimumFloats(CurrentItem))
            {
                return;
            }

            // Reset current selected autocomplete textbox item if there is one
            PaginationLayoutEditService.SelectedAutoCompletableItem = null;
            // The current item is set before either branch below, so CreateNewButton runs with the
            // clicked item already current.
            PaginationLayoutEditService.SetCurrentItem(CurrentItem);

            // In CDT line appearance mode no menu is shown; a new button is created at once.
            if (PaginationLayoutEditService.IsCdtLineAppearanceMode)
            {
                PaginationLayoutEditService.CreateNewButton();
                return;
            }

            // The shared menu is attached to this border on each click, so the border clicked last
            // becomes its placement target. The offset moves the menu 5 units down from centre.
            AssociatedObject.ContextMenu = ButtonSelectionContextMenu;
            AssociatedObject.ContextMenu.Placement = PlacementMode.Center;
            AssociatedObject.ContextMenu.PlacementTarget = AssociatedObject;
            AssociatedObject.ContextMenu.IsOpen = true;
            AssociatedObject.ContextMenu.VerticalOffset = 5;
        }

        /// <summary>
        /// The on detaching.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewMouseLeftButtonDown -= AssociatedObjectPreviewLeftMouseDown;
        }

        #endregion Protected Methods
    }
}

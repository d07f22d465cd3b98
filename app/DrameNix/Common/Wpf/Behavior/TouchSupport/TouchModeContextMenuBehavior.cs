/*
 * Opens an element's context menu on a touch tap, using the press, release and tap cycle of
 * TouchModePressableBehavior. A tap runs PreCommandToExecute, lets a subclass prepare the menu
 * through OnBeforeContextMenuOpen, and then opens SourceElement's ContextMenu at Placement. The
 * highlight stays applied until the menu's Closed event clears it. A press that lands while the
 * menu is already visible is consumed together with its release, so it does not reopen the menu.
 * Interaction is also refused while PaginationLayoutEditService is in editing mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using DrameNix.Common.Wpf.TouchSupport;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9Theme;
using QuabeVia.Components.Pagination;

namespace DrameNix.Common.Wpf.Behavior.TouchSupport
{
    public sealed class TouchModeContextMenuBehavior : TouchModeContextMenuBehaviorBase { }
    
    public abstract class TouchModeContextMenuBehaviorBase : TouchModePressableBehavior
    {
        public static readonly DependencyProperty PlacementProperty =
            DependencyProperty.Register(nameof(Placement), typeof(PlacementMode), typeof(TouchModeContextMenuBehaviorBase),
                new PropertyMetadata(PlacementMode.Right));

        /// <summary>
        /// The element whose ContextMenu is opened and used as its PlacementTarget. It need not be
        /// the element the behavior is attached to.
        /// </summary>
        public static readonly DependencyProperty SourceElementProperty =
            DependencyProperty.Register(nameof(SourceElement), typeof(FrameworkElement), typeof(TouchModeContextMenuBehaviorBase),
                new PropertyMetadata(null));

        /// <summary>
        /// Executed with a null parameter just before each opening, ahead of
        /// OnBeforeContextMenuOpen.
        /// </summary>
        public static readonly DependencyProperty PreCommandToExecuteProperty =
            DependencyProperty.Register(nameof(PreCommandToExecute), typeof(ICommand), typeof(TouchModeContextMenuBehaviorBase),
                new PropertyMetadata(null));

        public PlacementMode Placement
        {
            get => (PlacementMode)GetValue(PlacementProperty);
            set => SetValue(PlacementProperty, value);
        }

        public FrameworkElement SourceElement
        {
            get => (FrameworkElement)GetValue(SourceElementProperty);
            set => SetValue(SourceElementProperty, value);
        }

        public ICommand PreCommandToExecute
        {
            get => (ICommand)GetValue(PreCommandToExecuteProperty);
            set => SetValue(PreCommandToExecuteProperty, value);
        }

        /// <summary>
        /// Set when a press arrives while the menu is visible, and cleared by the next release that
        /// gets through IsInteractionAllowed.
        /// </summary>
        private bool _clickToClose;

        protected override void OnPointerPressed(MouseButtonEventArgs e)
        {
            if (SourceElement?.ContextMenu?.IsVisible == true)
            {
                _clickToClose = true;
                e.Handled = true;
                return;
            }

            base.OnPointerPressed(e);
        }

        protected override void OnPointerReleased(MouseButtonEventArgs e)
        {
            if (_clickToClose)
            {
                e.Handled = true;
                // The press skipped the base handler, so no tap follows. The highlight is
                // therefore cleared here.
                ClearHighlight();
                _clickToClose = false;
                return;
            }

            base.OnPointerReleased(e);
        }

        protected override void OnTap()
        {
            // With no menu there is nothing to open, so only the highlight applied on press is
            // removed.
            if (SourceElement?.ContextMenu == null)
            {
                ClearHighlight();
                return;
            }

            var contextMenu = SourceElement.ContextMenu;

            PreCommandToExecute?.Execute(null);

            OnBeforeContextMenuOpen(contextMenu);

            contextMenu.PlacementTarget = SourceElement;
            contextMenu.Placement = Placement;
            contextMenu.IsOpen = true;
            ApplyHighlight();
            // Handlers are attached on each opening and detached in OnContextMenuClosed, so every
            // close clears the highlight.
            contextMenu.Closed += OnContextMenuClosed;
            contextMenu.MouseMove += TouchSupportShell.OnMouseMoveRestoreCursor;
        }

        private void OnContextMenuClosed(object sender, RoutedEventArgs e)
        {
            ClearHighlight();

            if (sender is ContextMenu contextMenu)
            {
                contextMenu.Closed -= OnContextMenuClosed;
                contextMenu.MouseMove -= TouchSupportShell.OnMouseMoveRestoreCursor;
            }
        }

        /// <summary>
        /// Hook for subclasses. It runs after PreCommandToExecute and before the menu's target and
        /// placement are set and the menu opens.
        /// </summary>
        protected virtual void OnBeforeContextMenuOpen(ContextMenu contextMenu) { }

        protected override bool IsInteractionAllowed()
        {
            if (!base.IsInteractionAllowed())
            {
                return false;
            }

            if (PaginationLayoutEditService.Instance.IsEditingMode)
            {
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Before opening, points the menu at the box-on model behind SourceElement and runs that
    /// model's OpenContextMenuCommand. Any other DataContext type leaves the menu unchanged.
    /// </summary>
    public sealed class TouchModeContextMenuBehaviorBoxOn : TouchModeContextMenuBehaviorBase
    {
        protected override void OnBeforeContextMenuOpen(ContextMenu contextMenu)
        {
            base.OnBeforeContextMenuOpen(contextMenu);

            if (SourceElement?.DataContext == null)
                return;

            switch (SourceElement.DataContext)
            {
                case ICdtExtensionAppearanceModel ext:
                    // The menu binds to the extension's BoxedOnWrapper rather than to the
                    // extension itself.
                    contextMenu.DataContext = ext.BoxedOnWrapper;
                    ext.BoxedOnWrapper.OpenContextMenuCommand?.Execute(null);
                    break;
                case ICdtBoxOnDialPadItem dp:
                    dp.OpenContextMenuCommand?.Execute(null);
                    break;
            }
        }
    }
}

/*
 * Attached property that chooses a grid's context menu from the intercom view model bound to it.
 * Setting IntercomModel on a Grid looks up one of three context-menu resources by intercom kind.
 * It then assigns the menu with a matching data context. Other elements and other intercom kinds
 * are left unchanged.
 */
namespace QuabeVia.Components.CallWell
{
    using System.Windows;
    using System.Windows.Controls;
    using DrameNix.Common.DialPadState;
    using C9CallTypes.Intercom.Contracts;
    using DrameNix.Common.DialPadState.Models;
    using QuabeVia.Components.DialBoard.Button;

    public static class IntercomContextMenu
    {
        /// <summary>
        /// Registered with the type IIntercomViewModelBase, so a value passed to SetIntercomModel
        /// must also be of that type for WPF to accept it.
        /// </summary>
        public static readonly DependencyProperty IntercomModelProperty = DependencyProperty.RegisterAttached(
            "IntercomModel",
            typeof(IIntercomViewModelBase),
            typeof(IntercomContextMenu),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, IntercomModelChanged)
        );

        private static void IntercomModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only grids get a menu; on any other element the property is stored but has no
            // effect.
            var grid = d as Grid;
            if (grid == null)
            {
                return;
            }

            // Runs for a new value, or for a cleared value when the grid has no menu yet, in which
            // case the old view model is used. Clearing the value leaves an existing menu in
            // place.
            if (e.NewValue != null || (e.OldValue != null && grid.ContextMenu == null))
            {
                var intercomVm = e.NewValue != null ? e.NewValue as IIntercomViewModelBase : e.OldValue as IIntercomViewModelBase;
                if (intercomVm != null && intercomVm.IntercomType == IntercomType.Standard)
                {
                    // FindResource searches up the element tree and throws when no resource has
                    // the key; the null check covers a resource under that key that isn't a
                    // ContextMenu.
                    var intercomContextMenu = grid.FindResource("IntercomContextMenu") as ContextMenu;
                    if (intercomContextMenu != null)
                    {
                        SetContextMenu(grid, intercomContextMenu, intercomVm);
                    }
                }
                else if (intercomVm is DynamicGroupIntercomViewModel)
                {
                    var intercomContextMenu = grid.FindResource("DynamicGroupIntercomContextMenu") as ContextMenu;
                    if (intercomContextMenu != null)
                    {
                        SetContextMenu(grid, intercomContextMenu, intercomVm);
                    }
                }
                else
                {
                    // Only linked SIP dynamic intercoms get a menu, and its data context is their
                    // speed dial rather than the view model.
                    if (intercomVm is C9CallTypes.Intercom.SipDynamicIntercomViewModel svm && svm.Linked)
                    {
                        var intercomContextMenu = grid.FindResource("SipDynamicIntercomContextMenu") as ContextMenu;
                        if (intercomContextMenu != null)
                        {
                            SetContextMenu(grid, intercomContextMenu, svm.SpeedDial);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The menu's data context is the chosen view model or speed dial, so the menu's bindings
        /// resolve against that object.
        /// </summary>
        private static void SetContextMenu(Grid grid, ContextMenu contextMenu, object e)
        {
            grid.ContextMenu = contextMenu;
            grid.ContextMenu.DataContext = e;
        }

        public static IDialPadItem GetIntercomModel(DependencyObject dp)
        {
            return (IDialPadItem)dp.GetValue(IntercomModelProperty);
        }

        public static void SetIntercomModel(DependencyObject dp, IDialPadItem value)
        {
            dp.SetValue(IntercomModelProperty, value);
        }
    }
}

/*
 * Attached property that, once an intercom model is set on a Grid, picks a context menu resource
 * by the model's kind. It assigns that menu to the Grid, with a matching data context.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Wpf.Utility;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.DialBoard.Button;

// ReSharper disable once CheckNamespace
namespace C9CallTypes.Intercom.Wpf.Utility;

[ExcludeFromCodeCoverage]
public static class IntercomContextMenu
{
    /// <summary>
    /// The default is null and the change callback does all the work; the getter and setter below
    /// cast to IDialPadItem.
    /// </summary>
    public static readonly DependencyProperty IntercomModelProperty =
        DependencyProperty.RegisterAttached("IntercomModel", typeof(IIntercomViewModelBase),
            typeof(IntercomContextMenu), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, IntercomModelChanged));


    private static void IntercomModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // Only Grid hosts are handled; the property has no effect on other elements.
        if (d is not Grid grid)
        {
            return;
        }

        // When the value is cleared, the callback stops unless there was an old model and the grid
        // has no menu yet; in that case the old model is used below.
        if (e.NewValue == null && (e.OldValue == null || grid.ContextMenu != null))
        {
            return;
        }


        var viewModel = e.NewValue != null ? e.NewValue as IIntercomViewModelBase : e.OldValue as IIntercomViewModelBase;
        if (viewModel == null)
        {
            return;
        }

        // Checks run in order: the Standard intercom type first, then dynamic group models, then
        // linked SIP dynamic models. Any other model leaves the grid's menu unchanged.
        if (viewModel.IntercomType == IntercomType.Standard)
        {
            // FindResource throws if the key cannot be found in the grid's resource lookup.
            if (grid.FindResource("IntercomContextMenu") is ContextMenu contextMenu)
            {
                SetContextMenu(grid, contextMenu, viewModel);
            }
        }
        else if (viewModel is DynamicGroupIntercomViewModel)
        {
            if (grid.FindResource("DynamicGroupIntercomContextMenu") is ContextMenu contextMenu)
            {
                SetContextMenu(grid, contextMenu, viewModel);
            }
        }
        else if (viewModel is SipDynamicIntercomViewModel { Linked: true } sipVm)
        {
            if (grid.FindResource("SipDynamicIntercomContextMenu") is ContextMenu contextMenu)
            {
                // The SIP menu is bound to the model's SpeedDial rather than to the model itself.
                SetContextMenu(grid, contextMenu, sipVm.SpeedDial);
            }
        }
    }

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

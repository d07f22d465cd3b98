/*
 * Attached properties that give a Grid the speed-dial or line-appearance context menu from its
 * resources and bind that menu to the attached dial pad item. Two speed-dial and two
 * line-appearance properties, one per leg, share two change handlers, each of which looks up its
 * menu resource and passes it to SetContextMenu.
 */
using System.Windows;
using System.Windows.Controls;
using DrameNix.Common.DialPadState;

namespace C9CallTypes.Pbx.Wpf.Utility
{
    public static class PbxContextMenu
    {
        public static readonly DependencyProperty SpeedDialLeg1Property = DependencyProperty.RegisterAttached("SpeedDialLeg1", typeof(IDialPadItem), typeof(PbxContextMenu), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, SpeedDialChanged));
        public static readonly DependencyProperty LineAppearanceLeg1Property = DependencyProperty.RegisterAttached("LineAppearanceLeg1", typeof(IDialPadItem), typeof(PbxContextMenu), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, LineAppearanceChanged));
        public static readonly DependencyProperty SpeedDialLeg2Property = DependencyProperty.RegisterAttached("SpeedDialLeg2", typeof(IDialPadItem), typeof(PbxContextMenu), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, SpeedDialChanged));
        public static readonly DependencyProperty LineAppearanceLeg2Property = DependencyProperty.RegisterAttached("LineAppearanceLeg2", typeof(IDialPadItem), typeof(PbxContextMenu), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, LineAppearanceChanged));

        private static void SpeedDialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Grid grid) return;
            // A cleared value is skipped when nothing was set before or the grid already has a
            // menu. Otherwise the menu is still attached: for example, with an old item set, a new
            // value of null and no menu yet, it is bound to the old item.
            if (e.NewValue == null && (e.OldValue == null || grid.ContextMenu != null)) return;
            // FindResource throws when the key cannot be found, so the menu resource must be
            // reachable from the grid's resource scope.
            if (grid.FindResource("PbxSpeedDialContextMenu") is ContextMenu contextMenu) SetContextMenu(grid, contextMenu, e);
        }
        private static void LineAppearanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Grid grid) return;
            if (e.NewValue == null && (e.OldValue == null || grid.ContextMenu != null)) return;
            if (grid.FindResource("PbxLineAppearanceContextMenu") is ContextMenu contextMenu) SetContextMenu(grid, contextMenu, e);
        }

        private static void SetContextMenu(Grid grid, ContextMenu contextMenu, DependencyPropertyChangedEventArgs e)
        {
            grid.ContextMenu = contextMenu;
            // Falls back to the old item when the new one is null, so a cleared property still
            // leaves the menu bound to the previous item.
            grid.ContextMenu.DataContext = e.NewValue ?? e.OldValue;
        }

        // property accessors
        public static void SetSpeedDialLeg1(DependencyObject dp, IDialPadItem value)
        {
            // Setting a value runs the change handler registered for that property.
            dp.SetValue(SpeedDialLeg1Property, value);
        }

        public static void SetLineAppearanceLeg1(DependencyObject dp, IDialPadItem value)
        {
            dp.SetValue(LineAppearanceLeg1Property, value);
        }

        public static void SetSpeedDialLeg2(DependencyObject dp, IDialPadItem value)
        {
            dp.SetValue(SpeedDialLeg2Property, value);
        }

        public static void SetLineAppearanceLeg2(DependencyObject dp, IDialPadItem value)
        {
            dp.SetValue(LineAppearanceLeg2Property, value);
        }
    }
}

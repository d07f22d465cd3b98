/*
 * Attaches a PBX context menu to a Grid when one of four dial-pad items is set on it as an
 * attached property. The leg 1 and leg 2 speed-dial properties share one change handler, which
 * looks up the PbxSpeedDialContextMenu resource. The line-appearance properties share another,
 * which looks up PbxLineAppearanceContextMenu. Both handlers hand off to SetContextMenu, which
 * installs the menu and points its DataContext at the item. Only setters are defined here.
 */
using System.Windows;
using System.Windows.Controls;
using DrameNix.Common.DialPadState;

namespace QuabeVia.Components.CallWell
{
    public static class PbxContextMenu 
    {
        public static readonly DependencyProperty SpeedDialLeg1Property = DependencyProperty.RegisterAttached(
            "SpeedDialLeg1",
            typeof(IDialPadItem),
            typeof(PbxContextMenu),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, SpeedDialChanged));

        public static readonly DependencyProperty LineAppearanceLeg1Property = DependencyProperty.RegisterAttached(
            "LineAppearanceLeg1",
            typeof(IDialPadItem),
            typeof(PbxContextMenu),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, LineAppearanceChanged));

        public static readonly DependencyProperty SpeedDialLeg2Property = DependencyProperty.RegisterAttached(
            "SpeedDialLeg2",
            typeof(IDialPadItem),
            typeof(PbxContextMenu),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, SpeedDialChanged));

        public static readonly DependencyProperty LineAppearanceLeg2Property = DependencyProperty.RegisterAttached(
            "LineAppearanceLeg2",
            typeof(IDialPadItem),
            typeof(PbxContextMenu),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, LineAppearanceChanged));

        private static void SpeedDialChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only Grid targets are handled; on any other element the value is stored but no menu
            // is attached.
            if (d is not Grid grid) return;

            //attach a ContextMenu to the button that has a pbxnumber
            if (e.NewValue != null || e.OldValue != null && grid.ContextMenu == null)
            {
                // FindResource throws when the key is not found in the grid's resource lookup, so
                // the null check below only covers a resource of some other type.
                var contextMenu = grid.FindResource("PbxSpeedDialContextMenu") as ContextMenu;
                if (contextMenu != null)
                {
                    SetContextMenu(grid, contextMenu, e);
                }
            }
        }

        private static void LineAppearanceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not Grid grid) return;

            if (e.NewValue != null || e.OldValue != null && grid.ContextMenu == null)
            {
                var contextMenu = grid.FindResource("PbxLineAppearanceContextMenu") as ContextMenu;
                if (contextMenu != null)
                {
                    SetContextMenu(grid, contextMenu, e);
                }
            }
        }

        private static void SetContextMenu(Grid grid, ContextMenu contextMenu, DependencyPropertyChangedEventArgs e)
        {
            grid.ContextMenu = contextMenu;
            // On a clear NewValue is null, so the menu keeps the old item as its DataContext;
            // because leg 1 and leg 2 properties both assign the grid's single ContextMenu, the
            // most recent change decides which item the menu acts on.
            grid.ContextMenu.DataContext = e.NewValue ?? e.OldValue;
        }

        public static void SetSpeedDialLeg1(DependencyObject dp, IDialPadItem value)
        {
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

/*
 * Exposes a context menu, loaded from a XAML resource dictionary in the application assembly, as a
 * dependency property so that XAML can bind to it.
 */
using System;
using System.Windows;
using System.Windows.Controls;


namespace QuabeVia.Components.Pagination
{
    public  class CdtButtonRightClickMenu: DependencyObject
    {
        public static readonly DependencyProperty CdtLineAppearanceContextMenuProperty = DependencyProperty.Register("CdtLineAppearanceContextMenu", typeof(ContextMenu), typeof(CdtButtonRightClickMenu), new PropertyMetadata(null));
        public ContextMenu CdtLineAppearanceContextMenu
        {
            get { return (ContextMenu)GetValue(CdtLineAppearanceContextMenuProperty); }
            set { this.SetValue(CdtLineAppearanceContextMenuProperty, value); }
        }

        public CdtButtonRightClickMenu()
        {

            // The dictionary is loaded on each construction. If the key is missing or the entry is
            // not a ContextMenu, the as cast leaves the property null.
            ResourceDictionary dictionary = new ResourceDictionary() { Source = new Uri("pack://application:,,,/QuabeVia;component/Components/DialBoard/ButtonContextMenu/CdtContextMenu.xaml") };
            CdtLineAppearanceContextMenu = dictionary["CdtLineAppearanceContextMenu"] as ContextMenu;
        }
    }
}

/*
 * Loads the Cloud Dialtone context-menu resource dictionary from the application package and
 * exposes its line-appearance menu as a bindable dependency property.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace C9CallTypes.CloudDialTone.Wpf.Utility
{
    public class CdtButtonRightClickMenu : DependencyObject
    {
        public CdtButtonRightClickMenu()
        {
            var cdtContextMenu = new ResourceDictionary
            {
                Source = new Uri("pack://application:,,,/DrameNix;component/C9CallTypes/CloudDialTone/Wpf/Utility/CdtContextMenu.xaml")
            };

            // The as cast leaves the property null if the entry is not a ContextMenu.
            CdtLineAppearanceContextMenu = cdtContextMenu["CdtLineAppearanceContextMenu"] as ContextMenu;
        }

        /// <summary>
        /// Because this is registered as a dependency property, XAML can bind to the menu.
        /// </summary>
        public static readonly DependencyProperty CdtLineAppearanceContextMenuProperty =
            DependencyProperty.Register("CdtLineAppearanceContextMenu",
                typeof(ContextMenu), typeof(CdtButtonRightClickMenu), new PropertyMetadata(default(ContextMenu)));
        public ContextMenu CdtLineAppearanceContextMenu
        {
            get => (ContextMenu)GetValue(CdtLineAppearanceContextMenuProperty);
            set => SetValue(CdtLineAppearanceContextMenuProperty, value);
        }
    }
}

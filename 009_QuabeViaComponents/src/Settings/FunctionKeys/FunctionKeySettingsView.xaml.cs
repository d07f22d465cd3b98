/*
 * Code-behind for a WPF user control that shows three function-key combo boxes and a hover text
 * block beside each of them. The view model is handed to DataContext on a later dispatcher pass.
 * For each element that raises the Loaded handler, a descriptor for IsMouseOverProperty is stored
 * and used to watch its mouse-over value. When an item gains the mouse, the name of its parent
 * combo box decides which of the three text blocks shows that item's description, and the other
 * two are cleared. The Unloaded handler uses the same stored descriptor to stop watching.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DrameNix.Common.FunctionKeys;

namespace QuabeVia.Components.Settings.FunctionKeys
{
    /// <summary>
    /// Interaction logic for FunctionKeySettingsView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class FunctionKeySettingsView : UserControl
    {
        public FunctionKeySettingsView()
        {
            InitializeComponent();
        }

        public FunctionKeySettingsView(IFunctionKeySettingsViewModel viewModel) : this()
        {
            // Queued through BeginInvoke, so the binding source is set after construction
            // finishes.
            Dispatcher.BeginInvoke(new System.Action(() => { DataContext = viewModel; }));
        }
        
        #region Events for hover over
        
        /// <summary>
        /// Keyed by the element that raised Loaded, so Unloaded can detach the same descriptor from
        /// that same element.
        /// </summary>
        private readonly Dictionary<object, System.ComponentModel.DependencyPropertyDescriptor> _dpd = new Dictionary<object, System.ComponentModel.DependencyPropertyDescriptor>();

        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Storing under sender replaces any earlier entry when the same element loads again.
            _dpd[sender] = System.ComponentModel.DependencyPropertyDescriptor
                .FromProperty(IsMouseOverProperty, typeof(ComboBoxItem));
            _dpd[sender]?.AddValueChanged(sender, OnIsMouseOver);
        }

        private void ComboBox_Unloaded(object sender, RoutedEventArgs e)
        {
            _dpd[sender]?.RemoveValueChanged(sender, OnIsMouseOver);
        }
        
        /// <summary>
        /// Hover-over on the function keys, to show their description.
        /// </summary>
        private void OnIsMouseOver(object sender, System.EventArgs e)
        {
            var li = sender as ComboBoxItem;
            // Reacts only when the pointer enters an item; the change back to false on leaving is
            // ignored, so the last description stays visible.
            if (li?.IsMouseOver != true)
                return; //Don't process
            // The owning ItemsControl's name selects the target block; an item whose owner has
            // another name, or has none, leaves all three blocks unchanged.
            switch (ItemsControl.ItemsControlFromItemContainer(li)?.Name)
            {
                case "CBLeft":
                    // The description comes from the item's DataContext; if that is not a
                    // function-key handler, the text is set to null.
                    TBHoverLeft.Text = (li.DataContext as IFunctionKeyHandler)?.Description;
                    TBHoverMid.Text = null;
                    TBHoverRight.Text = null;
                    break;
                case "CBMid":
                    TBHoverLeft.Text = null;
                    TBHoverMid.Text = (li.DataContext as IFunctionKeyHandler)?.Description;
                    TBHoverRight.Text = null;
                    break;
                case "CBRight":
                    TBHoverLeft.Text = null;
                    TBHoverMid.Text = null;
                    TBHoverRight.Text = (li.DataContext as IFunctionKeyHandler)?.Description;
                    break;
            }
        }
        
        #endregion
    }
}

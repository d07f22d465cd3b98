/*
 * Code-behind for the function key settings view; it shows the description of the function key
 * under the mouse in one of three hover text blocks. When a combo box loads, the view registers an
 * IsMouseOver change handler on it. It keeps the descriptor in a dictionary keyed by the sender,
 * so unloading can remove the same handler. The hover handler picks the text block that matches
 * the owning list's name and clears the other two.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace QuabeVia.Components.Settings.FunctionKeys
{
    [ExcludeFromCodeCoverage]
    public partial class FunctionKeySettingsView
    {
        private readonly Dictionary<object, DependencyPropertyDescriptor> _dpd = new Dictionary<object, DependencyPropertyDescriptor>();

        /// <summary>
        /// used by the designer
        /// </summary>
        public FunctionKeySettingsView()
        {
            InitializeComponent();
        }

        public FunctionKeySettingsView(IFunctionKeySettingsViewModel viewModel)
            : this()
        {
            // The view model is assigned through the dispatcher, so DataContext stays unset until
            // that queued work runs after construction.
            Dispatcher.BeginInvoke((System.Action) (() => DataContext = viewModel));
        }

        private void ComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            _dpd[sender] = DependencyPropertyDescriptor.FromProperty(IsMouseOverProperty, typeof(ComboBoxItem));
            _dpd[sender]?.AddValueChanged(sender, OnIsMouseOver);
        }

        private void ComboBox_Unloaded(object sender, RoutedEventArgs e)
        {
            _dpd[sender]?.RemoveValueChanged(sender, OnIsMouseOver);
        }

        private void OnIsMouseOver(object sender, System.EventArgs e)
        {
            var comboBoxItem = sender as ComboBoxItem;

            // Only the mouse entering an item updates the text; leaving it changes nothing, so the
            // last description stays shown. Lists with other names are ignored.
            if (comboBoxItem?.IsMouseOver == true)
            {
                switch (ItemsControl.ItemsControlFromItemContainer(comboBoxItem)?.Name)
                {
                    case "CBLeft":
                        TBHoverLeft.Text = (comboBoxItem.DataContext as DrameNix.Common.FunctionKeys.IFunctionKeyHandler)?.Description;
                        TBHoverMid.Text = null;
                        TBHoverRight.Text = null;
                        break;
                    case "CBMid":
                        TBHoverLeft.Text = null;
                        TBHoverMid.Text = (comboBoxItem.DataContext as DrameNix.Common.FunctionKeys.IFunctionKeyHandler)?.Description;
                        TBHoverRight.Text = null;
                        break;
                    case "CBRight":
                        TBHoverLeft.Text = null;
                        TBHoverMid.Text = null;
                        TBHoverRight.Text = (comboBoxItem.DataContext as DrameNix.Common.FunctionKeys.IFunctionKeyHandler)?.Description;
                        break;
                }
            }
        }
    }
}

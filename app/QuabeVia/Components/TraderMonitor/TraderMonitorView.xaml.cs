/*
 * Window that shows a view model's trader entries. It pushes the tree's selected node into that
 * view model, and its close request only hides the window.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using MahApps.Metro.Controls;

namespace QuabeVia.Components.TraderMonitor
{
    public partial class TraderMonitorView : MetroWindow, ITraderMonitorView
    {
        public TraderMonitorView(ITraderMonitorViewModel vm)
        {
            InitializeComponent();

            DataContext = vm;
            Closing += OnClosing;
        }

        private void TreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // The cast yields null when the selected node is not a TraderItemEntry, which clears
            // the view model's selection.
            if (DataContext is ITraderMonitorViewModel vm)
                vm.SelectedEntry = e.NewValue as TraderItemEntry;
        }

        /// <summary>
        /// Return without closing the window
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Without cancelling, WPF would really close the window, and a closed window cannot be
            // shown again. Collapsing it keeps the same instance and view model for reuse.
            e.Cancel = true;
            Visibility = Visibility.Collapsed;
        }
    }
}

/*
 * Monitor window that uses its view model as DataContext. When the user closes it, the window
 * cancels the close, hides itself and sets the service's IsEnabled to false, so
 * SocketObjectMonitorService.TryOpen can show the same instance again.
 */
using System.ComponentModel;
using System.Windows;
using MahApps.Metro.Controls;

namespace QuabeVia.Components.SocketObjectMonitor
{
    public partial class SocketObjectMonitorView : MetroWindow, ISocketObjectMonitorView
    {
        public ISocketObjectMonitorViewModel ViewModel { get; set; }

        public SocketObjectMonitorView(ISocketObjectMonitorViewModel vm)
        {
            InitializeComponent();
            ViewModel = vm;
            DataContext = vm;
            Closing += OnClosing;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Visibility = Visibility.Hidden;
            if (ViewModel.MonitorService != null)
            {
                ViewModel.MonitorService.IsEnabled = false;
            }
        }
    }
}

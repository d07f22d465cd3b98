/*
 * Monitor window that binds its view model and, on close, hides itself instead of closing so the
 * same instance can be reopened.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using QuabeVia;
using MahApps.Metro.Controls;

namespace QuabeVia.Components.SocketObjectMonitor
{
	/// <summary>
	/// Interaction logic for SocketObjectMonitorView.xaml
	/// </summary>
	public partial class SocketObjectMonitorView : MetroWindow, ISocketObjectMonitorView
	{
		public SocketObjectMonitorView(ISocketObjectMonitorViewModel vm)
		{
			this.InitializeComponent();
			this.ViewModel = vm;
			this.DataContext = vm;
			this.Closing += this.OnClosing;
		}
		public ISocketObjectMonitorViewModel ViewModel { get; set; }

		private void OnClosing(object sender, CancelEventArgs e)
		{
			// Cancelling the close keeps the window alive; the service is marked disabled when one
			// has been attached.
			e.Cancel = true;
			this.Visibility = Visibility.Hidden;
			if (this.ViewModel.MonitorService != null)
				this.ViewModel.MonitorService.IsEnabled = false;
		}
	}
}

/*
 * The board window's code-behind: it sets the injected view model as data context and turns a
 * close request into hiding the window and closing the service, so the same window can be shown
 * again.
 */
using DrameNix.Common.Service;
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Windows;

namespace QuabeVia.Components.ButtonBoard.UsbNew.VirtualButtonBoard
{
    /// <summary>
    /// Interaction logic for VirtualButtonBoardView.xaml
    /// </summary>
    public partial class VirtualButtonBoardView : MetroWindow, IVirtualButtonBoardView
    {
        public VirtualButtonBoardView(IVirtualButtonBoardViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;

            ViewModel = viewModel;

            Closing += OnClosing;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window object alive; if the view model's service is
            // still null, no service Close is called.
            e.Cancel = true;
            this.Visibility = System.Windows.Visibility.Hidden;
            this.ViewModel.VirtualButtonBoardService?.Close();
        }

        public IVirtualButtonBoardViewModel ViewModel { get; }
    }
}

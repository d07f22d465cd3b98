/*
 * Is the on-screen board window, bound to the view model it is given. Closing it only hides it and
 * tells the service to close, so the same window instance can be shown again later.
 */
using C9ButtonBoard.Wpf.VirtualButtonBoard;
using MahApps.Metro.Controls;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace C9ButtonBoard.Wpf.VirtualButtonBoard
{
    public partial class VirtualButtonBoardView : MetroWindow, IVirtualButtonBoardView
    {
        public IVirtualButtonBoardViewModel ViewModel { get; }
        public VirtualButtonBoardView(IVirtualButtonBoardViewModel viewModel)
        {
            InitializeComponent();
            DataContext = viewModel;
            ViewModel = viewModel;
            Closing += OnClosing;
        }
        /// <summary>
        /// Cancelling the close keeps the window alive for the service's later Open, which only
        /// sets it visible again. The null check covers a view model that has not yet been
        /// initialised with a service.
        /// </summary>
        private void OnClosing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Visibility = Visibility.Hidden;
            ViewModel.VirtualButtonBoardService?.Close();
        }
    }
}

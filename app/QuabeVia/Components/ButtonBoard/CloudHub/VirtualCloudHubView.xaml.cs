/*
 * Hosts the virtual hub window and binds it to the supplied view model. On load the window is
 * centered on the primary screen if it is not fully visible on one screen. Closing is cancelled
 * and the window is hidden instead, so the same instance and view model stay alive.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    using System.ComponentModel;
    using System.Windows;
    using C9CloudHub.Wpf.VirtualCloudHub;
    using DrameNix.Common;
    using MahApps.Metro.Controls;

    /// <summary>
    /// Interaction logic for VirtualCloudHubView.xaml.
    /// </summary>
    public partial class VirtualCloudHubView : MetroWindow, IVirtualCloudHubView
    {
        public VirtualCloudHubView(IVirtualCloudHubViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
            this.ViewModel = viewModel;
            this.Closing += this.OnClosing;
            this.Loaded += this.OnLoaded;
        }

        private void OnLoaded(object o, System.EventArgs e)
        {
            if (!(o is VirtualCloudHubView view))
            {
                return;
            }

            this.ResetWindowPositionIfNotInView(view);
        }

        private void ResetWindowPositionIfNotInView(MetroWindow view)
        {
            if (ApplicationSizeService.IsWindowFullyVisibleOnOneScreen(view.Top, view.Left, view.Height, view.Width))
            {
                return;
            }

            // The current height and width are passed through, so only the position changes.
            ApplicationSizeService.CenterWindowOnPrimaryScreen(view.Height, view.Width, view);
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window from being destroyed, and hiding it gives the
            // user the effect of closing.
            e.Cancel = true;
            this.Visibility = Visibility.Hidden;
        }

        public IVirtualCloudHubViewModel ViewModel { get; }
    }
}

/*
 * A window that shows the virtual cloud hub and binds to the view model passed in. When it loads,
 * it moves itself back into view if it does not fit on one screen. Closing it hides it instead of
 * destroying it, so the same instance and its view model remain available.
 */
using System;
using System.ComponentModel;
using System.Windows;
using DrameNix.Common;
using DrameNix.Common.DialPadState.CloudHub;
using MahApps.Metro.Controls;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    /// <summary>
    /// Interaction logic for VirtualCloudHubView.xaml
    /// </summary>
    public partial class VirtualCloudHubView :  MetroWindow, IVirtualCloudHubView
    {
        
        public VirtualCloudHubView(IVirtualCloudHubViewModel viewModel)
        {
            InitializeComponent();

            this.DataContext = viewModel;
            ViewModel = viewModel;

            this.Closing += OnClosing;
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object o, EventArgs e)
        {
            var v = o as VirtualCloudHubView;
            if (v == null) return;
            // A saved or default position may fall off the visible screens, so the window is
            // checked once it has loaded.
            ResetWindowPositionIfNotInView(v);
        }

        private void ResetWindowPositionIfNotInView(MetroWindow view)
        {
            if (ApplicationSizeService.IsWindowFullyVisibleOnOneScreen(view.Top, view.Left, view.Height, view.Width))
            {
                //If the screen is fully visible just return.
                return;
            }
            // The window is only centered on the primary screen when it is not fully visible on
            // any single screen.
            ApplicationSizeService.CenterWindowOnPrimaryScreen(view.Height, view.Width, view);
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window object alive, and hiding it makes the close
            // look normal to the user.
            e.Cancel = true;
            Visibility = Visibility.Hidden;
        }

        public IVirtualCloudHubViewModel ViewModel { get; }
    }
}

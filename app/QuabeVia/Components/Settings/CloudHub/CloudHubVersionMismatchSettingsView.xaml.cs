/*
 * Settings view for a hub version mismatch that sets the view model as DataContext directly in the
 * constructor, without deferring it to the dispatcher.
 */
namespace QuabeVia.Components.Settings.CloudHub
{
    using System.Windows;
    using System.Windows.Controls;
    using C9CloudHub.Wpf;

    /// <summary>
    /// Interaction logic for CloudHubVersionMismatchSettingsView.xaml.
    /// </summary>
    public partial class CloudHubVersionMismatchSettingsView : UserControl
    {
        public CloudHubVersionMismatchSettingsView()
        {
            this.InitializeComponent();
        }

        public CloudHubVersionMismatchSettingsView(ICloudHubVersionMismatchSettingsViewModel viewModel)
            : this()
        {
            this.DataContext = viewModel;
        }
    }
}

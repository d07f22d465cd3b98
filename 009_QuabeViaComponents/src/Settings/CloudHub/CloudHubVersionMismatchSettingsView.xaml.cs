/*
 * Code-behind for a WPF user control that builds its XAML content and, when given a
 * version-mismatch view model, binds to it.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuabeVia.Components.Settings.CloudHub
{
    /// <summary>
    /// Interaction logic for CloudHubVersionMismatchSettingsView.xaml
    /// </summary>
    public partial class CloudHubVersionMismatchSettingsView : UserControl
    {
       
        public CloudHubVersionMismatchSettingsView()
        {
            InitializeComponent();
        }
       
        public CloudHubVersionMismatchSettingsView(ICloudHubVersionMismatchSettingsViewModel viewModel) : this()
        {
            // Assigned straight away, after the chained constructor has built the XAML content.
            DataContext = viewModel;
        }
    }
}

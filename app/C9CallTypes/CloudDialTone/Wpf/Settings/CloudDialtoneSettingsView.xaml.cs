/*
 * Code-behind for the Cloud Dialtone settings panel: it loads the XAML layout, and the overloaded
 * constructor binds the given view model as its data context.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace C9CallTypes.CloudDialTone.Wpf.Settings
{
    [ExcludeFromCodeCoverage]
    public partial class CloudDialtoneSettingsView : UserControl
    {
        public CloudDialtoneSettingsView()
        {
            InitializeComponent();
        }

        public CloudDialtoneSettingsView(ICloudDialtoneSettingsViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}

/*
 * Code-behind for a WPF user control that builds its XAML content and, when created with a
 * settings view model, uses that view model as its binding source.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace QuabeVia.Components.Settings.CloudDialtone
{
    /// <summary>
    /// Interaction logic for CloudDialtoneSettingsView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class CloudDialtoneSettingsView : UserControl
    {
        public CloudDialtoneSettingsView()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Chains to the parameterless constructor, so the XAML content exists before the view
        /// model becomes the DataContext.
        /// </summary>
        public CloudDialtoneSettingsView(ICloudDialtoneSettingsViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}

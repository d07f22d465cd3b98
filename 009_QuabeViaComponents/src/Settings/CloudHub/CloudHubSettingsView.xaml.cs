/*
 * Code-behind for a WPF user control that builds its XAML content and then hands a settings view
 * model to its bindings on a later dispatcher pass.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace QuabeVia.Components.Settings.CloudHub
{
    /// <summary>
    /// Interaction logic for CloudHubSettingsView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class CloudHubSettingsView : UserControl 
    {
        public CloudHubSettingsView()
        {
            InitializeComponent();
        }
        
        public CloudHubSettingsView(ICloudHubSettingsViewModel viewModel) : this()
        {
            // BeginInvoke queues the assignment on the control's dispatcher, so DataContext is set
            // after this constructor returns rather than during construction.
            Dispatcher.BeginInvoke(new System.Action(()=> { DataContext = viewModel; }));
        }
    }
}

/*
 * Settings view for the hub whose view-model constructor queues the DataContext assignment on the
 * dispatcher. The assignment therefore happens after construction returns, not during it.
 */
namespace QuabeVia.Components.Settings.CloudHub
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;
    using C9CloudHub.Wpf;
    using Prism.Ioc;

    /// <summary>
    /// Interaction logic for CloudHubSettingsView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class CloudHubSettingsView : UserControl
    {
        public CloudHubSettingsView()
        {
            this.InitializeComponent();
        }

        public CloudHubSettingsView(ICloudHubSettingsViewModel viewModel)
            : this()
        {
            // Until the queued action runs, bindings in the view have no DataContext.
            this.Dispatcher.BeginInvoke(
                new Action(() =>
                {
                    this.DataContext = viewModel;
                }));
        }
    }
}

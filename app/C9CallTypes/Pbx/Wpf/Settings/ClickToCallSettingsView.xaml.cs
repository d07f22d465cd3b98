/*
 * Code-behind for the click-to-call settings view. The view-model constructor chains to the
 * parameterless one, so InitializeComponent runs before the view model becomes the DataContext.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace C9CallTypes.Pbx.Wpf.Settings
{
    /// <summary>
    /// Interaction logic for ClickToCallSettingsView.xaml
    /// </summary>
    [ExcludeFromCodeCoverage]
    public partial class ClickToCallSettingsView : UserControl
    {
        public ClickToCallSettingsView()
        {
            InitializeComponent();
        }

        public ClickToCallSettingsView(IClickToCallSettingsViewModel viewModel)
           : this()
        {
            DataContext = viewModel;
        }
    }
}

/*
 * Code-behind for the click-to-call settings view; the view-model constructor runs
 * InitializeComponent through this() and then sets DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace QuabeVia.Components.Settings.ClickToCall
{
    [ExcludeFromCodeCoverage]
    public partial class ClickToCallSettingsView
    {
        public ClickToCallSettingsView()
        {
            InitializeComponent();
        }

        public ClickToCallSettingsView(IClickToCallSettingsViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}

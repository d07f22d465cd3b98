/*
 * Code-behind for the settings user control: the parameterless constructor only builds the XAML
 * content, and the other constructor then sets the given settings view model as DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using DrameNix.Common.Automation;
using DrameNix.Common.Focus;

namespace QuabeVia.Components.Settings
{
    [ExcludeFromCodeCoverage]
    public partial class SettingsView : UserControl
    {
        public SettingsView()
        {
            InitializeComponent();
        }

        public SettingsView(ISettingsViewModel settingsViewModel) : this()
        {
            DataContext = settingsViewModel;
        }
    }
}

/*
 * Code-behind for a settings user control, optionally bound to a settings view model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace QuabeVia.Components.Settings
{
	/// <summary>
	/// Interaction logic for SettingsView.xaml
	/// </summary>
	[ExcludeFromCodeCoverage]
	public partial class SettingsView : UserControl
	{
		public SettingsView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Chains to this() so InitializeComponent runs before DataContext is assigned.
		/// </summary>
		public SettingsView(ISettingsViewModel settingsViewModel)
			: this()
		{
			DataContext = settingsViewModel;
		}
	}
}

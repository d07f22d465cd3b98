// Stands in for the application settings page's code-behind, which is in no part: the view that
// SettingsModuleWpf registers for ApplicationViewModel.
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace QuabeVia.Components.Settings.Application
{
	/// <summary>
	/// Interaction logic for ApplicationView.xaml
	/// </summary>
	[ExcludeFromCodeCoverage]
	public partial class ApplicationView : UserControl
	{
		public ApplicationView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Used with dependency injection to bind the application settings view model.
		/// </summary>
		public ApplicationView(IApplicationViewModel viewModel) : this()
		{
			DataContext = viewModel;
		}
	}
}

// Stands in for the audio settings page's code-behind, which is in no part: the view that
// SettingsModuleWpf registers and the settings template selector shows for AudioWizardViewModel.
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace QuabeVia.Components.Settings.AudioWizardNew
{
	/// <summary>
	/// Interaction logic for AudioWizardViewNew.xaml
	/// </summary>
	[ExcludeFromCodeCoverage]
	public partial class AudioWizardViewNew : UserControl
	{
		public AudioWizardViewNew()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Used with dependency injection to bind the audio settings view model.
		/// </summary>
		public AudioWizardViewNew(IAudioWizardViewModel viewModel) : this()
		{
			DataContext = viewModel;
		}
	}
}

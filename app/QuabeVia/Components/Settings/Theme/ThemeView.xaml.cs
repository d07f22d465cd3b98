/*
 * Code-behind for the theme settings control; the view-model constructor loads the XAML first,
 * then sets the view model as data context.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace QuabeVia.Components.Settings.Theme
{
	/// <summary>
	/// Interaction logic for ThemeView.xaml
	/// </summary>
	[ExcludeFromCodeCoverage]
	public partial class ThemeView : UserControl
	{
		public ThemeView()
		{
			InitializeComponent();
		}

		public ThemeView(IThemeViewModel viewModel) : this()
		{
			DataContext = viewModel;
		}
	}
}

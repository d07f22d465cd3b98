/*
 * When the control loads, its host window gets a single border, a transparent background and a
 * fixed 660 by 540 size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace QuabeVia.Components.ErrorHandling
{
	/// <summary>
	/// Interaction logic for PathDisplayer.xaml
	/// </summary>
	public partial class PathDisplayer : UserControl
	{
		public PathDisplayer()
		{
			InitializeComponent();
			Loaded += OnLoaded;
		}

		/// <summary>
		/// The host window exists only after loading, and GetWindow returns null when the control
		/// is not inside a window.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e) {
			var window = Window.GetWindow(this);
			if (window != null) {
				window.WindowStyle = WindowStyle.SingleBorderWindow;
				// Setting each minimum equal to its maximum fixes the window's size.
				window.MaxHeight = 540;
				window.MaxWidth = 660;
				window.MinHeight = 540;
				window.MinWidth = 660;
				window.Background = Brushes.Transparent;
			}
		}
	}
}

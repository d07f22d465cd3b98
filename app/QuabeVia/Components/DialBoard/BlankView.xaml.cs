namespace QuabeVia.Components.DialBoard
{
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for BlankView.xaml
	/// </summary>
	public partial class BlankView : UserControl
	{
		/// <summary>
		/// Empty placeholder view.
		/// </summary>
		public BlankView()
		{
			InitializeComponent();
		}
	}
}

/*
 * Code-behind for the exit view; the parameterized constructor sets the supplied exit view model
 * as DataContext.
 */
using System.Windows.Controls;

namespace QuabeVia.Components.Settings.Application
{
	public partial class ExitApplicationView : UserControl
	{
		public ExitApplicationView()
		{
			InitializeComponent();
		}

		public ExitApplicationView(IExitApplicationViewModel exitApplicationViewModel) : this()
		{
			this.DataContext = exitApplicationViewModel;
		}
	}
}

/*
 * Code-behind for the CreateConnection view; the constructor only loads the view's XAML content.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace QuabeVia.Components.Community.ConnectionInvite
{
	[ExcludeFromCodeCoverage]
	public partial class CreateConnection : UserControl
	{
		public CreateConnection()
		{
			InitializeComponent();
		}
	}
}

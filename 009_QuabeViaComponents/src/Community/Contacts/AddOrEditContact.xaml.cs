/*
 * Code-behind that only loads the AddOrEditContact view's XAML content.
 */
using System.Windows.Controls;

namespace QuabeVia.Components.Community.Contacts
{
	public partial class AddOrEditContact : UserControl
	{
		public AddOrEditContact()
		{
			InitializeComponent();
		}
	}
}

/*
 * Code-behind for the notification view that only loads its XAML content.
 */
using System.Windows.Controls;

namespace DrameNix.Common.Components.Notifications
{
	public partial class NotificationView : UserControl
	{
		public NotificationView()
		{
			InitializeComponent();
		}
	}
}

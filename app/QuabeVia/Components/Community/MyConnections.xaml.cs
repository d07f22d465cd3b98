/*
 * Code-behind for the MyConnections view; the constructor only loads the markup through
 * InitializeComponent.
 */
#region

using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

#endregion

namespace QuabeVia.Components.Community
{
	[ExcludeFromCodeCoverage]
	public partial class MyConnections
	{
		#region Constructors

		public MyConnections() => InitializeComponent();

		#endregion
	}
}

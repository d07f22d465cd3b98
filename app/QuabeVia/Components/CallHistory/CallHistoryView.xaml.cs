/*
 * Code-behind for the call history panel: the parameterless constructor builds the XAML, and the
 * other one also binds the given view model as the data context.
 */
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Controls.MultiSelectComboBox;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace QuabeVia.Components.CallHistory
{
	[ExcludeFromCodeCoverage]
	public partial class CallHistoryView : UserControl
	{	
		public CallHistoryView()
		{
			InitializeComponent();	
		}

		public CallHistoryView(ICallHistoryViewModel callHistoryViewModel, IAudioControl audioControl)
			: this()
		{
			// Bindings in the XAML resolve against this view model, so its commands and properties
			// drive the whole panel.
			DataContext = callHistoryViewModel;
		}
	}
}

/*
 * WPF code-behind for the call history view: the two-argument constructor runs InitializeComponent
 * through this() and then uses the supplied view model as the DataContext for all bindings.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using DrameNix.Common.Components.Gateway;

namespace QuabeVia.Components.CallHistory
{
    [ExcludeFromCodeCoverage]
    public partial class CallHistoryView : UserControl
    {
        public CallHistoryView()
        {
            InitializeComponent();
        }

        public CallHistoryView(ICallHistoryViewModel callHistoryViewModel, IAudioControl audioControl) : this()
        {
            DataContext = callHistoryViewModel;
        }
    }
}

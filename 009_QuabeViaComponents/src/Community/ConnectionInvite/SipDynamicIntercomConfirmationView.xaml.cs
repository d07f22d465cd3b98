/*
 * Code-behind for a child window that loads its XAML and, when constructed with a view model, uses
 * it as the window's data context.
 */
using System.Windows.Controls;
using MahApps.Metro.SimpleChildWindow;
using C9CallTypes.Intercom.Wpf.IntercomInvite;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public partial class SipDynamicIntercomConfirmationView : ChildWindow, ISipDynamicIntercomConfirmationView
    {
        public SipDynamicIntercomConfirmationView()
        {
            InitializeComponent();
        }
        
        public SipDynamicIntercomConfirmationView(ISipDynamicIntercomConfirmationViewModel viewModel) : this()
        {
            DataContext = viewModel;
        }
    }
}

/*
 * Code-behind for the child window that confirms a SIP dynamic intercom: the injected constructor
 * loads the XAML first, then makes the given view model its DataContext.
 */
using System.Diagnostics.CodeAnalysis;
using C9CallTypes.Intercom.Wpf.IntercomInvite;
using MahApps.Metro.SimpleChildWindow;

namespace QuabeVia.Components.Community.ConnectionInvite;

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

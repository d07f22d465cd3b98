/*
 * Code-behind for the child window that confirms intercom creation: the injected constructor first
 * loads the XAML, then sets the given view model as the binding source.
 */
using System.Diagnostics.CodeAnalysis;
using C9CallTypes.Intercom.Wpf.IntercomInvite;
using MahApps.Metro.SimpleChildWindow;

namespace QuabeVia.Components.Community.ConnectionInvite;

[ExcludeFromCodeCoverage]
public partial class IntercomConfirmationView : ChildWindow, IIntercomConfirmationView
{
    public IntercomConfirmationView()
    {
        InitializeComponent();
    }

    public IntercomConfirmationView(IIntercomConfirmationViewModel viewModel) : this()
    {
        DataContext = viewModel;
    }
}

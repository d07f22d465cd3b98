/*
 * A child window whose parameterless constructor loads its XAML; the other constructor also sets
 * the given view model as its data context.
 */
using System.Diagnostics.CodeAnalysis;
using MahApps.Metro.SimpleChildWindow;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    [ExcludeFromCodeCoverage]
    public partial class IntercomConfirmationView : ChildWindow, IIntercomConfirmationView
    {
        public IntercomConfirmationView()
        {
            InitializeComponent();
        }

        public IntercomConfirmationView(IIntercomConfirmationViewModel viewModel)
            : this()
        {
            DataContext = viewModel;
        }
    }
}

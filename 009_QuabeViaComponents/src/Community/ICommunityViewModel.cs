/*
 * Declares the community view model, which holds the selected child view model and offers
 * navigation commands for invites, connections and adding a contact.
 */
using QuabeVia.Components.RequestInvitation;
using System.Windows.Input;

namespace QuabeVia.Components.Community
{ 
    public interface ICommunityViewModel : ISelectableViewModel
    {
        ISelectableViewModel SelectedViewModel { get; set; }
        ICommand NewInviteCommand { get; }
        ICommand CreateInviteCommand { get; }
        ICommand MyConnectionCommand { get; }
        ICommand NavigateToAddContactCommand { get; }

        IInvitationService InvitationService { get; }
    }
}

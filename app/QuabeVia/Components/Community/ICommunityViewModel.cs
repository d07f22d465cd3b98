/*
 * Top-level community screen contract that is itself an ISelectableViewModel and holds a selected
 * child ISelectableViewModel. It exposes commands to invite, add contacts, create invites, and
 * navigate to connections and contacts, plus the invitation, directory and fly-out services.
 */
namespace QuabeVia.Components.Community
{
    using System.Windows.Input;

    using QuabeVia.Components.Community.FlyOut;
    using QuabeVia.Components.RequestInvitation;

    using DrameNix.Common.EnhancedDirectory;

    public interface ICommunityViewModel : ISelectableViewModel
    {
        ISelectableViewModel SelectedViewModel { get; set; }

        ICommand NewInviteCommand { get; }

        ICommand NavigateToAddContactCommand { get; }

        ICommand CreateInviteCommand { get; }

        ICommand MyConnectionCommand { get; }

        ICommand NavigateToContactCommand { get; }

        IInvitationService InvitationService { get; }

        IDirectoryService DirectoryService { get; }

        ICommunityFlyOutService CommunityFlyOutService { get; }
    }
}

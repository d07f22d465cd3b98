/*
 * Selectable view model for a contact list. It exposes the ICommunityContactService behind the
 * list, a show-detail command, a create command with a separate finalize command, and a flag for
 * whether any extension is available.
 */
namespace QuabeVia.Components.Community.Contacts
{
    using System.Windows.Input;

    using QuabeVia.Components.RequestInvitation;

    using DrameNix.Common;

    public interface ICommunitySharedContactsViewModel : ISelectableViewModel
    {
        IApplicationSizeService ApplicationSizeService { get; }

        ICommunityContactService CommunityContactService { get; }

        ICommand ShowContactDetailCommand { get; }

        ICommand CreateContactCommand { get; }

        ICommand FinalizeCreateContactCommmand { get; }

        bool IsAnyExtensionAvailable { get; }
    }
}

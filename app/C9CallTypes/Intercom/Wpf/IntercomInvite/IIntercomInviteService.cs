/*
 * Declares asynchronous loading of invite groups for a given view model and asynchronous creation
 * of an outgoing intercom invitation, which reports success as a bool.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace C9CallTypes.Intercom.Wpf.IntercomInvite
{
    public interface IIntercomInviteService
    {
        Task<List<IIntercomInviteItem>> GetInviteGroups(IIntercomInviteViewModel viewModel);

        Task<bool> CreateIntercomInvite(C9CallTypes.Intercom.Wpf.Community.OutgoingIntercomInvitation outgoingInvitation);
    }
}

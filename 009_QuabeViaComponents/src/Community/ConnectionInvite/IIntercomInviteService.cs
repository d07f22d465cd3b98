using System.Collections.Generic;
using System.Threading.Tasks;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public interface IIntercomInviteService
    {
        /// <summary>
        /// Builds the invite groups for the given view model.
        /// </summary>
        Task<List<IIntercomInviteItem>> GetInviteGroups(IIntercomInviteViewModel viewModel);
    }
}

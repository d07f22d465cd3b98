using DrameNix.Common.Components.Core;
using DrameNix.Common.Events;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    /// <summary>
    /// Confirmation for a SIP dynamic intercom, filled from a recent invite item.
    /// </summary>
    public interface ISipDynamicIntercomConfirmationViewModel : IChildWindowViewModel
    {
        void SetCurrentInviteValues(IntercomRecentInviteItem inviteItem);
    }
}

/*
 * Declares a child-window view model for confirming a dynamic intercom invite, filled from a
 * recent invite item through SetCurrentInviteValues.
 */
using DrameNix.Common.Components.Core;
using DrameNix.Common.Events;
using C9CallTypes.Intercom.Contracts.Services;

namespace C9CallTypes.Intercom.Wpf.IntercomInvite
{
    public interface ISipDynamicIntercomConfirmationViewModel : IChildWindowViewModel
    {
        void SetCurrentInviteValues(IntercomRecentInviteItem inviteItem);
    }
}

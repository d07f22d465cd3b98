/*
 * Declares the view model for accepting an invitation, exposing the button connection manager,
 * invitation service and connection count controller it works with.
 */
using DrameNix.Common.Components.ConnectionAmountControl;
using QuabeVia.Components.RequestInvitation;


namespace QuabeVia.Components.Community
{
    public interface IAcceptInvitationViewModel : ISelectableViewModel
    {
        IButtonConnectionManager ButtonConnectionManager { get; }
        IInvitationService InvitationService { get; }

        IConnectionCountController ConnectionCountController { get; }
    }
}

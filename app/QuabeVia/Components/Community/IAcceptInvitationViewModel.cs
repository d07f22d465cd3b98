/*
 * View model contract for accepting incoming connection invitations. It keeps an observable list
 * of invitation view models, lets an invitation be ignored by command or removed directly, and
 * exposes the services that manage buttons, invitations and the connection count.
 */
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.DialPadState;
using QuabeVia.Components.RequestInvitation;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace QuabeVia.Components.Community
{
    public interface IAcceptInvitationViewModel : ISelectableViewModel
    {
        // Properties
        IButtonConnectionManager ButtonConnectionManager { get; }
        IInvitationService InvitationService { get; }
        IConnectionCountController ConnectionCountController { get; }
        ObservableCollection<IConnectionViewModel> Invitations { get; }

        // Commands
        ICommand IgnoreIncomingConnection { get; }

        // Methods
        void RemoveInvite(IConnectionViewModel connection);
    }
}

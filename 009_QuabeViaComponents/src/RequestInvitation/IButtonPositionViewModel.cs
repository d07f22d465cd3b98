/*
 * Declares a child-window view model that is set up either from a ConnectionViewModel with a mode
 * or from a ContactInfoWrapper. It lets the user pick an IConnectionPage and submit through a
 * command. It gets its collaborator through one of two Init overloads and is released with
 * TearDown.
 */
using QuabeVia.Components.Community;
using QuabeVia.Components.Community.Contacts;
using DrameNix.Common.Components.Core;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using DrameNix.Common.Components.Pagination;

namespace QuabeVia.Components.RequestInvitation
{
    public interface IButtonPositionViewModel : IChildWindowViewModel, INotifyPropertyChanged
    {
        void Setup(ConnectionViewModel connectionViewModel, ButtonPositionalMode buttonPostitionalMode);
        void Setup(ContactInfoWrapper wrapper);

        ConnectionViewModel Connection { get; }
        ContactInfoWrapper Contact { get; set; }
        string ButtonLabel { get; }

        void TearDown();

        ICommand SubmitCommand { get; }
        ObservableCollection<IConnectionPage> Pages { get; set; }
        IConnectionPage SelectedPage { get; set; }


        void Init(IButtonConnectionManager buttonConnectionManager);
        void Init(ICommunityContactService communityContactService);

        ButtonPositionalMode Mode { get; }
    }

    /// <summary>
    /// Connection is 0, Invitation 1 and Contact 2, so default(ButtonPositionalMode) is Connection.
    /// </summary>
    public enum ButtonPositionalMode
    {
        Connection,
        Invitation,
        Contact
    }
}

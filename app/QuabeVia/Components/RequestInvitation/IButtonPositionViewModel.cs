/*
 * Child window contract for placing a button on a page. Setup has three overloads: a connection
 * with an explicit mode, a contact wrapper, or a typed extension. Init has two, taking a button
 * connection manager or a community contact service. Pages, SubmitCommand, a warning message, a
 * label and TearDown complete it.
 */
namespace QuabeVia.Components.RequestInvitation
{
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Input;

    using QuabeVia.Components.Community;
    using QuabeVia.Components.Community.Contacts;

    using DrameNix.Common.Components.Core;
    using DrameNix.Common.DialPadState;
    using DrameNix.Contracts.Pagination;

    public interface IButtonPositionViewModel : IChildWindowViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Only this Setup overload takes a ButtonPositionalMode; the other two pass none.
        /// </summary>
        void Setup(ConnectionViewModel connectionViewModel, ButtonPositionalMode buttonPostitionalMode);

        void Setup(ContactInfoWrapper wrapper);

        /// <summary>
        /// Generic over T constrained to IAppearance, while the Extension property is typed
        /// IAppearanceExtension&lt;IAppearance&gt;.
        /// </summary>
        void Setup<T>(IAppearanceExtension<T> extension)
            where T : IAppearance;

        ConnectionViewModel Connection { get; }

        ContactInfoWrapper Contact { get; set; }

        IAppearanceExtension<IAppearance> Extension { get; set; }

        string WarningMessage { get; }

        string ButtonLabel { get; }

        void TearDown();

        ICommand SubmitCommand { get; }

        ObservableCollection<IConnectionPage> Pages { get; set; }

        void Init(IButtonConnectionManager buttonConnectionManager);

        void Init(ICommunityContactService communityContactService);

        ButtonPositionalMode Mode { get; }
    }
}

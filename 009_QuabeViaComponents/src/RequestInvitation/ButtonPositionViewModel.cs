/*
 * Backs the button-position dialog, where the user picks a page for either a connection or a
 * contact and then submits that choice. One of the two Setup overloads fills the label, the mode
 * and the selectable pages. The two Init overloads supply the collaborators that OnSubmit hands
 * the choice to, so the matching Init must run before a submit. Submit is enabled only while a
 * page is selected. After a submit the dialog closes and TearDown resets the state to Connection
 * mode.
 */
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.Windows.Input;
using QuabeVia.Components.Community;
using QuabeVia.Components.Community.Contacts;
using C9Logging.Contracts;

namespace QuabeVia.Components.RequestInvitation
{
    public class ButtonPositionViewModel : BindableBase, IButtonPositionViewModel, IChildWindowViewModel
    {
        private readonly IPaginationService _paginationService;

        private bool _isOpen;
        private ConnectionViewModel _connection;
        private IConnectionPage _selectedPage;
        private ObservableCollection<IConnectionPage> _pages;
        private ButtonPositionalMode _mode;
        private IButtonConnectionManager _buttonConnectionManager;
        private string _buttonLabel;
        private static ILogService _logService = LogService.Instance;
        private ICommunityContactService _communityContactService;

        public ButtonPositionViewModel(IPaginationService paginationService)
        {
            _paginationService = paginationService;
            // The can-execute check is re-evaluated only when RaiseCanExecuteChanged is called,
            // which the Setup overloads and the SelectedPage setter do.
            SubmitCommand = new DelegateCommand(OnSubmit, () => SelectedPage != null);
        }
        public bool IsOpen
        {
            get { return _isOpen; }
            set
            {
                SetProperty(ref _isOpen, value);
            }
        }
        public void Setup(ConnectionViewModel connectionViewModel, ButtonPositionalMode mode)
        {
            Connection = connectionViewModel;
            ButtonLabel = Connection.ButtonLabel;
            Mode = mode;
            // Pages are fetched again on each Setup, so the list reflects the pagination service
            // at the moment the dialog is prepared.
            Pages = new ObservableCollection<IConnectionPage>(_paginationService.GetSelectablePages());
            ((DelegateCommand)SubmitCommand).RaiseCanExecuteChanged();
        }

        public void Setup(ContactInfoWrapper wrapper)
        {
            Contact = wrapper;
            Mode = ButtonPositionalMode.Contact;
            // Falls back to the full name when the contact's own button label is null or empty.
            // For example, an empty label shows whatever CreateFullName returns.
            ButtonLabel = string.IsNullOrEmpty(Contact.Contact.ButtonLabel) ? Contact.Contact.CreateFullName() : Contact.Contact.ButtonLabel;
            Pages = new ObservableCollection<IConnectionPage>(_paginationService.GetSelectablePages());
            ((DelegateCommand)SubmitCommand).RaiseCanExecuteChanged();
        }

        public ConnectionViewModel Connection
        {
            get { return _connection; }
            private set { SetProperty(ref _connection, value); }
        }

        /// <summary>
        /// A plain auto-property, so unlike the other properties it raises no change notification.
        /// </summary>
        public ContactInfoWrapper Contact { get; set; }

        public string ButtonLabel
        {
            get { return _buttonLabel; }
            set { SetProperty(ref _buttonLabel, value); }
        }

        public ButtonPositionalMode Mode
        {
            get
            {
                return _mode;
            }
            private set { SetProperty(ref _mode, value); }
        }
        public void TearDown()
        {
            Connection = null;
            Contact = null;
            ButtonLabel = string.Empty;
            SelectedPage = null;
            // Connection is the reset value, so a contact flow has to call
            // Setup(ContactInfoWrapper) again to get back to Contact mode.
            Mode = ButtonPositionalMode.Connection;
        }

        public ICommand SubmitCommand { get; }

        public ObservableCollection<IConnectionPage> Pages
        {
            get { return _pages; }
            set { SetProperty(ref _pages, value); }
        }
        public IConnectionPage SelectedPage
        {
            get
            {
                return _selectedPage;
            }
            set
            {
                if (SetProperty(ref _selectedPage, value))
                {
                    ((DelegateCommand)SubmitCommand).RaiseCanExecuteChanged();
                }
            }
        }
        public void Init(IButtonConnectionManager buttonConnectionManager)
        {
            // Only the first manager is kept, and later calls with a different manager are
            // ignored.
            if (_buttonConnectionManager == null)
            {
                _buttonConnectionManager = buttonConnectionManager;
            }
        }

        public void Init(ICommunityContactService communityContactService)
        {
            // Unlike the manager, each non-null service replaces the earlier one. A null argument
            // keeps the current service.
            if (communityContactService != null)
            {
                _communityContactService = communityContactService;
            }
        }

        private void OnSubmit()
        {
            // Every other mode, which includes Contact, is routed to the contact service instead
            // of the connection manager.
            if (Mode == ButtonPositionalMode.Invitation || Mode == ButtonPositionalMode.Connection)
            {
                _buttonConnectionManager.RequestApproval(SelectedPage, Connection);
            }
            else
            {
                _logService.Kpi("Speed dial added from contact.");
                _communityContactService.AddContactToPage(SelectedPage, Contact);
            }

            // Closing happens before TearDown. TearDown clears SelectedPage, and that clearing
            // also disables submit through the setter.
            IsOpen = false;
            TearDown();
        }
    }
}

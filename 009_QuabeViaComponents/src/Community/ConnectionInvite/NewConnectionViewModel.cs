/*
 * Backs a dialog that builds and sends a connection invitation from one of the user's groups to a
 * selected group. Initialize chooses a creation mode. If the selected group is one of the user's
 * own, only an internal "sPK" connection is offered. Otherwise both types are offered when the
 * SipVoice connection count check succeeds, and only "sVC" when it fails. CanDone gates Done on
 * that mode, the labels, the page and the gateway state, and OnLabelChanged turns Done off when a
 * label has illegal characters. OnDone sends an OutgoingInvitation through the invitation service,
 * and after a success Close resets the dialog and clears the calling view model's search text.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using MineTra.Contracts;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Models.Groups;
using QuabeVia.Components.RequestInvitation;
using Prism.Mvvm;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class NewConnectionViewModel : BindableBase, INewConnectionViewModel, IChildWindowViewModel, IHasDoneButtonViewModel
    {
        private readonly IConnectionCountController _connectionCountController;
        private readonly IGatewayService _gatewayService;
        private readonly Dispatcher _uiDispatcher;
        private bool _isDoneBtnEnabled;

        public NewConnectionViewModel(IConnectionCountController connectionCountController, IGatewayService gatewayService, IPaginationService paginationService, IInvitationService invitationService)
        {
            _connectionCountController = connectionCountController;
            _gatewayService = gatewayService;
            _paginationService = paginationService;
            _invitationService = invitationService;

            // CanDone decides when the command can run; the async lambda lets OnDone await the
            // invitation service.
            DoneCommand = new RelayCommand(async () => await OnDone(), CanDone);
            LabelChangedCommand = new RelayCommand(OnLabelChanged);

            Title = "Create an invitation";
            
            ButtonTypes = new ObservableCollection<ButtonType>
            {
                new ButtonType("sPK", "Shout Down"),
                new ButtonType("sVC", "Ring Down")
            };

            // Initialize changes this only in the ShoutDownOnly and RingDownOnly branches. In Both
            // mode the type chosen during an earlier use is kept.
            SelectedButtonType = "sPK";

            // Captures the dispatcher of the constructing thread; OnLabelChanged posts Message
            // updates through it.
            _uiDispatcher = Dispatcher.CurrentDispatcher;

            IsDoneBtnEnabled = true;
        }

        public ConnectionCreationMode ConnectionCreationMode
        {
            get => _connectionCreationMode;
            set => SetProperty(ref _connectionCreationMode, value);
        }

        public ICommand LabelChangedCommand { get; set; }

        /// <summary>
        /// Reads SelectedGroup, so it can only be read once Initialize has set that group.
        /// </summary>
        public string FirmGroup => SelectedGroup.GroupName + " at " + SelectedGroup.FirmName;

        public bool IsDoneBtnEnabled
        {
            get => _isDoneBtnEnabled;
            set => SetProperty(ref _isDoneBtnEnabled, value);
        }
        
        public ObservableCollection<IConnectionPage> AvailablePages
        {
            get => _availablePages;
            private set => SetProperty(ref _availablePages, value);
        }

        public ICommand DoneCommand { get; set; }

        public void Initialize(UserInfo userInfo, ObservableCollection<Group> myGroups, Group selectedGroup, ICreateConnectionViewModel createConnectionViewModel)
        {
            _createConnectionViewModel = createConnectionViewModel;
            
            // Pages are loaded again on each Initialize because Close sets them to null.
            SetupPages();
            
            _userInfo = userInfo;

            MyGroups = myGroups;

            // A group counts as the user's own only if both FirmId and GroupId match.
            if (MyGroups.Any(x => x.FirmId == selectedGroup.FirmId && x.GroupId == selectedGroup.GroupId))
            {
                ConnectionCreationMode = ConnectionCreationMode.ShoutDownOnly;
                SelectedButtonType = @"sPK";
                MySelectedGroup = MyGroups.FirstOrDefault(x => x.FirmId == selectedGroup.FirmId && x.GroupId == selectedGroup.GroupId);
            }
            else
            {
                // The SipVoice count status decides whether shout-down is offered next to
                // ring-down.
                if (_connectionCountController.GetStatus(CallType.SipVoice) == ResultStatus.Success)
                    ConnectionCreationMode = ConnectionCreationMode.Both;
                else
                {
                    ConnectionCreationMode = ConnectionCreationMode.RingDownOnly;
                    SelectedButtonType = @"sVC";
                }

                // Null when MyGroups is empty.
                MySelectedGroup = MyGroups.FirstOrDefault();
            }

            // A plain auto property, so setting it raises no change notification.
            SelectedGroup = selectedGroup;

            // The fields are cleared on each open; SetProperty notifies only those that held text.
            YourLabel = string.Empty;
            TheirLabel = string.Empty;
            Message = string.Empty;
        }

        public string SelectedButtonType
        {
            get => _selectedButtonType;
            set => SetProperty(ref _selectedButtonType, value);
        }

        public ObservableCollection<ButtonType> ButtonTypes { get; set; }
        public ObservableCollection<Group> MyGroups { get; set; }
        public Group SelectedGroup { get; set; }
        public string Title { get; set; }

        public bool IsOpen
        {
            get { return _isOpen; }
            set => SetProperty(ref _isOpen, value);
        }

        public Group MySelectedGroup
        {
            get => _mySelectedGroup;
            set => SetProperty(ref _mySelectedGroup, value);
        }
        public string YourLabel
        {
            get => _yourLabel;
            set => SetProperty(ref _yourLabel, value);
        }

        public IConnectionPage SelectedPage
        {
            get => _selectedPage;
            set => SetProperty(ref _selectedPage, value);
        }
        
        public string TheirLabel
        {
            get => _theirLabel;
            set => SetProperty(ref _theirLabel, value);
        }
        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }
        
        private void SetupPages()
        {
            AvailablePages = new ObservableCollection<IConnectionPage>(_paginationService.GetSelectablePages());
        }

        /// <summary>
        /// The &amp;&amp; operators bind tighter than ||, so the last test reads: in ShoutDownOnly
        /// no more checks apply, and in any other mode TheirLabel and SelectedPage are also
        /// required. For example, in Both mode with YourLabel "A" and TheirLabel "" the result is
        /// false.
        /// </summary>
        private bool CanDone()
        {
            return IsDoneBtnEnabled &&
                   !_gatewayService.Reconnecting &&
                   !string.IsNullOrWhiteSpace(SelectedButtonType) &&
                   !string.IsNullOrWhiteSpace(YourLabel) &&
                   (ConnectionCreationMode != ConnectionCreationMode.ShoutDownOnly &&
                    !string.IsNullOrWhiteSpace(TheirLabel) && SelectedPage != null ||
                    ConnectionCreationMode == ConnectionCreationMode.ShoutDownOnly);
        }

        /// <summary>
        /// A null result from CheckLegalRestCharacters is treated as legal, and Status -1 as
        /// illegal. TheirLabel is checked first, so when both labels are illegal only its message
        /// is shown. A non-null result with any other status changes neither Message nor the
        /// button.
        /// </summary>
        private void OnLabelChanged()
        {
            var theirsLegal = TheirLabel.CheckLegalRestCharacters();
            var yoursLegal = YourLabel.CheckLegalRestCharacters();

            if (theirsLegal == null && yoursLegal == null)
            {
                Message = @"";
                IsDoneBtnEnabled = true;
            }
            else
            {
                if (theirsLegal?.Status == -1)
                {
                    // Message is set later on the UI dispatcher, while the button is disabled at
                    // once.
                    _uiDispatcher.BeginInvoke(new Action(() => { Message = theirsLegal.StatusMsg; }));
                    IsDoneBtnEnabled = false;
                }

                else if (yoursLegal?.Status == -1)
                {
                    _uiDispatcher.BeginInvoke(new Action(() => { Message = yoursLegal.StatusMsg; }));
                    IsDoneBtnEnabled = false;
                }
            }
        }

        /// <summary>
        /// Done is enabled again here so the next opening starts usable.
        /// </summary>
        private void Close()
        {
            IsOpen = false;
            IsDoneBtnEnabled = true;
            Message = string.Empty;
            // Initialize reloads the pages; SelectedPage is cleared so the old page is not reused.
            AvailablePages = null;
            SelectedPage = null;

            if (_createConnectionViewModel != null)
                _createConnectionViewModel.SearchText = string.Empty;
        }

        /// <summary>
        /// Done is disabled until Close or a failed attempt, so a second click cannot send a
        /// duplicate invite while CreateInvite is running.
        /// </summary>
        private async Task OnDone()
        {
            IsDoneBtnEnabled = false;

            // This text is shown while the request runs. In ShoutDownOnly the invitation is
            // internal: it goes to MySelectedGroup's id under SelectedGroup's firm, with YourLabel
            // on both ends.
            Message = "Creating Button";

            // SelectedPage may be null in ShoutDownOnly mode, where CanDone does not require a
            // page, so the default page value is used then.
            var invitation = new OutgoingInvitation
            {
                FromGroupName = MySelectedGroup.GroupName,
                UserInfo = _userInfo,
                FromLabel = YourLabel,
                FromGroupId = MySelectedGroup.GroupId,
                IsInternal = ConnectionCreationMode == ConnectionCreationMode.ShoutDownOnly,
                Page = SelectedPage != null ? SelectedPage.Page : default,
                ToFirmId = SelectedGroup.FirmId,
                ToGroupId = ConnectionCreationMode == ConnectionCreationMode.ShoutDownOnly
                    ? MySelectedGroup.GroupId
                    : SelectedGroup.GroupId,
                ToLabel = ConnectionCreationMode == ConnectionCreationMode.ShoutDownOnly ? YourLabel : TheirLabel,
                VcType = SelectedButtonType
            };

            try
            {
                // The catch below handles any exception from this call.
                await _invitationService.CreateInvite(invitation);
            }
            catch (Exception ex)
            {
                // The dialog stays open with the error shown and Done enabled again.
                Message = ex.Message;
                IsDoneBtnEnabled = true;
                return;
            }
            
            // Only reached if CreateInvite completes without throwing.
            Close();
        }

        public void Dispose()
        {
        }
        
        private readonly IPaginationService _paginationService;
        private ObservableCollection<IConnectionPage> _availablePages;
        private IConnectionPage _selectedPage;
        private readonly IInvitationService _invitationService;
        /// <summary>
        /// Set by Initialize and may be null; Close checks it before clearing the search text.
        /// </summary>
        private ICreateConnectionViewModel _createConnectionViewModel;
        private string _selectedButtonType;
        private string _theirLabel;
        private string _yourLabel;
        private bool _isOpen;
        private Group _mySelectedGroup;
        private string _message;
        /// <summary>
        /// Passed through unchanged into the invitation.
        /// </summary>
        private UserInfo _userInfo;
        private ConnectionCreationMode _connectionCreationMode;
    }
}

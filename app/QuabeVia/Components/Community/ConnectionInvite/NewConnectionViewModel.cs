/*
 * Drives the dialog that creates a connection invitation to another group. Initialize must be
 * called before the dialog is used: it loads the selectable pages, takes the user's own groups and
 * the target group, and picks one of three creation modes. The mode depends on whether the user
 * has a single matching group and on the shout-down connection status. Label edits are checked for
 * disallowed characters and can disable Done. Done builds an OutgoingInvitation from the chosen
 * groups, labels, page and button type, sends it through the invitation service, then Close resets
 * the dialog state.
 */
#region using

using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.Wpf.Command;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.RequestInvitation;
using Prism.Mvvm;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.Components.RestCall;
#endregion


namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class NewConnectionViewModel : BindableBase, INewConnectionViewModel, IChildWindowViewModel, INotifyPropertyChanged, IHasDoneButtonViewModel
    {
        #region Construction

        private readonly IConnectionCountController _connectionCountController;
        private readonly IGatewayService _gatewayService;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly IPaginationService _paginationService;
        private readonly IInvitationService _invitationService;

        public NewConnectionViewModel(IConnectionCountController connectionCountController,
            IGatewayService gatewayService,
            IPaginationService paginationService,
            IInvitationService invitationService,
            IDispatcherProvider dispatcherProvider)
        {
            _connectionCountController = connectionCountController;
            _gatewayService = gatewayService;
            _paginationService = paginationService;
            _invitationService = invitationService;
            // CanDone is passed as the command's can-execute condition; OnDone runs
            // asynchronously.
            DoneCommand = new RelayCommand(async () => await OnDone(), CanDone);
            LabelChangedCommand = new RelayCommand(OnLabelChanged);
            Title = "Create an invitation";
            // The tag, not the label, becomes SelectedButtonType and is sent as the invitation's
            // VcType; sPK is the default selection.
            ButtonTypes = new ObservableCollection<ButtonType>
            {
                new ButtonType("sPK", "Shout Down"),
                new ButtonType("sVC", "Ring Down")
            };
            SelectedButtonType = "sPK";
            _dispatcherProvider = dispatcherProvider;
            IsDoneBtnEnabled = true;
        }

        #endregion

        #region INewConnectionViewModel

        private bool _isDoneBtnEnabled;

        public ConnectionCreationMode ConnectionCreationMode
        {
            get => _connectionCreationMode;
            set => SetProperty(ref _connectionCreationMode, value);
        }

        public ICommand LabelChangedCommand { get; set; }

        /// <summary>
        /// Reads as the target's group name followed by "at" and its firm name.
        /// </summary>
        public string FirmGroup => $"{SelectedGroup.GroupName} at {SelectedGroup.FirmName}";

        public bool IsDoneBtnEnabled
        {
            get => _isDoneBtnEnabled;
            set => SetProperty(ref _isDoneBtnEnabled, value);
        }

        public ICommand DoneCommand { get; set; }

        public void Initialize(UserInfo userInfo, 
            ObservableCollection<Group> myGroups, 
            Group selectedGroup, 
            ICreateConnectionViewModel createConnectionViewModel)
        {
            // Stored so Close can clear its search text later.
            _createConnectionViewModel = createConnectionViewModel;
            SetupPages();
            _userInfo = userInfo;
            // The caller's collection is held by reference, so the removal in the ring-down branch
            // below also removes the group from the caller's collection.
            MyGroups = myGroups;
            // True when the target group belongs to the signed-in user's own firm; it is passed to
            // the status checks.
            var samefirm = selectedGroup.FirmId == userInfo.LoginInfo.FirmId;
            // Holds only when the user has exactly one group and it is the target itself. For
            // example, a single own group with the target's firm and group ids selects the
            // shout-down-only branch.
            var isoneCommunityGroup = MyGroups.Count == 1 &&
                MyGroups.Any(x => x.FirmId == selectedGroup.FirmId && x.GroupId == selectedGroup.GroupId);
            // Only the shout-down status decides between the ring-down-only and both modes below.
            var result = _connectionCountController.GetStatus(MineTra.Contracts.CallType.ShoutDown, samefirm);
            _connectionCountController.GetStatus(MineTra.Contracts.CallType.RingDown, samefirm);

            if(isoneCommunityGroup)
            {
                // A shout-down to one's own single group is internal: OnDone later addresses it to
                // MySelectedGroup with YourLabel at both ends.
                ConnectionCreationMode = ConnectionCreationMode.ShoutDownOnly;
                SelectedButtonType = "sPK";
                MySelectedGroup = MyGroups.FirstOrDefault(x => x.FirmId == selectedGroup.FirmId && x.GroupId == selectedGroup.GroupId);
            }
            else if(result != ResultStatus.CanAdd)
            {
                // When the shout-down status is anything other than CanAdd, only ring-down is
                // offered and the sVC type is forced.
                ConnectionCreationMode = ConnectionCreationMode.RingDownOnly;
                SelectedButtonType = "sVC";
                var recipientgroup = MyGroups.FirstOrDefault(g => g.GroupId == selectedGroup.GroupId);
                if(recipientgroup != null)
                {
                    MyGroups.Remove(recipientgroup);
                }

                // The target was just removed, so default to the first remaining own group.
                MySelectedGroup = MyGroups.FirstOrDefault();
            }
            else
            {
                ConnectionCreationMode = ConnectionCreationMode.Both;
                MySelectedGroup = MyGroups.FirstOrDefault();
            }

            SelectedGroup = selectedGroup;
            // The labels and message are reset so values from a previous use of the dialog do not
            // carry over.
            YourLabel = string.Empty;
            TheirLabel = string.Empty;
            Message = string.Empty;
        }

        private string _selectedButtonType;

        public string SelectedButtonType
        {
            get => _selectedButtonType;
            set => SetProperty(ref _selectedButtonType, value);
        }

        public ObservableCollection<ButtonType> ButtonTypes { get; set; }

        public ObservableCollection<Group> MyGroups { get; set; }

        public Group SelectedGroup { get; set; }

        public string Title { get; set; }

        private bool _isOpen;

        public bool IsOpen
        {
            get => _isOpen;
            set => SetProperty(ref _isOpen, value);
        }

        private Group _mySelectedGroup;

        public Group MySelectedGroup
        {
            get => _mySelectedGroup;
            set => SetProperty(ref _mySelectedGroup, value);
        }

        private string _yourLabel;

        public string YourLabel
        {
            get => _yourLabel;
            set => SetProperty(ref _yourLabel, value);
        }


        private ObservableCollection<IConnectionPage> _availablePages;

        public ObservableCollection<IConnectionPage> AvailablePages
        {
            get => _availablePages;
            private set => SetProperty(ref _availablePages, value);
        }

        private IConnectionPage _selectedPage;

        public IConnectionPage SelectedPage
        {
            get => _selectedPage;
            set => SetProperty(ref _selectedPage, value);
        }

        private string _theirLabel;

        public string TheirLabel
        {
            get => _theirLabel;
            set => SetProperty(ref _theirLabel, value);
        }

        private string _message;
        private UserInfo _userInfo;
        private ConnectionCreationMode _connectionCreationMode;
        private ICreateConnectionViewModel _createConnectionViewModel;

        public string Message
        {
            get => _message;
            set => SetProperty(ref _message, value);
        }

        #endregion

        #region Private Methods

        private void SetupPages()
        {
            // The pages are copied into a new collection. Because Close sets AvailablePages to
            // null, each Initialize refills it.
            AvailablePages = new ObservableCollection<IConnectionPage>(_paginationService.GetSelectablePages());
        }

        private bool CanDone()
        {
            // Requires Done enabled, no gateway reconnect in progress, a button type and your
            // label; outside shout-down-only mode it also needs their label and a selected page.
            // For example, in Both mode with both labels filled but no page chosen, Done stays
            // unavailable.
            return IsDoneBtnEnabled &&  
                    !_gatewayService.Reconnecting &&
                    !string.IsNullOrWhiteSpace(SelectedButtonType) &&
                    !string.IsNullOrWhiteSpace(YourLabel) &&
                    (((ConnectionCreationMode != ConnectionCreationMode.ShoutDownOnly) &&
                        !string.IsNullOrWhiteSpace(TheirLabel) &&
                        SelectedPage != null) ||
                      (ConnectionCreationMode == ConnectionCreationMode.ShoutDownOnly));
        }

        private void OnLabelChanged()
        {
            // The code treats a null check result as an acceptable label.
            var theirsLegal = TheirLabel.CheckLegalRestCharacters();
            var yoursLegal = YourLabel.CheckLegalRestCharacters();

            if((theirsLegal == null) && (yoursLegal == null))
            {
                // Only when both labels pass are the message cleared and Done re-enabled.
                Message = "";
                IsDoneBtnEnabled = true;
                return;
            }

            // Their label is checked first, so when both are rejected only its message is shown;
            // results whose Status is not -1 change nothing here.
            if(theirsLegal?.Status == -1)
            {
                // The message is set through the dispatcher's BeginInvoke, so it appears later,
                // while Done is disabled at once.
                _dispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() => { Message = theirsLegal.StatusMsg; }));
                IsDoneBtnEnabled = false;
                return;
            }

            if (yoursLegal?.Status == -1)
            {
                _dispatcherProvider.Dispatcher.BeginInvoke(new System.Action(() => { Message = yoursLegal.StatusMsg; }));
                IsDoneBtnEnabled = false;
            }

        }

        private void Close()
        {
            // Restores the defaults for the next opening: Done enabled, message empty, pages and
            // page selection cleared.
            IsOpen = false;
            IsDoneBtnEnabled = true;
            Message = string.Empty;
            AvailablePages = null;
            SelectedPage = null;

            if (_createConnectionViewModel != null)
            {
                // Clears the search text on the create-connection view model that was passed to
                // Initialize.
                _createConnectionViewModel.SearchText = string.Empty;
            }
        }

      
        private async Task OnDone()
        {
            // Done is disabled and a progress message is shown while the invite is being created.
            IsDoneBtnEnabled = false;
            Message = "Creating Button";

            // In shout-down-only mode the invitation is marked internal and both ends point at
            // MySelectedGroup with YourLabel. In the other modes it goes to SelectedGroup with
            // TheirLabel. Page is null when no page was selected.
            RequestInvitation.OutgoingInvitation invitation = new OutgoingInvitation()
            {
                FromGroupName = MySelectedGroup.GroupName,
                UserInfo = _userInfo,
                FromLabel = YourLabel,
                FromGroupId = MySelectedGroup.GroupId,
                IsInternal = ConnectionCreationMode == ConnectionCreationMode.ShoutDownOnly,
                Page = SelectedPage?.Page,
                ToFirmId = SelectedGroup.FirmId,
                ToGroupId = ConnectionCreationMode == ConnectionCreationMode.ShoutDownOnly ? MySelectedGroup.GroupId : SelectedGroup.GroupId,
                ToLabel = ConnectionCreationMode == ConnectionCreationMode.ShoutDownOnly ? YourLabel : TheirLabel,
                VcType = SelectedButtonType
            };

            try
            {
                await _invitationService.CreateInvite(invitation);
            }
            catch (System.Exception ex)
            {
                // The dialog stays open with the error shown and Done enabled again.
                Message = ex.Message;
                IsDoneBtnEnabled = true;
                return;
            }

            // Close runs only after CreateInvite completes without throwing.
            Close();
        }

        #endregion

        public void Dispose()
        {
        }
    }
}

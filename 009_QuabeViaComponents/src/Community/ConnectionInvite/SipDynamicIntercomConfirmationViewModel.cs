/*
 * Backs a dialog that turns a call-history invite item into an intercom button with a chosen label
 * and page. SetCurrentInviteValues stores the item, its label and the recipient text.
 * LoadedCommand opens the window and loads the selectable pages. OK starts
 * AddSipIntercomFromCallHistory without awaiting it, closes and clears the form at once, and lets
 * OK run again only when that task finishes. CanCreate needs that flag, a label that matches the
 * regex and a selected page, and while checking the label it also updates the error text shown.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Pagination;
using DrameNix.Contracts.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Events;
using QuabeVia.Components.DialBoard.Button;
using Prism.Commands;
using Prism.Mvvm;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Wpf.IntercomInvite;
using IDynamicIntercomService = QuabeVia.Components.DialBoard.Button.IDynamicIntercomService;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class SipDynamicIntercomConfirmationViewModel : BindableBase, ISipDynamicIntercomConfirmationViewModel, IChildWindowViewModel
    {
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly IPaginationService _paginationService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ICallHistoryService _callHistoryService;
        private bool _isOpen;
        /// <summary>
        /// Cleared while an add is running and set back by the add's continuation; CanCreate reads
        /// it.
        /// </summary>
        private bool _canExecute;
        private string _buttonLabel;
        private string _recipientLabelText;
        private IConnectionPage _selectedPage;
        private ObservableCollection<IConnectionPage> _availablePages;
        private Regex _isValidLabelRegEx;
        private string _labelError;
        /// <summary>
        /// Assigned to LabelError whenever the label fails the regex.
        /// </summary>
        private string _labelErrorMessage = "Label can only contain Letters, Numbers and spaces";
        private bool _showError;
        /// <summary>
        /// True while ButtonLabel has text; ShowError can turn on only then.
        /// </summary>
        private bool _labelEditing;

        public SipDynamicIntercomConfirmationViewModel(IPaginationService paginationService, 
            IUserInfoCacheService userInfoCacheService,
            IDynamicIntercomService dynamicIntercomService,
            ICallHistoryService callHistoryService)
        {
            _dynamicIntercomService = dynamicIntercomService;
            _paginationService = paginationService;
            _userInfoCacheService = userInfoCacheService;
            _callHistoryService = callHistoryService;

            // The pattern needs at least one character and does not allow whitespace as the first
            // one, so an empty label fails.
            _isValidLabelRegEx = new Regex("^[A-z0-9][A-z0-9\\s]*$");

            LoadedCommand = new DelegateCommand(() =>
            {
                IsOpen = true;
                // Each load makes OK usable again and shows the page list fresh, with no page
                // selected.
                _canExecute = true;
                SelectedPage = null;
                SetupPages();
            });
            
            CancelCommand = new DelegateCommand(() =>
            {
                IsOpen = false;
                SelectedPage = null;
                AvailablePages = null;
            });

            OkCommand = new RelayCommand(async () =>
            {
                // Blocks OK until the continuation below runs.
                _canExecute = false;

                // CanCreate has required a non-null SelectedPage, which is cleared a few steps
                // later, so its page is read here first. The task is not awaited, so the form
                // closes before the add finishes.
                _dynamicIntercomService.AddSipIntercomFromCallHistory(InviteItem, ButtonLabel, true, SelectedPage.Page)
                    .ContinueWith(_ =>
                    {
                        _canExecute = true;
                        // Runs after the add task ends, whether it succeeded or failed, so OK is
                        // usable again in either case.
                        _callHistoryService.RefreshCanAdd();
                    });

                IsOpen = false;
                SelectedPage = null;
                AvailablePages = null;
                // An empty label sets _labelEditing to false, so no error appears on the next open
                // until the user types.
                ButtonLabel = string.Empty;
                }, CanCreate);
        }

        public System.Windows.Input.ICommand LoadedCommand { get; }

        public System.Windows.Input.ICommand OkCommand { get; }
        public System.Windows.Input.ICommand CancelCommand { get; }

        public bool IsOpen
        {
            get { return _isOpen; }
            set { SetProperty(ref _isOpen, value); }
        }

        private IntercomRecentInviteItem InviteItem { get; set; }

        public string ButtonLabel
        {
            get => _buttonLabel;
            set
            {
                // The equality check means the command re-check and the _labelEditing update run
                // only on a real change.
                if (value != _buttonLabel)
                {
                    SetProperty(ref _buttonLabel, value);
                    ((DelegateCommand)OkCommand).RaiseCanExecuteChanged();
                    _labelEditing = !string.IsNullOrEmpty(_buttonLabel);
                }
            }
        }

        public string LabelError
        {
            get => _labelError;
            set => SetProperty(ref _labelError, value);
        }
        
        public bool ShowError
        {
            get => _showError;
            set => SetProperty(ref _showError, value);
        }

        public string RecipientLabelText
        {
            get => _recipientLabelText;
            set => SetProperty(ref _recipientLabelText, value);
        }

        public IConnectionPage SelectedPage
        {
            get => _selectedPage;
            set => SetProperty(ref _selectedPage, value);
        }

        public ObservableCollection<IConnectionPage> AvailablePages {
            get => _availablePages;
            private set => SetProperty(ref _availablePages, value);
        }

        private void SetupPages()
        {
            AvailablePages = new ObservableCollection<IConnectionPage>(_paginationService.GetSelectablePages());
        }

        private bool CanCreate()
        {
            return _canExecute &&
                   IsValidLabel() &&
                   SelectedPage != null;
        }
        
        private bool IsValidLabel()
        {
            // A failed Regex.Match returns Match.Empty, so this is true only when the label
            // matches.
            var isMatch = _isValidLabelRegEx.Match(ButtonLabel) != System.Text.RegularExpressions.Match.Empty;
            LabelError = isMatch
                ? string.Empty
                : _labelErrorMessage;

            // For example, a label cleared to "" sets LabelError but leaves ShowError false,
            // because _labelEditing is false.
            ShowError = _labelEditing && !isMatch;

            return isMatch;
        }

        /// <summary>
        /// Expected to be called before the window loads, so LoadedCommand and OK work with this
        /// item.
        /// </summary>
        public void SetCurrentInviteValues(IntercomRecentInviteItem inviteItem)
        {
            InviteItem = inviteItem;
            // Goes through the ButtonLabel setter, so OK is re-checked and _labelEditing follows
            // the item's label.
            ButtonLabel = inviteItem.ButtonLabel;
            // Uses the first and last name from the cached login info, or empty text when the
            // cache or its login info is missing.
            RecipientLabelText = _userInfoCacheService?.Value?.LoginInfo != null
                ? _userInfoCacheService.Value.LoginInfo.FirstName + " " + _userInfoCacheService.Value.LoginInfo.LastName
                : string.Empty;
        }
    }
}

/*
 * Backs the dialog that confirms adding a SIP dynamic intercom from a call history entry.
 * SetCurrentInviteValues supplies the entry, its label and the recipient name; LoadedCommand opens
 * the dialog and loads the selectable pages; OkCommand hands the entry, label and chosen page to
 * the intercom service and closes at once, while CancelCommand just closes. OK is enabled only for
 * a valid label and a chosen page, and checking the label also sets the error text and whether it
 * shows.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Windows.Input;
using C9CallTypes.Intercom.Contracts.Services;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Wpf.Command;
using DrameNix.Contracts.Pagination;
using Prism.Commands;
using Prism.Mvvm;

namespace C9CallTypes.Intercom.Wpf.IntercomInvite
{
    public class SipDynamicIntercomConfirmationViewModel : BindableBase,
        ISipDynamicIntercomConfirmationViewModel, IChildWindowViewModel
    {
        
        private string _labelErrorMessage = "Label can only contain Letters, Numbers and spaces";

        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly IPaginationService _paginationService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ICallHistoryService _callHistoryService;

        private bool _isOpen;
        private bool _canExecute;
        private string _buttonLabel;
        private string _recipientLabelText;
        private IConnectionPage _selectedPage;
        private ObservableCollection<IConnectionPage> _availablePages;
        /// <summary>
        /// Set by SetCurrentInviteValues and passed to the service on OK, so it must be set before
        /// the dialog is confirmed.
        /// </summary>
        private IntercomRecentInviteItem InviteItem { get; set; }

        private Regex _isValidLabelRegEx;

        private string _labelError; 
        private bool _showError;
        /// <summary>
        /// True whenever the label is non-empty, so an empty label disables OK without showing the
        /// error.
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

            // A label must start with a letter or digit, followed by letters, digits or
            // whitespace: "Desk 2" passes, while an empty label, " Desk" and "Desk-2" fail.
            _isValidLabelRegEx = new Regex("^[A-Za-z0-9][A-Za-z0-9\\s]*$");
            // Each load re-enables submitting, clears the previous page choice and reloads the
            // page list.
            LoadedCommand = new DelegateCommand(
                () =>
                {
                    IsOpen = true;
                    _canExecute = true;
                    SelectedPage = null;
                    SetupPages();
                });


            CancelCommand = new DelegateCommand(
                ()=>
                {
                    IsOpen = false;
                    SelectedPage = null;
                    AvailablePages = null;
                });

            OkCommand = new RelayCommand(
                
                () =>
                {
                    // Blocks a second submit until the service task finishes; the continuation
                    // re-enables it and refreshes the call history's add state whether or not the
                    // task failed.
                    _canExecute = false;

                     // SelectedPage.Page is read here, before the dialog state is cleared below,
                     // and the dialog closes without waiting for the task.
                     _dynamicIntercomService.AddSipIntercomFromCallHistory(InviteItem, ButtonLabel, true, SelectedPage.Page)
                         .ContinueWith(_ =>
                         {
                             _canExecute = true;
                             _callHistoryService.RefreshCanAdd();
                         });

                    IsOpen = false;
                    SelectedPage = null;
                    AvailablePages = null;
                    ButtonLabel = string.Empty;
                },
                CanCreate);
        }



        public ICommand LoadedCommand { get; }
        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }

        public bool IsOpen
        {
            get => _isOpen;
            set => SetProperty(ref _isOpen, value);
        }

        public string ButtonLabel
        {
            get => _buttonLabel;
            set
            {
                // Returning early on an unchanged value skips the can-execute refresh and the
                // editing flag update.
                if (value == _buttonLabel)
                {
                    return;
                }

                // Raising can-execute afterwards makes the OK button re-run CanCreate, which also
                // refreshes LabelError and ShowError.
                SetProperty(ref _buttonLabel, value);

                ((DelegateCommand) OkCommand).RaiseCanExecuteChanged();

                _labelEditing = !string.IsNullOrEmpty(_buttonLabel);
            }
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

        public ObservableCollection<IConnectionPage> AvailablePages
        {
            get => _availablePages;
            private set => SetProperty(ref _availablePages, value);
        }

        private void SetupPages() => AvailablePages =
            new ObservableCollection<IConnectionPage>(_paginationService.GetSelectablePages());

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

        /// <summary>
        /// Because of short-circuiting, IsValidLabel isn't run while a submit is pending, so the
        /// error display isn't refreshed then.
        /// </summary>
        private bool CanCreate() =>
            _canExecute && IsValidLabel() && SelectedPage != null;

        private bool IsValidLabel()
        {
            // Regex.Match returns Match.Empty when nothing matches.
            bool foundMatch = _isValidLabelRegEx.Match(ButtonLabel) != Match.Empty;

            LabelError = foundMatch ? string.Empty : _labelErrorMessage;
            
            ShowError = _labelEditing && !foundMatch;
            
            return foundMatch;
        }
        
        public void SetCurrentInviteValues(IntercomRecentInviteItem inviteItem)
        {
            InviteItem        = inviteItem;
            ButtonLabel       = inviteItem.ButtonLabel;
            // The recipient is the signed-in user's first and last name, or empty when the cache
            // service, its value or the login info is null.
            RecipientLabelText = _userInfoCacheService?.Value?.LoginInfo != null
                ? _userInfoCacheService.Value.LoginInfo.FirstName + " "
                                                                  + _userInfoCacheService.Value.LoginInfo.LastName
                : string.Empty;
        }
    }
}

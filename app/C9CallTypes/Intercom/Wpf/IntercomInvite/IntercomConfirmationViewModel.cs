/*
 * Drives the dialog that names and places a new intercom button once invitees are chosen in the
 * shared invite view model. LoadedCommand fills the page list, the default label, the title and
 * the prompt texts from that view model, then opens the dialog. OkCommand builds an outgoing
 * invitation from the label, the chosen page and the selected invitees and sends it through the
 * invite service. On success it logs a KPI, clears the invite selection and closes the dial pad.
 * OK is enabled only while no creation is in flight, the label matches the allowed pattern and a
 * page is chosen; checking this also updates the error and duplicate-warning properties.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows.Input;
using C9Logging.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Wpf.Command;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Community;
using QuabeVia.Components.RequestInvitation;
using Prism.Commands;
using Prism.Mvvm;
using IntercomInvitationData = DrameNix.Common.DialPadState.IntercomInvitationData;

namespace C9CallTypes.Intercom.Wpf.IntercomInvite;

public class IntercomConfirmationViewModel : BindableBase, IIntercomConfirmationViewModel
{
    private string _title;
    private string _label = string.Empty;
    private string _labelText;
    private string _recipientLabelText;
    private bool _canExecute = true;
    private bool _isOpen;
    private string _message;
    private bool _labelEditing;
    private bool _showError;
    private string _labelError;
    private bool _isPeerToPeer;
    private ObservableCollection<IConnectionPage> _availablePages;
    private IConnectionPage _selectedPage;

    private readonly ILogService _logService;
    private readonly IIntercomInviteService _intercomInviteService;
    private readonly IPaginationService _paginationService;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private readonly IInvitationService _invitationService;
    private readonly ITraderDialPadService _traderDialPadService;
    private readonly string _labelErrorMessage = "Label can only contain Letters, Numbers and spaces";
    private Regex _isValidLabelRegEx;
    private bool _showDuplicateWarning;

    public IntercomConfirmationViewModel(ILogService logService, IIntercomInviteViewModel intercomInviteViewModel,
        IIntercomInviteService intercomInviteService, IPaginationService paginationService, IUserInfoCacheService userInfoCacheService, 
        IInvitationService invitationService, ITraderDialPadService traderDialPadService)
    {
        _logService = logService;
        _intercomInviteService = intercomInviteService;
        // The first character must be a letter or digit, and the rest may be letters, digits or
        // whitespace: "Desk 1" matches, while " Desk", "Desk-1" and an empty label do not.
        _isValidLabelRegEx = new Regex("^[A-Za-z0-9][A-Za-z0-9\\s]*$");
        _paginationService = paginationService;
        _userInfoCacheService = userInfoCacheService;
        _invitationService = invitationService;
        _traderDialPadService = traderDialPadService;

        OkCommand = new RelayCommand(async () =>
        {
            // Makes CanCreate report false while the invitation is awaited, so OK cannot start a
            // second creation.
            _canExecute = false;
            Message = "Creating Intercom Button";
            // In peer-to-peer mode the recipient's button gets the invite view model's default
            // connection label; otherwise both sides use the label typed here.
            var recipientLabel = intercomInviteViewModel.IsPeerToPeer ? intercomInviteViewModel.DefaultConnectionButtonLabel : Label;
            var outgoingIntercomInvitation = new Wpf.Community.OutgoingIntercomInvitation
            {
                FromLabel = Label,
                Invitees = intercomInviteViewModel.SelectedItems.ToList(),
                ToLabel = recipientLabel,
                Page = SelectedPage.Page, 
                IsPeerToPeer = intercomInviteViewModel.IsPeerToPeer
            };

            // SelectedPage.Page above relies on CanCreate having required a chosen page before OK
            // could run.
            var success = await _intercomInviteService.CreateIntercomInvite(outgoingIntercomInvitation);
            if (success)
            {
                if (intercomInviteViewModel.CreatedFromIntercomCallWell)
                {
                    _logService.Kpi("User created an Intercom button via the ICM call well");
                }
                else
                {
                    _logService.Kpi("User created an Intercom button via global search results");
                }
                
                // Resets the shared invite state so the next invite starts with no selection and
                // an unfiltered list.
                intercomInviteViewModel.CreatedFromIntercomCallWell = false;
                intercomInviteViewModel.SelectedItems = [];
                intercomInviteViewModel.Filter(string.Empty, true);
                
                _traderDialPadService.Close();
            }

            // Runs whether or not creation succeeded: the dialog closes and its fields clear, but
            // after a failure the invitee selection in the invite view model is kept.
            IsOpen = false;
            Label = string.Empty;
            Message = string.Empty;
            SelectedPage = null;
            AvailablePages = null;
            _canExecute = true;
        }, CanCreate);


        LoadedCommand = new DelegateCommand(() =>
        {
            // Pages are reloaded on every open, because OK and Cancel set AvailablePages to null.
            SetupPages();
            IsOpen = true;
            // Going through the Label setter re-evaluates OK's enablement against the default
            // label.
            Label = intercomInviteViewModel.DefaultLocalButtonLabel;
            _canExecute = true;
            Message = string.Empty;
            IsPeerToPeer = intercomInviteViewModel.IsPeerToPeer;
            var title = intercomInviteViewModel.IsPeerToPeer ? IntercomInvitationData._p2pString : IntercomInvitationData._p2GroupString;
            Title = "Create " + title + " Intercom";
            LabelText = intercomInviteViewModel.IsPeerToPeer ? "My button label" : "Please create a button label";
            // Group intercoms have no recipient label, so the text is null.
            RecipientLabelText = intercomInviteViewModel.IsPeerToPeer ? intercomInviteViewModel.P2PRecipientButtonLabel : null;
            // Clears any earlier page choice, so OK stays disabled until the user picks a page in
            // this session.
            SelectedPage = null;
        });
        CancelCommand = new DelegateCommand(() =>
        {
            IsOpen = false;
            Label = string.Empty;
            SelectedPage = null;
            AvailablePages = null;
        });
    }

    public string Title
    {
        get => _title;
        set => SetProperty(ref _title, value);
    }

    public bool IsPeerToPeer
    {
        get => _isPeerToPeer;
        set => SetProperty(ref _isPeerToPeer, value);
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

    public string LabelText
    {
        get => _labelText;
        set => SetProperty(ref _labelText, value);
    }
    
    private void SetupPages()
    {
        AvailablePages = new ObservableCollection<IConnectionPage>(_paginationService.GetSelectablePages());
    }

    public string Label
    {
        get => _label;
        set
        {
            // Setting the same value again is ignored, so the command is not re-queried
            // needlessly. _labelEditing becomes true once the label is non-empty, and that gates
            // the visible error in IsValidLabel.
            if (value != _label)
            {
                SetProperty(ref _label, value);
                ((DelegateCommand)OkCommand).RaiseCanExecuteChanged();
                _labelEditing = !string.IsNullOrEmpty(_label);
            }
        }
    }

    public string RecipientLabelText
    {
        get => _recipientLabelText;
        set => SetProperty(ref _recipientLabelText, value);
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

    public bool ShowDuplicateWarning
    {
        get => _showDuplicateWarning;
        set => SetProperty(ref _showDuplicateWarning, value);
    }

    public ICommand LoadedCommand { get; }

    public ICommand OkCommand { get; }

    public ICommand CancelCommand { get; }

    public bool IsOpen
    {
        get => _isOpen;
        set => SetProperty(ref _isOpen, value);
    }

    public string Message
    {
        get => _message;
        set => SetProperty(ref _message, value);
    }

    /// <summary>
    /// WPF asks this to decide OK's enablement, which means IsValidLabel's side effects on the
    /// error and warning properties run each time it is queried.
    /// </summary>
    private bool CanCreate() => _canExecute && IsValidLabel() && SelectedPage != null;

    private bool IsValidLabel()
    {
        // A failed match is returned as Match.Empty, so inequality with it means the label
        // matched.
        var regExMatch = _isValidLabelRegEx.Match(Label);
        var validLabel = regExMatch != Match.Empty;

        // check that label doesn't exist
        var productionButtonExistsWithLabel = _userInfoCacheService.Value.ButtonArr.Any(x =>
            x.VcType.Equals("iCM", StringComparison.OrdinalIgnoreCase) && x.ButtonLabel.Equals(Label, StringComparison.OrdinalIgnoreCase));
        // The duplicate warning only informs the user: a case-insensitive match against a cached
        // "iCM" button shows it but does not disable OK.
        ShowDuplicateWarning = productionButtonExistsWithLabel;

        LabelError = validLabel ? string.Empty : _labelErrorMessage;
        // The message text is always set, but it is only shown after the user has a non-empty
        // label, so an empty field on open shows no error.
        ShowError = _labelEditing && !validLabel;

        return validLabel;
    }



}

/*
 * View model for a dialog that picks the page on which a new button is placed for a connection or
 * invitation, a contact or an extension. One of the Setup overloads fills the source, label, mode
 * and a fresh list of selectable pages. Choosing SelectedPage re-queries SubmitCommand, whose
 * CheckCanSave also sets WarningMessage. OnSubmit closes the dialog, hands the work by mode to the
 * button connection manager, the community contact service or the pagination service, and then
 * TearDown resets the state. The Init overloads must have provided the manager or the contact
 * service before a submit in the modes that use them.
 */
using C9Logging.Contracts;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Community;
using QuabeVia.Components.Community.Contacts;
using QuabeVia.Components.ExtensionAppearances;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.Services;

namespace QuabeVia.Components.RequestInvitation
{
    /// <summary>
    /// Immutable pair of display text and an optional share target.
    /// </summary>
    public class ContactFilterMode
    {
        public string Description { get; }

        public ContactShareTarget? ShareTarget { get; }
        public ContactFilterMode(string description, ContactShareTarget? shareTarget)
        {
            Description = description;
            ShareTarget = shareTarget;
        }
    }
    public class ButtonPositionViewModel : BindableBase, IButtonPositionViewModel
    {
        #region Data Members

        /// <summary>
        /// Static, so one logger is shared by all instances.
        /// </summary>
        private static ILogService _logService = LogService.Instance;
        private readonly IPaginationService _paginationService;
        private bool _isOpen;
        private ConnectionViewModel _connection;
        private IConnectionPage _selectedPage;
        private ObservableCollection<IConnectionPage> _pages;
        private ButtonPositionalMode _mode;
        private IButtonConnectionManager _buttonConnectionManager;
        private string _buttonLabel;
        private ICommunityContactService _communityContactService;
        private string _warningMessage;
        #endregion
        #region Dependencies

        public ButtonPositionViewModel(IPaginationService paginationService)
        {
            _paginationService = paginationService;
            // CheckCanSave runs whenever the command is queried, and each query also rewrites
            // WarningMessage.
            SubmitCommand = new DelegateCommand(OnSubmit, CheckCanSave);
        }
        #endregion

        #region Public Methods
        public bool IsOpen
        {
            get => _isOpen;
            set
            {
                // Acts only on an actual change; opening clears the warning and the selection so
                // an earlier choice is not carried over.
                if (SetProperty(ref _isOpen, value))
                {
                    if (value)
                    {
                        WarningMessage = string.Empty;
                        SelectedPage = null;
                    }
                }
            }
        }
        public void Setup(ConnectionViewModel connectionViewModel, ButtonPositionalMode mode)
        {
            Connection = connectionViewModel;
            // The label is copied once, so later changes to the connection's label are not
            // reflected.
            ButtonLabel = Connection.ButtonLabel;
            Mode = mode;
            // Each Setup takes a new snapshot of the selectable pages from the pagination service.
            Pages = new ObservableCollection<IConnectionPage>(_paginationService.GetSelectablePages());
            ((DelegateCommand)SubmitCommand).RaiseCanExecuteChanged();
        }

        public void Setup(ContactInfoWrapper wrapper)
        {
            Contact = wrapper;
            Mode = ButtonPositionalMode.Contact;
            // Falls back to the full name when the button label is null or empty.
            ButtonLabel = string.IsNullOrEmpty(Contact.Contact.ButtonLabel) ? Contact.Contact.FullName : Contact.Contact.ButtonLabel;

            Pages = new ObservableCollection<IConnectionPage>(_paginationService
                .GetSelectablePages());
            ((DelegateCommand)SubmitCommand).RaiseCanExecuteChanged();
        }

        public void Setup<T>(IAppearanceExtension<T> extension) where T : IAppearance
        {
            // This cast is checked at runtime and throws InvalidCastException unless the object is
            // also an IAppearanceExtension<IAppearance>.
            Extension = (IAppearanceExtension<IAppearance>)extension;
            // Empty label when the extension has no appearances.
            ButtonLabel = Extension.Appearances.FirstOrDefault()?.ButtonLabel ?? string.Empty;
            Mode = ButtonPositionalMode.Extension;
            Pages = new ObservableCollection<IConnectionPage>(_paginationService.GetSelectablePages());
            ((DelegateCommand)SubmitCommand).RaiseCanExecuteChanged();
        }

        public ConnectionViewModel Connection
        {
            get => _connection;
            private set => SetProperty(ref _connection, value);
        }

        public ContactInfoWrapper Contact { get; set; }

        public IAppearanceExtension<IAppearance> Extension { get; set; }

        public string WarningMessage
        {
            get => _warningMessage;
            private set => SetProperty(ref _warningMessage, value);
        }

        public string ButtonLabel
        {
            get => _buttonLabel;
            set => SetProperty(ref _buttonLabel, value);
        }

        public ButtonPositionalMode Mode
        {
            get => _mode;
            private set => SetProperty(ref _mode, value);
        }
        
        /// <summary>
        /// Restores the default Connection mode; Pages and IsOpen are left as they are.
        /// </summary>
        public void TearDown()
        {
            Connection = null;
            Contact = null;
            ButtonLabel = string.Empty;
            SelectedPage = null;
            Extension = null;
            WarningMessage = string.Empty;
            Mode = ButtonPositionalMode.Connection;
        }
        #endregion


        #region Submit / Save

        public ICommand SubmitCommand { get; }

        public ObservableCollection<IConnectionPage> Pages
        {
            get => _pages;
            set => SetProperty(ref _pages, value);
        }

        public IConnectionPage SelectedPage
        {
            get => _selectedPage;
            set
            {
                if (SetProperty(ref _selectedPage, value))
                {
                    ((DelegateCommand)SubmitCommand).RaiseCanExecuteChanged();
                }
            }
        }

        private bool CheckCanSave()
        {
            // Disabled with no page chosen or when the page has no blank item. When Page is null,
            // the comparison yields null rather than false, so this check does not block.
            if (_selectedPage == null || _selectedPage.Page?.Items.Any(x => x.IsBlank) == false)
            {
                WarningMessage = string.Empty;
                return false;
            }

            // Capacity checks apply only in Extension mode and only to extensions that are
            // ICdtExtensionViewModel.
            if (Mode == ButtonPositionalMode.Extension && Extension is ICdtExtensionViewModel)
            {
                if (!_paginationService.CanFitAppearancesInLayout(Extension, _selectedPage.Page))
                {
                    WarningMessage = "There is not enough space on your layout to provision all the extensions.";
                    return false;
                }

                var appearanceCount = Extension?.Appearances.Count();
                // Falls back to 16 when the selected page has no Page.
                var pageCapacity = _selectedPage.Page?.AvailableSpace ?? 16;
                // Example: 20 appearances against 12 free slots still allows saving, but with a
                // warning. A null count makes this comparison false.
                if (appearanceCount > pageCapacity)
                {
                    WarningMessage = "Appearances exceeding the page capacity will be added to a new page";
                    return true;
                }
            }
            
            WarningMessage = string.Empty;
            return true;
        }

        public void Init(IButtonConnectionManager buttonConnectionManager)
        {
            // The first manager is kept; later calls are ignored.
            if (_buttonConnectionManager == null)
            {
                _buttonConnectionManager = buttonConnectionManager;
            }
        }

        public void Init(ICommunityContactService communityContactService)
        {
            // A null service is ignored, while a non-null one replaces the previous one.
            if (communityContactService != null)
            {
                _communityContactService = communityContactService;
            }
        }

        /// <summary>
        /// Because this is async void, exceptions are caught and logged here. When one occurs,
        /// TearDown is skipped and the dialog state stays as it was, although IsOpen is already
        /// false.
        /// </summary>
        private async void OnSubmit()
        {
            try
            {
                IsOpen = false;
                switch (Mode)
                {
                    case ButtonPositionalMode.Connection:
                    case ButtonPositionalMode.Invitation:
                        await _buttonConnectionManager.RequestApproval(SelectedPage, Connection);
                        break;
                    case ButtonPositionalMode.Contact:
                        _logService.Kpi("Speed dial added from contact.");
                        await _communityContactService.AddContactToPage(SelectedPage, Contact);
                        break;
                    case ButtonPositionalMode.Extension:
                        // Adds the extension to the in-memory layout and then saves every page.
                        // Provisioned status and subscription change only after a successful save,
                        // while the KPI is logged either way.
                        _paginationService.AddExtensionToLayout(Extension, SelectedPage.Page);
                        
                        if (await _paginationService.SaveAsync(_paginationService.Pages.ToList()))
                        {
                            if (Extension is ICdtExtensionViewModel cdtExtensionViewModel)
                            {
                                cdtExtensionViewModel.UpdateProvisionedStatus(true);
                                cdtExtensionViewModel.Subscribe();
                            }
                        }
                        _logService.Kpi("Extension added to layout from Global Search.");
                        break;
                }

                // Runs only after the mode-specific work completes without throwing.
                TearDown();
            }
            catch (Exception e)
            {
                _logService.Warn(e);
            }
        }

        #endregion
    }
}

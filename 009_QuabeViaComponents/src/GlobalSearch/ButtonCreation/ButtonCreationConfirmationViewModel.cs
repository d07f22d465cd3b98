/*
 * View model for the final step, where the user names the button on both sides, picks a page and
 * confirms. OnLoad copies the groups and call type from the current chain step's parameter and
 * fetches the selectable pages. The label and page setters re-evaluate whether Create is allowed.
 * Create builds an outgoing invitation, hands it to the invitation service, closes the dialog and
 * resets the chain, while Back closes the dialog and steps the chain backwards. OnUnload clears
 * the selections so a reopened dialog starts empty.
 */
using Prism.Commands;
using Prism.Mvvm;
using Prism.Regions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MineTra.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Contracts;
using QuabeVia.Components.RequestInvitation;
using C9Logging.Contracts;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    public class ButtonCreationConfirmationViewModel : BindableBase, IButtonCreationConfirmationViewModel
    {
        private readonly IChainableService _chainableService;
        private readonly IPaginationService _paginationService;
        private ButtonCreationParameter _parameter;
        private static ILogService _logService = LogService.Instance;

        private string _buttonLabelForSelf;
        private string _buttonLabelForCounterParty;
        private IConnectionPage _targetPage;
        private ButtonCreationFirmGroup _selfGroup;
        private ButtonCreationFirmGroup _targetGroup;
        private CallType _targetCallType;
        private IList<IConnectionPage> _pages;
        private IList<string> _targetGroupMemberNames;
        private UserInfo _userInfo;
        private IInvitationService _invitationService;

        public ButtonCreationConfirmationViewModel(
            IChainableService chainableService,
            IPaginationService paginationService,
            IUserInfoCacheService userInfoCacheService,
            IInvitationService invitationService)
        {
            _chainableService = chainableService;
            _paginationService = paginationService;
            // The user info is read once, at construction, and is sent with every invitation this
            // instance creates.
            _userInfo = userInfoCacheService.Value;
            _invitationService = invitationService;

            CloseCommand = new DelegateCommand(() =>
                                               {
                                                   _logService.Kpi("Closing connection creation confirmation view.");
                                                   OnClosed?.Invoke(null);
                                               });

            CreateCommand = new DelegateCommand(
                () =>
                {
                    // A non-null TargetUser means the flow began from an individual user search
                    // rather than a group search; only the logged message depends on it.
                    _logService.Kpi(_parameter.TargetUser != null ? $"Creating connection. Source: individual user search result" : "Creating connection. Source: group search result");
                    CreateInvite();
                    CloseCommand.Execute(null);
                    // Reset empties the chain after the dialog is closed, so no further step
                    // follows.
                    _chainableService.Reset();
                },
                () => SelfGroup != null && TargetGroup != null && TargetPage != null && ButtonLabelForSelf != null && ButtonLabelForCounterParty != null);

            BackCommand = new DelegateCommand(() =>
            {
                CloseCommand.Execute(null);
                // MovePrevious shows the nearest earlier step that is not skipped without handing
                // it a new parameter, so that step keeps the parameter it was given on the way
                // forward.
                _chainableService.MovePrevious();
            });
        }

        private void CreateInvite()
        {
            // IsInternal is true when source and target groups share an id. Group and firm ids
            // arrive as strings, and Convert.ToInt32 throws on a non-numeric value such as "12a".
            // Any call type other than Pk is sent as sVC.
            var invitation = new OutgoingInvitation
                             {
                                 FromGroupName = _selfGroup.GroupName,
                                 UserInfo = _userInfo,
                                 FromLabel = _buttonLabelForSelf,
                                 FromGroupId = Convert.ToInt32(_selfGroup.GroupId),
                                 IsInternal = _targetGroup.GroupId == _selfGroup.GroupId,
                                 Page = _targetPage.Page,
                                 ToFirmId = Convert.ToInt32(_targetGroup.FirmId),
                                 ToGroupId = Convert.ToInt32(_targetGroup.GroupId),
                                 ToLabel = _buttonLabelForCounterParty,
                                 VcType = _targetCallType == CallType.Pk ? "sPK" : "sVC"
                             };
            _invitationService.CreateInvite(invitation);
        }

        public ICommand CloseCommand { get; }

        public void OnLoad()
        {
            _parameter = (ButtonCreationParameter)_chainableService.Current.GetParameter();
            SelfGroup = _parameter.SelfGroup;
            TargetGroup = _parameter.TargetGroup;
            TargetCallType = _parameter.CallType;
            // ToList takes a snapshot of the pagination service's selectable pages at load time.
            Pages = _paginationService.GetSelectablePages().ToList();
            // Member names come from the target group's Users, which is null if they were never
            // set.
            TargetGroupMemberNames = _parameter.TargetGroup.Users;
        }

        public void OnUnload(object obj)
        {
            // Setting the page and both labels back to null disables Create again through their
            // setters.
            SelfGroup = null;
            TargetGroup = null;
            TargetCallType = CallType.None;
            TargetPage = null;
            Pages = null;
            ButtonLabelForSelf = null;
            ButtonLabelForCounterParty = null;
        }

        public event Action<object> OnClosed;

        public ButtonCreationFirmGroup SelfGroup
        {
            get { return _selfGroup; }
            private set { SetProperty(ref _selfGroup, value); }
        }

        public ButtonCreationFirmGroup TargetGroup
        {
            get { return _targetGroup; }
            private set { SetProperty(ref _targetGroup, value); }
        }

        public IList<string> TargetGroupMemberNames
        {
            get { return _targetGroupMemberNames; }
            private set { SetProperty(ref _targetGroupMemberNames, value); }
        }

        public CallType TargetCallType
        {
            get { return _targetCallType; }
            private set { SetProperty(ref _targetCallType, value); }
        }

        public string ButtonLabelForSelf
        {
            get { return _buttonLabelForSelf; }
            set
            {
                // Each of the three inputs raises CanExecuteChanged only when its value actually
                // changes, so Create's enabled state follows the user's edits.
                if (SetProperty(ref _buttonLabelForSelf, value))
                    ((DelegateCommand)CreateCommand).RaiseCanExecuteChanged();
            }
        }

        public string ButtonLabelForCounterParty
        {
            get { return _buttonLabelForCounterParty; }
            set
            {
                if (SetProperty(ref _buttonLabelForCounterParty, value))
                    ((DelegateCommand)CreateCommand).RaiseCanExecuteChanged();
            }
        }

        public IConnectionPage TargetPage
        {
            get { return _targetPage; }
            set
            {
                if (SetProperty(ref _targetPage, value))
                    ((DelegateCommand)CreateCommand).RaiseCanExecuteChanged();
            }
        }

        public IList<IConnectionPage> Pages
        {
            get { return _pages; }
            set { SetProperty(ref _pages, value); }
        }

        public ICommand CreateCommand { get; }
        public ICommand BackCommand { get; }
    }
}

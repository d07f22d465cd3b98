/*
 * Confirmation step view model that turns the wizard's collected choices into one outgoing
 * connection invitation. OnLoad copies both groups, the call type and the target member names from
 * the chain's current parameter, and snapshots the selectable pages. The user then supplies both
 * button labels and a page. CreateCommand is enabled only when both groups, the page and both
 * labels are non-null; the label and page setters re-evaluate that condition. Create builds the
 * invite from the backing fields, closes the view and resets the chain, while Back closes and
 * steps the chain backwards.
 */
using C9Logging.Contracts;
using MineTra.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Controls.Dialog;
using DrameNix.Contracts.Pagination;
using Prism.Commands;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DrameNix.Common.Components.Gateway;
using QuabeVia.Components.RequestInvitation;

namespace QuabeVia.Components.GlobalSearch.ButtonCreation
{
    /// <summary>
    /// Confirmation view model. It collects both labels and a page, then sends one invitation and
    /// resets the wizard.
    /// </summary>
    public class ButtonCreationConfirmationViewModel : BindableBase, IButtonCreationConfirmationViewModel
    {
        /// <summary>
        /// The logger is static, so every instance writes through the same LogService instance.
        /// </summary>
        private static readonly ILogService _logService = LogService.Instance;
        private readonly IChainableService _chainableService;
        private readonly IPaginationService _paginationService;
        /// <summary>
        /// Set only in OnLoad and not cleared on unload, so CreateCommand's log line reads
        /// whichever parameter was loaded last.
        /// </summary>
        private ButtonCreationParameter _parameter;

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
        private string _counterpartyMembersInfoMessage;

        public ButtonCreationConfirmationViewModel(IChainableService chainableService,
                                                   IPaginationService paginationService,
                                                   IUserInfoCacheService userInfoCacheService,
                                                   IInvitationService invitationService)
        {
            _chainableService = chainableService;
            _paginationService = paginationService;
            // User info is read once, at construction, and is attached to every invite this
            // instance creates.
            _userInfo = userInfoCacheService.Value;
            _invitationService = invitationService;

            // Create and Back both run this command first, so the dialog is closed before the
            // chain navigates.
            CloseCommand = new DelegateCommand(() =>
            {
                _logService.Kpi("Closing connection creation confirmation view.");
                OnClosed?.Invoke(null);
            });

            // The invite is sent before the chain resets, since the reset may drop the parameter.
            CreateCommand = new DelegateCommand(() =>
            {
                // A non-null TargetUser means the chain started from an individual user result;
                // otherwise it started from a group result.
                _logService.Kpi(_parameter.TargetUser != null ? "Creating connection. Source: individual user search result" : "Creating connection. Source: group search result");
                CreateInvite();
                CloseCommand.Execute(null);
                _chainableService.Reset();
            },
            () =>
                SelfGroup != null &&
                TargetGroup != null &&
                TargetPage != null &&
                ButtonLabelForSelf != null &&
                ButtonLabelForCounterParty != null);

            // Where Back lands depends on the earlier steps. Loading steps are always passed over,
            // and the choose-group step is passed over when the target group was given from the
            // start.
            BackCommand = new DelegateCommand(() =>
            {
                CloseCommand.Execute(null);
                _chainableService.MovePrevious();
            });
        }

        /// <summary>
        /// Group and firm ids are sent as ints, so Convert.ToInt32 throws on any id that isn't
        /// numeric.
        /// </summary>
        private void CreateInvite()
        {
            // IsInternal compares group id strings, so for example "12" and "12" give true. VcType
            // is "sPK" for ShoutDown and "sVC" for any other call type; the confirmation step's
            // sanity check limits that to RingDown.
            var invite = new QuabeVia.Components.RequestInvitation.OutgoingInvitation()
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
                VcType = _targetCallType == CallType.ShoutDown ? "sPK" : "sVC",
            };
            _invitationService.CreateInvite(invite);
        }

        public ICommand CloseCommand { get; }

        public void OnLoad()
        {
            // The direct cast assumes the current step holds a ButtonCreationParameter. The
            // confirmation chainable's sanity check requires both groups, so the reads below
            // expect them to be set.
            _parameter = (ButtonCreationParameter)_chainableService.Current.GetParameter();
            SelfGroup = _parameter.SelfGroup;
            TargetGroup = _parameter.TargetGroup;
            TargetCallType = _parameter.CallType;
            // The pages are copied into a list. TargetPage is not preselected, so Create stays
            // disabled until the user picks a page.
            Pages = _paginationService.GetSelectablePages().ToList();

            // A null member list becomes empty, which makes the info message show the
            // hidden-members note.
            TargetGroupMemberNames = _parameter.TargetGroup.Users ?? Array.Empty<string>();
        }


        /// <summary>
        /// Unloading is never refused.
        /// </summary>
        public bool CanUnload()
        {
            return true;
        }

        public void OnUnload(object obj)
        {
            // TargetGroupMemberNames and _parameter are not cleared here, so they keep their old
            // values until the next OnLoad replaces them.
            SelfGroup = null;
            TargetGroup = null;
            // Resetting the fields on unload disables Create until the next load fills them again.
            TargetCallType = CallType.None;
            TargetPage = null;
            Pages = null;
            ButtonLabelForSelf = null;
            ButtonLabelForCounterParty = null;
        }

        /// <summary>
        /// CloseCommand raises this with a null argument.
        /// </summary>
        public event Action<object> OnClosed;

        public ButtonCreationFirmGroup SelfGroup
        {
            get => _selfGroup;
            private set => SetProperty(ref _selfGroup, value);
        }

        public ButtonCreationFirmGroup TargetGroup
        {
            get => _targetGroup;
            private set => SetProperty(ref _targetGroup, value);
        }

        public IList<string> TargetGroupMemberNames
        {
            get => _targetGroupMemberNames;
            private set
            {
                // SetProperty returns true only for a different reference, so assigning the same
                // list again leaves the message untouched. With zero names the hidden-members note
                // is shown.
                if (SetProperty(ref _targetGroupMemberNames, value))
                {
                    // The message depends on whether any member names were loaded, so it is
                    // recomputed whenever the list changes.
                    this.CounterpartyMembersInfoMessage = this.TargetGroupMemberNames.Count > 0 ? "Members from the counterparty group to be added:" : "Note: All members in this target group are not visible in community search. Members will only display as a subscriber on the button once they accept the connection invite.";
                }
            }
        }

        public CallType TargetCallType
        {
            get => _targetCallType;
            private set => SetProperty(ref _targetCallType, value);
        }

        public string ButtonLabelForSelf
        {
            get => _buttonLabelForSelf;
            set
            {
                // Only null counts as missing. An empty string is a set label, so Create can be
                // enabled with blank labels.
                if (SetProperty(ref _buttonLabelForSelf, value))
                {
                    ((DelegateCommand)CreateCommand).RaiseCanExecuteChanged();
                }
            }
        }

        public string ButtonLabelForCounterParty
        {
            get => _buttonLabelForCounterParty;
            set
            {
                if (SetProperty(ref _buttonLabelForCounterParty, value))
                {
                    ((DelegateCommand)CreateCommand).RaiseCanExecuteChanged();
                }
            }
        }
        /// <summary>
        /// Also written by the member-names setter, which overwrites any value set from outside
        /// whenever the name list changes.
        /// </summary>
        public string CounterpartyMembersInfoMessage
        {
            get => _counterpartyMembersInfoMessage;
            set => SetProperty(ref _counterpartyMembersInfoMessage, value);
        }

        public IConnectionPage TargetPage
        {
            get => _targetPage;
            set
            {
                // Choosing or clearing a page re-evaluates Create. Setting it to null on unload
                // disables the command.
                if (SetProperty(ref _targetPage, value))
                {
                    ((DelegateCommand)CreateCommand).RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Nulled on unload and rebuilt from the pagination service on every load.
        /// </summary>
        public IList<IConnectionPage> Pages
        {
            get => _pages;
            set => SetProperty(ref _pages, value);
        }

        public ICommand CreateCommand { get; }

        public ICommand BackCommand { get; }
    }
}

/*
 * Backs the invite window for community intercom connections. It loads invite groups and members
 * from the invite service into Items, which is shown through a view sorted by Priority and then
 * DisplayName. Member items receive this view model and keep SelectedItems in step when their
 * IsSelected changes. Filtering edits Items in place, lifting matching group members to the top
 * level and later removing them. The create and remove-all commands are re-checked through
 * NotifyCommandCanExecuteChange, and a recent-invite event can fill the selection and open a
 * confirmation window.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using MineTra.Contracts;
using DrameNix.Common;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Converters;
using DrameNix.Common.DynamicIntercom;
using DrameNix.Common.Events;
using DrameNix.Common.Models.Groups;
using DrameNix.Common.Services;
using QuabeVia.Search;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Wpf.IntercomInvite;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class IntercomInviteViewModel : BindableBase, IIntercomInviteViewModel
    {
        private readonly IDialogService _dialogService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IIntercomInviteService _intercomInviteService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly ISearchHelper _searchHelper;
        private readonly IEventAggregator _eventAggregator;
        private readonly ISipDynamicIntercomConfirmationViewModel _sipDynamicIntercomConfirmationViewModel;
        private string _filterText = string.Empty;
        /// <summary>
        /// Members copied from inside groups to the top level of Items during a filter; the
        /// short-filter path of Filter removes them again by Id and then empties this list.
        /// </summary>
        private readonly List<IIntercomInviteItem> _filteredMembers = new();
        private bool _errorOpen;
        private string _errorMessage;
        private bool _inviteesFound;
        private ObservableCollection<IIntercomInviteItem> _items;
        private int _numberOfSelectedItems;
        private ObservableCollection<IIntercomInviteItem> _selectedItems;
        private bool _enterpriseVisibility;
        private bool _isBusy;
        private string _busyText = "Loading...";
        /// <summary>
        /// Fingerprints of the last loaded groups in the form Id_DisplayName_Count; null until the
        /// first load, which is how Initialize decides whether to show the busy state and whether
        /// to rebuild.
        /// </summary>
        private List<string> _ids;

        public IntercomInviteViewModel(
            IDialogService dialogService,
            IEventAggregator eventAggregator,
            IUserPreferenceCacheService userPreferenceCacheService,
            IIntercomInviteService intercomInviteService,
            IConnectionCountController connectionCountController,
            IUserInfoCacheService userInfoCacheService,
            ISearchHelper searchHelper,
            ISipDynamicIntercomConfirmationViewModel sipDynamicIntercomConfirmationViewModel)
        {
            _dialogService = dialogService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _sipDynamicIntercomConfirmationViewModel = sipDynamicIntercomConfirmationViewModel;
            // Created before the commands, whose CanExecute delegates read it.
            SelectedItems = new ObservableCollection<IIntercomInviteItem>();

            FilterCommand = new DelegateCommand<string>(filterText => { Filter(filterText); });
            RemoveItemCommand = new DelegateCommand<IIntercomInviteItem>(RemoveItem);
            _eventAggregator = eventAggregator;
            LoadedCommand = new DelegateCommand(async () => { });
            RemoveAllCommand = new DelegateCommand(
                () =>
                {
                    // A null dialog result is treated as cancel.
                    if (_dialogService.ShowDialog("Remove Confirmation", "All selected Invitees will be removed.", DialogType.Confirm) ?? false)
                    {
                        // Iterates a copy because deselecting a member makes its IsSelected setter
                        // remove it from SelectedItems while the loop runs.
                        foreach (IIntercomInviteItem item in SelectedItems.ToList())
                        {
                            RemoveItemCommand.Execute(item);
                        }
                    }
                },
                () => SelectedItems.Any()
            );

            // Delivered on the UI thread, where the handler replaces a bound collection and
            // publishes window requests.
            eventAggregator.GetEvent<IntercomRecentInvite>().Subscribe(OnAddRecentAsButton, ThreadOption.UIThread);
            CreateInviteCommand = new DelegateCommand(
                () =>
                {
                    FilterText = string.Empty;
                    _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(IntercomConfirmationView));
                },
                () =>
                {
                    // This CanExecute also rewrites the error banner and the selected count, so
                    // every query of the command, such as after NotifyCommandCanExecuteChange,
                    // refreshes them.
                    int count = GetItemsCount();
                    ResultStatus status = connectionCountController.GetStatus(CallType.Community);

                    // The count includes the extra one from GetItemsCount, so 49 selected single
                    // members give 50 and pass, while 50 give 51 and fail.
                    bool isSuitableCount = count <= 50;
                    bool isErrorFree = status == ResultStatus.GreenFlag;

                    // Reset before appending, so messages from an earlier check don't pile up.
                    ErrorMessage = string.Empty;
                    ErrorOpen = false;

                    if (!isSuitableCount)
                    {
                        ErrorMessage += "*Maximum number of invitees has exceeded, please ensure you do not select more than 50 users\n";
                    }

                    if (!isErrorFree)
                    {
                        ErrorMessage += $"*{connectionCountController.GetStatusMessage(status)}\n";
                    }

                    // Each message ends in a newline; trimming the last one leaves newlines only
                    // between messages, so both failures give exactly two lines.
                    ErrorMessage = ErrorMessage.TrimEnd('\n');
                    ErrorOpen = !isSuitableCount || !isErrorFree;

                    NumberOfSelectedItems = count;

                    // An empty selection disables the command without showing any error.
                    return SelectedItems.Any() && isSuitableCount && isErrorFree;
                }
            );

            Items = new ObservableCollection<IIntercomInviteItem>();

            _intercomInviteService = intercomInviteService;
            _userInfoCacheService = userInfoCacheService;
            _searchHelper = searchHelper;
        }

        public ICommand LoadedCommand { get; }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string BusyText
        {
            get => _busyText;
            set => SetProperty(ref _busyText, value);
        }

        public ICollectionView InviteView { get; set; }

        public bool CreatedFromIntercomCallWell { get; set; }

        public void NotifyCommandCanExecuteChange()
        {
            ((DelegateCommand)RemoveAllCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)CreateInviteCommand).RaiseCanExecuteChanged();
        }

        public int GetItemsCount()
        {
            // Adds one to the sum of each selected item's Count, so an empty selection gives 1 and
            // three selected members give 4; the 50 limit applies to this total.
            return SelectedItems.Sum(x => x.Count()) + 1;
        }

        public ObservableCollection<IIntercomInviteItem> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        public ObservableCollection<IIntercomInviteItem> SelectedItems
        {
            get => _selectedItems;
            set => SetProperty(ref _selectedItems, value);
        }

        public bool EnterpriseVisibility
        {
            get => _enterpriseVisibility;
            set => SetProperty(ref _enterpriseVisibility, value);
        }

        public string FilterText
        {
            get => _filterText;
            set => SetProperty(ref _filterText, value);
        }

        public bool InviteesFound
        {
            get => _inviteesFound;
            set => SetProperty(ref _inviteesFound, value);
        }

        #region Commands

        public ICommand FilterCommand { get; }
        public ICommand RemoveItemCommand { get; }
        public ICommand RemoveAllCommand { get; }
        public ICommand CreateInviteCommand { get; }

        #endregion

        /// <summary>
        /// Empties both lists, sets the count to 1 to match what GetItemsCount returns for an empty
        /// selection, then re-queries both commands so they see the empty selection.
        /// </summary>
        public void Clear()
        {
            Items?.Clear();
            SelectedItems.Clear();
            NumberOfSelectedItems = 1;
            ((DelegateCommand)RemoveAllCommand).RaiseCanExecuteChanged();
            ((DelegateCommand)CreateInviteCommand).RaiseCanExecuteChanged();
        }

        private void OnAddRecentAsButton(IntercomRecentInviteItem inviteItem)
        {
            // Recorded before either branch, so the flag is set on both the SIP path and the
            // member path.
            CreatedFromIntercomCallWell = inviteItem.CreatedFromDynamicIntercomCallWell;

            if (inviteItem.IsSipDynamicIntercom)
            {
                // SIP invites skip the member list: the confirmation view model gets the invite
                // values and its window is requested.
                _sipDynamicIntercomConfirmationViewModel.SetCurrentInviteValues(inviteItem);
                _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(SipDynamicIntercomConfirmationView));
                return;
            }

            // Builds fresh member items with no groups and IsSelected false, and swaps them in as
            // the whole selection without changing the selection state of the items in Items.
            ObservableCollection<IIntercomInviteItem> collection = new();
            foreach (IDynamicIntercomUser user in inviteItem.Users)
            {
                collection.Add(new IntercomMemberInviteItem(user.Id, user.FirstName, user.LastName, user.UserName, user.FullName, this));
            }

            SelectedItems = collection;
            // Runs the create action, which clears the filter text and requests the confirmation
            // window.
            CreateInviteCommand.Execute(null);
        }

        /// <summary>
        /// Text shorter than the helper's minimum after its rules resets every item: lifted members
        /// are removed, filter and expander flags are cleared, and with isClearSelection items are
        /// deselected too. Longer text runs each member's ApplyFilter; group members that match are
        /// added to the top level of Items, and a group is expanded only when one of its members
        /// matched.
        /// </summary>
        public void Filter(string filterText, bool isClearSelection = false)
        {
            string refinedFilter = _searchHelper.ApplyFilterRules(filterText);

            if (refinedFilter.Length < _searchHelper.MinimumCharactersForSearch)
            {
                // Iterates a copy because lifted members are removed from Items inside the loop.
                foreach (IIntercomInviteItem item in Items.ToList())
                {
                    if (_filteredMembers.Any(f => f.Id == item.Id))
                    {
                        Items.Remove(item);
                        continue;
                    }

                    IntercomGroupInviteItem group = item as IntercomGroupInviteItem;
                    IntercomMemberInviteItem member = item as IntercomMemberInviteItem;

                    if (group is not null)
                    {
                        foreach (IntercomMemberInviteItem intercomMemberInviteItem in group.Members)
                        {
                            intercomMemberInviteItem.IsFiltered = false;
                        }

                        group.IsFiltered = false;
                        group.IsExpanded = false;
                        group.HideExpander = false;
                        group.FilterToggled = false;
                        if (isClearSelection)
                        {
                            group.IsSelected = false;
                        }
                    }
                    else if (member is not null)
                    {
                        member.IsFiltered = false;
                        if (isClearSelection)
                        {
                            member.IsSelected = false;
                        }
                    }
                }

                // Emptied only after the loop, since the loop reads it.
                _filteredMembers.Clear();

                InviteesFound = Items.Any();
                return;
            }

            // Because of the copy, members added by TryAddUserToItems during this pass are not
            // checked again until the next call, when they are top-level items.
            foreach (IIntercomInviteItem item in Items.ToList())
            {
                IntercomGroupInviteItem itemAsGroup = item as IntercomGroupInviteItem;
                IntercomMemberInviteItem itemAsMember = item as IntercomMemberInviteItem;

                if (itemAsGroup is not null)
                {
                    bool hasChildVisible = false;
                    foreach (IntercomMemberInviteItem intercomMemberInviteItem in itemAsGroup.Members)
                    {
                        // ApplyFilter returns true when the member is hidden, so isFiltered here
                        // is true for a member that matches.
                        bool isFiltered = !intercomMemberInviteItem.ApplyFilter(refinedFilter);
                        hasChildVisible |= isFiltered;

                        if (isFiltered)
                        {
                            TryAddUserToItems(intercomMemberInviteItem);
                        }
                    }

                    itemAsGroup.IsExpanded = hasChildVisible;
                    // The group receives both the text and whether any member matched.
                    itemAsGroup.ApplyFilter(refinedFilter, hasChildVisible);
                    itemAsGroup.HideExpander = !hasChildVisible;
                    itemAsGroup.FilterToggled = false;
                }
                else if (!itemAsMember.ApplyFilter(refinedFilter))
                {
                    TryAddUserToItems(itemAsMember);
                }
            }

            // True when any group or lifted member is left visible.
            InviteesFound = Items.Any(item => !item.IsFiltered);
        }

        /// <summary>
        /// Loads only for the enterprise application type, and shows the busy state only on the
        /// first load. The list is rebuilt only when the fingerprints differ; otherwise the method
        /// returns early and keeps the current Items, selection and filter.
        /// </summary>
        public async Task Initialize()
        {
            if (_userPreferenceCacheService.ApplicationType != ApplicationType.Enterprise)
            {
                return;
            }

            IsBusy = _ids == null;
            List<IIntercomInviteItem> items = await _intercomInviteService.GetInviteGroups(this);
            // For example, a group with Id 7, name Ops and Count 3 gives 7_Ops_3, so a rename or a
            // changed Count forces a rebuild.
            List<string> ids = items.Select(g => $"{g.Id}_{g.DisplayName}_{g.Count()}").ToList();
            // With equal counts, an empty Except means every old fingerprint is still present.
            if (_ids == null || _ids.Count != ids.Count || _ids.Except(ids).Any())
            {
                _ids = ids;
                IsBusy = true;
            }
            else
            {
                return;
            }

            // Clear runs on the old Items before the new collection replaces it, so the selection
            // is emptied as well.
            Clear();
            Items = new ObservableCollection<IIntercomInviteItem>(items);
            // The default view belongs to the new collection, so it is fetched and its sort set
            // again after each rebuild.
            InviteView = CollectionViewSource.GetDefaultView(_items);
            InviteView.SortDescriptions.Clear();
            InviteView.SortDescriptions.Add(new SortDescription("Priority", ListSortDirection.Ascending));
            InviteView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
            InviteesFound = true;
            IsBusy = false;
        }

        public bool ErrorOpen
        {
            get => _errorOpen;
            set => SetProperty(ref _errorOpen, value);
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set => SetProperty(ref _errorMessage, value);
        }

        public int NumberOfSelectedItems
        {
            get => _numberOfSelectedItems;
            set => SetProperty(ref _numberOfSelectedItems, value);
        }

        /// <summary>
        /// True only for exactly one selected member and no selected group.
        /// </summary>
        public bool IsPeerToPeer => !SelectedItems.OfType<IntercomGroupInviteItem>().Any() && SelectedItems.OfType<IntercomMemberInviteItem>().Count() == 1;

        public string DefaultLocalButtonLabel
        {
            get
            {
                if (!IsPeerToPeer)
                {
                    return string.Empty;
                }

                return SelectedItems.OfType<IntercomMemberInviteItem>().Select(x => x.DisplayName).FirstOrDefault();
            }
        }

        public string DefaultConnectionButtonLabel
        {
            get
            {
                if (!IsPeerToPeer)
                {
                    return string.Empty;
                }

                return IntercomInvite.P2PDefaultInvitePattern(_userInfoCacheService.Value.LoginInfo.FirstName, _userInfoCacheService.Value.LoginInfo.LastName);
            }
        }

        /// <summary>
        /// Empty when the cache, its value or its login info is null; otherwise the first and last
        /// names joined by a space.
        /// </summary>
        public string P2PRecipientButtonLabel => _userInfoCacheService?.Value?.LoginInfo != null ? _userInfoCacheService.Value.LoginInfo.FirstName + " " + _userInfoCacheService.Value.LoginInfo.LastName : string.Empty;

        /// <summary>
        /// Lifts a matching group member to the top level and records it in _filteredMembers so the
        /// short-filter path can remove it later; a member whose Id is already at top level is
        /// skipped, which avoids duplicates when it belongs to several groups.
        /// </summary>
        private void TryAddUserToItems(IntercomMemberInviteItem user)
        {
            if (Items.OfType<IntercomMemberInviteItem>().All(i => i.Id != user.Id))
            {
                _filteredMembers.Add(user);
                Items.Add(user);
            }
        }

        /// <summary>
        /// Only clears IsSelected; for a member, its setter then removes it from SelectedItems and
        /// updates the count and the commands.
        /// </summary>
        private void RemoveItem(IIntercomInviteItem intercomInviteItem)
        {
            IntercomGroupInviteItem itemAsGroup = intercomInviteItem as IntercomGroupInviteItem;
            if (itemAsGroup != null)
            {
                itemAsGroup.IsSelected = false;
                return;
            }

            IntercomMemberInviteItem itemAsMember = intercomInviteItem as IntercomMemberInviteItem;
            if (itemAsMember != null)
            {
                itemAsMember.IsSelected = false;
            }
        }

    }
}

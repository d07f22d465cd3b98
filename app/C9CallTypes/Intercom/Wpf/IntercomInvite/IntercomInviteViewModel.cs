/*
 * Drives an intercom invite picker. Initialize loads groups from the invite service, fills Items
 * and attaches a sorted default view. Filter searches inside groups and lists matching members as
 * extra top-level items, recording them so they can be removed again. Selection changes are
 * expected to call NotifyCommandCanExecuteChange, whose re-evaluation of the create command
 * recomputes the invitee count and the error text. Recent invites published on the event
 * aggregator either open the SIP confirmation window or replace the selection and run the create
 * command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using C9CallTypes.Intercom.Events;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Intercom.Wpf.Community;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Services;
using QuabeVia.Components.Community.ConnectionInvite;
using QuabeVia.Search;
using MineTra.Contracts;
using Prism.Commands;
using Prism.Events;
using Prism.Mvvm;
using C9CallTypes.Intercom.Contracts.Services;
using DrameNix.Common.Events;

namespace C9CallTypes.Intercom.Wpf.IntercomInvite;

public class IntercomInviteViewModel : BindableBase, IIntercomInviteViewModel
{
    private readonly IDialogService _dialogService;
    private readonly IUserPreferenceCacheService _userPreferenceCacheService;
    private readonly IIntercomInviteService _intercomInviteService;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private readonly ISearchHelper _searchHelper;
    private readonly IEventAggregator _eventAggregator;
    private readonly ISipDynamicIntercomConfirmationViewModel _sipDynamicIntercomConfirmationViewModel;
    /// <summary>
    /// Members that a search added to Items as top-level entries. TryAddUserToItems fills it, and
    /// Filter uses it below the search minimum to tell them apart from members that were loaded at
    /// top level.
    /// </summary>
    private readonly List<IIntercomInviteItem> _filteredMembers = [];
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
    /// Change keys from the last rebuild. It is null until the first Initialize, which makes that
    /// load show the busy state and always rebuild.
    /// </summary>
    private List<string> _ids;
    private string _filterText = string.Empty;

    public IntercomInviteViewModel(IDialogService dialogService,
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
        // Set before the commands are built, because the can-execute checks of RemoveAll and
        // CreateInvite read SelectedItems and would dereference null otherwise.
        SelectedItems = [];

        // Bound filtering keeps the default isClearSelection of false, so clearing the search text
        // through the command never deselects items.
        FilterCommand = new DelegateCommand<string>(filterText => Filter(filterText));
        RemoveItemCommand = new DelegateCommand<IIntercomInviteItem>(RemoveItem);
        _eventAggregator = eventAggregator;

        LoadedCommand = new DelegateCommand(async () =>
        {
        });

        // The selection is copied first so the loop does not enumerate a collection that may
        // change while items are being deselected.
        RemoveAllCommand = new DelegateCommand(() =>
                                               {
                                                   // Only an explicit true result from the dialog
                                                   // proceeds; any other answer leaves the selection
                                                   // untouched.
                                                   if (_dialogService.ShowDialog("Remove Confirmation", "All selected Invitees will be removed.", DialogType.YesNo) == true)
                                                   {
                                                       var itemsToRemove = SelectedItems.ToList();

                                                       foreach (var item in itemsToRemove)
                                                       {
                                                           RemoveItemCommand.Execute(item);
                                                       }
                                                   }
                                               },
                                               () => SelectedItems.Any());

        // Handled on the UI thread because the handler replaces SelectedItems and executes a
        // command, and both touch bound properties.
        _eventAggregator.GetEvent<C9CallTypes.Intercom.Events.IntercomRecentInvite>().Subscribe(OnAddRecentAsButton, ThreadOption.UIThread);

        CreateInviteCommand = new DelegateCommand(() =>
                                                  {
                                                      // Setting FilterText only stores the value and
                                                      // raises change notification; it does not rerun
                                                      // Filter, so filter state on the items stays as it
                                                      // was.
                                                      FilterText = string.Empty;
                                                      _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(IntercomConfirmationView));
                                                  },
                                                  () =>
                                                  {
                                                      // For example, a selection whose counts sum to 49
                                                      // gives 50 and passes the limit, while a sum of 50
                                                      // gives 51 and fails.
                                                      var itemCount = GetItemsCount();
                                                      var intercomStatus = connectionCountController.GetStatus(CallType.Intercom, true);
                                                      // Counts the current user too, so at most 49
                                                      // invitees can be chosen against the limit of 50.
                                                      var itemcountStatus = itemCount <= 50;
                                                      // Any connection status other than CanAdd blocks the
                                                      // command and adds the controller's message for that
                                                      // status.
                                                      var connectionStatus = intercomStatus == ResultStatus.CanAdd;

                                                      // The can-execute check also rebuilds the error text
                                                      // each time it runs, so error display follows
                                                      // command re-evaluation.
                                                      ErrorMessage = string.Empty;
                                                      ErrorOpen = false;

                                                      if (!itemcountStatus)
                                                      {
                                                          ErrorMessage += $"*Maximum number of invitees has exceeded, please ensure you do not select more than 50 users\n";
                                                      }

                                                      if (!connectionStatus)
                                                      {
                                                          ErrorMessage += $"*{connectionCountController.GetStatusMessage(intercomStatus)}\n";
                                                      }

                                                      // Both messages end in a newline; trimming leaves
                                                      // only the separator between them.
                                                      ErrorMessage = ErrorMessage.TrimEnd('\n');
                                                      ErrorOpen = !itemcountStatus || !connectionStatus;

                                                      // Keeping the displayed count current is a side
                                                      // effect of this check, so the count refreshes only
                                                      // when can-execute is re-queried.
                                                      NumberOfSelectedItems = itemCount;

                                                      // With an empty selection the command is disabled
                                                      // even though no error is shown.
                                                      return SelectedItems.Any() && itemcountStatus && connectionStatus;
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
        set => SetProperty(ref _isBusy, value);
        get => _isBusy;
    }

    public string BusyText
    {
        set => SetProperty(ref _busyText, value);
        get => _busyText;
    }

    /// <summary>
    /// Null until the first rebuild in Initialize; it is replaced whenever Items is replaced.
    /// </summary>
    public ICollectionView InviteView { get; set; }

    /// <summary>
    /// Written by OnAddRecentAsButton from the incoming recent invite.
    /// </summary>
    public bool CreatedFromIntercomCallWell { get; set; }

    /// <summary>
    /// Item selection changes must call this, since command availability depends on SelectedItems
    /// and is not re-read on its own.
    /// </summary>
    public void NotifyCommandCanExecuteChange()
    {
        ((DelegateCommand)RemoveAllCommand).RaiseCanExecuteChanged();
        ((DelegateCommand)CreateInviteCommand).RaiseCanExecuteChanged();
    }

    public int GetItemsCount()
    {
        // The plus one is the inviting user; with nothing selected the count is 1, which Clear
        // also sets.
        return SelectedItems.Sum(x => x.Count()) + 1;
    }

    /// <summary>
    /// Initialize replaces this collection, while Filter adds to and removes from it in place.
    /// </summary>
    public ObservableCollection<IIntercomInviteItem> Items
    {
        set => SetProperty(ref _items, value);
        get => _items;
    }

    public ObservableCollection<IIntercomInviteItem> SelectedItems
    {
        set => SetProperty(ref _selectedItems, value);
        get => _selectedItems;
    }

    public bool EnterpriseVisibility
    {
        set => SetProperty(ref _enterpriseVisibility, value);
        get => _enterpriseVisibility;
    }

    public string FilterText
    {
        set => SetProperty(ref _filterText, value);
        get => _filterText;
    }

    public bool InviteesFound
    {
        set => SetProperty(ref _inviteesFound, value);
        get => _inviteesFound;
    }

    public ICommand FilterCommand { get; }

    public ICommand RemoveItemCommand { get; }

    public ICommand RemoveAllCommand { get; }

    public ICommand CreateInviteCommand { get; }

    public void Clear()
    {
        // Items is null-checked here, whereas SelectedItems is assumed to be non-null.
        Items?.Clear();
        SelectedItems.Clear();
        NumberOfSelectedItems = 1;
        ((DelegateCommand)RemoveAllCommand).RaiseCanExecuteChanged();
        ((DelegateCommand)CreateInviteCommand).RaiseCanExecuteChanged();
    }
        
    /// <summary>
    /// A recent invite either opens the SIP confirmation or replaces the whole selection with its
    /// users and runs the create command.
    /// </summary>
    private void OnAddRecentAsButton(IntercomRecentInviteItem inviteItem)
    {
        // Recorded before branching, so the SIP path and the regular path both see the flag.
        CreatedFromIntercomCallWell = inviteItem.CreatedFromDynamicIntercomCallWell;

        if (inviteItem.IsSipDynamicIntercom == true)
        {
            _sipDynamicIntercomConfirmationViewModel.SetCurrentInviteValues(inviteItem);
            _eventAggregator.GetEvent<OpenChildWindow>().Publish(typeof(SipDynamicIntercomConfirmationView));
        }
        else
        {
            // These are new member objects built with this view model; they are separate instances
            // from any entries already in Items.
            var inviteItems = new ObservableCollection<IIntercomInviteItem>();
            foreach (var user in inviteItem.Users)
            {
                inviteItems.Add(new IntercomMemberInviteItem(user.Id, user.FirstName, user.LastName, user.UserName, user.FullName, this));
            }

            // Replacing the collection, rather than clearing and refilling it, raises a change
            // notification for SelectedItems itself.
            SelectedItems = inviteItems;
            // Execute runs whether or not the limit check would allow it.
            CreateInviteCommand.Execute(null);
        }
    }

    /// <summary>
    /// Below the search minimum, members added by an earlier search are removed and all filter
    /// state is reset; otherwise matching group members are also listed as standalone items.
    /// </summary>
    public void Filter(string filterText, bool isClearSelection = false)
    {
        // Busy is set and cleared within this synchronous call on both paths.
        IsBusy = true;
        // Only the length of the normalized text decides between resetting and searching.
        var candidateFilterResult = _searchHelper.ApplyFilterRules(filterText);

        // If the minimum were 3, for example, "ab" would take this reset path and "abc" would
        // search.
        if (candidateFilterResult.Length < _searchHelper.MinimumCharactersForSearch)
        {
            foreach (var item in Items.ToList())
            {
                // Only members that a search added are removed, matched by id, so original
                // top-level members stay.
                if (_filteredMembers.Any(f => f.Id == item.Id))
                {
                    Items.Remove(item);
                }
                else
                {
                    var group = item as IntercomGroupInviteItem;
                    var member = item as IntercomMemberInviteItem;

                    if (group != null)
                    {
                        foreach (var memberToFilter in group.Members)
                        {
                            // Members inside groups are reset as well, because the search pass
                            // below filters them individually.
                            memberToFilter.IsFiltered = false;
                        }

                        group.IsFiltered = false;
                        group.IsExpanded = false;
                        group.HideExpander = false;
                        group.FilterToggled = false;

                        // The selection is cleared only on this reset path; a search never changes
                        // selection.
                        if (isClearSelection)
                        {
                            group.IsSelected = false;
                        }
                    }
                    else if (member != null)
                    {
                        member.IsFiltered = false;

                        if (isClearSelection)
                        {
                            member.IsSelected = false;
                        }
                    }
                }
            }
                
            // Emptied only after the removals above, so the next search starts tracking its
            // additions afresh.
            _filteredMembers.Clear();
            // After a reset, any remaining item counts as found because every filter flag was
            // cleared.
            InviteesFound = Items.Any();
            IsBusy = false;
            return;
        }

        // A snapshot is iterated because TryAddUserToItems adds to Items during the loop, and
        // changing a collection while enumerating it throws.
        foreach (var item in Items.ToList())
        {
            var groupInvitation = item as IntercomGroupInviteItem;
            var memberInvitation = item as IntercomMemberInviteItem;

            if (groupInvitation != null)
            {
                bool anyMemberMatchedFilter = false;

                foreach (var m in groupInvitation.Members)
                {
                    // ApplyFilter returns true when the item is hidden, so the negation means the
                    // member matched.
                    var hasMatchingMembers = !m.ApplyFilter(candidateFilterResult);

                    anyMemberMatchedFilter |= hasMatchingMembers;

                    if (hasMatchingMembers)
                    {
                        TryAddUserToItems(m);
                    }
                }
                // Groups with a matching member open so the match is visible inside them.
                groupInvitation.IsExpanded = anyMemberMatchedFilter;
                // The group stays visible if any member matched, even when its own name does not.
                groupInvitation.ApplyFilter(candidateFilterResult, anyMemberMatchedFilter);
                // A group without matching members has its expander hidden, since no members would
                // show.
                groupInvitation.HideExpander = !anyMemberMatchedFilter;
                // Each search pass clears FilterToggled, as the reset path does.
                groupInvitation.FilterToggled = false;
            }
            else
            {
                // Anything that is not a group is treated as a member here; another item type
                // would cause a null dereference.
                var shouldFilter = memberInvitation.ApplyFilter(candidateFilterResult);
                // Members that pass the filter are also passed to TryAddUserToItems; it skips any
                // id already present at top level, including this same item.
                if (!shouldFilter)
                {
                    TryAddUserToItems(memberInvitation);
                }
            }
        }
        // Counts only items still visible, which includes members added at top level by the
        // search.
        InviteesFound = Items.Any(item =>  !item.IsFiltered);
        IsBusy = false;
    }

    public async Task Initialize()
    {
        // Shows the busy state only on the first load; later reloads stay quiet unless the data
        // changed.
        IsBusy = _ids == null;

        // The view model is passed so each built item can call back into it on selection and
        // filter changes.
        var list = await _intercomInviteService.GetInviteGroups(this);
        // The key combines id, name and count, so a rename or membership size change triggers a
        // rebuild.
        var newIds = list.Select(g => $"{g.Id}_{g.DisplayName}_{g.Count()}").ToList();

        // Same count and no missing keys means unchanged; a reload then keeps the current items,
        // selection and filter.
        if (_ids == null || _ids.Count != newIds.Count || _ids.Except(newIds).Any())
        {
            // Stored before rebuilding, so the next call compares against this load.
            _ids = newIds;
            IsBusy = true;
        }
        else
        {
            return;
        }

        // A rebuild drops the current selection because the item objects are replaced.
        Clear();
        // The service's list becomes the new Items, so later search additions also change that
        // list.
        Items = new ObservableCollection<IIntercomInviteItem>(list);

        // The sort is attached to the new collection's default view, so every rebuild has to set
        // it again.
        InviteView = CollectionViewSource.GetDefaultView(_items);

        // Sorted first by Priority and then alphabetically by DisplayName within equal priority.
        InviteView.SortDescriptions.Clear();
        InviteView.SortDescriptions.Add(new SortDescription("Priority", ListSortDirection.Ascending));
        InviteView.SortDescriptions.Add(new SortDescription("DisplayName", ListSortDirection.Ascending));
        // Set to true without checking, even when the loaded list is empty.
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
    /// Peer to peer means exactly one user and no groups.
    /// </summary>
    public bool IsPeerToPeer => !SelectedItems.OfType<IntercomGroupInviteItem>().Any()
                                && SelectedItems.OfType<IntercomMemberInviteItem>().Count() == 1;

    /// <summary>
    /// For a peer-to-peer invite the local label is the single selected user's display name;
    /// otherwise it is empty.
    /// </summary>
    public string DefaultLocalButtonLabel => IsPeerToPeer
                                                 ? SelectedItems.OfType<IntercomMemberInviteItem>().Select(x => x.DisplayName).FirstOrDefault()
                                                 : string.Empty;

    /// <summary>
    /// Built from the logged-in user's first and last name only in the peer-to-peer case.
    /// </summary>
    public string DefaultConnectionButtonLabel => IsPeerToPeer
                                                      ? Community.IntercomInvite.P2PDefaultInvitePattern(_userInfoCacheService.Value.LoginInfo.FirstName, _userInfoCacheService.Value.LoginInfo.LastName)
                                                      : string.Empty;

    /// <summary>
    /// The null-conditional chain returns an empty label when the cache or its login info is
    /// missing, instead of throwing.
    /// </summary>
    public string P2PRecipientButtonLabel => _userInfoCacheService?.Value?.LoginInfo == null
                                                 ? string.Empty
                                                 : $"{_userInfoCacheService.Value.LoginInfo.FirstName} {_userInfoCacheService.Value.LoginInfo.LastName}";

    private void TryAddUserToItems(IntercomMemberInviteItem user)
    {
        // Only member items are compared, so a group with the same id does not block adding a
        // member.
        var items = Items.OfType<IntercomMemberInviteItem>();

        // Skips users already listed, so one member matched through several groups is added once.
        if (items.All(i => i.Id != user.Id))
        {
            _filteredMembers.Add(user);
            Items.Add(user);
        }
    }

    /// <summary>
    /// Removal works by deselecting the item; this method does not remove it from SelectedItems,
    /// and item types other than groups and members are ignored.
    /// </summary>
    private void RemoveItem(IIntercomInviteItem intercomInviteItem)
    {
        var item = intercomInviteItem as IntercomGroupInviteItem;

        if (item != null)
        {
            item.IsSelected = false;
        }
        else
        {
            var inviteItem = intercomInviteItem as IntercomMemberInviteItem;

            if (inviteItem != null)
            {
                inviteItem.IsSelected = false;
            }
        }
    }
}

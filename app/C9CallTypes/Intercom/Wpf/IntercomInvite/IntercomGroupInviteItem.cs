/*
 * A group row in the intercom invite list that keeps its three-state selection in step with its
 * members, which are sorted by display name, and with the shared view model's SelectedItems.
 * Setting IsSelected pushes a state down to the members and adds the group to, or removes it from,
 * SelectedItems; parent notification is suppressed on most of these pushes. A member changed
 * directly calls NofityWhenMemberStateDirectChange, which pulls the group state back by writing
 * the backing field, so the push-down logic does not run again. After changes the view model's
 * command enablement is refreshed. ApplyFilter and OnToggleFilter decide whether the row and its
 * members are visible during search.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Prism.Commands;

namespace C9CallTypes.Intercom.Wpf.IntercomInvite;

public class IntercomGroupInviteItem : IntercomInviteItemBase
{
    private readonly IIntercomInviteViewModel _viewModel;
    private bool _isExpanded;
    private bool? _isSelected;
    private bool _filterToggled;
    private ObservableCollection<IntercomMemberInviteItem> _members;
    private bool _hideExpander;

    public IntercomGroupInviteItem(int id, string groupName,
        IEnumerable<IntercomMemberInviteItem> members,
        IIntercomInviteViewModel viewModel) : base(id, 2)
    {
        _viewModel = viewModel;
        GroupName = groupName;
        Members = new ObservableCollection<IntercomMemberInviteItem>(members.OrderBy(m => m.DisplayName));
        // The backing field is written directly so that construction does not run the selection
        // logic or touch the view model.
        _isSelected = false;
        ToggleFilter = new DelegateCommand(OnToggleFilter);
        IsExpanded = false;
    }

    public ICommand ToggleFilter { get; }

    public string GroupName { get; }

    public override string DisplayName => GroupName;

    public bool HideExpander
    {
        get => _hideExpander;
        set => SetProperty(ref _hideExpander, value);
    }

    public ObservableCollection<IntercomMemberInviteItem> Members
    {
        get => _members; set => SetProperty(ref _members, value);
    }

    public bool FilterToggled
    {
        get => _filterToggled;
        set => SetProperty(ref _filterToggled, value);
    }

    public bool? IsSelected
    {
        get => _isSelected;
        set
        {
            bool? oldState = _isSelected;
            SetProperty(ref _isSelected, value);
            // A fully selected group is inserted at the front of SelectedItems, and each member is
            // marked null rather than true; notification is suppressed so members do not call back
            // into this group.
            if (IsSelected == true)
            {
                foreach (var member in Members)
                {
                    member.SuppressNotifyParent = true;
                    member.IsSelected = null;
                    member.SuppressNotifyParent = false;
                }

                _viewModel.SelectedItems.Insert(0, this);
            }
            else if (IsSelected == false)
            {
                foreach (var member in Members)
                {
                    member.SuppressNotifyParent = true;
                    // A member stays null if another of its groups is still fully selected;
                    // otherwise it becomes unselected.
                    member.IsSelected = member.Groups.Any(g => g.IsSelected == true) ? null : false;
                    member.SuppressNotifyParent = false;
                }

                _viewModel.SelectedItems.Remove(this);
            }
            else
            {
                // In the null state the group leaves SelectedItems. Its members become
                // individually selected unless another of their groups is selected, and
                // suppression is off, so each member may notify this group in turn.
                _viewModel.SelectedItems.Remove(this);

                foreach (var member in Members.Reverse())
                {
                    member.SuppressNotifyParent = false;
                    member.IsSelected = member.Groups.All(g => g.IsSelected != true) ? true : null;
                }

                _viewModel.SelectedItems.Remove(this);
            }

            _viewModel.NumberOfSelectedItems = _viewModel.GetItemsCount();

            // The refresh happens only on a real change that is not between false and null. For
            // example, false to null or null to false gives no refresh, while true to false or
            // null to true does.
            if (value != oldState && (oldState != false || value != null) && (oldState != null || value != false))
            {
                _viewModel.NotifyCommandCanExecuteChange();
            }
        }
    }

    public bool IsExpanded
    {
        get => _isExpanded;
        set => SetProperty(ref _isExpanded, value);
    }

    /// <summary>
    /// Recomputes the group state from its members after a single member changes. A member selected
    /// under an unselected group makes the group null. All members unselected makes it false. Any
    /// member unselected while the group was fully selected makes it false, and turns off the other
    /// null members that have no other selected group.
    /// </summary>
    public void NofityWhenMemberStateDirectChange(IntercomMemberInviteItem item)
    {
        var isAllUnselected = Members.All(m => m.IsSelected == false);

        var anyMemberUnselected = Members.Any(m => m.IsSelected == false);

        if (Members.Any(m => m.IsSelected == true) && IsSelected == false)
        {
            _viewModel.SelectedItems.Remove(this);
            _isSelected = null;
            RaisePropertyChanged(nameof(IsSelected));
            _viewModel.NotifyCommandCanExecuteChange();
        }
        if (isAllUnselected && IsSelected != false)
        {
            _viewModel.SelectedItems.Remove(this);
            _isSelected = false;
            RaisePropertyChanged(nameof(IsSelected));
            _viewModel.NotifyCommandCanExecuteChange();
        }
        if (anyMemberUnselected && IsSelected == true)
        {
            _viewModel.SelectedItems.Remove(this);
            _isSelected = false;
            RaisePropertyChanged(nameof(IsSelected));
            // The member that triggered the call is excluded, because its new state is already
            // set.
            var nullMembers = Members.Where(m => !m.IsSelected.HasValue && m.Id != item.Id);
            foreach (var member in nullMembers)
            {
                var hasSelectedParentGroup = member.Groups.Any(g => g.Id != Id && g.IsSelected == true);
                if (!hasSelectedParentGroup)
                {
                    member.SuppressNotifyParent = true;
                    member.IsSelected = false;
                    member.SuppressNotifyParent = false;
                }
            }

            _viewModel.NotifyCommandCanExecuteChange();
        }
    }

    public bool ApplyFilter(string filterText, bool thereIsNonFilteredMember)
    {
        // A group is hidden only when none of its members is visible and its name is empty or
        // lacks the filter text. The name is lowercased but the filter text is not, so lowercase
        // filter text is expected; "desk" keeps "Trading Desk" visible.
        IsFiltered = !thereIsNonFilteredMember && (string.IsNullOrEmpty(DisplayName) || !DisplayName.ToLowerInvariant().Contains(filterText));
        return IsFiltered;
    }

    public bool HasMembers => Members.Any();

    /// <summary>
    /// Members that are selected (true) or covered (null) both count: members true, null and false
    /// give 2.
    /// </summary>
    public override int Count()
    {
        return Members.Count(x => x.IsSelected != false);
    }

    /// <summary>
    /// Runs only once: after the first toggle it shows every member, expands the row and sets
    /// FilterToggled, and later calls return immediately.
    /// </summary>
    private void OnToggleFilter()
    {
        if (_filterToggled)
        {
            return;
        }

        foreach (var member in Members)
        {
            member.IsFiltered = false;
        }

        HideExpander = false;
        IsExpanded = true;
        FilterToggled = true;
    }
}

/*
 * Models one person in the invite list. It decides for itself whether it matches a search, and
 * keeps its selection in step with the view model's SelectedItems and with each group it belongs
 * to. Setting IsSelected updates, in this order, the selected list, partly selected groups, the
 * groups' own state, the enabled flag, the invitee count and the command state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9CallTypes.Intercom.Wpf.IntercomInvite;

namespace QuabeVia.Components.Community.ConnectionInvite
{
    public class IntercomMemberInviteItem : IntercomInviteItemBase
    {
        private readonly IIntercomInviteViewModel _viewModel;
        private bool? _isSelected;
        private IntercomGroupInviteItem _parent;
        private List<IntercomGroupInviteItem> _groups;
        private readonly int _userId;


        public IntercomMemberInviteItem(int id, string firstName, string lastName, string userName, string fullName, IIntercomInviteViewModel viewModel) : base(id, 1)
        {
            _viewModel = viewModel;
            FirstName = firstName;
            LastName = lastName;
            FullName = fullName;
            UserName = userName;
            Groups = new List<IntercomGroupInviteItem>();
            _isSelected = false;
            IsEnabled = true;
        }

        public string UserName { get; }

        public string FirstName { get; }

        public string LastName { get; }

        public string FullName { get; }

        public override string DisplayName => FullName;

        public bool HasGroups => Groups.Any();

        public List<IntercomGroupInviteItem> Groups
        {
            get => _groups;
            set => SetProperty(ref _groups, value);
        }

        /// <summary>
        /// Three states: true, false, and null for partly selected. A null that arrives while the
        /// member is selected becomes null only if one of its groups is fully selected, and false
        /// otherwise.
        /// </summary>
        public bool? IsSelected
        {
            get => _isSelected;
            set
            {
                bool? newValue = value;
                if (_isSelected == true && newValue is null)
                {
                    newValue = Groups.Any(g => g.IsSelected == true) ? null : false;
                }

                bool? oldValue = _isSelected;
                SetProperty(ref _isSelected, newValue);

                // Inserted at the front, and only once for each Id.
                if (newValue == true && _viewModel.SelectedItems.All(i => i.Id != Id))
                {
                    _viewModel.SelectedItems.Insert(0, this);
                }

                if (newValue == false)
                {
                    _viewModel.SelectedItems.Remove(this);
                    // On deselection, any group left partly selected with no selected member is
                    // set to false; a null member counts as unselected.
                    foreach (IntercomGroupInviteItem group in Groups.Where(g => g.IsSelected is null && g.Members.All(m => !m.IsSelected.GetValueOrDefault())))
                    {
                        group.IsSelected = false;
                    }
                }

                // When SuppressNotifyParent is set, the groups are not told about this change.
                if (!SuppressNotifyParent)
                {
                    foreach (IntercomGroupInviteItem group in Groups)
                    {
                        group.NofityWhenMemberStateDirectChange(this);
                    }
                }

                // Disabled while any of its groups is fully selected.
                IsEnabled = Groups.All(g => !g.IsSelected.GetValueOrDefault());
                _viewModel.NumberOfSelectedItems = _viewModel.GetItemsCount();
                // The commands are re-queried only for a real change to true or false, not for a
                // move into the partial state.
                if (newValue != oldValue && newValue != null)
                {
                    _viewModel.NotifyCommandCanExecuteChange();
                }
            }
        }

        public bool SuppressNotifyParent { get; set; }

        /// <summary>
        /// Returns true when the member is hidden and sets IsFiltered to match, using lower-cased
        /// prefix matching on first and last name. One term can match either name, so 'sm' shows
        /// John Smith. Several terms need one that starts only the first name and one that starts
        /// only the last name: 'jo sm' shows John Smith, but 'john joh' hides John Johnson because
        /// both terms start both names.
        /// </summary>
        public bool ApplyFilter(string filterText)
        {
            // Duplicate terms collapse, so 'jo jo' is searched as a single term.
            List<string> filterByList = filterText.ToLower().Split(' ').Where(x => x.Length > 0).Distinct().ToList();

            if (filterByList.Count == 0)
            {
                // Blank or spaces-only text returns false without changing IsFiltered.
                return false;
            }

            string firstNameSearch = FirstName?.ToLower() ?? string.Empty;
            string lastNameSearch = LastName?.ToLower() ?? string.Empty;
            bool isDisplayed;

            if (filterByList.Count == 1)
            {
                bool firstMatch = firstNameSearch.StartsWith(filterByList[0]);
                bool secondMatch = lastNameSearch.StartsWith(filterByList[0]);
                IsFiltered = !(firstMatch || secondMatch);
            }
            else
            {
                isDisplayed =
                    filterByList.Any(t => firstNameSearch.StartsWith(t) && !lastNameSearch.StartsWith(t)) &&
                    filterByList.Any(t => lastNameSearch.StartsWith(t) && !firstNameSearch.StartsWith(t));
                IsFiltered = !isDisplayed;
            }

            return IsFiltered;
        }

        public override int Count()
        {
            return 1;
        }
    }
}

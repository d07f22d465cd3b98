/*
 * Represents one user in the intercom invite tree, keeping a nullable selection in step with the
 * groups it belongs to and with the invite view model's selected list, item count and command
 * state. Setting IsSelected updates the view model, clears groups left with no selected member,
 * notifies each group unless SuppressNotifyParent is set, and disables the member while any of its
 * groups is fully selected. ApplyFilter hides the item when the search words don't match the
 * starts of its names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9CallTypes.Intercom.Wpf.IntercomInvite
{
	public class IntercomMemberInviteItem : IntercomInviteItemBase
	{
		private readonly IIntercomInviteViewModel _viewModel;

		private bool? _isSelected;

		private IntercomGroupInviteItem _parent;

		private List<IntercomGroupInviteItem> _groups;

		public IntercomMemberInviteItem(int id,
			string firstName, 
			string lastName,
			string userName, 
			string fullName,
			IIntercomInviteViewModel viewModel) : base(id, 1)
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
		public override string DisplayName
		{
			get { return FullName; }
		}

		public bool HasGroups
		{
			get { return Groups.Any(); }
		}

		private readonly int _userId;

		public List<IntercomGroupInviteItem> Groups
		{
			get { return _groups; }
			set { SetProperty(ref _groups, value); }
		}

		public bool? IsSelected
		{
			get { return _isSelected; }
			set
			{
				var newValue = value;
				// A selected member asked to become indeterminate stays indeterminate only if one
				// of its groups is selected; otherwise it drops to false.
				if (IsSelected.GetValueOrDefault() && !newValue.HasValue)
				{
					newValue = Groups.Any(predicate: g => g.IsSelected.GetValueOrDefault())
						? (bool?) null
						: false;
				}

				var currentValue = _isSelected;

				SetProperty(ref _isSelected, newValue);

				// Add this member to the selected items list of the viewmodel
				if (newValue.GetValueOrDefault() &&
					_viewModel.SelectedItems.All(predicate: i => i.Id != Id))
				{
					// Inserted at the front only when no item with this Id is present, so setting
					// true twice adds no duplicate.
					_viewModel.SelectedItems.Insert(0, this);
				}

				if (newValue == false)
				{
					_viewModel.SelectedItems.Remove(this);
					// Groups that are indeterminate and now have no selected member are set to
					// false.
					var groupsToDeselect = Groups.Where(predicate: g =>
						g.IsSelected == null &&
						g.Members.All(predicate: m => !m.IsSelected.GetValueOrDefault()));
					foreach (var group in groupsToDeselect)
					{
						group.IsSelected = false;
					}
				}

				// Make sure we dont go into an infinite loop, since we are doing a operation
				// in the event flow
				if (!SuppressNotifyParent)
				{
					foreach (var group in Groups)
					{
						group.NofityWhenMemberStateDirectChange(this);
					}
				}

				// Update the properties
				IsEnabled = Groups.All(predicate: g => !g.IsSelected.GetValueOrDefault());
				_viewModel.NumberOfSelectedItems = _viewModel.GetItemsCount();

				// Commands are re-evaluated only when the value really changed to true or false,
				// not to indeterminate.
				if (newValue != currentValue && newValue.HasValue)
				{
					_viewModel.NotifyCommandCanExecuteChange();
				}
			}
		}

		public bool SuppressNotifyParent { get; set; }

		public bool ApplyFilter(string filterText)
		{
            // Words are lowercased and split on spaces, with empties and duplicates dropped; blank
            // text returns false and leaves IsFiltered unchanged.
            List<string> cleanedFilterTextList = filterText.ToLower().Split(' ').Where(x => x.Length > 0).Distinct().ToList();
            if (cleanedFilterTextList.Count == 0) return false;

            
            string firstNameSearch = FirstName?.ToLower() ?? String.Empty;
            string lastNameSearch = LastName?.ToLower() ?? String.Empty;
            bool foundFirstname;
            bool foundLastname;
            // A single word must prefix the first or last name, so "jo" keeps John Smith.
            if (cleanedFilterTextList.Count == 1)
            {
                 foundFirstname = firstNameSearch.StartsWith(cleanedFilterTextList[0]);
                 foundLastname = lastNameSearch.StartsWith(cleanedFilterTextList[0]);
                IsFiltered = !(foundFirstname || foundLastname);
            }
            else
            {
                // With several words, one must prefix only the first name and another only the
                // last: "jo sm" keeps John Smith, but "jo jones" hides John Jones because "jo"
                // prefixes both names.
                foundFirstname = cleanedFilterTextList.Any(t => firstNameSearch.StartsWith(t) && !lastNameSearch.StartsWith(t));
                foundLastname = cleanedFilterTextList.Any(t => lastNameSearch.StartsWith(t) && !firstNameSearch.StartsWith(t));
                IsFiltered = !(foundFirstname && foundLastname);
            }
            // True means the item is filtered out.
            return IsFiltered;
		}

		public override int Count()
		{
			return 1;
		}
	}
}

// Stands in for the contact share target, which no part holds; written from its callers: the
// share and add/edit views test it as bit flags, the contact list filters and ContactInfoWrapper
// set it, and the edit view takes the wrapper's value, so the names of one target share a value.
using System;

namespace QuabeVia.Components.Community.Contacts
{
	/// <summary>
	/// Who a contact is shared with. Individual and Group are the flags; the other names are the
	/// ones the views and filters use for the same targets.
	/// </summary>
	[Flags]
	public enum ContactShareTarget
	{
		OnlyMe = 0,
		Nobody = OnlyMe,
		Owned = OnlyMe,
		Individual = 1,
		Individuals = Individual,
		SpecifiedUsers = Individual,
		SharedToUser = Individual,
		Group = 2,
		Groups = Group,
		SpecifiedGroups = Group,
		SharedToGroup = Group,
		GroupsAndIndividuals = Individual | Group,
		SpecifiedUsersAndGroups = GroupsAndIndividuals,
		Selected = GroupsAndIndividuals,
		Shared = GroupsAndIndividuals,
		EntireFirm = 4,
		AllFirmUsers = EntireFirm,
		FirmShared = EntireFirm,
		OwnedByOutlook = 8
	}
}

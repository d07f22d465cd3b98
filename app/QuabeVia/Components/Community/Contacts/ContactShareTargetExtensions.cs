/*
 * Gives ContactShareTarget values their display text and two ways to list them. All returns every
 * value the enum defines. ContactsFilters returns a fixed four that leave out
 * GroupsAndIndividuals.
 */
using System;
using System.Collections.Generic;

namespace QuabeVia.Components.Community.Contacts
{
	public static class ContactShareTargetExtensions
	{
		public static IEnumerable<ContactShareTarget> All => (ContactShareTarget[]) Enum.GetValues(typeof(ContactShareTarget));

		/// <summary>
		/// A new iterator runs on each enumeration and yields the values in this fixed order.
		/// </summary>
		public static IEnumerable<ContactShareTarget> ContactsFilters
		{
			get
			{
				yield return ContactShareTarget.OnlyMe;
				yield return ContactShareTarget.Groups;
				yield return ContactShareTarget.Individuals;
				yield return ContactShareTarget.EntireFirm;
			}
		}

		public static string ToStringExt(this ContactShareTarget mode)
		{
			switch (mode)
			{
				case ContactShareTarget.OnlyMe:
					return "Only Me";
				case ContactShareTarget.Groups:
					return "Groups";
				case ContactShareTarget.Individuals:
					return "Individuals";
				case ContactShareTarget.GroupsAndIndividuals:
					return "Groups And Individuals";
				case ContactShareTarget.EntireFirm:
					return "Entire Firm";
				default:
					// Any value not listed above throws, including values cast from integers
					// outside the enum.
					throw new ArgumentOutOfRangeException(nameof(mode));
			}
		}
	}
}

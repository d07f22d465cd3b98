/*
 * Two plain, field-only records of user data. User carries firm and lookup details. UserWithGroups
 * pairs a user with a single group name string.
 */
using System;

namespace QuabeVia.Components.Community.Model
{
	public class User
	{
		public string Email;
		public string FirmId;
		public string FirmName;
		public string FirstName;
		public int Id;
		public DateTime LastLookup;
		public string LastName;
		public string Username;
	}

	public class UserWithGroups
	{
		public string Email;
		public string FirstName;
		public string GroupName;
		public string LastName;
		public int UserId;
		public string Username;
	}
}

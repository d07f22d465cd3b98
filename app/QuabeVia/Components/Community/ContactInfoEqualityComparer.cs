/*
 * Treats two contacts as the same when their names are equal and at least one of their mobile,
 * home or business phones matches. Hashing on the name alone keeps such contacts in one bucket.
 */
#region

using System.Collections.Generic;
using DrameNix.Common.Community;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;

#endregion

namespace QuabeVia.Components.Community
{
	public class ContactInfoEqualityComparer : IEqualityComparer<ContactInfo>
	{
		#region IEqualityComparer<ContactInfo> Members

		public bool Equals(ContactInfo x, ContactInfo y)
		{
			// A null Name on either contact hashes to zero in GetHashCode, so nameless contacts
			// share a bucket.
			if (Equals(x.Name, y.Name))
			{
				// Each number goes through DefaultIfNull before IsSameNumber, and the first
				// matching pair ends the check.
				if (x.MobilePhone.DefaultIfNull().IsSameNumber(y.MobilePhone.DefaultIfNull()) ||
				    x.HomePhone.DefaultIfNull().IsSameNumber(y.HomePhone.DefaultIfNull()) ||
				    x.BusinessPhone.DefaultIfNull().IsSameNumber(y.BusinessPhone.DefaultIfNull()))
					return true;
			}

			return false;
		}

		public int GetHashCode(ContactInfo obj)
		{
			return obj.Name == null ? 0 : obj.Name.GetHashCode();
		}

		#endregion
	}
}

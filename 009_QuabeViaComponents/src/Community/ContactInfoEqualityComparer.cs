/*
 * Treats two contacts as equal when their names match and any one of the mobile, home or business
 * number pairs compares as the same number.
 */
using System.Collections.Generic;
using DalbeDex.Common.Models;
using DrameNix.Common.Extensions;
using DrameNix.Common.Models;

namespace QuabeVia.Components.Community
{
    public class ContactInfoEqualityComparer : IEqualityComparer<ContactInfo>
    {
        #region Methods

        public bool Equals(ContactInfo x, ContactInfo y)
        {
            return object.Equals(x.Name, y.Name) && (x.MobilePhone.DefaultIfNull().IsSameNumber(y.MobilePhone.DefaultIfNull()) || x.HomePhone.DefaultIfNull().IsSameNumber(y.HomePhone.DefaultIfNull()) || x.BusinessPhone.DefaultIfNull().IsSameNumber(y.BusinessPhone.DefaultIfNull()));
        }

        public int GetHashCode(ContactInfo obj)
        {
            // Only the name is hashed, which stays consistent with Equals because equal contacts
            // always have equal names.
            return obj.Name.GetHashCode();
        }

        #endregion
    }
}

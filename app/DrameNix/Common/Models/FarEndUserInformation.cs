/*
 * Far-end user details in three forms: named group members, PBX contacts, and a PBX variant with
 * value equality. Json.NET calls ShouldSerializeName before writing Name, so the PBX types leave
 * Name out of their JSON.
 */
using DrameNix.Common.Events;
using Newtonsoft.Json.Linq;

namespace DrameNix.Common.Models
{
    public class FarEndUserBase
    {
        public string Name { get; set; }

        public virtual bool ShouldSerializeName()
        {
            return true;
        }
    }

    public class FarEndUserInformation : FarEndUserBase
    {
        public string FirmName { get; set; }

        public int GroupId { get; set; }

        public string GroupName { get; set; }
    }

    public class PbxFarEndUserInformation : FarEndUserBase
    {
        public string ContactName { get; set; }

        public string ConnectedNumber { get; set; }

        /// <summary>
        /// Returning false makes Json.NET skip Name for this type and for its subclass.
        /// </summary>
        public override bool ShouldSerializeName()
        {
            return false;
        }

        public bool IsValidFarend()
        {
            // A far end counts as valid only when it has a non-empty number that is not exactly
            // "N/A"; the comparison is ordinal, so "n/a" passes.
            return (!string.IsNullOrEmpty(ConnectedNumber) && !string.Equals(ConnectedNumber, ArStringConstants.NotAvailable));
        }
    }

    public class CdtFarEndUserInformation : PbxFarEndUserInformation
    {
        /// <summary>
        /// Matches Equals, which compares both fields ignoring case, so the hash ignores case
        /// too.
        /// </summary>
        public override int GetHashCode()
        {
            // Empty and null fields are hashed alike and left out of the XOR, so a user with only
            // a number hashes as that number alone.
            if (!string.IsNullOrEmpty(ConnectedNumber) && !string.IsNullOrEmpty(ContactName))
            {
                return System.StringComparer.InvariantCultureIgnoreCase.GetHashCode(ConnectedNumber) ^ System.StringComparer.CurrentCultureIgnoreCase.GetHashCode(ContactName);
            }
            else if (!string.IsNullOrEmpty(ConnectedNumber))
            {
                return System.StringComparer.InvariantCultureIgnoreCase.GetHashCode(ConnectedNumber);
            }
            else if (!string.IsNullOrEmpty(ContactName))
            {
                return System.StringComparer.CurrentCultureIgnoreCase.GetHashCode(ContactName);
            }

            return 0;
        }

        /// <summary>
        /// Two objects are equal when the other is this type or a subclass and both fields match
        /// ignoring case, as with number "100" and names "Ann" and "ANN". A null field equals only
        /// another null, not an empty string.
        /// </summary>
        public override bool Equals(object obj)
        {
            var toCompare = obj as CdtFarEndUserInformation;
            return toCompare != null &&
                   (
                    string.Equals(ConnectedNumber, toCompare.ConnectedNumber, System.StringComparison.InvariantCultureIgnoreCase) 
                    && string.Equals(ContactName, toCompare.ContactName, System.StringComparison.CurrentCultureIgnoreCase)
                   );
        }
    }
}

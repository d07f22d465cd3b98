/*
 * Far-end party records: a base holding Name, a variant that adds firm and group details, and a
 * PBX variant that adds a contact name and connected number and keeps Name out of serialization.
 * The CDT subclass gives value equality on those two fields, so instances can be compared or used
 * as set members and dictionary keys.
 */
namespace DrameNix.Common.Models
{ 
    public class FarEndUserBase
    {
        /// <summary>
        /// Name of the far end user
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Follows the ShouldSerializeName convention that serializers such as Json.NET check; the
        /// base always writes Name, and subclasses may override to drop it.
        /// </summary>
        public virtual bool ShouldSerializeName() => true;
    }

    public class FarEndUserInformation: FarEndUserBase
    {
        /// <summary>
        /// The firm name of the user
        /// </summary>
        public string FirmName { get; set; }

        /// <summary>
        /// The group Id
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// The group name
        /// </summary>
        public string GroupName { get; set; }
    }

    /// <summary>
    /// Far end User Information for the pbx
    /// </summary>
    public class PbxFarEndUserInformation: FarEndUserBase
    {
        public string ContactName { get; set; }
        public string ConnectedNumber { get; set; }

        public override bool ShouldSerializeName() => false;

        public bool IsValidFarend()
        {
            // Valid only for a non-empty number other than "N/A": "5551234" passes, while null, ""
            // and "N/A" fail.
            return !string.IsNullOrEmpty(ConnectedNumber) && !string.Equals(ConnectedNumber, ArStringConstants.NotAvailable);
        }
    }

    public class CdtFarEndUserInformation: PbxFarEndUserInformation
    {
        /// <summary>
        /// Hashes only the fields that are set: both set gives the XOR of the two hashes, one set
        /// gives that field's hash, neither gives 0; Name plays no part.
        /// </summary>
        public override int GetHashCode()
        {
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
            else
            {
                return 0;
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as CdtFarEndUserInformation;

            // Compares the number ignoring case under the invariant culture and the name under the
            // current culture, the same comparers the hash uses, so equal objects hash alike;
            // changing either field while an instance is stored in a set or as a key breaks
            // lookups.
            return other != null &&
                   string.Equals(ConnectedNumber, other.ConnectedNumber, System.StringComparison.InvariantCultureIgnoreCase) &&
                   string.Equals(ContactName, other.ContactName, System.StringComparison.CurrentCultureIgnoreCase);
        }
    }
}

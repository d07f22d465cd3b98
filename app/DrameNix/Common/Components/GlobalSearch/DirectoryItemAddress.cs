/*
 * One address in a directory entry's list; Primary defaults to false, and the string parts start
 * null.
 */
#nullable enable
namespace DrameNix.Common.Components.GlobalSearch
{
    public class DirectoryItemAddress
    {
        public string Country { get; set; }
        public bool Primary { get; set; }
        public string Locality { get; set; }
        public string PostalCode { get; set; }
        public string StreetAddress { get; set; }
    }
}

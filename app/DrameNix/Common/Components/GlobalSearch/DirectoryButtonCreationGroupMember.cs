/*
 * Plain settable holder for a first name and a last name, both null until assigned.
 */
using DrameNix.Common.Components.GlobalSearch;

namespace DrameNix.Common.Components.GlobalSearch
{
    public class DirectoryButtonCreationGroupMember
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }
}

/*
 * Plain holder for a group's name, id, address list and people-id list; each property is null
 * until assigned.
 */
#nullable enable
using System.Collections.Generic;

namespace DrameNix.Common.Components.GlobalSearch
{
    public class DirectoryButtonCreationGroup
    {
        public string GroupName { get; set; }
        public string GroupId { get; set; }
        public List<DirectoryItemAddress> Addresses { get; set; }
        public List<string> PeopleIds { get; set; }
    }
}

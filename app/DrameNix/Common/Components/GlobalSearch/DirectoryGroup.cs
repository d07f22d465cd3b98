/*
 * IDirectoryItem for a group: two id strings, a name, addresses, people ids and an organization,
 * each null until assigned.
 */
#nullable enable
using System.Collections.Generic;

namespace DrameNix.Common.Components.GlobalSearch
{
    public class DirectoryGroup : IDirectoryItem
    {
        public string StlxId { get; set; }
        public string C9Id { get; set; }
        public string GroupName { get; set; }
        public List<DirectoryItemAddress> Addresses { get; set; }
        public List<string> PeopleIds { get; set; }
        public DirectoryItemOrg Org { get; set; }
    }
}

/*
 * IDirectoryItem for a person: the same two id strings as DirectoryGroup, names, addresses, group
 * ids and an organization, each null until set.
 */
#nullable enable
using DrameNix.Common.Components;
using System.Collections.Generic;

namespace DrameNix.Common.Components.GlobalSearch
{
    public class DirectoryUser : IDirectoryItem
    {
        public string StlxId { get; set; }
        public string C9Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public List<DirectoryItemAddress> Addresses { get; set; }
        public List<string> GroupIds { get; set; }
        public DirectoryItemOrg Org { get; set; }
    }
}

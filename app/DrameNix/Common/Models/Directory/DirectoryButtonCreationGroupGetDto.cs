/*
 * Holds a directory group read from JSON under slash-separated keys and turns it into a
 * DirectoryButtonCreationGroup. The instance method does the conversion, and the static overload
 * forwards to it with the signature a Select selector takes.
 */
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Components.GlobalSearch;
using Newtonsoft.Json;

namespace DrameNix.Common.Models.Directory
{
    public record DirectoryButtonCreationGroupGetDto
    {
        [JsonProperty("name/default")] public string GroupName { get; set; }
        [JsonProperty("dalmemex/id")] public string GroupId { get; set; }
        [JsonProperty("scim/addresses")] public List<DirectoryItemAddressGetDto> Addresses { get; set; }
        [JsonProperty("people/ids")] public List<string> PeopleIds { get; set; }

        public DirectoryButtonCreationGroup AsCommunityButtonCreationGroup()
        {
            return new DirectoryButtonCreationGroup
            {
                GroupName = this.GroupName,
                GroupId = this.GroupId,
                Addresses = Addresses?
                    .Select(DirectoryItemAddressGetDto.AsDirectoryItemAddress)
                    .ToList(),
                PeopleIds = this.PeopleIds
            };
        }

        public static DirectoryButtonCreationGroup AsCommunityButtonCreationGroup(
            DirectoryButtonCreationGroupGetDto directoryGroupGet)
        {
            // Throws NullReferenceException when the argument is null.
            return directoryGroupGet.AsCommunityButtonCreationGroup();
        }
    }
}

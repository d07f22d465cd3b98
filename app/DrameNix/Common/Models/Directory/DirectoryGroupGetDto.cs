/*
 * Deserializes a group record and copies it into a DirectoryGroup, reading the name from
 * "name/default" and the org from "group/org". Addresses and org are converted through their own
 * DTOs. The static overload lets a list of these records be mapped with Select.
 */
namespace DrameNix.Common.Models.Directory;

using System.Collections.Generic;
using System.Linq;
   using Newtonsoft.Json;
   using Components.GlobalSearch;

   public record DirectoryGroupGetDto
   { 
       [JsonProperty("concept/id")]
       public string StlxId { get; set; }
       [JsonProperty("dalmemex/id")]
       public string C9Id { get; set; }
       [JsonProperty("name/default")]
       public string GroupName { get; set; }
       [JsonProperty("scim/addresses")]
       public List<DirectoryItemAddressGetDto> Addresses { get; set; }
       [JsonProperty("people/ids")]
       public List<string> PeopleIds { get; set; }
       [JsonProperty("group/org")]
       public DirectoryItemOrgGetDto Org { get; set; }
       
       public DirectoryGroup AsDirectoryGroup() =>
           new()
           {
               StlxId = StlxId,
               C9Id = C9Id,
               Addresses = Addresses?.Select(DirectoryItemAddressGetDto.AsDirectoryItemAddress).ToList(),
               GroupName = GroupName,
               PeopleIds = PeopleIds,
               Org = Org?.AsDirectoryItemOrg(),
           };

       public static DirectoryGroup AsDirectoryGroup(DirectoryGroupGetDto directoryGroupGet) =>
           directoryGroupGet.AsDirectoryGroup();
   }

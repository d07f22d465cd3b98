/*
 * Deserializes a mixed directory concept and turns it into either a DirectoryUser or a
 * DirectoryGroup, depending on the text of ConceptType. Person records keep first and last names
 * and group ids. Group records take the default name as GroupName and keep people ids. Addresses
 * and org are converted through their own DTOs. The public static overload exposes the private
 * conversion as a method group for Select.
 */
namespace DrameNix.Common.Models.Directory;

using System;
using System.Collections.Generic;
using System.Linq;
   using Newtonsoft.Json;
   using Components.GlobalSearch;

   public record DirectoryConceptsGetDto
   {
       [JsonProperty("concept/type")]
       public string ConceptType { get; set; }
       [JsonProperty("concept/id")]
       public string StlxId { get; set; }
       [JsonProperty("dalmemex/id")]
       public string C9Id { get; set; }
       [JsonProperty("scim/addresses")]
       public List<DirectoryItemAddressGetDto> Addresses { get; set; }
       [JsonProperty("name/first")]
       public string FirstName { get; set; }
       [JsonProperty("name/last")]
       public string LastName { get; set; }
       [JsonProperty("group/ids")]
       public List<string> GroupIds { get; set; }
       [JsonProperty("org/id")]
       public DirectoryItemOrgGetDto Org { get; set; }
       [JsonProperty("name/default")]
       public string DefaultName { get; set; }
       [JsonProperty("people/ids")]
       public List<string> PeopleIds { get; set; }

       private IDirectoryItem AsDirectoryItem()
       {
           // Lowercasing makes the match case-insensitive and writes the result back into this
           // record. A null type becomes "null", which matches neither branch and so reaches the
           // throw below.
           ConceptType = ConceptType?.ToLowerInvariant() ?? "null";

           // This is a substring match checked before "group", so a type such as "group-person"
           // yields a DirectoryUser.
           if (ConceptType.Contains("person"))
           {
               return new DirectoryUser
               {
                   StlxId = StlxId,
                   C9Id = C9Id,
                   Addresses = Addresses?.Select(DirectoryItemAddressGetDto.AsDirectoryItemAddress).ToList(),
                   FirstName = FirstName,
                   LastName = LastName,
                   GroupIds = GroupIds,
                   Org = Org?.AsDirectoryItemOrg(),
               };
           }

           if (ConceptType.Contains("group"))
           {
               return new DirectoryGroup
               {
                   StlxId = StlxId,
                   C9Id = C9Id,
                   Addresses = Addresses?.Select(DirectoryItemAddressGetDto.AsDirectoryItemAddress).ToList(),
                   GroupName = DefaultName,
                   PeopleIds = PeopleIds,
                   Org = Org?.AsDirectoryItemOrg(),
               };
           }

           // Any type containing neither word, such as "org", throws here instead of returning
           // null.
           throw new ArgumentOutOfRangeException(nameof(ConceptType), ConceptType, null);
       }

       public static IDirectoryItem AsDirectoryItem(DirectoryConceptsGetDto contactGet) =>
           contactGet.AsDirectoryItem();
   }

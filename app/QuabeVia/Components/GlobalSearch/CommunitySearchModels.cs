/*
 * JSON transfer objects for community search results, read with Newtonsoft.Json: users, groups,
 * two reduced group and member shapes, and the postal addresses that users and groups carry. Every
 * property is tied by JsonProperty to a namespaced key such as name/first or dalmemex/id, so the
 * C# names need not match the payload; a key missing from the JSON leaves its property null, or
 * false for Primary.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using DrameNix.Common;
using DrameNix.Common.Concurrency;
using Newtonsoft.Json;

namespace QuabeVia.Components.GlobalSearch
{
   /// <summary>
   /// Serves only as a container, so the models are referred to as CommunitySearchModels.Address
   /// and so on.
   /// </summary>
   public class CommunitySearchModels
   {
      public class Address
      {
         [JsonProperty("country")]
         public string Country
         {
            get; set;
         }

         /// <summary>
         /// A missing key and an explicit false both end up as false.
         /// </summary>
         [JsonProperty("primary")]
         public bool Primary
         {
            get; set;
         }

         [JsonProperty("locality")]
         public string Locality
         {
            get; set;
         }

         [JsonProperty("postalCode")]
         public string PostalCode
         {
            get; set;
         }

         [JsonProperty("streetAddress")]
         public string StreetAddress
         {
            get; set;
         }
      }

      public class CommunityUserDto
      {
         [JsonProperty("name/first")]
         public string FirstName
         {
            get; set;
         }

         [JsonProperty("name/last")]
         public string LastName
         {
            get; set;
         }

         [JsonProperty("dalmemex/org-name")]
         public string FirmName
         {
            get; set;
         }

         /// <summary>
         /// Users carry two id pairs side by side, concept/id with org/id and dalmemex/id with
         /// dalmemex/org-id, and each id is mapped to its own property.
         /// </summary>
         [JsonProperty("concept/id")]
         public string StlxId
         {
            get; set;
         }

         [JsonProperty("dalmemex/id")]
         public string UserId
         {
            get; set;
         }

         [JsonProperty("dalmemex/org-id")]
         public string FirmId
         {
            get; set;
         }

         [JsonProperty("org/id")]
         public string StlxOrgId
         {
            get; set;
         }

         /// <summary>
         /// Null when the key is absent and empty when the payload sends an empty array, so callers
         /// have to test for both.
         /// </summary>
         [JsonProperty("scim/addresses")]
         public List<Address> Addresses
         {
            get; set;
         }

         [JsonProperty("group/ids")]
         public List<string> GroupIds
         {
            get; set;
         }
      }

      public class CommunityGroupDto
      {
         [JsonProperty("concept/id")]
         public string StlxId
         {
            get; set;
         }

         [JsonProperty("name/default")]
         public string GroupName
         {
            get; set;
         }

         [JsonProperty("org/id")]
         public string StlxOrgId
         {
            get; set;
         }

         [JsonProperty("dalmemex/id")]
         public string GroupId
         {
            get; set;
         }

         [JsonProperty("dalmemex/org-id")]
         public string FirmId
         {
            get; set;
         }


         /// <summary>
         /// Reads the same key as CommunityUserDto.FirmName but is spelled Firmname, so code that
         /// handles both types uses two names.
         /// </summary>
         [JsonProperty("dalmemex/org-name")]
         public string Firmname
         {
            get; set;
         }

         [JsonProperty("scim/addresses")]
         public List<Address> Addresses
         {
            get; set;
         }

         [JsonProperty("people/ids")]
         public List<string> PeopleIds
         {
            get; set;
         }
      }

      /// <summary>
      /// Its keys are a subset of CommunityGroupDto's, so one group payload can be read into either
      /// type; Newtonsoft.Json's default settings ignore the keys that have no match.
      /// </summary>
      public class CommunityButtonCreationGroupDto
      {
         [JsonProperty("name/default")]
         public string GroupName
         {
            get; set;
         }

         [JsonProperty("dalmemex/id")]
         public string GroupId
         {
            get; set;
         }

         [JsonProperty("scim/addresses")]
         public List<Address> Addresses
         {
            get; set;
         }

         [JsonProperty("people/ids")]
         public List<string> PeopleIds
         {
            get; set;
         }
      }

      /// <summary>
      /// Keeps only the first and last name of a member.
      /// </summary>
      public class CommunityButtonCreationGroupMemberDto
      {
         [JsonProperty("name/first")]
         public string FirstName
         {
            get; set;
         }

         [JsonProperty("name/last")]
         public string LastName
         {
            get; set;
         }
      }
   }
}

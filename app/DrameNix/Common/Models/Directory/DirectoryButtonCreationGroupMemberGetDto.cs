/*
 * Maps a group member's JSON, with names under the literal keys "name/first" and "name/last", into
 * a DirectoryButtonCreationGroupMember. The static overload wraps the instance method so it can be
 * passed as a method group, for example to Select.
 */
namespace DrameNix.Common.Models.Directory;

using Newtonsoft.Json;
using DrameNix.Common.Components.GlobalSearch;

   public record DirectoryButtonCreationGroupMemberGetDto
   {
       [JsonProperty("name/first")]
       public string FirstName { get; set; }
       
       [JsonProperty("name/last")]
       public string LastName { get; set; }


       public DirectoryButtonCreationGroupMember AsDirectoryButtonCreationGroupMember() =>
           new()
           {
               FirstName = FirstName,
               LastName = LastName,
           };

       public static DirectoryButtonCreationGroupMember AsDirectoryButtonCreationGroupMember(
           DirectoryButtonCreationGroupMemberGetDto groupMemberGet) =>
           groupMemberGet.AsDirectoryButtonCreationGroupMember();
   }

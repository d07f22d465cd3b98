/*
 * Holds one deserialized address and copies its five fields unchanged into a DirectoryItemAddress.
 * The static overload is the method group that the concept and group DTOs pass to Select when
 * converting their address lists.
 */
namespace DrameNix.Common.Models.Directory;

using Newtonsoft.Json;
using Components.GlobalSearch;

   public record DirectoryItemAddressGetDto
   {
       [JsonProperty("country")]
       public string Country { get; set; }
       /// <summary>
       /// A missing "primary" key leaves this false, the default value for bool.
       /// </summary>
       [JsonProperty("primary")]
       public bool Primary { get; set; }
       [JsonProperty("locality")]
       public string Locality { get; set; }
       [JsonProperty("postalCode")]
       public string PostalCode { get; set; }
       [JsonProperty("streetAddress")]
       public string StreetAddress { get; set; }
       
       public DirectoryItemAddress AsDirectoryItemAddress() =>
           new()
           {
               Country = Country,
               Primary = Primary,
               Locality = Locality,
               PostalCode = PostalCode,
               StreetAddress = StreetAddress,
           };

       public static DirectoryItemAddress AsDirectoryItemAddress(DirectoryItemAddressGetDto directoryDirectoryItemAddress) =>
           directoryDirectoryItemAddress.AsDirectoryItemAddress();
   }

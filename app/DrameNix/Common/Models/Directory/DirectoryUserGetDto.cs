/*
 * A Newtonsoft.Json record for a directory user, whose slash-separated keys are bound by
 * JsonProperty. AsDirectoryUser builds the GlobalSearch DirectoryUser, converting the nested
 * addresses and org through their own DTO mappers.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace DrameNix.Common.Models.Directory;

/// <summary>
///     Represents a user in a gateway directory response.
/// </summary>
public record DirectoryUserGetDto
{
    [JsonProperty("concept/id")]
    public string? StlxId { get; set; }

    [JsonProperty("dalmemex/id")]
    public string? C9Id { get; set; }

    [JsonProperty("name/first")]
    public string? FirstName { get; set; }

    [JsonProperty("name/last")]
    public string? LastName { get; set; }

    [JsonProperty("scim/addresses")]
    public List<DirectoryItemAddressGetDto>? Addresses { get; set; }

    [JsonProperty("group/ids")]
    public List<string>? GroupIds { get; set; }

    [JsonProperty("person/org")]
    public DirectoryItemOrgGetDto? Org { get; set; }

    /// <summary>
    /// A missing Addresses or Org stays null. GroupIds is assigned by reference, so both objects
    /// share one list. The ! operators leave null names as null at runtime.
    /// </summary>
    public Components.GlobalSearch.DirectoryUser AsDirectoryUser()
    {
        return new Components.GlobalSearch.DirectoryUser
        {
            StlxId = StlxId!,
            C9Id = C9Id!,
            FirstName = FirstName!,
            LastName = LastName!,
            Addresses = Addresses?.Select(DirectoryItemAddressGetDto.AsDirectoryItemAddress).ToList(),
            GroupIds = GroupIds,
            Org = Org?.AsDirectoryItemOrg(),
        };
    }

    /// <summary>
    /// This wrapper lets the mapping be used as a method group in LINQ projections.
    /// </summary>
    public static Components.GlobalSearch.DirectoryUser AsDirectoryUser(DirectoryUserGetDto directoryUseGet)
    {
        return directoryUseGet.AsDirectoryUser();
    }
}

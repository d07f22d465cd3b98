/*
 * A Newtonsoft.Json record for an organization entry, mapped to the GlobalSearch DirectoryItemOrg
 * model.
 */
using Newtonsoft.Json;

namespace DrameNix.Common.Models.Directory;

/// <summary>
///     Represents an organization (firm) in a gateway directory response.
/// </summary>
public record DirectoryItemOrgGetDto
{
    /// <summary>
    /// JsonProperty binds the slash-separated JSON keys, which can't be C# names, to these
    /// properties.
    /// </summary>
    [JsonProperty("concept/id")]
    public string? StlxFirmId { get; set; }

    [JsonProperty("dalmemex/id")]
    public string? C9FirmId { get; set; }

    [JsonProperty("dalmemex/name")]
    public string? C9FirmName { get; set; }

    [JsonProperty("name/default")]
    public string? DefaultName { get; set; }

    /// <summary>
    /// The null-forgiving operators only silence warnings, so null JSON fields still arrive as
    /// null.
    /// </summary>
    public Components.GlobalSearch.DirectoryItemOrg AsDirectoryItemOrg()
    {
        return new Components.GlobalSearch.DirectoryItemOrg
        {
            TellerexFirmId = StlxFirmId!,
            C9FirmId = C9FirmId!,
            DefaultName = DefaultName!,
            C9FirmName = C9FirmName,
        };
    }

    /// <summary>
    /// The static form can be passed as a method group, for example to Select.
    /// </summary>
    public static Components.GlobalSearch.DirectoryItemOrg AsDirectoryItemOrg(DirectoryItemOrgGetDto directoryItemOrgGet)
    {
        return directoryItemOrgGet.AsDirectoryItemOrg();
    }
}

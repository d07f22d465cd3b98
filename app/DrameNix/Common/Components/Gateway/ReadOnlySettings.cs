/*
 * Holds boolean and string settings that Newtonsoft.Json deserialization fills in; four of the
 * flags have explicit camelCase JSON names and start as false.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json;

namespace DrameNix.Common.Components.Gateway
{
  public class ReadOnlySettings
  {   
    public bool DynamicIntercomEnabled { get; set; }
    /// <summary>
    /// Properties without a JsonProperty attribute are matched by their C# name under the
    /// serializer's own naming rules, so renaming one changes which JSON field it binds to.
    /// </summary>
    [JsonProperty(PropertyName = "enableConnectionApproval")]
    public bool EnableConnectionApproval { get; set; } = false;
    public string CdtConferenceType { get; set; }
    [JsonProperty(PropertyName = "disableNeighborsForHandsets")]
    public bool DisableNeighborsForHandsets { get; set; } = false;
    public bool IsDirectoryEnabled { get; set; } = false;
    [JsonProperty(PropertyName = "disconnectOnComplianceLoss")]
    public bool DisconnectOnComplianceLoss { get; set; } = false;
    public bool AllowUserEmailsToHelpDesk { get; set; }
    [JsonProperty(PropertyName = "enableNeighborRec")]
    public bool EnableNeighborRec { get; set; } = false;
  }
}

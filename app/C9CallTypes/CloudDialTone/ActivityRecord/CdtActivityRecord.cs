/*
 * Adds cloud dial tone call details to the shared activity record and changes the JSON id it is
 * written with.
 */
using C9CallTypes.CloudDialTone.Contracts;
using DrameNix.Common.Models;
using Newtonsoft.Json;

namespace C9CallTypes.CloudDialTone.ActivityRecord
{
  public class CdtActivityRecord : ActivityRecordBase
  {
    /// <summary>
    /// Serialized under the name UcId, this joins the inherited UcId and Ts values with no
    /// separator between them.
    /// </summary>
    [JsonProperty("UcId")] public string UcIdTs => UcId + Ts;
    public string StartAction { get; set; }
    public string StopAction { get; set; }
    public string UserNumber { get; set; }
    public string ButtonName { get; set; }
    public string ConnectionId { get; set; }
  }
}

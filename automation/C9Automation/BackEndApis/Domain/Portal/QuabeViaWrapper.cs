/*
 * Holds a JSON envelope with a status code, a status message and a flat list of T items under the
 * data key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace C9Automation.BackEndApis.Domain.Portal
{
  public class QuabeViaWrapper<T>
  {
    [JsonProperty("status")]
    public int Status { get; set; }

    [JsonProperty("statusMsg")]
    public string StatusMsg { get; set; }

    [JsonProperty("data")]
    public List<T> Data { get; set; }
  }
}

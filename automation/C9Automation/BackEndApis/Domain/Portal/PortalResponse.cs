using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace C9Automation.BackEndApis.Domain.Portal
{
  /// <summary>
  /// Represents a top-level response from the portal API.
  /// Regardless of whether the endpoint has a list response, or a single object
  /// response, the data is always wrapped in a list.
  /// </summary>
  public class PortalResponse<T>
  {
    /// <summary>
    /// Status is a plain int, so a missing key reads as 0 rather than null.
    /// </summary>
    [JsonProperty("status")]
    public int Status { get; set; }

    [JsonProperty("statusMsg")]
    public string StatusMsg { get; set; }

    /// <summary>
    /// Even a single-object endpoint returns a list here, so read its object as Data[0].Data.
    /// </summary>
    [JsonProperty("data")]
    public List<PortalResponseInternal<T>> Data { get; set; }
  }

  /// <summary>
  /// This class represents an object returned from the "data" member of a 
  /// PortalResponse object
  /// </summary>
  public class PortalResponseInternal<T>
  {
    /// <summary>
    /// The error associated with this object.  
    /// NULL equals no error.
    /// </summary>
    [JsonProperty("error")]
    public string Error { get; set; }

    /// <summary>
    /// The high level type returned from the server
    /// </summary>
    [JsonProperty("data")]
    public T Data { get; set; }

    /// <summary>
    /// The total rows indicated from the response
    /// </summary>
    [JsonProperty("totalRows")]
    public int TotalRows { get; set; }

    /// <summary>
    /// Each inner item has its own status and message besides the top-level ones. Check Error on
    /// each item, not only the outer status.
    /// </summary>
    [JsonProperty("status")]
    public int Status { get; set; }

    [JsonProperty("statusMsg")]
    public string StatusMsg { get; set; }
  }
}

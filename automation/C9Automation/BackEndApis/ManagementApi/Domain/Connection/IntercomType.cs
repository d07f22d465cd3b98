/*
 * Intercom kinds whose JSON strings contain spaces, "Peer To Peer" and "Peer To Group", and that
 * spaced text is what gets written.
 */
namespace C9Automation.BackEndApis.ManagementApi.Domain.Connection
{
  using System.Runtime.Serialization;

  using Newtonsoft.Json;
  using Newtonsoft.Json.Converters;

  [JsonConverter(typeof(StringEnumConverter))]
  public enum IntercomType
  {
    [EnumMember(Value = @"Peer To Peer")]
    PeerToPeer,

    [EnumMember(Value = @"Peer To Group")]
    PeerToGroup
  }
}

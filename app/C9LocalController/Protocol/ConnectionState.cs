/*
 * Names the states a connection can report, each pinned to the integer sent on the wire. Changing
 * a member's number changes how peers that use the old numbers decode it.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  /// <summary>Holder for enum: ConnectionState</summary>
  public enum ConnectionState {
    /// <summary>
    /// Default value. Do not use this value.
    /// </summary>
    [pbr::OriginalName("CONNECTION_STATE_UNSPECIFIED")] Unspecified = 0,
    /// <summary>
    /// Real states start at 1 because zero stays with Unspecified, the value an absent field
    /// decodes to, so a reported Offline is never confused with no state at all.
    /// </summary>
    [pbr::OriginalName("CONNECTION_STATE_OFFLINE")] Offline = 1,
    [pbr::OriginalName("CONNECTION_STATE_IDLE")] Idle = 2,
    [pbr::OriginalName("CONNECTION_STATE_U_RING")] URing = 3,
    [pbr::OriginalName("CONNECTION_STATE_I_RING")] IRing = 4,
    [pbr::OriginalName("CONNECTION_STATE_U_BUSY")] UBusy = 5,
    [pbr::OriginalName("CONNECTION_STATE_I_BUSY")] IBusy = 6,
    [pbr::OriginalName("CONNECTION_STATE_ALL_BUSY")] AllBusy = 7,
    [pbr::OriginalName("CONNECTION_STATE_ACTIVE")] Active = 8,
    [pbr::OriginalName("CONNECTION_STATE_REQUESTING")] Requesting = 9,
  }

}

#endregion Designer generated code

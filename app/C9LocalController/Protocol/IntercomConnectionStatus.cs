#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  /// <summary>Holder for enum: IntercomConnectionStatus</summary>
  public enum IntercomConnectionStatus {
    /// <summary>
    /// Default value. Do not use this value.
    /// </summary>
    [pbr::OriginalName("INTERCOM_CONNECTION_STATUS_UNSPECIFIED")] Unspecified = 0,
    /// <summary>
    /// Connecting, Ringing and Connected are numbered one to three; an absent field decodes as
    /// Unspecified, not Connecting.
    /// </summary>
    [pbr::OriginalName("INTERCOM_CONNECTION_STATUS_CONNECTING")] Connecting = 1,
    [pbr::OriginalName("INTERCOM_CONNECTION_STATUS_RINGING")] Ringing = 2,
    [pbr::OriginalName("INTERCOM_CONNECTION_STATUS_CONNECTED")] Connected = 3,
    // Added from the callers: no part holds these values; their numbers are this build's own.
    // The intercom button reports a participant who left and one still pending.
    Disconnected = 4,
    Pending = 5,
  }

}

#endregion Designer generated code

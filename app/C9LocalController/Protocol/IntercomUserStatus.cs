#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  /// <summary>Holder for enum: IntercomUserStatus</summary>
  public enum IntercomUserStatus {
    /// <summary>
    /// Default value. Do not use this value.
    /// </summary>
    [pbr::OriginalName("INTERCOM_USER_STATUS_UNSPECIFIED")] Unspecified = 0,
    /// <summary>
    /// None is one and distinct from Unspecified at zero, so a sender must write None explicitly
    /// for it to reach the reader.
    /// </summary>
    [pbr::OriginalName("INTERCOM_USER_STATUS_NONE")] None = 1,
    [pbr::OriginalName("INTERCOM_USER_STATUS_OFFLINE")] Offline = 2,
    [pbr::OriginalName("INTERCOM_USER_STATUS_AVAILABLE")] Available = 3,
    [pbr::OriginalName("INTERCOM_USER_STATUS_DND")] Dnd = 4,
    [pbr::OriginalName("INTERCOM_USER_STATUS_REQUESTING")] Requesting = 5,
    [pbr::OriginalName("INTERCOM_USER_STATUS_ERROR")] Error = 6,
    // Added from the callers: no part holds these values; their numbers are this build's own.
    Busy = 7,
    OnCall = 8,
    Paging = 9,
    VoiceMail = 10,
  }

}

#endregion Designer generated code

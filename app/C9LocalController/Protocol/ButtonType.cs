#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  /// <summary>Holder for enum: ButtonType</summary>
  public enum ButtonType {
    /// <summary>
    /// Default value. Do not use this value.
    /// </summary>
    [pbr::OriginalName("BUTTON_TYPE_UNSPECIFIED")] Unspecified = 0,
    /// <summary>
    /// Zero is Unspecified, so a field that was never set reads as no button kind rather than
    /// ShoutDown.
    /// </summary>
    [pbr::OriginalName("BUTTON_TYPE_SHOUT_DOWN")] ShoutDown = 1,
    [pbr::OriginalName("BUTTON_TYPE_INTERCOM")] Intercom = 2,
    [pbr::OriginalName("BUTTON_TYPE_HOOT")] Hoot = 3,
    // Added from the callers: no part holds these values; their numbers are this build's own.
    // The pending request button reports push-to-talk and line requests.
    Ptt = 4,
    Line = 5,
  }

}

#endregion Designer generated code

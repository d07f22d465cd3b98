#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  /// <summary>Holder for enum: InvokeMode</summary>
  public enum InvokeMode {
    /// <summary>
    /// Zero is omitted on the wire, so a message carrying Unspecified looks the same as one that
    /// never set the mode.
    /// </summary>
    [pbr::OriginalName("INVOKE_MODE_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("INVOKE_MODE_CONNECT")] Connect = 1,
    [pbr::OriginalName("INVOKE_MODE_RELEASE")] Release = 2,
    // Added from the callers: no part holds these values; their numbers are this build's own.
    Shei = 3,
    Shan = 4,
  }

}

#endregion Designer generated code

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
  }

}

#endregion Designer generated code

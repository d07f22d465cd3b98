/*
 * Names the audio endpoints a message can target, each fixed to the number it carries on the wire.
 * DeviceCount takes 4, the value right after RightHandset.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  /// <summary>Holder for enum: AudioDeviceTarget</summary>
  public enum AudioDeviceTarget {
    /// <summary>
    /// Zero is what an absent enum field decodes to, so a message that never set a target reads as
    /// Unspecified.
    /// </summary>
    [pbr::OriginalName("AUDIO_DEVICE_TARGET_UNSPECIFIED")] Unspecified = 0,
    [pbr::OriginalName("AUDIO_DEVICE_TARGET_MIC")] Mic = 1,
    [pbr::OriginalName("AUDIO_DEVICE_TARGET_LEFT_HANDSET")] LeftHandset = 2,
    [pbr::OriginalName("AUDIO_DEVICE_TARGET_RIGHT_HANDSET")] RightHandset = 3,
    [pbr::OriginalName("AUDIO_DEVICE_TARGET_DEVICE_COUNT")] DeviceCount = 4,
  }

}

#endregion Designer generated code

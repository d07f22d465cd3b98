/*
 * Builds the protobuf file descriptor for two message types once, on first use of the class, and
 * exposes it through Descriptor. The descriptor bytes are embedded as base64 and parsed together
 * with type information that ties each message to its class, parser and property names.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  /// <summary>Holder for reflection information generated from cisco_line_view.proto</summary>
  public static class CiscoLineViewReflection {

    #region Descriptor
    /// <summary>File descriptor for cisco_line_view.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only by the static constructor, which the runtime runs before Descriptor is first
    /// read.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static CiscoLineViewReflection() {
      // Holds the serialized file descriptor that FromGeneratedCode parses; it has to describe the
      // same messages and fields as the type information registered below.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChVjaXNjb19saW5lX3ZpZXcucHJvdG8SGmNvbS5jOXRlYy5wcm90b3NjaGVt",
            "YS5saW5lGhdvcHRpb25zL21ldGFfZGF0YS5wcm90byKmBQoNQ2lzY29MaW5l",
            "VmlldxIKCgJpZBgBIAEoBBIOCgZmaXJtSWQYAiABKAQSEQoJZXh0ZW5zaW9u",
            "GAMgASgJEhMKC3BpbG90TnVtYmVyGAQgASgJEhQKDGRpdmVydFRhcmdldBgF",
            "IAEoCRIOCgZ1c2VySWQYBiABKA0SEwoLZGlzcGxheU5hbWUYByABKAkSGQoR",
            "aXNPdXRib3VuZENoYW5uZWwYCCABKA0SEQoJaXNQcmltYXJ5GAkgASgNEhoK",
            "EmlzVm9pY2VtYWlsRW5hYmxlZBgKIAEoDRIOCgZkaXZlcnQYCyABKAgSIAoY",
            "ZmlybUNpc2NvTGluZURpc3BsYXlOYW1lGAwgASgJEhAKCGxpbmVUeXBlGA0g",
            "ASgJEhoKEmlIb2xkUmVjYWxsRW5hYmxlZBgOIAEoCBIaChJ1SG9sZFJlY2Fs",
            "bEVuYWJsZWQYDyABKAgSGAoQYnV0dG9uQm9hcmRGbG9hdBgQIAEoCBIUCgx0",
            "b2FzdE1lc3NhZ2UYESABKAgSEAoIcmluZ3RvbmUYEiABKAkSEwoLcmluZ0Nh",
            "ZGVuY2UYEyABKAkSEgoKcmluZ1ZvbHVtZRgUIAEoDRIaChJwYnhVc2VyQ2lz",
            "Y29MaW5lSWQYFSABKAQSJQodcGJ4VXNlckNpc2NvTGluZURpc3BsYXlOYW1l",
            "SWQYFiABKAQSGgoScGJ4VXNlckV4dGVuc2lvbklkGBcgASgEEhcKD2Zpcm1D",
            "aXNjb0xpbmVJZBgYIAEoBBIQCghwcmlvcml0eRgZIAEoCBIbChNudW1iZXJP",
            "ZkFwcGVhcmFuY2VzGBogASgFEhMKC2J1dHRvbkxhYmVsGBsgASgJEg4KBnZv",
            "bHVtZRgcIAEoBRIZChFyZW1vdGVBY3RpdmVGbG9hdBgdIAEoCCJwCg5DaXNj",
            "b0xpbmVWaWV3cxJBCg5jaXNjb0xpbmVWaWV3cxgBIAMoCzIpLmNvbS5jOXRl",
            "Yy5wcm90b3NjaGVtYS5saW5lLkNpc2NvTGluZVZpZXcSFgoObWVzc2FnZVZl",
            "cnNpb24YAiABKAU6A8g+AUIRqgIOQzlQcm90b2J1Zi5EdG9iBnByb3RvMw=="));
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::DrariRia.Dto.MetaDataReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CiscoLineView), global::DrariRia.Dto.CiscoLineView.Parser, new[]{ "Id", "FirmId", "Extension", "PilotNumber", "DivertTarget", "UserId", "DisplayName", "IsOutboundChannel", "IsPrimary", "IsVoicemailEnabled", "Divert", "FirmCiscoLineDisplayName", "LineType", "IHoldRecallEnabled", "UHoldRecallEnabled", "ButtonBoardFloat", "ToastMessage", "Ringtone", "RingCadence", "RingVolume", "PbxUserCiscoLineId", "PbxUserCiscoLineDisplayNameId", "PbxUserExtensionId", "FirmCiscoLineId", "Priority", "NumberOfAppearances", "ButtonLabel", "Volume", "RemoteActiveFloat" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CiscoLineViews), global::DrariRia.Dto.CiscoLineViews.Parser, new[]{ "CiscoLineViews_", "MessageVersion" }, null, null, null, null)
          }));
    }
    #endregion

  }

}

#endregion Designer generated code

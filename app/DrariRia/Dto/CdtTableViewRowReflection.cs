/*
 * Builds the protobuf file descriptor for the CdtTableViewRow and CdtTableViewRows messages so
 * that Google.Protobuf can reflect over them. The static constructor decodes an embedded base64
 * blob and links it with the descriptors of the files it imports. It then registers the matching
 * CLR classes, their parsers and their property names. The Descriptor property exposes the result,
 * and the CLR runs the static constructor before first use, so callers need no setup call.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
using gpt = global::Google.Protobuf.WellKnownTypes;
namespace DrariRia.Dto {

  /// <summary>Holder for reflection information generated from cdt/cdt_table_view_row.proto</summary>
  public static class CdtTableViewRowReflection {

    #region Descriptor
    /// <summary>
    /// Assigned once, only in the static constructor, and read through Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    /// <summary>
    /// Reading this property runs type initialization first, so callers see a fully built
    /// descriptor.
    /// </summary>
    public static pbr::FileDescriptor Descriptor => descriptor;

    /// <summary>
    /// The dependency descriptors are read before this descriptor is built, which initializes those
    /// reflection classes first.
    /// </summary>
    static CdtTableViewRowReflection() {
      // The string pieces form valid base64 only when joined, so they are concatenated before
      // decoding. The decoded bytes are a serialized FileDescriptorProto.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChxjZHQvY2R0X3RhYmxlX3ZpZXdfcm93LnByb3RvEhljb20uYzl0ZWMucHJv",
            "dG9zY2hlbWEuY2R0GhdvcHRpb25zL21ldGFfZGF0YS5wcm90bxoeZ29vZ2xl",
            "L3Byb3RvYnVmL3dyYXBwZXJzLnByb3RvGh9nb29nbGUvcHJvdG9idWYvdGlt",
            "ZXN0YW1wLnByb3RvIsUGCg9DZHRUYWJsZVZpZXdSb3cSEwoLdm9pY2VTdGF0",
            "dXMYASABKAUSGwoTc2lwQ29uZlNlcnZlclN0YXR1cxgCIAEoBRIXCg9wYnhT",
            "ZXJ2ZXJTdGF0dXMYAyABKAUSEwoLZXh0ZW5zaW9uSWQYBCABKAMSGQoRc2lw",
            "Q29uZlNlcnZlck5hbWUYBSABKAkSFQoNcGJ4U2VydmVyTmFtZRgGIAEoCRIO",
            "CgZyZWdpb24YByABKAkSDwoHZW5hYmxlZBgIIAEoCBIRCgltb25pdG9yZWQY",
            "CSABKAgSFAoMbm9EaXNjb25uZWN0GAogASgIEhEKCXRydW5rTmFtZRgLIAEo",
            "CRIUCgxsb2NhbFVyaVVzZXIYDCABKAkSDgoGZG9tYWluGA0gASgJEhUKDXJl",
            "bW90ZVVyaVVzZXIYDiABKAkSGgoScmVtb3RlVXJpUHJveHlIb3N0GA8gASgJ",
            "EhoKEnJlbW90ZVVyaVByb3h5UG9ydBgQIAEoBRINCgVub3RlcxgRIAEoCRIO",
            "CgZmaXJtSWQYEiABKAUSGAoQZGlyZWN0SW53YXJkRGlhbBgTIAEoCRI8Chhz",
            "aXBDb25mU2VydmVyTGFzdFVwZGF0ZWQYFCABKAsyGi5nb29nbGUucHJvdG9i",
            "dWYuVGltZXN0YW1wEjgKFHBieFNlcnZlckxhc3RVcGRhdGVkGBUgASgLMhou",
            "Z29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIzCg9kYXRhTGFzdFVwZGF0ZWQY",
            "FiABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEi8KC2RhdGFDcmVh",
            "dGVkGBcgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIeChZhcHBl",
            "YXJhbmNlQ29ubmVjdGlvbklkGBggASgJEhUKDXNiY1NlcnZlck5hbWUYGSAB",
            "KAkSFwoPc2JjU2VydmVyU3RhdHVzGBogASgFEh0KFXNwZWVkZGlhbFRhcmdl",
            "dE51bWJlchgbIAEoCRILCgN2aXAYHCABKAkSNgoRcmVjb3JkaW5nT3B0aW9u",
            "SWQYHSABKAsyGy5nb29nbGUucHJvdG9idWYuSW50MzJWYWx1ZToDyD4BInEK",
            "EENkdFRhYmxlVmlld1Jvd3MSFgoObWVzc2FnZVZlcnNpb24YASABKAUSQAoM",
            "dGFibGVWaWV3Um93GAIgAygLMiouY29tLmM5dGVjLnByb3Rvc2NoZW1hLmNk",
            "dC5DZHRUYWJsZVZpZXdSb3c6A8g+AUIRqgIOQzlQcm90b2J1Zi5EdG9iBnBy",
            "b3RvMw=="));
      // FromGeneratedCode resolves imported message types against the dependency array, so that
      // array must cover every file the blob imports. Each property-name array must follow the
      // field order, so index 0, VoiceStatus, pairs with the first field. The two nulls register
      // no top-level enums or extensions.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::DrariRia.Dto.MetaDataReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtTableViewRow), global::DrariRia.Dto.CdtTableViewRow.Parser, new[]{ "VoiceStatus", "SipConfServerStatus", "PbxServerStatus", "ExtensionId", "SipConfServerName", "PbxServerName", "Region", "Enabled", "Monitored", "NoDisconnect", "TrunkName", "LocalUriUser", "Domain", "RemoteUriUser", "RemoteUriProxyHost", "RemoteUriProxyPort", "Notes", "FirmId", "DirectInwardDial", "SipConfServerLastUpdated", "PbxServerLastUpdated", "DataLastUpdated", "DataCreated", "AppearanceConnectionId", "SbcServerName", "SbcServerStatus", "SpeeddialTargetNumber", "Vip", "RecordingOptionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtTableViewRows), global::DrariRia.Dto.CdtTableViewRows.Parser, new[]{ "MessageVersion", "TableViewRow" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code

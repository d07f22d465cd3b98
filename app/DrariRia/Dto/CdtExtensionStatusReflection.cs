/*
 * Builds, once per process, the protobuf file descriptor for the CdtExtensionStatus,
 * CdtExtensionStatusList and CdtAppearanceConnectionId messages, and exposes it through
 * Descriptor. The static constructor decodes an embedded serialized descriptor and links it to two
 * dependency descriptors. It then binds each described message to its C# type, parser and property
 * names, so that reflection-based tools such as JSON formatting can find them.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  /// <summary>Holder for reflection information generated from cdt/cdt_extension_status.proto</summary>
  public static class CdtExtensionStatusReflection {

    #region Descriptor
    /// <summary>File descriptor for cdt/cdt_extension_status.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Set only by the static constructor, so it is already assigned whenever Descriptor is read
    /// from outside this class.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs before the first use of any static member; if it throws, the type stays unusable for
    /// the rest of the process.
    /// </summary>
    static CdtExtensionStatusReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
              "Ch5jZHQvY2R0X2V4dGVuc2lvbl9zdGF0dXMucHJvdG8SGWNvbS5jOXRlYy5w",
              "cm90b3NjaGVtYS5jZHQaF29wdGlvbnMvbWV0YV9kYXRhLnByb3RvGh5nb29n",
              "bGUvcHJvdG9idWYvd3JhcHBlcnMucHJvdG8ikgMKEkNkdEV4dGVuc2lvblN0",
              "YXR1cxITCgtleHRlbnNpb25JZBgBIAEoAxIOCgZTdGF0dXMYAiABKAUSFQoN",
              "U3RhdHVzTWVzc2FnZRgDIAEoCRIQCghhcHBTdGF0ZRgEIAEoBRIaChJ1c2Vy",
              "SWNlVm9pY2VTdGF0dXMYBSABKAUSFgoOc0lQTWVkaWFTZXJ2ZXIYBiABKAUS",
              "EQoJcGJ4U2VydmVyGAcgASgFEhcKD3ZvaWNlQ29ubmVjdGlvbhgIIAEoBRIQ",
              "CghzZXJ2ZXJJZBgJIAEoAxISCgpzZXJ2ZXJOYW1lGAogASgJEhQKDHNlcnZl",
              "clJlZ2lvbhgLIAEoCRISCgpsYXN0VGVzdGVkGAwgASgJEhQKDGxhc3RNb2Rp",
              "ZmllZBgNIAEoCRJKCgxjb25uZWN0aW9uSWQYDiADKAsyNC5jb20uYzl0ZWMu",
              "cHJvdG9zY2hlbWEuY2R0LkNkdEFwcGVhcmFuY2VDb25uZWN0aW9uSWQSFwoP",
              "c2JjU2VydmVyU3RhdHVzGA8gASgFOgPIPgEigAEKFkNkdEV4dGVuc2lvblN0",
              "YXR1c0xpc3QSFgoObWVzc2FnZVZlcnNpb24YASABKAUSSQoSY2R0RXh0ZW5z",
              "aW9uU3RhdHVzGAIgAygLMi0uY29tLmM5dGVjLnByb3Rvc2NoZW1hLmNkdC5D",
              "ZHRFeHRlbnNpb25TdGF0dXM6A8g+ASI2ChlDZHRBcHBlYXJhbmNlQ29ubmVj",
              "dGlvbklkEhQKDGNvbm5lY3Rpb25JZBgBIAEoCToDyD4BQhGqAg5DOVByb3Rv",
              "YnVmLkR0b2IGcHJvdG8z"));
      // The dependency array must list the descriptors that the embedded data imports, and reading
      // their Descriptor properties initializes those classes first. Type-info entries are matched
      // to message types by position, and each name array must follow that message's field order,
      // so reordering either one breaks reflection lookups.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { MetaDataReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtExtensionStatus), global::DrariRia.Dto.CdtExtensionStatus.Parser, new[]{ "ExtensionId", "Status", "StatusMessage", "AppState", "UserIceVoiceStatus", "SIPMediaServer", "PbxServer", "VoiceConnection", "ServerId", "ServerName", "ServerRegion", "LastTested", "LastModified", "ConnectionId", "SbcServerStatus" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtExtensionStatusList), global::DrariRia.Dto.CdtExtensionStatusList.Parser, new[]{ "MessageVersion", "CdtExtensionStatus" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtAppearanceConnectionId), global::DrariRia.Dto.CdtAppearanceConnectionId.Parser, new[]{ "ConnectionId" }, null, null, null, null)
          }));
    }
    #endregion
  }

}

#endregion Designer generated code

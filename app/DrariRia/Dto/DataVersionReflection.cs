/*
 * Builds, once per process, the file descriptor for the proto file that declares DataVersion, so
 * reflection over that message has metadata to work from.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  /// <summary>Holder for reflection information generated from metadata/data_version.proto</summary>
  public static class DataVersionReflection {
    #region Descriptor
    /// <summary>File descriptor for metadata/data_version.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Set only by the static constructor, which runs before the first access to Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static DataVersionReflection() {
      // The serialized file descriptor, embedded as base64 text and decoded to bytes here.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChttZXRhZGF0YS9kYXRhX3ZlcnNpb24ucHJvdG8SKWNvbS5jOXRlYy5wcm90",
            "b3NjaGVtYS5tZXRhZGF0YS52ZXJzaW9uaW5nGhdvcHRpb25zL21ldGFfZGF0",
            "YS5wcm90bxofZ29vZ2xlL3Byb3RvYnVmL3RpbWVzdGFtcC5wcm90bxoeZ29v",
            "Z2xlL3Byb3RvYnVmL3dyYXBwZXJzLnByb3RvIl4KC0RhdGFWZXJzaW9uEhwK",
            "EmRhdGFWZXJzaW9uTnVtZXJpYxgBIAEoA0gAEh8KFWRhdGFWZXJzaW9uTm9u",
            "TnVtZXJpYxgCIAEoCUgAOgPIPgFCCwoJdmVyX29uZU9mQhGqAg5DOVByb3Rv",
            "YnVmLkR0b2IGcHJvdG8z"));
      // Imported file descriptors are passed so the file's dependencies resolve; DataVersion is
      // registered with its parser, its two field property names and the single oneof VerOneOf
      // that holds both, so setting one clears the other.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::DrariRia.Dto.MetaDataReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.DataVersion), global::DrariRia.Dto.DataVersion.Parser, new[]{ "DataVersionNumeric", "DataVersionNonNumeric" }, new[]{ "VerOneOf" }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code

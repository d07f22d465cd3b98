/*
 * Builds the protobuf file descriptor for a call-history schema from an embedded base64 blob. It
 * links that descriptor to the Timestamp and MetaDataReflection descriptors and to two generated
 * CLR types, so their parsers and reflection can resolve fields by name.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace DrariRia.Dto {

  /// <summary>Holder for reflection information generated from callhistory/call_history.proto</summary>
  public static class CallHistoryReflection {

    #region Descriptor
    /// <summary>
    /// Returns the descriptor built by the static constructor, which runs before any member of this
    /// class is first used.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Decodes the embedded bytes and passes them to FromGeneratedCode; a string that is not valid
    /// base64 makes this constructor throw.
    /// </summary>
    static CallHistoryReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch5jYWxsaGlzdG9yeS9jYWxsX2hpc3RvcnkucHJvdG8SIWNvbS5jOXRlYy5w",
            "cm90b3NjaGVtYS5jYWxsaGlzdG9yeRofZ29vZ2xlL3Byb3RvYnVmL3RpbWVz",
            "dGFtcC5wcm90bxoXb3B0aW9ucy9tZXRhX2RhdGEucHJvdG8irQIKC0NhbGxI",
            "aXN0b3J5EgoKAmlkGAEgASgDEg4KBnVzZXJJZBgCIAEoCRIMCgR0eXBlGAMg",
            "ASgJEg4KBmJ1dHRvbhgEIAEoCRIaChJjdXJyZW50U3Vic2NyaWJlcnMYBSAB",
            "KAkSDwoHY2FsbGVycxgGIAEoCRIoCgR0aW1lGAcgASgLMhouZ29vZ2xlLnBy",
            "b3RvYnVmLlRpbWVzdGFtcBIQCghkdXJhdGlvbhgIIAEoCRIRCglleHRlbnNp",
            "b24YCSABKAkSEgoKY2FsbERldGFpbBgKIAEoCRIRCglzcGVlZERpYWwYCyAB",
            "KAgSDwoHdmVyc2lvbhgMIAEoBRIYChBzaXBEeW5hbWljVXNlcmlkGA0gASgF",
            "EhYKDmFkZGl0aW9uYWxJbmZvGA4gASgJInUKD0NhbGxIaXN0b3J5TGlzdBJF",
            "Cg1jYWxsSGlzdG9yaWVzGAEgAygLMi4uY29tLmM5dGVjLnByb3Rvc2NoZW1h",
            "LmNhbGxoaXN0b3J5LkNhbGxIaXN0b3J5EhYKDm1lc3NhZ2VWZXJzaW9uGAIg",
            "ASgFOgPIPgFCEaoCDkM5UHJvdG9idWYuRHRvYgZwcm90bzM="));
      // Each property-name array is matched to the descriptor's fields by position, so its order
      // must follow the field order in the encoded schema; the two entries cover CallHistory and
      // CallHistoryList.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, MetaDataReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CallHistory), global::DrariRia.Dto.CallHistory.Parser, new[]{ "Id", "UserId", "Type", "Button", "CurrentSubscribers", "Callers", "Time", "Duration", "Extension", "CallDetail", "SpeedDial", "Version", "SipDynamicUserid", "AdditionalInfo" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CallHistoryList), global::DrariRia.Dto.CallHistoryList.Parser, new[]{ "CallHistories", "MessageVersion" }, null, null, null, null)
          }));
    }
    #endregion
  }

}

#endregion Designer generated code

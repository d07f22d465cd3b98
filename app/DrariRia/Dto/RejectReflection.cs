/*
 * Builds the protobuf file descriptor for RejectMessage and the RejectionCode and
 * RejectionMessageType enums once, in the static constructor, and exposes it through Descriptor.
 * The descriptor is decoded from an embedded base64 string and linked against the descriptors of
 * the files it depends on. Reading those dependency descriptors runs their own static
 * initialisation first, so type references across files can resolve.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  /// <summary>Holder for reflection information generated from ctiapi/reject.proto</summary>
  public static class RejectReflection {

    #region Descriptor
    /// <summary>File descriptor for ctiapi/reject.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Reading this property triggers the static constructor, so the field is always built before
      // it is returned.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    static RejectReflection() {
      // The joined text decodes to a serialized file descriptor. FromBase64String throws
      // FormatException if the text is not valid base64, and any edit to it changes the schema it
      // describes.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChNjdGlhcGkvcmVqZWN0LnByb3RvEiljb20uYzl0ZWMucHJvdG9zY2hlbWEu",
            "Y3RpYXBpLm5vdGlmaWNhdGlvbhoeZ29vZ2xlL3Byb3RvYnVmL3dyYXBwZXJz",
            "LnByb3RvGhdvcHRpb25zL21ldGFfZGF0YS5wcm90bxobY3RpYXBpL2N0aV9j",
            "b21wb25lbnRzLnByb3RvGhpjdGlhcGkvaW5pdGlhdGVfY2FsbC5wcm90bxoZ",
            "Y3RpYXBpL3JlbGVhc2VfY2FsbC5wcm90byKtBAoNUmVqZWN0TWVzc2FnZRIW",
            "Cg5tZXNzYWdlVmVyc2lvbhgBIAEoBRJUCgttZXNzYWdlVHlwZRgCIAEoDjI/",
            "LmNvbS5jOXRlYy5wcm90b3NjaGVtYS5jdGlhcGkubm90aWZpY2F0aW9uLlJl",
            "amVjdGlvbk1lc3NhZ2VUeXBlEk8KDXJlamVjdGlvbkNvZGUYAyABKA4yOC5j",
            "b20uYzl0ZWMucHJvdG9zY2hlbWEuY3RpYXBpLm5vdGlmaWNhdGlvbi5SZWpl",
            "Y3Rpb25Db2RlEjUKD3JlamVjdGlvblJlYXNvbhgEIAEoCzIcLmdvb2dsZS5w",
            "cm90b2J1Zi5TdHJpbmdWYWx1ZRJLCgxjb25uZWN0aW9uSWQYBSABKAsyNS5j",
            "b20uYzl0ZWMucHJvdG9zY2hlbWEuY3RpYXBpLmNvbXBvbmVudHMuQ29ubmVj",
            "dGlvbklkEjMKDW5lYXJFbmROdW1iZXIYBiABKAsyHC5nb29nbGUucHJvdG9i",
            "dWYuU3RyaW5nVmFsdWUSRwoMaW5pdGlhdGVDYWxsGAcgASgLMi8uY29tLmM5",
            "dGVjLnByb3Rvc2NoZW1hLmN0aWFwaS5jYWxsLkluaXRpYXRlQ2FsbEgAEkUK",
            "C3JlbGVhc2VDYWxsGAggASgLMi4uY29tLmM5dGVjLnByb3Rvc2NoZW1hLmN0",
            "aWFwaS5jYWxsLlJlbGVhc2VDYWxsSAA6A8g+AUIPCg1tZXNzYWdlX29uZW9m",
            "KuYCCg1SZWplY3Rpb25Db2RlEhkKFVJlamVjdGlvbkNvZGVfVW5rbm93bhAA",
            "EiAKHFJlamVjdGlvbkNvZGVfSW52YWxpZFJlcXVlc3QQARIjCh9SZWplY3Rp",
            "b25Db2RlX0NhbGxBbHJlYWR5QWN0aXZlEAISHwobUmVqZWN0aW9uQ29kZV9D",
            "YWxsTm90QWN0aXZlEAMSHwobUmVqZWN0aW9uQ29kZV9GYXJlbmRPZmZsaW5l",
            "EAUSJAogUmVqZWN0aW9uQ29kZV9Db21tdW5pY2F0aW9uRXJyb3IQBhIZChVS",
            "ZWplY3Rpb25Db2RlX1ByaXZhdGUQBxIkCiBSZWplY3Rpb25Db2RlX0FjdGlv",
            "bk5vdFN1cHBvcnRlZBAIEiMKH1JlamVjdGlvbkNvZGVfRGV2aWNlVW5hdmFp",
            "bGFibGUQCRIlCiFSZWplY3Rpb25Db2RlX0RldmljZVN3aXRjaEJsb2NrZWQQ",
            "CiqqAQoUUmVqZWN0aW9uTWVzc2FnZVR5cGUSIAocUmVqZWN0aW9uTWVzc2Fn",
            "ZVR5cGVfVW5rbm93bhAAEiUKIVJlamVjdGlvbk1lc3NhZ2VUeXBlX0luaXRp",
            "YXRlQ2FsbBABEiQKIFJlamVjdGlvbk1lc3NhZ2VUeXBlX1JlbGVhc2VDYWxs",
            "EAISIwofUmVqZWN0aW9uTWVzc2FnZVR5cGVfVXBkYXRlQ2FsbBADQhGqAg5D",
            "OVByb3RvYnVmLkR0b2IGcHJvdG8z"));
      // FromGeneratedCode resolves type references against the five dependency descriptors, which
      // must match the dependencies recorded in the descriptor bytes. The GeneratedClrTypeInfo
      // tree binds the two enums and RejectMessage to their .NET types, and gives RejectMessage
      // its parser, property names and the oneof exposed as MessageOneof.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::DrariRia.Dto.MetaDataReflection.Descriptor, global::DrariRia.Dto.CtiComponentsReflection.Descriptor, global::DrariRia.Dto.InitiateCallReflection.Descriptor, global::DrariRia.Dto.ReleaseCallReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::DrariRia.Dto.RejectionCode), typeof(global::DrariRia.Dto.RejectionMessageType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.RejectMessage), global::DrariRia.Dto.RejectMessage.Parser, new[]{ "MessageVersion", "MessageType", "RejectionCode", "RejectionReason", "ConnectionId", "NearEndNumber", "InitiateCall", "ReleaseCall" }, new[]{ "MessageOneof" }, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code

/*
 * Builds the protobuf file descriptor for a call-recording reconciliation message and its three
 * enums, once, in the static constructor. Embedded descriptor bytes are decoded from base64 and
 * linked against four dependency descriptors, and the CLR enum and message types are bound to the
 * descriptor's entries. Other code reaches the result through the Descriptor property.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  /// <summary>Holder for reflection information generated from log/reconciliation.proto</summary>
  public static class ReconciliationReflection {

    #region Descriptor
    /// <summary>File descriptor for log/reconciliation.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only by the static constructor, which runs before any first access, so Descriptor
    /// always returns the built value.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static ReconciliationReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Chhsb2cvcmVjb25jaWxpYXRpb24ucHJvdG8SGWNvbS5jOXRlYy5wcm90b3Nj",
            "aGVtYS5sb2caHmdvb2dsZS9wcm90b2J1Zi93cmFwcGVycy5wcm90bxoXb3B0",
            "aW9ucy9tZXRhX2RhdGEucHJvdG8aJW1ldGFkYXRhL2V2ZW50X3NvdXJjZV9t",
            "ZXRhX2RhdGEucHJvdG8aH2dvb2dsZS9wcm90b2J1Zi90aW1lc3RhbXAucHJv",
            "dG8iuQMKIkNhbGxSZWNvcmRpbmdSZWNvbmNpbGlhdGlvbk1lc3NhZ2USFgoO",
            "bWVzc2FnZVZlcnNpb24YASABKAUSMwoJZXZlbnROYW1lGAIgASgOMiAuY29t",
            "LmM5dGVjLnByb3Rvc2NoZW1hLmxvZy5FdmVudBIOCgZmaXJtSWQYAyABKAMS",
            "EAoIdXNlcm5hbWUYBCABKAkSGQoRcmVjb3JkaW5nRmlsZU5hbWUYBSABKAkS",
            "MQoGc291cmNlGAYgASgOMiEuY29tLmM5dGVjLnByb3Rvc2NoZW1hLmxvZy5T",
            "b3VyY2USRQoQcmVjb3JkaW5nU3RvcmFnZRgHIAEoDjIrLmNvbS5jOXRlYy5w",
            "cm90b3NjaGVtYS5sb2cuUmVjb3JkaW5nU3RvcmFnZRItCgl0aW1lc3RhbXAY",
            "CCABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEhgKEHBsYXliYWNr",
            "RHVyYXRpb24YCSABKAMSIQoZdHJhbnNtaXR0ZWRTcGVlY2hEdXJhdGlvbhgK",
            "IAEoAxIeChZyZWNlaXZlZFNwZWVjaER1cmF0aW9uGAsgASgDOgPIPgEqkAIK",
            "BUV2ZW50EhIKDlJlY29yZGluZ1N0YXJ0EAASEgoOUmVjb3JkaW5nUmVhZHkQ",
            "ARIPCgtBUkdlbmVyYXRlZBACEhMKD1JlY29yZGluZ1VwbG9hZBADEhEKDVJl",
            "Y29yZGluZ1N0b3AQBBIYChRSZWNvcmRpbmdVcGxvYWRMb2NhbBAFEhgKFFJl",
            "Y29yZGluZ1VwbG9hZENsb3VkEAYSHgoaUmVjb3JkaW5nVXBsb2FkRmFpbGVk",
            "TG9jYWwQBxIeChpSZWNvcmRpbmdVcGxvYWRGYWlsZWRDbG91ZBAIEhoKFlJl",
            "Y29yZGluZ0ZhaWxlZFRvUmVhZHkQCRIWChJBckdlbmVyYXRpb25GYWlsZWQQ",
            "CiofCgZTb3VyY2USCgoGQ0xJRU5UEAASCQoFTUVESUEQASo7ChBSZWNvcmRp",
            "bmdTdG9yYWdlEgkKBWNsb3VkEAASCQoFbG9jYWwQARIRCg1jbG91ZEFuZExv",
            "Y2FsEAJCEaoCDkM5UHJvdG9idWYuRHRvYgZwcm90bzM="));
      // Dependencies must be built before this file's descriptor can resolve the types it refers
      // to; the enum types and the message's property name list are matched to descriptor entries
      // by position, so their order must follow the descriptor's declaration order.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, MetaDataReflection.Descriptor, EventSourceMetaDataReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::DrariRia.Dto.Event), typeof(global::DrariRia.Dto.Source), typeof(global::DrariRia.Dto.RecordingStorage), }, null, new pbr::GeneratedClrTypeInfo[] {
              new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CallRecordingReconciliationMessage), global::DrariRia.Dto.CallRecordingReconciliationMessage.Parser, new[]{ "MessageVersion", "EventName", "FirmId", "Username", "RecordingFileName", "Source", "RecordingStorage", "Timestamp", "PlaybackDuration", "TransmittedSpeechDuration", "ReceivedSpeechDuration" }, null, null, null, null)
            }));
    }
    #endregion
  }

}

#endregion Designer generated code

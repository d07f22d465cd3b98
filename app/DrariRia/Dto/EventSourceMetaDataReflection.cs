/*
 * Holds the protobuf file descriptor for the EventSourceMetaData message and builds it in a static
 * constructor the first time the class is used. The constructor decodes an embedded Base64
 * serialized descriptor and links it to the three descriptors it imports. It then binds the
 * message type to the EventSourceMetaData class, its parser and nine property names.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  public static class EventSourceMetaDataReflection {

    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Set only by the static constructor, which runs before any read through Descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    static EventSourceMetaDataReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CiVtZXRhZGF0YS9ldmVudF9zb3VyY2VfbWV0YV9kYXRhLnByb3RvEiRjb20u",
            "Yzl0ZWMucHJvdG9zY2hlbWEubWV0YWRhdGEuZXZlbnQaF29wdGlvbnMvbWV0",
            "YV9kYXRhLnByb3RvGh9nb29nbGUvcHJvdG9idWYvdGltZXN0YW1wLnByb3Rv",
            "Gh5nb29nbGUvcHJvdG9idWYvd3JhcHBlcnMucHJvdG8ilgIKE0V2ZW50U291",
            "cmNlTWV0YURhdGESJAocZXZlbnRTb3VyY2VSZXF1ZXN0U2VydmljZVVybBgB",
            "IAEoCRInCh9ldmVudFNvdXJjZVJlcXVlc3RTZXJ2aWNlTWV0aG9kGAIgASgJ",
            "Eh4KFmV2ZW50U291cmNlU2VydmljZU5hbWUYAyABKAkSIQoZZXZlbnRTb3Vy",
            "Y2VTZXJ2aWNlVmVyc2lvbhgEIAEoCRIgChhhcHBsaWNhdGlvblRyYW5zYWN0",
            "aW9uSWQYBSABKAkSEAoIdXNlcm5hbWUYBiABKAkSEAoIY2xpZW50SXAYByAB",
            "KAkSDwoHdmVyc2lvbhgIIAEoCRIRCglyZXF1ZXN0ZXIYCSABKAk6A8g+AUIR",
            "qgIOQzlQcm90b2J1Zi5EdG9iBnByb3RvMw=="));
      // Reading the three dependency descriptors here makes them initialise first. The
      // property-name array is matched to the message's fields by position, so its order must
      // follow the fields.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::DrariRia.Dto.MetaDataReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.EventSourceMetaData), global::DrariRia.Dto.EventSourceMetaData.Parser, new[]{ "EventSourceRequestServiceUrl", "EventSourceRequestServiceMethod", "EventSourceServiceName", "EventSourceServiceVersion", "ApplicationTransactionId", "Username", "ClientIp", "Version", "Requester" }, null, null, null, null)
          }));
    }
    #endregion

  }

}

#endregion Designer generated code

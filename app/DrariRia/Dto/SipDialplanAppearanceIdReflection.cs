/*
 * Builds and caches the protobuf schema for SipDialPlanAppearanceUpsert and SipDialPlanAppearance.
 * The static constructor runs once, before Descriptor is first read. It decodes the embedded
 * Base64 bytes and links them with the Timestamp, wrapper and MetaData descriptors they depend on.
 * It then binds each message to its CLR type, parser and property names, and
 * SipDialPlanAppearanceUpsert reaches its own schema through the first entry of that list.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {
#region Messages
/// <summary>Holder for reflection information generated from sip_dialplan_appearance_id.proto</summary>
public static class SipDialplanAppearanceIdReflection {

  #region Descriptor
  /// <summary>File descriptor for sip_dialplan_appearance_id.proto</summary>
  public static pbr::FileDescriptor Descriptor {
    get { return descriptor; }
  }
  /// <summary>
  /// Assigned only in the static constructor; Descriptor returns this same instance on every read.
  /// </summary>
  private static pbr::FileDescriptor descriptor;

  static SipDialplanAppearanceIdReflection() {
    // The chunks are joined before decoding, so they must stay unchanged and in this order to form
    // one valid byte array.
    byte[] descriptorData = global::System.Convert.FromBase64String(
        string.Concat(
          "CiBzaXBfZGlhbHBsYW5fYXBwZWFyYW5jZV9pZC5wcm90bxIrY29tLmM5dGVj",
          "LnByb3Rvc2NoZW1hLnNpcGRpYWxwbGFuYXBwZWFyYW5jZRofZ29vZ2xlL3By",
          "b3RvYnVmL3RpbWVzdGFtcC5wcm90bxoeZ29vZ2xlL3Byb3RvYnVmL3dyYXBw",
          "ZXJzLnByb3RvGhdvcHRpb25zL21ldGFfZGF0YS5wcm90byK6AQobU2lwRGlh",
          "bFBsYW5BcHBlYXJhbmNlVXBzZXJ0EhYKDm1lc3NhZ2VWZXJzaW9uGAEgASgF",
          "EgoKAmlkGAIgASgFEhQKDHRhcmdldFVzZXJJZBgDIAEoBRINCgVsYWJlbBgE",
          "IAEoCRIuCgppc0xhdGNoaW5nGAUgASgLMhouZ29vZ2xlLnByb3RvYnVmLkJv",
          "b2xWYWx1ZRIdChVhcHBlYXJhbmNlT3duZXJVc2VySWQYBiABKAU6A8g+ASLT",
          "AwoVU2lwRGlhbFBsYW5BcHBlYXJhbmNlEhYKDm1lc3NhZ2VWZXJzaW9uGAEg",
          "ASgFEhIKCmRpYWxQbGFuSWQYAiABKAUSHQoVYXBwZWFyYW5jZU93bmVyVXNl",
          "cklkGAMgASgFEg0KBWxhYmVsGAQgASgJEi4KCmlzTGF0Y2hpbmcYBSABKAsy",
          "Gi5nb29nbGUucHJvdG9idWYuQm9vbFZhbHVlEhAKCGRpYWxQbGFuGAYgASgJ",
          "EhIKCnN5c3RlbUNvZGUYByABKAkSHgoWZGlhbFBsYW5UYXJnZXRVc2VyTmFt",
          "ZRgIIAEoCRIdChVkaWFsUGxhblVzZXJGaXJzdE5hbWUYCSABKAkSHAoUZGlh",
          "bFBsYW5Vc2VyTGFzdE5hbWUYCiABKAkSNQoRYXBwZWFyYW5jZUNyZWF0ZWQY",
          "CyABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEjUKEWFwcGVhcmFu",
          "Y2VVcGRhdGVkGAwgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIc",
          "ChRkaWFsUGxhblRhcmdldFVzZXJJZBgNIAEoBRIcChRkaWFsUGxhbkFwcGVh",
          "cmFuY2VJZBgOIAEoBToDyD4BQhGqAg5DOVByb3RvYnVmLkR0b2IGcHJvdG8z"));
    // Reading the dependency descriptors first triggers their own static setup. The type entries
    // follow the schema's message order, and each name array lists properties by field number; for
    // example, IsLatching is fifth because it is field 5.
    descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::DrariRia.Dto.MetaDataReflection.Descriptor, },
        new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.SipDialPlanAppearanceUpsert), global::DrariRia.Dto.SipDialPlanAppearanceUpsert.Parser, new[]{ "MessageVersion", "Id", "TargetUserId", "Label", "IsLatching", "AppearanceOwnerUserId" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.SipDialPlanAppearance), global::DrariRia.Dto.SipDialPlanAppearance.Parser, new[]{ "MessageVersion", "DialPlanId", "AppearanceOwnerUserId", "Label", "IsLatching", "DialPlan", "SystemCode", "DialPlanTargetUserName", "DialPlanUserFirstName", "DialPlanUserLastName", "AppearanceCreated", "AppearanceUpdated", "DialPlanTargetUserId", "DialPlanAppearanceId" }, null, null, null, null)
        }));
  }

  #endregion

}
#endregion

}

#endregion Designer generated code

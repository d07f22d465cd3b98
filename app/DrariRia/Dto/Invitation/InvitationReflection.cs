/*
 * Builds the protobuf reflection descriptor for the invitation schema once per process and keeps
 * it, so message classes in this namespace can look up their MessageDescriptor by index. The
 * static constructor decodes an embedded base64 block into descriptor bytes and links it against
 * ten dependency descriptors. It then binds two enum types and nine message classes to the schema,
 * giving each message its parser and property names. Descriptor only returns the stored field. The
 * runtime runs the static constructor before any member is first used, so callers need no setup
 * call and never see the value unset.
 */
#pragma warning disable 1591, 0612, 3021, 8981, 552
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto.Invitation {

  /// <summary>Holder for reflection information generated from invitation/invitation.proto</summary>
  public static class InvitationReflection {

    #region Descriptor
    /// <summary>
    /// Entry point read by the message classes' own Descriptor properties and by library
    /// reflection. The value is assigned only in the static constructor, so it is the same instance
    /// for the life of the process.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    /// <summary>
    /// Written once, by the static constructor. The runtime runs a type initializer only once and
    /// blocks other threads until it finishes, so concurrent first readers all get the same fully
    /// linked descriptor.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Order matters here. The bytes are decoded first. Then each dependency's Descriptor is read
    /// as it is passed in, which runs those classes' static constructors, so every imported schema
    /// exists before this one is cross-linked against it. If anything in this body throws, the
    /// runtime rethrows it as TypeInitializationException on this and every later access to the
    /// class.
    /// </summary>
    static InvitationReflection() {
      // The pieces are joined before decoding, so where the string is split has no meaning.
      // Editing any chunk by hand changes the schema bytes themselves, and an invalid base64
      // character makes FromBase64String throw FormatException.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChtpbnZpdGF0aW9uL2ludml0YXRpb24ucHJvdG8SIGNvbS5jOXRlYy5wcm90",
            "b3NjaGVtYS5pbnZpdGF0aW9uGh9nb29nbGUvcHJvdG9idWYvdGltZXN0YW1w",
            "LnByb3RvGh5nb29nbGUvcHJvdG9idWYvd3JhcHBlcnMucHJvdG8aF29wdGlv",
            "bnMvbWV0YV9kYXRhLnByb3RvGh52aXJ0dWFsX2NpcmN1aXRfaW5zdGFuY2Uu",
            "cHJvdG8aJW1ldGFkYXRhL2V2ZW50X3NvdXJjZV9tZXRhX2RhdGEucHJvdG8a",
            "G21ldGFkYXRhL2RhdGFfdmVyc2lvbi5wcm90bxoPdXNlci91c2VyLnByb3Rv",
            "GhFncm91cC9ncm91cC5wcm90bxoPZmlybS9maXJtLnByb3RvGhtjb25uZWN0",
            "aW9uL2Nvbm5lY3Rpb24ucHJvdG8iWQoPVXNlckJ1dHRvblN0YXRlEi4KBHVz",
            "ZXIYAiABKAsyIC5jb20uYzl0ZWMucHJvdG9zY2hlbWEudXNlci5Vc2VyEhEK",
            "CWhhc0J1dHRvbhgDIAEoCDoDyD4BIscBChFDb25uZWN0aW9uRW5kSW5mbxIu",
            "CgRmaXJtGAEgASgLMiAuY29tLmM5dGVjLnByb3Rvc2NoZW1hLmZpcm0uRmly",
            "bRI1CgVncm91cBgCIAEoCzImLmNvbS5jOXRlYy5wcm90b3NjaGVtYS5ncm91",
            "cGluZm8uR3JvdXASRgoNY29ubmVjdGlvbkVuZBgDIAEoCzIvLmNvbS5jOXRl",
            "Yy5wcm90b3NjaGVtYS5jb25uZWN0aW9uLkNvbm5lY3Rpb25FbmQ6A8g+ASKU",
            "AwoWR3JvdXBUb0dyb3VwSW52aXRhdGlvbhJLCgtkYXRhVmVyc2lvbhgBIAEo",
            "CzI2LmNvbS5jOXRlYy5wcm90b3NjaGVtYS5tZXRhZGF0YS52ZXJzaW9uaW5n",
            "LkRhdGFWZXJzaW9uEkAKCmNvbm5lY3Rpb24YAiABKAsyLC5jb20uYzl0ZWMu",
            "cHJvdG9zY2hlbWEuY29ubmVjdGlvbi5Db25uZWN0aW9uEkQKB25lYXJFbmQY",
            "AyABKAsyMy5jb20uYzl0ZWMucHJvdG9zY2hlbWEuaW52aXRhdGlvbi5Db25u",
            "ZWN0aW9uRW5kSW5mbxJDCgZmYXJFbmQYBCABKAsyMy5jb20uYzl0ZWMucHJv",
            "dG9zY2hlbWEuaW52aXRhdGlvbi5Db25uZWN0aW9uRW5kSW5mbxIYChBzdWJz",
            "Y3JpYmVyc0NvdW50GAUgASgFEkEKC2NpcmN1aXRUeXBlGAYgASgOMiwuY29t",
            "LmM5dGVjLnByb3Rvc2NoZW1hLnZjLlZpcnR1YWxDaXJjdWl0VHlwZToDyD4B",
            "IskCCg5Ib290SW52aXRhdGlvbhJLCgtkYXRhVmVyc2lvbhgBIAEoCzI2LmNv",
            "bS5jOXRlYy5wcm90b3NjaGVtYS5tZXRhZGF0YS52ZXJzaW9uaW5nLkRhdGFW",
            "ZXJzaW9uEkAKCmNvbm5lY3Rpb24YAiABKAsyLC5jb20uYzl0ZWMucHJvdG9z",
            "Y2hlbWEuY29ubmVjdGlvbi5Db25uZWN0aW9uEkYKDWNvbm5lY3Rpb25FbmQY",
            "AyABKAsyLy5jb20uYzl0ZWMucHJvdG9zY2hlbWEuY29ubmVjdGlvbi5Db25u",
            "ZWN0aW9uRW5kEhgKEHN1YnNjcmliZXJzQ291bnQYBCABKAUSQQoLY2lyY3Vp",
            "dFR5cGUYBSABKA4yLC5jb20uYzl0ZWMucHJvdG9zY2hlbWEudmMuVmlydHVh",
            "bENpcmN1aXRUeXBlOgPIPgEiuwIKHEludGVyY29tUGVlclRvUGVlckludml0",
            "YXRpb24SSwoLZGF0YVZlcnNpb24YASABKAsyNi5jb20uYzl0ZWMucHJvdG9z",
            "Y2hlbWEubWV0YWRhdGEudmVyc2lvbmluZy5EYXRhVmVyc2lvbhJACgpjb25u",
            "ZWN0aW9uGAIgASgLMiwuY29tLmM5dGVjLnByb3Rvc2NoZW1hLmNvbm5lY3Rp",
            "b24uQ29ubmVjdGlvbhINCgVpc1NpcBgDIAEoCBIuCgRmaXJtGAQgASgLMiAu",
            "Y29tLmM5dGVjLnByb3Rvc2NoZW1hLmZpcm0uRmlybRJICg1pbnRlcmNvbVVz",
            "ZXJzGAUgAygLMjEuY29tLmM5dGVjLnByb3Rvc2NoZW1hLmludml0YXRpb24u",
            "VXNlckJ1dHRvblN0YXRlOgPIPgEivQMKHUludGVyY29tUGVlclRvR3JvdXBJ",
            "bnZpdGF0aW9uEksKC2RhdGFWZXJzaW9uGAEgASgLMjYuY29tLmM5dGVjLnBy",
            "b3Rvc2NoZW1hLm1ldGFkYXRhLnZlcnNpb25pbmcuRGF0YVZlcnNpb24SQAoK",
            "Y29ubmVjdGlvbhgCIAEoCzIsLmNvbS5jOXRlYy5wcm90b3NjaGVtYS5jb25u",
            "ZWN0aW9uLkNvbm5lY3Rpb24SSgoRbmVhckVuZENvbm5lY3Rpb24YAyABKAsy",
            "Ly5jb20uYzl0ZWMucHJvdG9zY2hlbWEuY29ubmVjdGlvbi5Db25uZWN0aW9u",
            "RW5kEi4KBGZpcm0YBCABKAsyIC5jb20uYzl0ZWMucHJvdG9zY2hlbWEuZmly",
            "bS5GaXJtEj4KDmludGVyY29tR3JvdXBzGAUgAygLMiYuY29tLmM5dGVjLnBy",
            "b3Rvc2NoZW1hLmdyb3VwaW5mby5Hcm91cBJMChFidXR0b25TdWJzY3JpYmVy",
            "cxgGIAMoCzIxLmNvbS5jOXRlYy5wcm90b3NjaGVtYS5pbnZpdGF0aW9uLlVz",
            "ZXJCdXR0b25TdGF0ZToDyD4BItMFCgpJbnZpdGF0aW9uEksKC2RhdGFWZXJz",
            "aW9uGAEgASgLMjYuY29tLmM5dGVjLnByb3Rvc2NoZW1hLm1ldGFkYXRhLnZl",
            "cnNpb25pbmcuRGF0YVZlcnNpb24SEwoLYnV0dG9uTGFiZWwYAiABKAkSTAoQ",
            "aW52aXRhdGlvblN0YXR1cxgDIAEoDjIyLmNvbS5jOXRlYy5wcm90b3NjaGVt",
            "YS5pbnZpdGF0aW9uLkludml0YXRpb25TdGF0dXMSLwoLY3JlYXRlZERhdGUY",
            "BCABKAsyGi5nb29nbGUucHJvdG9idWYuVGltZXN0YW1wEjIKDmxhc3RVcGRh",
            "dGVEYXRlGAUgASgLMhouZ29vZ2xlLnByb3RvYnVmLlRpbWVzdGFtcBIWCg5j",
            "cmVhdGVkQnlGaXJzdBgGIAEoCRIVCg1jcmVhdGVkQnlMYXN0GAcgASgJEloK",
            "Fmdyb3VwVG9Hcm91cEludml0YXRpb24YCCABKAsyOC5jb20uYzl0ZWMucHJv",
            "dG9zY2hlbWEuaW52aXRhdGlvbi5Hcm91cFRvR3JvdXBJbnZpdGF0aW9uSAAS",
            "XAoSaW50ZXJjb21JbnZpdGF0aW9uGAkgASgLMj4uY29tLmM5dGVjLnByb3Rv",
            "c2NoZW1hLmludml0YXRpb24uSW50ZXJjb21QZWVyVG9QZWVySW52aXRhdGlv",
            "bkgAEmIKF2ludGVyY29tR3JvdXBJbnZpdGF0aW9uGAogASgLMj8uY29tLmM5",
            "dGVjLnByb3Rvc2NoZW1hLmludml0YXRpb24uSW50ZXJjb21QZWVyVG9Hcm91",
            "cEludml0YXRpb25IABJKCg5ob290SW52aXRhdGlvbhgLIAEoCzIwLmNvbS5j",
            "OXRlYy5wcm90b3NjaGVtYS5pbnZpdGF0aW9uLkhvb3RJbnZpdGF0aW9uSAA6",
            "A8g+AUISChBpbnZpdGF0aW9uX29uZW9mIpsBChBJbnZpdGF0aW9uQ2hhbmdl",
            "EkAKCmNoYW5nZVR5cGUYASABKA4yLC5jb20uYzl0ZWMucHJvdG9zY2hlbWEu",
            "aW52aXRhdGlvbi5DaGFuZ2VUeXBlEkAKCmludml0YXRpb24YAiABKAsyLC5j",
            "b20uYzl0ZWMucHJvdG9zY2hlbWEuaW52aXRhdGlvbi5JbnZpdGF0aW9uOgPI",
            "PgEikAIKFkludml0YXRpb25Ob3RpZmljYXRpb24SVgoTZXZlbnRTb3VyY2VN",
            "ZXRhRGF0YRgBIAEoCzI5LmNvbS5jOXRlYy5wcm90b3NjaGVtYS5tZXRhZGF0",
            "YS5ldmVudC5FdmVudFNvdXJjZU1ldGFEYXRhEk0KEWludml0YXRpb25DaGFu",
            "Z2VzGAIgAygLMjIuY29tLmM5dGVjLnByb3Rvc2NoZW1hLmludml0YXRpb24u",
            "SW52aXRhdGlvbkNoYW5nZRJKChRjaXJjdWl0VHlwZXNBZmZlY3RlZBgDIAMo",
            "DjIsLmNvbS5jOXRlYy5wcm90b3NjaGVtYS52Yy5WaXJ0dWFsQ2lyY3VpdFR5",
            "cGU6A8g+ASokCgpDaGFuZ2VUeXBlEgkKBUFEREVEEAASCwoHREVMRVRFRBAB",
            "Km4KEEludml0YXRpb25TdGF0dXMSHAoYSW52aXRhdGlvblN0YXR1c19JTlZJ",
            "VEVEEAASHQoZSW52aXRhdGlvblN0YXR1c19BQ0NFUFRFRBABEh0KGUludml0",
            "YXRpb25TdGF0dXNfUkVKRUNURUQQAkIcqgIZQzlQcm90b2J1Zi5EdG8uSW52",
            "aXRhdGlvbmIGcHJvdG8z"));
      // FromGeneratedCode parses the bytes, checks the dependency array against the imports listed
      // in the descriptor, and pairs the CLR info by position. The two enums and nine messages
      // must appear in the same order as in the descriptor, and each name list gives one property
      // per field, in field order; that pairing is why messages fetch their descriptor as
      // MessageTypes[i]. The nulls mean no extensions here and no nested enums, extensions or
      // nested messages in any entry. Invitation is the only entry naming a oneof.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::DrariRia.Dto.MetaDataReflection.Descriptor, global::DrariRia.Dto.VirtualCircuitInstanceReflection.Descriptor, global::DrariRia.Dto.EventSourceMetaDataReflection.Descriptor, global::DrariRia.Dto.DataVersionReflection.Descriptor, global::DrariRia.Dto.Invitation.UserReflection.Descriptor, global::DrariRia.Dto.Invitation.GroupReflection.Descriptor, global::DrariRia.Dto.Invitation.FirmReflection.Descriptor, global::DrariRia.Dto.Invitation.ConnectionReflection.Descriptor, },
        new pbr::GeneratedClrTypeInfo(new[] {typeof(global::DrariRia.Dto.Invitation.ChangeType), typeof(global::DrariRia.Dto.Invitation.InvitationStatus), }, null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.Invitation.UserButtonState), global::DrariRia.Dto.Invitation.UserButtonState.Parser, new[]{ "User", "HasButton" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.Invitation.ConnectionEndInfo), global::DrariRia.Dto.Invitation.ConnectionEndInfo.Parser, new[]{ "Firm", "Group", "ConnectionEnd" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.Invitation.GroupToGroupInvitation), global::DrariRia.Dto.Invitation.GroupToGroupInvitation.Parser, new[]{ "DataVersion", "Connection", "NearEnd", "FarEnd", "SubscribersCount", "CircuitType" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.Invitation.HootInvitation), global::DrariRia.Dto.Invitation.HootInvitation.Parser, new[]{ "DataVersion", "Connection", "ConnectionEnd", "SubscribersCount", "CircuitType" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.Invitation.IntercomPeerToPeerInvitation), global::DrariRia.Dto.Invitation.IntercomPeerToPeerInvitation.Parser, new[]{ "DataVersion", "Connection", "IsSip", "Firm", "IntercomUsers" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.Invitation.IntercomPeerToGroupInvitation), global::DrariRia.Dto.Invitation.IntercomPeerToGroupInvitation.Parser, new[]{ "DataVersion", "Connection", "NearEndConnection", "Firm", "IntercomGroups", "ButtonSubscribers" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.Invitation.Invitation), global::DrariRia.Dto.Invitation.Invitation.Parser, new[]{ "DataVersion", "ButtonLabel", "InvitationStatus", "CreatedDate", "LastUpdateDate", "CreatedByFirst", "CreatedByLast", "GroupToGroupInvitation", "IntercomInvitation", "IntercomGroupInvitation", "HootInvitation" }, new[]{ "InvitationOneof" }, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.Invitation.InvitationChange), global::DrariRia.Dto.Invitation.InvitationChange.Parser, new[]{ "ChangeType", "Invitation" }, null, null, null, null),
          new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.Invitation.InvitationNotification), global::DrariRia.Dto.Invitation.InvitationNotification.Parser, new[]{ "EventSourceMetaData", "InvitationChanges", "CircuitTypesAffected" }, null, null, null, null)
        }));
    }
    #endregion

  }
}

#endregion Designer generated code

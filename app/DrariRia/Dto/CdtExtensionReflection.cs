/*
 * Builds the protobuf file descriptor for its proto file once and exposes it through Descriptor.
 * The static constructor decodes an embedded base64 block into the serialized descriptor bytes. It
 * then hands those bytes to FileDescriptor.FromGeneratedCode, together with the descriptors this
 * file depends on and a table that ties each message in the file to its CLR class, parser and
 * property names. Reflection over those message classes relies on the descriptor built here, so a
 * failure in this constructor surfaces wherever that reflection is used.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace DrariRia.Dto {
    
  /// <summary>Holder for reflection information generated from cdt/cdt_extension.proto</summary>
  public static partial class CdtExtensionReflection {

    #region Descriptor
    /// <summary>File descriptor for cdt/cdt_extension.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // Returns the descriptor built by the static constructor. The runtime runs that constructor
      // before the first access, so this getter never sees an unset field.
      get { return descriptor; }
    }
    /// <summary>
    /// Assigned only once, in the static constructor, and not changed afterwards in the code shown.
    /// </summary>
    private static pbr::FileDescriptor descriptor;
    /// <summary>
    /// Runs once per application domain, on first use of the class, and the runtime finishes it
    /// before other threads can use the class, so no locking is needed. If decoding or building
    /// throws here, every later access to the class raises TypeInitializationException.
    /// </summary>
    static CdtExtensionReflection() {
      // The base64 text is split into chunks that string.Concat joins back into one string before
      // decoding. The chunks mean nothing on their own, and editing any of them changes or breaks
      // the decoded descriptor bytes.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChdjZHQvY2R0X2V4dGVuc2lvbi5wcm90bxIZY29tLmM5dGVjLnByb3Rvc2No",
            "ZW1hLmNkdBoXb3B0aW9ucy9tZXRhX2RhdGEucHJvdG8aHmdvb2dsZS9wcm90",
            "b2J1Zi93cmFwcGVycy5wcm90bxoMYnV0dG9uLnByb3RvGiVtZXRhZGF0YS9l",
            "dmVudF9zb3VyY2VfbWV0YV9kYXRhLnByb3RvImcKDUNkdEFwcGVhcmFuY2US",
            "FgoObWVzc2FnZVZlcnNpb24YASABKAUSJwoCaWQYAiABKAsyGy5nb29nbGUu",
            "cHJvdG9idWYuSW50NjRWYWx1ZRIQCghjOVJlZk51bRgDIAEoCToDyD4BIogM",
            "ChBDZHRVc2VyRXh0ZW5zaW9uEhYKDm1lc3NhZ2VWZXJzaW9uGAEgASgFEicK",
            "AmlkGAIgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkludDY0VmFsdWUSNQoPZXh0",
            "ZW5zaW9uTnVtYmVyGAMgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1Zh",
            "bHVlEhMKC2V4dGVuc2lvbklkGAQgASgDEjIKDGRpdmVydFRhcmdldBgFIAEo",
            "CzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1ZRIOCgZ1c2VySWQYBiAB",
            "KAUSMQoLZGlzcGxheU5hbWUYByABKAsyHC5nb29nbGUucHJvdG9idWYuU3Ry",
            "aW5nVmFsdWUSEgoKaXNPdXRib3VuZBgIIAEoCBIRCglpc1ByaW1hcnkYCSAB",
            "KAgSDgoGZGl2ZXJ0GAogASgIEhoKEmlIb2xkUmVjYWxsRW5hYmxlZBgLIAEo",
            "CBIaChJ1SG9sZFJlY2FsbEVuYWJsZWQYDCABKAgSEgoKYWxsb3dQb3BVcBgN",
            "IAEoCBIuCghyaW5ndG9uZRgOIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJp",
            "bmdWYWx1ZRIxCgtyaW5nQ2FkZW5jZRgPIAEoCzIcLmdvb2dsZS5wcm90b2J1",
            "Zi5TdHJpbmdWYWx1ZRIzCg5yaW5nVG9uZVZvbHVtZRgQIAEoCzIbLmdvb2ds",
            "ZS5wcm90b2J1Zi5GbG9hdFZhbHVlEhAKCHByaW9yaXR5GBEgASgIEjEKC2J1",
            "dHRvbkxhYmVsGBIgASgLMhwuZ29vZ2xlLnByb3RvYnVmLlN0cmluZ1ZhbHVl",
            "EhIKCmFsbG93RmxvYXQYEyABKAgSPQoLYXBwZWFyYW5jZXMYFCADKAsyKC5j",
            "b20uYzl0ZWMucHJvdG9zY2hlbWEuY2R0LkNkdEFwcGVhcmFuY2USNgoQZGly",
            "ZWN0SW53YXJkRGlhbBgVIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdW",
            "YWx1ZRI5ChNjYWxsRm9yd2FyZE5vQW5zd2VyGBYgASgLMhwuZ29vZ2xlLnBy",
            "b3RvYnVmLlN0cmluZ1ZhbHVlEiMKG2NhbGxGb3J3YXJkTm9BbnN3ZXJOb09m",
            "UmluZxgXIAEoBRI1Cg9jYWxsRm9yd2FyZEJ1c3kYGCABKAsyHC5nb29nbGUu",
            "cHJvdG9idWYuU3RyaW5nVmFsdWUSRgoPcmVjb3JkaW5nT3B0aW9uGBkgASgO",
            "Mi0uY29tLmM5dGVjLnByb3Rvc2NoZW1hLmJ1dHRvbi5SZWNvcmRpbmdPcHRp",
            "b24SUgoVcG9ydGFsUmVjb3JkaW5nT3B0aW9uGBogASgOMjMuY29tLmM5dGVj",
            "LnByb3Rvc2NoZW1hLmJ1dHRvbi5Qb3J0YWxSZWNvcmRpbmdPcHRpb24SPgoN",
            "ZGl2ZXJ0VGFyZ2V0cxgbIAMoCzInLmNvbS5jOXRlYy5wcm90b3NjaGVtYS5j",
            "ZHQuRGl2ZXJ0VGFyZ2V0EhkKEXJlbW90ZUFjdGl2ZUZsb2F0GBwgASgIEjgK",
            "FHRyYW5zY3JpcHRpb25FbmFibGVkGB0gASgLMhouZ29vZ2xlLnByb3RvYnVm",
            "LkJvb2xWYWx1ZRJcChpwb3J0YWxUcmFuc2NyaXB0aW9uRGlzcGxheRgeIAEo",
            "DjI4LmNvbS5jOXRlYy5wcm90b3NjaGVtYS5idXR0b24uUG9ydGFsVHJhbnNj",
            "cmlwdGlvbkRpc3BsYXkSFQoNY2xyQ3N2TGluZU51bRgfIAEoBRI5ChVjOU1v",
            "YmlsZUJ1dHRvbkVuYWJsZWQYICABKAsyGi5nb29nbGUucHJvdG9idWYuQm9v",
            "bFZhbHVlElMKDHNoYXJlZEdyb3VwcxghIAMoCzI9LmNvbS5jOXRlYy5wcm90",
            "b3NjaGVtYS5jZHQuQ2R0VXNlckV4dGVuc2lvbi5TaGFyZWRHcm91cHNFbnRy",
            "eRozChFTaGFyZWRHcm91cHNFbnRyeRILCgNrZXkYASABKAMSDQoFdmFsdWUY",
            "AiABKAk6AjgBOgPIPgEidQoRQ2R0VXNlckV4dGVuc2lvbnMSFgoObWVzc2Fn",
            "ZVZlcnNpb24YASABKAUSQwoOdXNlckV4dGVuc2lvbnMYAiADKAsyKy5jb20u",
            "Yzl0ZWMucHJvdG9zY2hlbWEuY2R0LkNkdFVzZXJFeHRlbnNpb246A8g+ASLr",
            "AQodQ2R0VXNlckV4dGVuc2lvbnNXaXRoRGlhbFBsYW4SFgoObWVzc2FnZVZl",
            "cnNpb24YASABKAUSLwoKZGlhbFBsYW5JZBgCIAEoCzIbLmdvb2dsZS5wcm90",
            "b2J1Zi5JbnQ2NFZhbHVlEkMKDnVzZXJFeHRlbnNpb25zGAMgAygLMisuY29t",
            "LmM5dGVjLnByb3Rvc2NoZW1hLmNkdC5DZHRVc2VyRXh0ZW5zaW9uEhoKEmVu",
            "YWJsZUVudHJhbmNlVG9uZRgEIAEoCBIbChNhc3NpZ25BbGxFeHRlbnNpb25z",
            "GAUgASgIOgPIPgEiigEKHkNkdFVzZXJFeHRlbnNpb25EaXZlcnRTdGF0dXNl",
            "cxIWCg5tZXNzYWdlVmVyc2lvbhgBIAEoBRJLCgpleHRlbnNpb25zGAIgAygL",
            "MjcuY29tLmM5dGVjLnByb3Rvc2NoZW1hLmNkdC5DZHRVc2VyRXh0ZW5zaW9u",
            "RGl2ZXJ0U3RhdHVzOgPIPgEifAocQ2R0VXNlckV4dGVuc2lvbkRpdmVydFN0",
            "YXR1cxIWCg5tZXNzYWdlVmVyc2lvbhgBIAEoBRITCgtleHRlbnNpb25JZBgC",
            "IAEoAxIUCgxkaXZlcnRTdGF0dXMYAyABKAgSFAoMZGl2ZXJ0VGFyZ2V0GAQg",
            "ASgJOgPIPgEiOwoMRGl2ZXJ0VGFyZ2V0EhYKDm1lc3NhZ2VWZXJzaW9uGAEg",
            "ASgFEg4KBnRhcmdldBgCIAEoCToDyD4BItABChJEaXZlcnROb3RpZmljYXRp",
            "b24SVgoTZXZlbnRTb3VyY2VNZXRhRGF0YRgBIAEoCzI5LmNvbS5jOXRlYy5w",
            "cm90b3NjaGVtYS5tZXRhZGF0YS5ldmVudC5FdmVudFNvdXJjZU1ldGFEYXRh",
            "El0KHGNkdFVzZXJFeHRlbnNpb25EaXZlcnRTdGF0dXMYAiABKAsyNy5jb20u",
            "Yzl0ZWMucHJvdG9zY2hlbWEuY2R0LkNkdFVzZXJFeHRlbnNpb25EaXZlcnRT",
            "dGF0dXM6A8g+ASLbAQoXQ2R0RXh0ZW5zaW9uRGl2ZXJ0TGlzdHMSVgoTZXZl",
            "bnRTb3VyY2VNZXRhRGF0YRgBIAEoCzI5LmNvbS5jOXRlYy5wcm90b3NjaGVt",
            "YS5tZXRhZGF0YS5ldmVudC5FdmVudFNvdXJjZU1ldGFEYXRhEg4KBmZpcm1J",
            "ZBgCIAEoAxITCgtleHRlbnNpb25JZBgDIAEoAxI+Cg1kaXZlcnRUYXJnZXRz",
            "GAQgAygLMicuY29tLmM5dGVjLnByb3Rvc2NoZW1hLmNkdC5EaXZlcnRUYXJn",
            "ZXQ6A8g+ASKjAQofQ2R0VXNlckV4dGVuc2lvbkRpdmVyTWFuYWdlbWVudBJW",
            "ChNldmVudFNvdXJjZU1ldGFEYXRhGAEgASgLMjkuY29tLmM5dGVjLnByb3Rv",
            "c2NoZW1hLm1ldGFkYXRhLmV2ZW50LkV2ZW50U291cmNlTWV0YURhdGESEwoL",
            "ZXh0ZW5zaW9uSWQYAiABKAMSDgoGZGl2ZXJ0GAMgASgIOgPIPgFCEaoCDkM5",
            "UHJvdG9idWYuRHRvYgZwcm90bzM="));
      // FromGeneratedCode parses the bytes and resolves imports against the listed descriptors;
      // reading each of their Descriptor properties first runs their own static constructors. The
      // outer GeneratedClrTypeInfo passes null for top-level enums and extensions and holds ten
      // entries, one per message, in the descriptor's message order. Each entry pairs a class with
      // its Parser and the CLR property names of its fields in field order. The single null nested
      // slot given for CdtUserExtension stands for a nested type with no CLR class of its own.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::DrariRia.Dto.MetaDataReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::DrariRia.Dto.ButtonReflection.Descriptor, global::DrariRia.Dto.EventSourceMetaDataReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtAppearance), global::DrariRia.Dto.CdtAppearance.Parser, new[]{ "MessageVersion", "Id", "C9RefNum" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtUserExtension), global::DrariRia.Dto.CdtUserExtension.Parser, new[]{ "MessageVersion", "Id", "ExtensionNumber", "ExtensionId", "DivertTarget", "UserId", "DisplayName", "IsOutbound", "IsPrimary", "Divert", "IHoldRecallEnabled", "UHoldRecallEnabled", "AllowPopUp", "Ringtone", "RingCadence", "RingToneVolume", "Priority", "ButtonLabel", "AllowFloat", "Appearances", "DirectInwardDial", "CallForwardNoAnswer", "CallForwardNoAnswerNoOfRing", "CallForwardBusy", "RecordingOption", "PortalRecordingOption", "DivertTargets", "RemoteActiveFloat", "TranscriptionEnabled", "PortalTranscriptionDisplay", "ClrCsvLineNum", "C9MobileButtonEnabled", "SharedGroups" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, }),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtUserExtensions), global::DrariRia.Dto.CdtUserExtensions.Parser, new[]{ "MessageVersion", "UserExtensions" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtUserExtensionsWithDialPlan), global::DrariRia.Dto.CdtUserExtensionsWithDialPlan.Parser, new[]{ "MessageVersion", "DialPlanId", "UserExtensions", "EnableEntranceTone", "AssignAllExtensions" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtUserExtensionDivertStatuses), global::DrariRia.Dto.CdtUserExtensionDivertStatuses.Parser, new[]{ "MessageVersion", "Extensions" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtUserExtensionDivertStatus), global::DrariRia.Dto.CdtUserExtensionDivertStatus.Parser, new[]{ "MessageVersion", "ExtensionId", "DivertStatus", "DivertTarget" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.DivertTarget), global::DrariRia.Dto.DivertTarget.Parser, new[]{ "MessageVersion", "Target" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.DivertNotification), global::DrariRia.Dto.DivertNotification.Parser, new[]{ "EventSourceMetaData", "CdtUserExtensionDivertStatus" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtExtensionDivertLists), global::DrariRia.Dto.CdtExtensionDivertLists.Parser, new[]{ "EventSourceMetaData", "FirmId", "ExtensionId", "DivertTargets" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtUserExtensionDiverManagement), global::DrariRia.Dto.CdtUserExtensionDiverManagement.Parser, new[]{ "EventSourceMetaData", "ExtensionId", "Divert" }, null, null, null, null)
          }));
    }
    #endregion
  }
}

#endregion Designer generated code

/*
 * Builds the Protocol Buffers file descriptor that describes IncomingMessage, once per process,
 * and exposes it through Descriptor. The static constructor decodes an embedded serialized
 * descriptor, links it to the descriptors of the files it depends on, and binds the described
 * message to the IncomingMessage class and its parser. Nothing is computed when Descriptor is
 * read; the getter only returns the stored result.
 */
using Google.Protobuf.Reflection;
using System;

namespace DrariRia.Dto;

public static class TraderIncomingMessageReflection
{
    /// <summary>
    /// Assigned only by the static constructor, which the runtime runs before Descriptor can be
    /// read, so callers never see it null.
    /// </summary>
    private static FileDescriptor descriptor;

    public static FileDescriptor Descriptor => descriptor;

    /// <summary>
    /// The runtime runs this at most once, on first use of the class. If it throws, the type stays
    /// unusable for the rest of the process.
    /// </summary>
    static TraderIncomingMessageReflection()
    {
        // The Base64 text decodes to a serialized descriptor. Its field order must match the
        // property names passed below, because those names are paired with the descriptor's fields
        // by position.
        byte[] descriptorData = Convert.FromBase64String(string.Concat(
            "CiRjdGlhcGkvdHJhZGVyX2luY29taW5nX21lc3NhZ2UucHJvdG8SIWNvbS5j",
            "OXRlYy5wcm90b3NjaGVtYS5jdGlhcGkuY2FsbBoXb3B0aW9ucy9tZXRhX2Rh",
            "dGEucHJvdG8aGmN0aWFwaS9pbml0aWF0ZV9jYWxsLnByb3RvGhNjdGlhcGkv",
            "cmVqZWN0LnByb3RvGhljdGlhcGkvcmVsZWFzZV9jYWxsLnByb3RvGhhjdGlh",
            "cGkvY2FsbF9zdGF0dXMucHJvdG8aEmN0aWFwaS9hbGVydC5wcm90bxoPcGFn",
            "ZS9wYWdlLnByb3RvGhtpbnZpdGF0aW9uL2ludml0YXRpb24ucHJvdG8aLGNv",
            "bm5lY3Rpb25hcHByb3ZhbC9jb25uZWN0aW9uQXBwcm92YWxzLnByb3RvGhdu",
            "ZWlnaGJvci9uZWlnaGJvci5wcm90bxoXY2R0L2NkdF9leHRlbnNpb24ucHJv",
            "dG8aI3VzZXJwcmVmZXJlbmNlL3VzZXJwcmVmZXJlbmNlLnByb3RvGiJjdGlh",
            "cGkvYXBwbGljYXRpb25faGVhcnRiZWF0LnByb3RvIrQJCg9JbmNvbWluZ01l",
            "c3NhZ2USFgoObWVzc2FnZVZlcnNpb24YASABKAUSRwoMaW5pdGlhdGVDYWxs",
            "GAIgASgLMi8uY29tLmM5dGVjLnByb3Rvc2NoZW1hLmN0aWFwaS5jYWxsLklu",
            "aXRpYXRlQ2FsbEgAEkUKC3JlbGVhc2VDYWxsGAMgASgLMi4uY29tLmM5dGVj",
            "LnByb3Rvc2NoZW1hLmN0aWFwaS5jYWxsLlJlbGVhc2VDYWxsSAASSgoGcmVq",
            "ZWN0GAQgASgLMjguY29tLmM5dGVjLnByb3Rvc2NoZW1hLmN0aWFwaS5ub3Rp",
            "ZmljYXRpb24uUmVqZWN0TWVzc2FnZUgAElUKE2FjdGl2ZVN0YXR1c1JlcXVl",
            "c3QYBSABKAsyNi5jb20uYzl0ZWMucHJvdG9zY2hlbWEuY3RpYXBpLmNhbGwu",
            "QWN0aXZlU3RhdHVzUmVxdWVzdEgAEkAKBWFsZXJ0GAYgASgLMi8uY29tLmM5",
            "dGVjLnByb3Rvc2NoZW1hLmN0aWFwaS5hbGVydC5TeXN0ZW1BbGVydEgAEloK",
            "Fmludml0YXRpb25Ob3RpZmljYXRpb24YByABKAsyOC5jb20uYzl0ZWMucHJv",
            "dG9zY2hlbWEuaW52aXRhdGlvbi5JbnZpdGF0aW9uTm90aWZpY2F0aW9uSAAS",
            "ZAoXY29ubmVjdGlvbkFwcHJvdmFsU3RhdGUYCCABKAsyQS5jb20uYzl0ZWMu",
            "cHJvdG9zY2hlbWEuY29ubmVjdGlvbkFwcHJvdmFsLkNvbm5lY3Rpb25BcHBy",
            "b3ZhbFN0YXRlSAASVAoUbmVpZ2hib3JOb3RpZmljYXRpb24YCSABKAsyNC5j",
            "b20uYzl0ZWMucHJvdG9zY2hlbWEubmVpZ2hib3IuTmVpZ2hib3JOb3RpZmlj",
            "YXRpb25IABJLChJkaXZlcnROb3RpZmljYXRpb24YCiABKAsyLS5jb20uYzl0",
            "ZWMucHJvdG9zY2hlbWEuY2R0LkRpdmVydE5vdGlmaWNhdGlvbkgAElUKF2Nk",
            "dEV4dGVuc2lvbkRpdmVydExpc3RzGAsgASgLMjIuY29tLmM5dGVjLnByb3Rv",
            "c2NoZW1hLmNkdC5DZHRFeHRlbnNpb25EaXZlcnRMaXN0c0gAEmUKH2NkdFVz",
            "ZXJFeHRlbnNpb25EaXZlck1hbmFnZW1lbnQYDCABKAsyOi5jb20uYzl0ZWMu",
            "cHJvdG9zY2hlbWEuY2R0LkNkdFVzZXJFeHRlbnNpb25EaXZlck1hbmFnZW1l",
            "bnRIABJOCg51c2VyUHJlZmVyZW5jZRgNIAEoCzI0LmNvbS5jOXRlYy5wcm90",
            "b3NjaGVtYS51c2VycHJlZmVyZW5jZS5Vc2VyUHJlZmVyZW5jZUgAEjsKCXVz",
            "ZXJQYWdlcxgOIAEoCzImLmNvbS5jOXRlYy5wcm90b3NjaGVtYS5wYWdlcy5V",
            "c2VyUGFnZXNIABJOCg1oZWFydEJlYXRQb25nGA8gASgLMjUuY29tLmM5dGVj",
            "LnByb3Rvc2NoZW1hLmN0aWFwaS5oZWFydGJlYXQuSGVhcnRCZWF0UG9uZ0gA",
            "OgPIPgFCDwoNbWVzc2FnZV9vbmVvZkIRqgIOQzlQcm90b2J1Zi5EdG9iBnBy",
            "b3RvMw=="));

        // FromGeneratedCode parses the bytes and resolves type references against the dependency
        // list. Reading each dependency's Descriptor here first runs that class's static
        // constructor if it has not run yet. The outer type info declares no file-level enums or
        // extensions and a single message, IncomingMessage. That message has fifteen properties,
        // one oneof exposed as MessageOneof, and no nested enums, extensions or types.
        descriptor = FileDescriptor.FromGeneratedCode(
            descriptorData,
            new FileDescriptor[]
            {
                MetaDataReflection.Descriptor,
                InitiateCallReflection.Descriptor,
                RejectReflection.Descriptor,
                ReleaseCallReflection.Descriptor,
                CallStatusReflection.Descriptor,
                AlertReflection.Descriptor,
                PageReflection.Descriptor,
                DrariRia.Dto.Invitation.InvitationReflection.Descriptor,
                ConnectionApprovalsReflection.Descriptor,
                DrariRia.Dto.Neighbor.NeighborReflection.Descriptor,
                CdtExtensionReflection.Descriptor,
                UserpreferenceReflection.Descriptor,
                ApplicationHeartbeatReflection.Descriptor,
            },
            new GeneratedClrTypeInfo(null, null, new GeneratedClrTypeInfo[]
            {
                new GeneratedClrTypeInfo(
                    typeof(IncomingMessage),
                    IncomingMessage.Parser,
                    new[]
                    {
                        "MessageVersion", "InitiateCall", "ReleaseCall", "Reject", "ActiveStatusRequest", "Alert",
                        "InvitationNotification", "ConnectionApprovalState", "NeighborNotification", "DivertNotification",
                        "CdtExtensionDivertLists", "CdtUserExtensionDiverManagement", "UserPreference", "UserPages", "HeartBeatPong",
                    },
                    new[] { "MessageOneof" },
                    null,
                    null,
                    null),
            }));
    }
}

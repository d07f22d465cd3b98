/*
 * Builds the protobuf file descriptor for the button schema once, in the static constructor, from
 * a base64-encoded serialized descriptor. The bytes are linked to the descriptors of the Timestamp
 * and wrapper well-known types and to those of MetaDataReflection and HootReflection. They are
 * then bound to the C# enum types and to the userButtonArr and userButtonArrList classes, so
 * reflection, diagnostic JSON and descriptor lookups for those types resolve to the right CLR
 * classes. Descriptor only returns the field that the constructor sets.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  /// <summary>Holder for reflection information generated from button.proto</summary>
  public static class ButtonReflection {

    #region Descriptor
    /// <summary>File descriptor for button.proto</summary>
    public static pbr::FileDescriptor Descriptor {
      // The runtime runs the static constructor before this getter first returns, so the
      // descriptor is already built by the time any caller sees it.
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once; if it throws, for instance on malformed base64 or on a descriptor that does not
    /// match its dependencies, the type stays unusable and each later access raises
    /// TypeInitializationException.
    /// </summary>
    static ButtonReflection() {
      // The concatenated pieces form one base64 text, and they must stay in this order;
      // FromBase64String turns that text into the serialized descriptor bytes.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "CgxidXR0b24ucHJvdG8SHGNvbS5jOXRlYy5wcm90b3NjaGVtYS5idXR0b24a",
            "H2dvb2dsZS9wcm90b2J1Zi90aW1lc3RhbXAucHJvdG8aHmdvb2dsZS9wcm90",
            "b2J1Zi93cmFwcGVycy5wcm90bxoXb3B0aW9ucy9tZXRhX2RhdGEucHJvdG8a",
            "Cmhvb3QucHJvdG8ijg0KDXVzZXJCdXR0b25BcnISJwoCaWQYASABKAsyGy5n",
            "b29nbGUucHJvdG9idWYuSW50MzJWYWx1ZRI0Cg9zcGVha2VyUG9zaXRpb24Y",
            "AiABKAsyGy5nb29nbGUucHJvdG9idWYuSW50MzJWYWx1ZRIxCgxidXR0b25O",
            "dW1iZXIYAyABKAsyGy5nb29nbGUucHJvdG9idWYuSW50MzJWYWx1ZRIxCgti",
            "dXR0b25MYWJlbBgEIAEoCzIcLmdvb2dsZS5wcm90b2J1Zi5TdHJpbmdWYWx1",
            "ZRIrCgZ1c2VySWQYBSABKAsyGy5nb29nbGUucHJvdG9idWYuSW50MzJWYWx1",
            "ZRItCgh2Y0luc3RJZBgGIAEoCzIbLmdvb2dsZS5wcm90b2J1Zi5JbnQzMlZh",
            "bHVlEgwKBHZjSWQYByABKAUSDwoHZ3JvdXBJZBgIIAEoBRIRCglncm91cE5h",
            "bWUYCSABKAkSEAoIYzlSZWZOdW0YCyABKAkSDgoGdmNUeXBlGAwgASgJEgsK",
            "A3NmdRgNIAEoBRIuCgphbGxvd0Zsb2F0GA4gASgLMhouZ29vZ2xlLnByb3Rv",
            "YnVmLkJvb2xWYWx1ZRIuCgphdXRvQW5zd2VyGA8gASgLMhouZ29vZ2xlLnBy",
            "b3RvYnVmLkJvb2xWYWx1ZRISCgpwZWVyVG9QZWVyGBAgASgIEiwKCGlzVGFs",
            "a2VyGBEgASgLMhouZ29vZ2xlLnByb3RvYnVmLkJvb2xWYWx1ZRIvCgtsYXN0",
            "VXBkYXRlZBgSIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5UaW1lc3RhbXASLgoK",
            "YWxsb3dQb3BVcBgTIAEoCzIaLmdvb2dsZS5wcm90b2J1Zi5Cb29sVmFsdWUS",
            "LAoIcHJpb3JpdHkYFCABKAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZhbHVl",
            "EjMKDnJpbmdUb25lVm9sdW1lGBUgASgLMhsuZ29vZ2xlLnByb3RvYnVmLkZs",
            "b2F0VmFsdWUSLgoKYXV0b1NpZ25hbBgWIAEoCzIaLmdvb2dsZS5wcm90b2J1",
            "Zi5Cb29sVmFsdWUSLgoEaG9vdBgXIAEoCzIgLmNvbS5jOXRlYy5wcm90b3Nj",
            "aGVtYS5ob290Lmhvb3QSLgoKaXNMYXRjaGluZxgYIAEoCzIaLmdvb2dsZS5w",
            "cm90b2J1Zi5Cb29sVmFsdWUSEAoIcmluZ1RvbmUYGSABKAkSEwoLcmluZ0Nh",
            "ZGVuY2UYGiABKAkSLgoKbGlzdGVuT25seRgbIAEoCzIaLmdvb2dsZS5wcm90",
            "b2J1Zi5Cb29sVmFsdWUSNgoSZ2xvYmFsTXV0ZUV4Y2x1ZGVkGBwgASgLMhou",
            "Z29vZ2xlLnByb3RvYnVmLkJvb2xWYWx1ZRJIChByZWNlaXZlQ2FsbFN0YXRl",
            "GB0gASgOMi4uY29tLmM5dGVjLnByb3Rvc2NoZW1hLmJ1dHRvbi5SZWNlaXZl",
            "Q2FsbFN0YXRlEkYKD3JlY29yZGluZ09wdGlvbhgeIAEoDjItLmNvbS5jOXRl",
            "Yy5wcm90b3NjaGVtYS5idXR0b24uUmVjb3JkaW5nT3B0aW9uElIKFXBvcnRh",
            "bFJlY29yZGluZ09wdGlvbhgfIAEoDjIzLmNvbS5jOXRlYy5wcm90b3NjaGVt",
            "YS5idXR0b24uUG9ydGFsUmVjb3JkaW5nT3B0aW9uEjgKFGludGVyY29tTXV0",
            "ZUV4Y2x1ZGVkGCAgASgLMhouZ29vZ2xlLnByb3RvYnVmLkJvb2xWYWx1ZRJQ",
            "ChRhdWRpb0RldmljZVByZWZlcnJlZBghIAEoDjIyLmNvbS5jOXRlYy5wcm90",
            "b3NjaGVtYS5idXR0b24uQXVkaW9EZXZpY2VQcmVmZXJyZWQSOAoUdHJhbnNj",
            "cmlwdGlvbkVuYWJsZWQYIiABKAsyGi5nb29nbGUucHJvdG9idWYuQm9vbFZh",
            "bHVlElwKGnBvcnRhbFRyYW5zY3JpcHRpb25EaXNwbGF5GCMgASgOMjguY29t",
            "LmM5dGVjLnByb3Rvc2NoZW1hLmJ1dHRvbi5Qb3J0YWxUcmFuc2NyaXB0aW9u",
            "RGlzcGxheRIVCg1jbHJDc3ZMaW5lTnVtGCQgASgFEhoKEmNvdW50ZXJQYXJ0",
            "eUZpcm1JZBglIAEoBRI5ChVjOU1vYmlsZUJ1dHRvbkVuYWJsZWQYJiABKAsy",
            "Gi5nb29nbGUucHJvdG9idWYuQm9vbFZhbHVlInUKEXVzZXJCdXR0b25BcnJM",
            "aXN0EkMKDnVzZXJCdXR0b25BcnJzGAEgAygLMisuY29tLmM5dGVjLnByb3Rv",
            "c2NoZW1hLmJ1dHRvbi51c2VyQnV0dG9uQXJyEhYKDm1lc3NhZ2VWZXJzaW9u",
            "GAIgASgFOgPIPgIqVwoUQXVkaW9EZXZpY2VQcmVmZXJyZWQSEwoPRGV2aWNl",
            "VW5kZWZpbmVkEAASBwoDTWljEAESDwoLTGVmdEhhbmRzZXQQAhIQCgxSaWdo",
            "dEhhbmRzZXQQAypHChBSZWNlaXZlQ2FsbFN0YXRlEggKBE5vbmUQABIICgRS",
            "aW5nEAESDgoKQXV0b0Fuc3dlchACEg8KC0F1dG9TcGVha2VyEAMqZgoPUmVj",
            "b3JkaW5nT3B0aW9uEg0KCVVuZGVmaW5lZBAAEhAKDFJlY29yZGluZ09mZhAB",
            "Eg8KC1JlY29yZGluZ09uEAISEAoMSW5pdGlhbGx5T2ZmEAMSDwoLSW5pdGlh",
            "bGx5T24QBCqSAQoVUG9ydGFsUmVjb3JkaW5nT3B0aW9uEg0KCU5PX1RPR0dM",
            "RRAAEhcKE1RPR0dMRV9OT19HUkFZRURPVVQQARIYChRUT0dHTEVfWUVTX0dS",
            "QVlFRE9VVBACEhoKFlRPR0dMRV9OT19OT1RHUkFZRURPVVQQAxIbChdUT0dH",
            "TEVfWUVTX05PVEdSQVlFRE9VVBAEKm4KGlBvcnRhbFRyYW5zY3JpcHRpb25E",
            "aXNwbGF5EhcKE1RvZ2dsZV9Ob19HcmF5ZWRPdXQQABIaChZUb2dnbGVfTm9f",
            "Tm90R3JheWVkT3V0EAESGwoXVG9nZ2xlX1llc19Ob3RHcmF5ZWRPdXQQAkIR",
            "qgIOQzlQcm90b2J1Zi5EdG9iBnByb3RvMw=="));
      // Reading the dependency array forces the referenced reflection classes to build their own
      // descriptors first, and those dependencies must match the imports recorded in the bytes.
      // The first type list binds the file's top-level enums to C# types in declaration order, and
      // the null that follows means no extensions. Each message entry pairs a class with its
      // parser and its property names in field order, and the four trailing nulls mean no oneofs,
      // nested enums, extensions or nested types.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::DrariRia.Dto.MetaDataReflection.Descriptor, global::DrariRia.Dto.HootReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::DrariRia.Dto.AudioDevicePreferred), typeof(global::DrariRia.Dto.ReceiveCallState), typeof(global::DrariRia.Dto.RecordingOption), typeof(global::DrariRia.Dto.PortalRecordingOption), typeof(global::DrariRia.Dto.PortalTranscriptionDisplay), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.userButtonArr), global::DrariRia.Dto.userButtonArr.Parser, new[]{ "Id", "SpeakerPosition", "ButtonNumber", "ButtonLabel", "UserId", "VcInstId", "VcId", "GroupId", "GroupName", "C9RefNum", "VcType", "Sfu", "AllowFloat", "AutoAnswer", "PeerToPeer", "IsTalker", "LastUpdated", "AllowPopUp", "Priority", "RingToneVolume", "AutoSignal", "Hoot", "IsLatching", "RingTone", "RingCadence", "ListenOnly", "GlobalMuteExcluded", "ReceiveCallState", "RecordingOption", "PortalRecordingOption", "IntercomMuteExcluded", "AudioDevicePreferred", "TranscriptionEnabled", "PortalTranscriptionDisplay", "ClrCsvLineNum", "CounterPartyFirmId", "C9MobileButtonEnabled" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.userButtonArrList), global::DrariRia.Dto.userButtonArrList.Parser, new[]{ "UserButtonArrs", "MessageVersion" }, null, null, null, null)
          }));
    }
    #endregion

  }
}

#endregion Designer generated code

/*
 * Carries six plain values, five strings and one 32-bit integer, as a protobuf message, along with
 * a static class that builds the file descriptor used for its reflection. No field has a separate
 * presence flag: an empty string or a zero counts as unset. WriteTo, CalculateSize, GetHashCode
 * and MergeFrom(other) skip such values, while Equals compares every field directly. Parsing maps
 * tags 10 through 50 onto the setters and keeps unknown tags so they can be written again. The
 * descriptor is built the first time EventMetaDataReflection is used, for example when
 * EventMetaData.Descriptor is read.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  public static class EventMetaDataReflection {

    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Runs once, before the first use of Descriptor. It decodes the embedded serialized descriptor
    /// from Base64 and links it to the descriptors it depends on.
    /// </summary>
    static EventMetaDataReflection() {
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "Ch5tZXRhZGF0YS9ldmVudF9tZXRhX2RhdGEucHJvdG8SJWNvbS5jOXRlYy5w",
            "cm90b3NjaGVtYS5ldmVudHMubWV0YWRhdGEaH2dvb2dsZS9wcm90b2J1Zi90",
            "aW1lc3RhbXAucHJvdG8aHmdvb2dsZS9wcm90b2J1Zi93cmFwcGVycy5wcm90",
            "bxoXb3B0aW9ucy9tZXRhX2RhdGEucHJvdG8i6gEKDUV2ZW50TWV0YURhdGES",
            "Iwobb3JpZ2luYXRvclJlcXVlc3RTZXJ2aWNlVXJpGAEgASgJEiYKHm9yaWdp",
            "bmF0b3JSZXF1ZXN0U2VydmljZU1ldGhvZBgCIAEoCRIkChxvcmlnaW5hdG9y",
            "UmVxdWVzdFNlcnZpY2VQb3J0GAMgASgFEh0KFW9yaWdpbmF0b3JTZXJ2aWNl",
            "TmFtZRgEIAEoCRIgChhvcmlnaW5hdG9yU2VydmljZVZlcnNpb24YBSABKAkS",
            "IAoYYXBwbGljYXRpb25UcmFuc2FjdGlvbklkGAYgASgJOgPIPgFCEaoCDkM5",
            "UHJvdG9idWYuRHRvYgZwcm90bzM="));
      // The imported file descriptors are passed in so this file can resolve the types it refers
      // to. The single type-info entry binds the message type to EventMetaData, its parser and its
      // six property names, listed in the order of the field-number constants 1 to 6.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::DrariRia.Dto.MetaDataReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.EventMetaData), global::DrariRia.Dto.EventMetaData.Parser, new[]{ "OriginatorRequestServiceUri", "OriginatorRequestServiceMethod", "OriginatorRequestServicePort", "OriginatorServiceName", "OriginatorServiceVersion", "ApplicationTransactionId" }, null, null, null, null)
          }));
    }
    #endregion

  }

  #region Messages
  public sealed class EventMetaData : pb::IMessage<EventMetaData>
  {
    private static readonly pb::MessageParser<EventMetaData> _parser = new pb::MessageParser<EventMetaData>(() => new EventMetaData());
    /// <summary>
    /// Fields with unrecognised tags; null until the first one is read or merged, so every use
    /// checks for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<EventMetaData> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Reading this runs the reflection class's static constructor if it has not run yet; index 0
      // is the one message type registered there.
      get { return global::DrariRia.Dto.EventMetaDataReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public EventMetaData() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public EventMetaData(EventMetaData other) : this() {
      // Strings are immutable and the port is a value type, so plain assignment gives a separate
      // copy; only the unknown-field set is cloned.
      originatorRequestServiceUri_ = other.originatorRequestServiceUri_;
      originatorRequestServiceMethod_ = other.originatorRequestServiceMethod_;
      originatorRequestServicePort_ = other.originatorRequestServicePort_;
      originatorServiceName_ = other.originatorServiceName_;
      originatorServiceVersion_ = other.originatorServiceVersion_;
      applicationTransactionId_ = other.applicationTransactionId_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public EventMetaData Clone() {
      return new EventMetaData(this);
    }

    public const int OriginatorRequestServiceUriFieldNumber = 1;
    /// <summary>
    /// Each string field starts as "" instead of null, and each setter rejects null, so the rest of
    /// the class reads Length without a null check.
    /// </summary>
    private string originatorRequestServiceUri_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string OriginatorRequestServiceUri {
      get { return originatorRequestServiceUri_; }
      set {
        originatorRequestServiceUri_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public const int OriginatorRequestServiceMethodFieldNumber = 2;
    private string originatorRequestServiceMethod_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string OriginatorRequestServiceMethod {
      get { return originatorRequestServiceMethod_; }
      set {
        originatorRequestServiceMethod_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public const int OriginatorRequestServicePortFieldNumber = 3;
    /// <summary>
    /// Defaults to 0, which WriteTo, CalculateSize and MergeFrom treat as not set.
    /// </summary>
    private int originatorRequestServicePort_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int OriginatorRequestServicePort {
      get { return originatorRequestServicePort_; }
      set {
        originatorRequestServicePort_ = value;
      }
    }

    public const int OriginatorServiceNameFieldNumber = 4;
    private string originatorServiceName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string OriginatorServiceName {
      get { return originatorServiceName_; }
      set {
        originatorServiceName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public const int OriginatorServiceVersionFieldNumber = 5;
    private string originatorServiceVersion_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string OriginatorServiceVersion {
      get { return originatorServiceVersion_; }
      set {
        originatorServiceVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    public const int ApplicationTransactionIdFieldNumber = 6;
    private string applicationTransactionId_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ApplicationTransactionId {
      get { return applicationTransactionId_; }
      set {
        applicationTransactionId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as EventMetaData);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(EventMetaData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared by value with no presence tracking, so a field explicitly set to ""
      // equals one that was never set.
      if (OriginatorRequestServiceUri != other.OriginatorRequestServiceUri) return false;
      if (OriginatorRequestServiceMethod != other.OriginatorRequestServiceMethod) return false;
      if (OriginatorRequestServicePort != other.OriginatorRequestServicePort) return false;
      if (OriginatorServiceName != other.OriginatorServiceName) return false;
      if (OriginatorServiceVersion != other.OriginatorServiceVersion) return false;
      if (ApplicationTransactionId != other.ApplicationTransactionId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // A field adds to the hash only when it is not the default. Defaults are also equal under
      // Equals, so equal messages still hash the same; two messages with port 0 both skip that
      // field.
      if (OriginatorRequestServiceUri.Length != 0) hash ^= OriginatorRequestServiceUri.GetHashCode();
      if (OriginatorRequestServiceMethod.Length != 0) hash ^= OriginatorRequestServiceMethod.GetHashCode();
      if (OriginatorRequestServicePort != 0) hash ^= OriginatorRequestServicePort.GetHashCode();
      if (OriginatorServiceName.Length != 0) hash ^= OriginatorServiceName.GetHashCode();
      if (OriginatorServiceVersion.Length != 0) hash ^= OriginatorServiceVersion.GetHashCode();
      if (ApplicationTransactionId.Length != 0) hash ^= ApplicationTransactionId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Non-default fields are written in field-number order. Each tag is (field number << 3) |
      // wire type, so 10 is field 1 length-delimited and 24 is field 3 varint.
      if (OriginatorRequestServiceUri.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(OriginatorRequestServiceUri);
      }
      if (OriginatorRequestServiceMethod.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(OriginatorRequestServiceMethod);
      }
      if (OriginatorRequestServicePort != 0) {
        // A port set to 0 is not written and reads back as 0, the same as one never set.
        output.WriteRawTag(24);
        output.WriteInt32(OriginatorRequestServicePort);
      }
      if (OriginatorServiceName.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(OriginatorServiceName);
      }
      if (OriginatorServiceVersion.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(OriginatorServiceVersion);
      }
      if (ApplicationTransactionId.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(ApplicationTransactionId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (OriginatorRequestServiceUri.Length != 0) {
        // One tag byte, then the length prefix, then the UTF-8 bytes: "abc" gives 1 + 1 + 3 = 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(OriginatorRequestServiceUri);
      }
      if (OriginatorRequestServiceMethod.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(OriginatorRequestServiceMethod);
      }
      if (OriginatorRequestServicePort != 0) {
        // Port 8080 is a two-byte varint, giving 3 with the tag; a negative port costs 10 varint
        // bytes. Each branch mirrors one in WriteTo, so any change must be made in both.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(OriginatorRequestServicePort);
      }
      if (OriginatorServiceName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(OriginatorServiceName);
      }
      if (OriginatorServiceVersion.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(OriginatorServiceVersion);
      }
      if (ApplicationTransactionId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ApplicationTransactionId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(EventMetaData other) {
      if (other == null) {
        return;
      }
      // Only non-default source values overwrite. Merging a source whose port is 0 keeps this
      // message's port, so 8080 stays 8080, and an empty source string never clears a set one.
      if (other.OriginatorRequestServiceUri.Length != 0) {
        OriginatorRequestServiceUri = other.OriginatorRequestServiceUri;
      }
      if (other.OriginatorRequestServiceMethod.Length != 0) {
        OriginatorRequestServiceMethod = other.OriginatorRequestServiceMethod;
      }
      if (other.OriginatorRequestServicePort != 0) {
        OriginatorRequestServicePort = other.OriginatorRequestServicePort;
      }
      if (other.OriginatorServiceName.Length != 0) {
        OriginatorServiceName = other.OriginatorServiceName;
      }
      if (other.OriginatorServiceVersion.Length != 0) {
        OriginatorServiceVersion = other.OriginatorServiceVersion;
      }
      if (other.ApplicationTransactionId.Length != 0) {
        ApplicationTransactionId = other.ApplicationTransactionId;
      }
      // The source's unknown fields are added to this message's set.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Loops until ReadTag returns 0 at the end of input; a field that appears twice in the input
      // keeps its last value.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
            default:
              // Tags other than the six known ones go to the unknown set, and so does a known
              // field number with an unexpected wire type, such as field 3 sent length-delimited
              // as tag 26.
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
              break;
            case 10: {
              OriginatorRequestServiceUri = input.ReadString();
              break;
            }
            case 18: {
              OriginatorRequestServiceMethod = input.ReadString();
              break;
            }
            case 24: {
              // ReadInt32 reads a varint, matching WriteInt32 in WriteTo.
              OriginatorRequestServicePort = input.ReadInt32();
              break;
            }
            case 34: {
              OriginatorServiceName = input.ReadString();
              break;
            }
            case 42: {
              OriginatorServiceVersion = input.ReadString();
              break;
            }
            case 50: {
              ApplicationTransactionId = input.ReadString();
              break;
            }
          }
      }
    }

  }

  #endregion

}

#endregion Designer generated code

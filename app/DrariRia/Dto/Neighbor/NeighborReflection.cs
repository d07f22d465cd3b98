/*
 * Builds the descriptor for the neighbor schema and defines the one message class bound to it,
 * NeighborNotification, which carries event metadata, a neighbor user id, an enabled flag and a
 * change type. The message reads its MessageDescriptor from slot 0 of NeighborReflection's
 * descriptor. Throughout, a field at its default (null, 0, false, Added) is skipped by WriteTo,
 * CalculateSize, GetHashCode and MergeFrom(other). Tags the class does not recognise are kept in
 * _unknownFields, so they survive a parse-and-write round trip.
 */
#pragma warning disable 1591, 0612, 3021, 8981, 552
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto.Neighbor {

  /// <summary>Holder for reflection information generated from neighbor/neighbor.proto</summary>
  public static class NeighborReflection {

    #region Descriptor
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Reading the six dependency descriptors as arguments runs their static constructors first.
    /// The single enum type and single message entry are then paired by position with the
    /// descriptor's declarations.
    /// </summary>
    static NeighborReflection() {
      // A malformed chunk makes this throw, which leaves the whole class unusable through
      // TypeInitializationException.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChduZWlnaGJvci9uZWlnaGJvci5wcm90bxIeY29tLmM5dGVjLnByb3Rvc2No",
            "ZW1hLm5laWdoYm9yGh9nb29nbGUvcHJvdG9idWYvdGltZXN0YW1wLnByb3Rv",
            "Gh5nb29nbGUvcHJvdG9idWYvd3JhcHBlcnMucHJvdG8aF29wdGlvbnMvbWV0",
            "YV9kYXRhLnByb3RvGh52aXJ0dWFsX2NpcmN1aXRfaW5zdGFuY2UucHJvdG8a",
            "JW1ldGFkYXRhL2V2ZW50X3NvdXJjZV9tZXRhX2RhdGEucHJvdG8aG21ldGFk",
            "YXRhL2RhdGFfdmVyc2lvbi5wcm90byLpAQoUTmVpZ2hib3JOb3RpZmljYXRp",
            "b24SVgoTZXZlbnRTb3VyY2VNZXRhRGF0YRgBIAEoCzI5LmNvbS5jOXRlYy5w",
            "cm90b3NjaGVtYS5tZXRhZGF0YS5ldmVudC5FdmVudFNvdXJjZU1ldGFEYXRh",
            "EhEKCW5iclVzZXJJZBgCIAEoBRIPCgdlbmFibGVkGAMgASgIElAKEG5vdGlm",
            "aWNhdGlvblR5cGUYBCABKA4yNi5jb20uYzl0ZWMucHJvdG9zY2hlbWEubmVp",
            "Z2hib3IuTm90aWZpY2F0aW9uQ2hhbmdlVHlwZToDyD4BKksKFk5vdGlmaWNh",
            "dGlvbkNoYW5nZVR5cGUSCQoFQURERUQQABILCgdERUxFVEVEEAESCwoHRU5B",
            "QkxFRBACEgwKCERJU0FCTEVEEANCGqoCF0M5UHJvdG9idWYuRHRvLk5laWdo",
            "Ym9yYgZwcm90bzM="));
      // The property-name list must name NeighborNotification's properties in field order: field 1
      // is EventSourceMetaData through field 4, NotificationType.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
        new pbr::FileDescriptor[] { global::Google.Protobuf.WellKnownTypes.TimestampReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, global::DrariRia.Dto.MetaDataReflection.Descriptor, global::DrariRia.Dto.VirtualCircuitInstanceReflection.Descriptor, global::DrariRia.Dto.EventSourceMetaDataReflection.Descriptor, global::DrariRia.Dto.DataVersionReflection.Descriptor, },
        new pbr::GeneratedClrTypeInfo(new[] {typeof(global::DrariRia.Dto.Neighbor.NotificationChangeType), }, null, new pbr::GeneratedClrTypeInfo[] {
          new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.Neighbor.NeighborNotification), global::DrariRia.Dto.Neighbor.NeighborNotification.Parser, new[]{ "EventSourceMetaData", "NbrUserId", "Enabled", "NotificationType" }, null, null, null, null)
        }));
    }
    #endregion

  }
  #region Messages
  public sealed class NeighborNotification : pb::IMessage<NeighborNotification>
  {
    /// <summary>
    /// The parser creates a fresh instance through this factory and fills it through
    /// MergeFrom(CodedInputStream), so the parameterless constructor must leave every field at its
    /// default.
    /// </summary>
    private static readonly pb::MessageParser<NeighborNotification> _parser = new pb::MessageParser<NeighborNotification>(() => new NeighborNotification());
    /// <summary>
    /// Stays null until an unrecognised tag is read or copied in, which is why every method checks
    /// it before use.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<NeighborNotification> Parser { get { return _parser; } }
  
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 because this is the first and only message type declared in the neighbor
      // descriptor.
      get { return global::DrariRia.Dto.Neighbor.NeighborReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NeighborNotification() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NeighborNotification(NeighborNotification other) : this() {
      // Deep copy: the sub-message and unknown fields are cloned, so changing the copy never
      // reaches the original. The scalar and enum fields are copied by value.
      eventSourceMetaData_ = other.eventSourceMetaData_ != null ? other.eventSourceMetaData_.Clone() : null;
      nbrUserId_ = other.nbrUserId_;
      enabled_ = other.enabled_;
      notificationType_ = other.notificationType_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NeighborNotification Clone() {
      return new NeighborNotification(this);
    }

    /// <summary>Field number for the "eventSourceMetaData" field.</summary>
    public const int EventSourceMetaDataFieldNumber = 1;
    private global::DrariRia.Dto.EventSourceMetaData eventSourceMetaData_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.EventSourceMetaData EventSourceMetaData {
      get { return eventSourceMetaData_; }
      set {
        // A null assignment clears the field: WriteTo and CalculateSize then omit it, and Equals
        // treats it as equal only to another null.
        eventSourceMetaData_ = value;
      }
    }

    /// <summary>Field number for the "nbrUserId" field.</summary>
    public const int NbrUserIdFieldNumber = 2;
    private int nbrUserId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int NbrUserId {
      get { return nbrUserId_; }
      set {
        nbrUserId_ = value;
      }
    }

    /// <summary>Field number for the "enabled" field.</summary>
    public const int EnabledFieldNumber = 3;
    private bool enabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Enabled {
      get { return enabled_; }
      set {
        enabled_ = value;
      }
    }

    /// <summary>Field number for the "notificationType" field.</summary>
    public const int NotificationTypeFieldNumber = 4;
    /// <summary>
    /// Added is the default value, and every default check below compares against it. A
    /// notification of type Added is therefore never written to the wire, and a reader also gets
    /// Added when the field is absent.
    /// </summary>
    private global::DrariRia.Dto.Neighbor.NotificationChangeType notificationType_ = global::DrariRia.Dto.Neighbor.NotificationChangeType.Added;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.Neighbor.NotificationChangeType NotificationType {
      get { return notificationType_; }
      set {
        notificationType_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as NeighborNotification);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(NeighborNotification other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (!object.Equals(EventSourceMetaData, other.EventSourceMetaData)) return false;
      if (NbrUserId != other.NbrUserId) return false;
      if (Enabled != other.Enabled) return false;
      if (NotificationType != other.NotificationType) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // XOR of the hashes of the non-default fields, seeded with 1. Equal messages hold the same
      // non-default values, so skipping defaults keeps this consistent with Equals.
      int hash = 1;
      if (eventSourceMetaData_ != null) hash ^= EventSourceMetaData.GetHashCode();
      if (NbrUserId != 0) hash ^= NbrUserId.GetHashCode();
      if (Enabled != false) hash ^= Enabled.GetHashCode();
      if (NotificationType != global::DrariRia.Dto.Neighbor.NotificationChangeType.Added) hash ^= NotificationType.GetHashCode();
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
      if (eventSourceMetaData_ != null) {
        output.WriteRawTag(10);
        output.WriteMessage(EventSourceMetaData);
      }
      if (NbrUserId != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(NbrUserId);
      }
      if (Enabled != false) {
        output.WriteRawTag(24);
        output.WriteBool(Enabled);
      }
      if (NotificationType != global::DrariRia.Dto.Neighbor.NotificationChangeType.Added) {
        output.WriteRawTag(32);
        output.WriteEnum((int) NotificationType);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // Must count exactly what WriteTo emits. Every tag here fits in one byte, which is the
      // leading 1 in each term.
      if (eventSourceMetaData_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(EventSourceMetaData);
      }
      if (NbrUserId != 0) {
        // Example: NbrUserId = 300 needs a two-byte varint, adding 3. A negative id is
        // sign-extended to ten bytes, adding 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(NbrUserId);
      }
      if (Enabled != false) {
        // A bool is always one varint byte after its one-byte tag.
        size += 1 + 1;
      }
      if (NotificationType != global::DrariRia.Dto.Neighbor.NotificationChangeType.Added) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) NotificationType);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(NeighborNotification other) {
      if (other == null) {
        return;
      }
      // The sub-message is merged field by field into the existing one, which is created empty if
      // absent, instead of being replaced.
      if (other.eventSourceMetaData_ != null) {
        if (eventSourceMetaData_ == null) {
          EventSourceMetaData = new global::DrariRia.Dto.EventSourceMetaData();
        }
        EventSourceMetaData.MergeFrom(other.EventSourceMetaData);
      }
      // Scalars are copied only when the source holds a non-default value, so merging can never
      // reset a field back to 0, false or Added.
      if (other.NbrUserId != 0) {
        NbrUserId = other.NbrUserId;
      }
      if (other.Enabled != false) {
        Enabled = other.Enabled;
      }
      if (other.NotificationType != global::DrariRia.Dto.Neighbor.NotificationChangeType.Added) {
        NotificationType = other.NotificationType;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the enclosing length-limited message,
      // which ends the loop. A repeated field 1 merges into the existing sub-message, and later
      // scalar entries overwrite earlier ones.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unknown tags, including a known field number arriving with an unexpected wire type
            // (field 2 as tag 18, for example), are stored rather than dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (eventSourceMetaData_ == null) {
              EventSourceMetaData = new global::DrariRia.Dto.EventSourceMetaData();
            }
            input.ReadMessage(EventSourceMetaData);
            break;
          }
          case 16: {
            NbrUserId = input.ReadInt32();
            break;
          }
          case 24: {
            Enabled = input.ReadBool();
            break;
          }
          case 32: {
            // The raw number is cast without a range check, so a value outside the declared enum
            // members is kept as is and written back unchanged by WriteTo.
            NotificationType = (global::DrariRia.Dto.Neighbor.NotificationChangeType) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

  #endregion
  
}

#endregion Designer generated code

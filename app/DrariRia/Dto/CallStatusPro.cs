/*
 * Defines two protobuf message classes, ActiveStatus and ActiveStatusRequest, where ActiveStatus
 * holds a list of CallStatus entries and can nest an ActiveStatusRequest. Each class parses itself
 * tag by tag from a CodedInputStream, writes itself with WriteTo, and reports its encoded length
 * through CalculateSize, which must count exactly the bytes that WriteTo emits. Scalars equal to
 * zero and null nested messages are left off the wire, so a reader cannot tell an unset field from
 * a zero. Tags the read loops do not handle are kept in _unknownFields and written back out, so a
 * parse followed by a reserialize preserves them.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
#region Messages

namespace DrariRia.Dto {
  public sealed partial class ActiveStatus : pb::IMessage<ActiveStatus>
      , pb::IMessage
  {
    /// <summary>
    /// Stays null until an unrecognized tag is read. It is written after the known fields, so
    /// unrecognized data survives a round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// Raw tags used below are derived from these numbers as (number &lt;&lt; 3) | wire type; for
    /// example, field 1 read as a varint gives tag 8.
    /// </summary>
    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;

    public const int ActiveCallsFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2 with wire type 2 (length-delimited). It must match the case 18 branch in
    /// MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.CallStatus> _repeated_activeCalls_codec
        = pb::FieldCodec.ForMessage(18, global::DrariRia.Dto.CallStatus.Parser);
    /// <summary>
    /// Only the copy constructor reassigns this field. Callers change entries through ActiveCalls,
    /// which has no setter.
    /// </summary>
    private readonly pbc::RepeatedField<global::DrariRia.Dto.CallStatus> activeCalls_ = new pbc::RepeatedField<global::DrariRia.Dto.CallStatus>();

    public const int TsNowFieldNumber = 3;
    private long tsNow_;

    public const int ActiveStatusRequestFieldNumber = 4;
    /// <summary>
    /// Null means the nested request is absent. WriteTo, CalculateSize and GetHashCode test this
    /// field rather than the property.
    /// </summary>
    private global::DrariRia.Dto.ActiveStatusRequest activeStatusRequest_;

    /// <summary>
    /// A single shared parser whose factory yields an empty message; parsing then fills that
    /// message through MergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<ActiveStatus> _parser = new pb::MessageParser<ActiveStatus>(() => new ActiveStatus());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ActiveStatus> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 into the message types of the CallStatusReflection descriptor, so it has to line
      // up with the order of messages in that descriptor.
      get { return global::DrariRia.Dto.CallStatusReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ActiveStatus() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ActiveStatus(ActiveStatus other) : this() {
      messageVersion_ = other.messageVersion_;
      // The list and the nested request are cloned rather than shared, so the copy gets its own
      // list and its own request object.
      activeCalls_ = other.activeCalls_.Clone();
      tsNow_ = other.tsNow_;
      activeStatusRequest_ = other.activeStatusRequest_ != null ? other.activeStatusRequest_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ActiveStatus Clone() {
      return new ActiveStatus(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::DrariRia.Dto.CallStatus> ActiveCalls {
      get { return activeCalls_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long TsNow {
      get { return tsNow_; }
      set {
        tsNow_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.ActiveStatusRequest ActiveStatusRequest {
      get { return activeStatusRequest_; }
      set {
        activeStatusRequest_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ActiveStatus);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ActiveStatus other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      // RepeatedField equality compares entries in order, so the same calls in a different order
      // make the two messages unequal.
      if(!activeCalls_.Equals(other.activeCalls_)) return false;
      if (TsNow != other.TsNow) return false;
      if (!object.Equals(ActiveStatusRequest, other.ActiveStatusRequest)) return false;
      // Unknown fields take part in equality, so equal known fields with different unrecognized
      // data still compare unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Zero scalars are left out of the hash just as they are left off the wire. The list is
      // always mixed in, even when it is empty.
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      hash ^= activeCalls_.GetHashCode();
      if (TsNow != 0L) hash ^= TsNow.GetHashCode();
      if (activeStatusRequest_ != null) hash ^= ActiveStatusRequest.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as JSON text for diagnostics.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Fields are written in ascending field number. A MessageVersion of 0 writes nothing, and a
      // reader falls back to 0.
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      // Writes each CallStatus as tag 18, then its length, then its bytes. An empty list writes
      // nothing.
      activeCalls_.WriteTo(output, _repeated_activeCalls_codec);
      if (TsNow != 0L) {
        output.WriteRawTag(24);
        output.WriteInt64(TsNow);
      }
      if (activeStatusRequest_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(ActiveStatusRequest);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Mirrors WriteTo. Each leading 1 is the tag byte, since field numbers below 16 fit in one
      // byte; for example, MessageVersion = 5 adds 1 + 1 = 2 bytes, and TsNow = 300 adds 1 + 2 =
      // 3.
      int size = 0;
      if (MessageVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      size += activeCalls_.CalculateSize(_repeated_activeCalls_codec);
      if (TsNow != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(TsNow);
      }
      if (activeStatusRequest_ != null) {
        // ComputeMessageSize counts the length prefix as well as the nested message's own bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ActiveStatusRequest);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ActiveStatus other) {
      // Merging null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Only non-zero scalars overwrite, so a zero in other never clears a value already set here.
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      // Lists append rather than replace: merging 3 calls into a message that holds 2 leaves 5.
      activeCalls_.Add(other.activeCalls_);
      if (other.TsNow != 0L) {
        TsNow = other.TsNow;
      }
      // The nested request merges field by field into the existing instance. A new one is created
      // first only when this side has none.
      if (other.activeStatusRequest_ != null) {
        if (activeStatusRequest_ == null) {
          ActiveStatusRequest = new global::DrariRia.Dto.ActiveStatusRequest();
        }
        ActiveStatusRequest.MergeFrom(other.ActiveStatusRequest);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not matched below is kept, including a known field number arriving with
            // another wire type, such as field 1 as tag 10.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // If tag 8 repeats, the later value overwrites the earlier one, so the last occurrence
            // wins.
            MessageVersion = input.ReadInt32();
            break;
          }
          case 18: {
            // Appends the CallStatus entries read with the codec, so repeated occurrences
            // accumulate.
            activeCalls_.AddEntriesFrom(input, _repeated_activeCalls_codec);
            break;
          }
          case 24: {
            TsNow = input.ReadInt64();
            break;
          }
          case 34: {
            // A second occurrence of field 4 merges into the request already read instead of
            // replacing it.
            if (activeStatusRequest_ == null) {
              ActiveStatusRequest = new global::DrariRia.Dto.ActiveStatusRequest();
            }
            input.ReadMessage(ActiveStatusRequest);
            break;
          }
        }
      }
    }

  }

  public sealed partial class ActiveStatusRequest : pb::IMessage<ActiveStatusRequest>
      , pb::IMessage
  {
    private pb::UnknownFieldSet _unknownFields;

    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;

    public const int CorrelationFieldNumber = 2;
    private global::DrariRia.Dto.CTIRequestCorrelation correlation_;

    private static readonly pb::MessageParser<ActiveStatusRequest> _parser = new pb::MessageParser<ActiveStatusRequest>(() => new ActiveStatusRequest());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ActiveStatusRequest> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 2 into the CallStatusReflection message types, next to ActiveStatus at index 1.
      get { return global::DrariRia.Dto.CallStatusReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ActiveStatusRequest() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ActiveStatusRequest(ActiveStatusRequest other) : this() {
      messageVersion_ = other.messageVersion_;
      // The correlation is cloned, so the copy owns its own instance.
      correlation_ = other.correlation_ != null ? other.correlation_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ActiveStatusRequest Clone() {
      return new ActiveStatusRequest(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.CTIRequestCorrelation Correlation {
      get { return correlation_; }
      set {
        correlation_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ActiveStatusRequest);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ActiveStatusRequest other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      // object.Equals treats two null correlations as equal and otherwise defers to the
      // correlation's own Equals.
      if (!object.Equals(Correlation, other.Correlation)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (correlation_ != null) hash ^= Correlation.GetHashCode();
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
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      if (correlation_ != null) {
        // Tag 18 is field 2, length-delimited: the correlation goes out as its length followed by
        // its bytes.
        output.WriteRawTag(18);
        output.WriteMessage(Correlation);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (MessageVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (correlation_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Correlation);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ActiveStatusRequest other) {
      if (other == null) {
        return;
      }
      // As in ActiveStatus, a zero version in other leaves this message's version unchanged.
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      if (other.correlation_ != null) {
        if (correlation_ == null) {
          Correlation = new global::DrariRia.Dto.CTIRequestCorrelation();
        }
        Correlation.MergeFrom(other.Correlation);
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 18: {
            // Repeated correlation fields on the wire merge into one instance rather than keeping
            // only the last.
            if (correlation_ == null) {
              Correlation = new global::DrariRia.Dto.CTIRequestCorrelation();
            }
            input.ReadMessage(Correlation);
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code

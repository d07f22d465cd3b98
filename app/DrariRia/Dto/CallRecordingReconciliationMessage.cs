/*
 * Holds one call recording reconciliation record as an eleven-field protobuf message and converts
 * it to and from the protobuf binary format. WriteTo and CalculateSize walk the fields in number
 * order and skip any field still at its default (zero, empty string, the Unknown enum member or a
 * null Timestamp), so the two must agree on which fields count as present.
 * MergeFrom(CodedInputStream) reverses WriteTo by dispatching on each wire tag.
 * MergeFrom(message), the copy constructor and Clone combine or duplicate in-memory instances.
 * Tags the switch does not recognise are kept in _unknownFields, which every one of these paths,
 * plus Equals and GetHashCode, carries along.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  /// <summary>
  /// Every field is exposed through a plain getter and setter, and only the two string setters
  /// check their input.
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed class CallRecordingReconciliationMessage : pb::IMessage<CallRecordingReconciliationMessage>
  {
    /// <summary>
    /// The parser creates each instance with the parameterless constructor, so parsing starts from
    /// all-default fields and then applies MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<CallRecordingReconciliationMessage> _parser = new pb::MessageParser<CallRecordingReconciliationMessage>(() => new CallRecordingReconciliationMessage());
    /// <summary>
    /// Stays null until a tag outside the switch in MergeFrom is read or another message's unknown
    /// fields are merged in, which is why WriteTo, CalculateSize and GetHashCode test it for null
    /// first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<CallRecordingReconciliationMessage> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 selects this message's entry in ReconciliationReflection's descriptor, so it
      // depends on this message's position in that file's message list.
      get { return global::DrariRia.Dto.ReconciliationReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // This explicit interface member lets code holding only an IMessage reach the same static
      // descriptor.
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CallRecordingReconciliationMessage() {
    }

    /// <summary>
    /// Copies field by field: value types and immutable strings are assigned directly, while the
    /// mutable Timestamp and the unknown-field set are cloned so later changes to them on one
    /// instance do not show up in the other.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CallRecordingReconciliationMessage(CallRecordingReconciliationMessage other) : this() {
      messageVersion_ = other.messageVersion_;
      eventName_ = other.eventName_;
      firmId_ = other.firmId_;
      username_ = other.username_;
      recordingFileName_ = other.recordingFileName_;
      source_ = other.source_;
      recordingStorage_ = other.recordingStorage_;
      // A null Timestamp stays null, which keeps the field absent when the copy is written or
      // sized.
      timestamp_ = other.timestamp_ != null ? other.timestamp_.Clone() : null;
      playbackDuration_ = other.playbackDuration_;
      transmittedSpeechDuration_ = other.transmittedSpeechDuration_;
      receivedSpeechDuration_ = other.receivedSpeechDuration_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CallRecordingReconciliationMessage Clone() {
      // Clone goes through the copy constructor, so it copies exactly as deeply as that
      // constructor does.
      return new CallRecordingReconciliationMessage(this);
    }

    /// <summary>Field number for the "messageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    /// <summary>
    /// Field 1 travels as tag 8 on the wire (1 &lt;&lt; 3 with varint wire type 0), and zero is
    /// never written.
    /// </summary>
    private int messageVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    /// <summary>Field number for the "eventName" field.</summary>
    public const int EventNameFieldNumber = 2;
    /// <summary>
    /// Unknown is the default and is treated as absent: it is skipped on write and never overwrites
    /// a set value in MergeFrom(message).
    /// </summary>
    private global::DrariRia.Dto.Event eventName_ = global::DrariRia.Dto.Event.Unknown;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.Event EventName {
      get { return eventName_; }
      set {
        eventName_ = value;
      }
    }

    /// <summary>Field number for the "firmId" field.</summary>
    public const int FirmIdFieldNumber = 3;
    private long firmId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long FirmId {
      get { return firmId_; }
      set {
        firmId_ = value;
      }
    }

    /// <summary>Field number for the "username" field.</summary>
    public const int UsernameFieldNumber = 4;
    /// <summary>
    /// Empty string rather than null is the default, so the Length checks in GetHashCode, WriteTo,
    /// CalculateSize and MergeFrom never meet null.
    /// </summary>
    private string username_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Username {
      get { return username_; }
      set {
        // CheckNotNull throws ArgumentNullException for null, which keeps that non-null rule
        // intact for any value assigned later.
        username_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "recordingFileName" field.</summary>
    public const int RecordingFileNameFieldNumber = 5;
    private string recordingFileName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string RecordingFileName {
      get { return recordingFileName_; }
      set {
        recordingFileName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "source" field.</summary>
    public const int SourceFieldNumber = 6;
    private global::DrariRia.Dto.Source source_ = global::DrariRia.Dto.Source.Unknown;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.Source Source {
      get { return source_; }
      set {
        source_ = value;
      }
    }

    /// <summary>Field number for the "recordingStorage" field.</summary>
    public const int RecordingStorageFieldNumber = 7;
    private global::DrariRia.Dto.RecordingStorage recordingStorage_ = global::DrariRia.Dto.RecordingStorage.Unknown;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.RecordingStorage RecordingStorage {
      get { return recordingStorage_; }
      set {
        recordingStorage_ = value;
      }
    }

    /// <summary>Field number for the "timestamp" field.</summary>
    public const int TimestampFieldNumber = 8;
    /// <summary>
    /// A sub-message with no default instance: null means absent, and WriteTo, CalculateSize,
    /// GetHashCode and both MergeFrom overloads test for null instead of comparing values.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp timestamp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp Timestamp {
      get { return timestamp_; }
      set {
        timestamp_ = value;
      }
    }

    /// <summary>Field number for the "playbackDuration" field.</summary>
    public const int PlaybackDurationFieldNumber = 9;
    /// <summary>
    /// Fields 9 to 11 are int64 varints. A negative value costs ten bytes on the wire because the
    /// sign extends through all 64 bits.
    /// </summary>
    private long playbackDuration_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long PlaybackDuration {
      get { return playbackDuration_; }
      set {
        playbackDuration_ = value;
      }
    }

    /// <summary>Field number for the "transmittedSpeechDuration" field.</summary>
    public const int TransmittedSpeechDurationFieldNumber = 10;
    private long transmittedSpeechDuration_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long TransmittedSpeechDuration {
      get { return transmittedSpeechDuration_; }
      set {
        transmittedSpeechDuration_ = value;
      }
    }

    /// <summary>Field number for the "receivedSpeechDuration" field.</summary>
    public const int ReceivedSpeechDurationFieldNumber = 11;
    private long receivedSpeechDuration_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long ReceivedSpeechDuration {
      get { return receivedSpeechDuration_; }
      set {
        receivedSpeechDuration_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as cast yields null for any other type, and the typed overload returns false for null.
      return Equals(other as CallRecordingReconciliationMessage);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(CallRecordingReconciliationMessage other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Each field is compared in number order and the method returns at the first difference.
      // Strings compare by value through the == operator.
      if (MessageVersion != other.MessageVersion) return false;
      if (EventName != other.EventName) return false;
      if (FirmId != other.FirmId) return false;
      if (Username != other.Username) return false;
      if (RecordingFileName != other.RecordingFileName) return false;
      if (Source != other.Source) return false;
      if (RecordingStorage != other.RecordingStorage) return false;
      // object.Equals accepts null on either side: two messages without a Timestamp are equal,
      // while one with and one without are not.
      if (!object.Equals(Timestamp, other.Timestamp)) return false;
      if (PlaybackDuration != other.PlaybackDuration) return false;
      if (TransmittedSpeechDuration != other.TransmittedSpeechDuration) return false;
      if (ReceivedSpeechDuration != other.ReceivedSpeechDuration) return false;
      // Unknown fields count as well, so two messages read from bytes that differ only in
      // unrecognised fields are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field, so a field at its default
      // contributes nothing. Equal messages therefore always produce the same hash.
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (EventName != global::DrariRia.Dto.Event.Unknown) hash ^= EventName.GetHashCode();
      if (FirmId != 0L) hash ^= FirmId.GetHashCode();
      if (Username.Length != 0) hash ^= Username.GetHashCode();
      if (RecordingFileName.Length != 0) hash ^= RecordingFileName.GetHashCode();
      if (Source != global::DrariRia.Dto.Source.Unknown) hash ^= Source.GetHashCode();
      if (RecordingStorage != global::DrariRia.Dto.RecordingStorage.Unknown) hash ^= RecordingStorage.GetHashCode();
      if (timestamp_ != null) hash ^= Timestamp.GetHashCode();
      if (PlaybackDuration != 0L) hash ^= PlaybackDuration.GetHashCode();
      if (TransmittedSpeechDuration != 0L) hash ^= TransmittedSpeechDuration.GetHashCode();
      if (ReceivedSpeechDuration != 0L) hash ^= ReceivedSpeechDuration.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Produces JSON text for logging and debugging, not the binary wire form.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Each tag is the field number shifted left three bits plus the wire type. For example, 8 is
      // field 1 as a varint, 34 is field 4 length-delimited (4 << 3 | 2), and 66 is field 8 as an
      // embedded message (8 << 3 | 2).
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      if (EventName != global::DrariRia.Dto.Event.Unknown) {
        output.WriteRawTag(16);
        // Enums are written as their int value, so a number with no named member still survives a
        // round trip.
        output.WriteEnum((int) EventName);
      }
      if (FirmId != 0L) {
        output.WriteRawTag(24);
        output.WriteInt64(FirmId);
      }
      if (Username.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Username);
      }
      if (RecordingFileName.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(RecordingFileName);
      }
      if (Source != global::DrariRia.Dto.Source.Unknown) {
        output.WriteRawTag(48);
        output.WriteEnum((int) Source);
      }
      if (RecordingStorage != global::DrariRia.Dto.RecordingStorage.Unknown) {
        output.WriteRawTag(56);
        output.WriteEnum((int) RecordingStorage);
      }
      if (timestamp_ != null) {
        output.WriteRawTag(66);
        // WriteMessage puts the Timestamp's length before its bytes, which is why CalculateSize
        // uses ComputeMessageSize here rather than the bare message size.
        output.WriteMessage(Timestamp);
      }
      if (PlaybackDuration != 0L) {
        output.WriteRawTag(72);
        output.WriteInt64(PlaybackDuration);
      }
      if (TransmittedSpeechDuration != 0L) {
        output.WriteRawTag(80);
        output.WriteInt64(TransmittedSpeechDuration);
      }
      if (ReceivedSpeechDuration != 0L) {
        output.WriteRawTag(88);
        output.WriteInt64(ReceivedSpeechDuration);
      }
      // Unknown fields are appended after all known ones, so re-serializing keeps data this class
      // does not model.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Every tag in this message is below 128 and takes one varint byte, hence the 1 + in each
      // branch. For example, MessageVersion = 300 encodes in two bytes and adds 3 in total.
      int size = 0;
      if (MessageVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (EventName != global::DrariRia.Dto.Event.Unknown) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) EventName);
      }
      if (FirmId != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(FirmId);
      }
      if (Username.Length != 0) {
        // ComputeStringSize counts the UTF-8 byte length plus its length prefix, so a
        // three-character ASCII username adds 1 + 1 + 3 = 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Username);
      }
      if (RecordingFileName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RecordingFileName);
      }
      if (Source != global::DrariRia.Dto.Source.Unknown) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) Source);
      }
      if (RecordingStorage != global::DrariRia.Dto.RecordingStorage.Unknown) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) RecordingStorage);
      }
      if (timestamp_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Timestamp);
      }
      if (PlaybackDuration != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(PlaybackDuration);
      }
      if (TransmittedSpeechDuration != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(TransmittedSpeechDuration);
      }
      if (ReceivedSpeechDuration != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(ReceivedSpeechDuration);
      }
      // Each condition here mirrors the one in WriteTo, so the size matches the bytes actually
      // written.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CallRecordingReconciliationMessage other) {
      // A null source is ignored rather than rejected.
      if (other == null) {
        return;
      }
      // Only non-default values are copied, so a merge can never reset a field to zero, empty or
      // Unknown. For example, merging a message with FirmId 0 into one with FirmId 42 keeps 42.
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      if (other.EventName != global::DrariRia.Dto.Event.Unknown) {
        EventName = other.EventName;
      }
      if (other.FirmId != 0L) {
        FirmId = other.FirmId;
      }
      if (other.Username.Length != 0) {
        Username = other.Username;
      }
      if (other.RecordingFileName.Length != 0) {
        RecordingFileName = other.RecordingFileName;
      }
      if (other.Source != global::DrariRia.Dto.Source.Unknown) {
        Source = other.Source;
      }
      if (other.RecordingStorage != global::DrariRia.Dto.RecordingStorage.Unknown) {
        RecordingStorage = other.RecordingStorage;
      }
      // The Timestamp is merged into the existing one, which is created first if absent, rather
      // than replaced. The target keeps its own instance, and only the parts set in other's
      // Timestamp change.
      if (other.timestamp_ != null) {
        if (timestamp_ == null) {
          Timestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        Timestamp.MergeFrom(other.Timestamp);
      }
      if (other.PlaybackDuration != 0L) {
        PlaybackDuration = other.PlaybackDuration;
      }
      if (other.TransmittedSpeechDuration != 0L) {
        TransmittedSpeechDuration = other.TransmittedSpeechDuration;
      }
      if (other.ReceivedSpeechDuration != 0L) {
        ReceivedSpeechDuration = other.ReceivedSpeechDuration;
      }
      // Both unknown-field sets are combined, and null on either side is accepted.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed below, including a known field number sent with a different wire
            // type, is stored in _unknownFields instead of raising an error.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // A field that appears more than once overwrites the earlier value, so the last
            // occurrence wins for scalars and strings.
            MessageVersion = input.ReadInt32();
            break;
          }
          case 16: {
            // The cast keeps unrecognised enum numbers as they are instead of mapping them to
            // Unknown.
            EventName = (global::DrariRia.Dto.Event) input.ReadEnum();
            break;
          }
          case 24: {
            FirmId = input.ReadInt64();
            break;
          }
          case 34: {
            Username = input.ReadString();
            break;
          }
          case 42: {
            RecordingFileName = input.ReadString();
            break;
          }
          case 48: {
            Source = (global::DrariRia.Dto.Source) input.ReadEnum();
            break;
          }
          case 56: {
            RecordingStorage = (global::DrariRia.Dto.RecordingStorage) input.ReadEnum();
            break;
          }
          case 66: {
            // Repeated Timestamp entries merge into one instance rather than replacing each other.
            if (timestamp_ == null) {
              Timestamp = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(Timestamp);
            break;
          }
          case 72: {
            PlaybackDuration = input.ReadInt64();
            break;
          }
          case 80: {
            TransmittedSpeechDuration = input.ReadInt64();
            break;
          }
          case 88: {
            ReceivedSpeechDuration = input.ReadInt64();
            break;
          }
        }
      }
    }

  }
}

#endregion Designer generated code

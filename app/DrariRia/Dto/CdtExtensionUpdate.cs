/*
 * Holds one protobuf update message with a version number, two flags, a notes string and an
 * optional recording option id, and converts it to and from the protobuf wire format. Reading goes
 * through Parser, which creates an empty instance and calls MergeFrom(CodedInputStream). Writing
 * uses CalculateSize and WriteTo, which skip fields at their default values. Fields with tags the
 * class does not recognize are kept in _unknownFields and written back out, so a message passes
 * through without losing data. Clone, Equals and GetHashCode cover the same five fields plus the
 * unknown set.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  #region Messages
  public sealed class CdtExtensionUpdate : pb::IMessage<CdtExtensionUpdate>
  {
    /// <summary>
    /// The factory makes each parse start from a fresh default instance.
    /// </summary>
    private static readonly pb::MessageParser<CdtExtensionUpdate> _parser = new pb::MessageParser<CdtExtensionUpdate>(() => new CdtExtensionUpdate());
    private global::Google.Protobuf.UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<CdtExtensionUpdate> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Looked up by position: index 2 of the message types in the CdtExtensionPbxReflection file
      // descriptor.
      get { return global::DrariRia.Dto.CdtExtensionPbxReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtExtensionUpdate() {
    }

    /// <summary>
    /// Strings are immutable and the id is a nullable value, so only the unknown field set needs a
    /// real clone for the copy to be independent of the source.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtExtensionUpdate(CdtExtensionUpdate other) : this() {
      messageVersion_ = other.messageVersion_;
      enableCh_ = other.enableCh_;
      monitor_ = other.monitor_;
      notes_ = other.notes_;
      RecordingOptionId = other.RecordingOptionId;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtExtensionUpdate Clone() {
      return new CdtExtensionUpdate(this);
    }

    /// <summary>Field number for the "messageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    /// <summary>Field number for the "enableCh" field.</summary>
    public const int EnableChFieldNumber = 2;
    private bool enableCh_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool EnableCh {
      get { return enableCh_; }
      set {
        enableCh_ = value;
      }
    }

    /// <summary>Field number for the "monitor" field.</summary>
    public const int MonitorFieldNumber = 3;
    private bool monitor_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Monitor {
      get { return monitor_; }
      set {
        monitor_ = value;
      }
    }

    /// <summary>Field number for the "notes" field.</summary>
    public const int NotesFieldNumber = 4;
    private string notes_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Notes {
      get { return notes_; }
      set {
        // Null is rejected, so Notes is never null and the Length checks elsewhere need no null
        // guard; an empty string means unset.
        notes_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "recordingOptionId" field.</summary>
    public const int RecordingOptionIdFieldNumber = 5;
    /// <summary>
    /// Tag 42 is field 5 with wire type 2. The id travels as an Int32Value wrapper message, which
    /// is how null (field absent) is told apart from an explicit 0.
    /// </summary>
    private static readonly pb::FieldCodec<int?> _single_recordingOptionId_codec = pb::FieldCodec.ForStructWrapper<int>(42);
    private int? recordingOptionId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int? RecordingOptionId {
      get { return recordingOptionId_; }
      set {
        recordingOptionId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as CdtExtensionUpdate);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(CdtExtensionUpdate other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      if (EnableCh != other.EnableCh) return false;
      if (Monitor != other.Monitor) return false;
      if (Notes != other.Notes) return false;
      if (RecordingOptionId != other.RecordingOptionId) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Default-valued fields are skipped, which stays consistent with Equals, and a null id
      // contributes nothing.
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (EnableCh != false) hash ^= EnableCh.GetHashCode();
      if (Monitor != false) hash ^= Monitor.GetHashCode();
      if (Notes.Length != 0) hash ^= Notes.GetHashCode();
      if (recordingOptionId_ != null) hash ^= RecordingOptionId.GetHashCode();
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
      // Each raw tag is the field number shifted left by three plus the wire type: 8, 16 and 24
      // are fields 1 to 3 as varints, and 34 is field 4 length-prefixed.
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      if (EnableCh != false) {
        output.WriteRawTag(16);
        output.WriteBool(EnableCh);
      }
      if (Monitor != false) {
        output.WriteRawTag(24);
        output.WriteBool(Monitor);
      }
      if (Notes.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Notes);
      }
      if (recordingOptionId_ != null) {
        _single_recordingOptionId_codec.WriteTagAndValue(output, RecordingOptionId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (MessageVersion != 0) {
        // One byte for the tag plus the varint length; for example, 300 takes two bytes so the
        // field costs 3, and a negative version takes 10.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (EnableCh != false) {
        // Tag byte plus a single byte for the bool.
        size += 1 + 1;
      }
      if (Monitor != false) {
        size += 1 + 1;
      }
      if (Notes.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Notes);
      }
      if (recordingOptionId_ != null) {
        size += _single_recordingOptionId_codec.CalculateSizeWithTag(RecordingOptionId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CdtExtensionUpdate other) {
      if (other == null) {
        return;
      }
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      if (other.EnableCh != false) {
        EnableCh = other.EnableCh;
      }
      if (other.Monitor != false) {
        Monitor = other.Monitor;
      }
      if (other.Notes.Length != 0) {
        Notes = other.Notes;
      }
      // If the other message carries an id, it replaces ours unless we already have one and the
      // incoming value is 0. For example, ours 5 and other 0 keeps 5, while ours null and other 0
      // becomes 0.
      if (other.recordingOptionId_ != null) {
        if (recordingOptionId_ == null || other.RecordingOptionId != 0) {
          RecordingOptionId = other.RecordingOptionId;
        }
      }
      // Unknown fields from both sides are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; a repeated field simply
      // overwrites the earlier value.
      while ((tag = input.ReadTag()) != 0) {
      if(tag == 8) {
        MessageVersion = input.ReadInt32();
        continue;
      }
      if(tag == 16) {
        EnableCh = input.ReadBool();
        continue;
      }
      if(tag == 24) {
        Monitor = input.ReadBool();
        continue;
      }
      if(tag == 34) {
        Notes = input.ReadString();
        continue;
      }
      if(tag == 42) {
        int? value = _single_recordingOptionId_codec.Read(input);
          // Same rule as merging from another message: a read 0 does not overwrite an id that is
          // already set.
          if (recordingOptionId_ == null || value != 0) {
            RecordingOptionId = value;
          }
        continue;
      }
        // Any other tag is kept whole in _unknownFields so that WriteTo can emit it again.
        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
      }
    }
  }

  #endregion

}

#endregion Designer generated code

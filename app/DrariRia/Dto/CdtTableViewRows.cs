/*
 * Holds a message made of an integer version and an ordered list of row messages, and converts it
 * to and from the protobuf wire format. Reading goes through Parser or
 * MergeFrom(CodedInputStream), which dispatches on each tag. Writing pairs CalculateSize with
 * WriteTo, and the two must agree on which fields are emitted. A version of 0 counts as unset: it
 * is not written, sized or merged over an existing value. Fields that are not recognised are kept
 * and written back out.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  public sealed class CdtTableViewRows : pb::IMessage<CdtTableViewRows>
  {
    private static readonly pb::MessageParser<CdtTableViewRows> _parser = new pb::MessageParser<CdtTableViewRows>(() => new CdtTableViewRows());
    /// <summary>
    /// Stays null until an unrecognised field is read or merged in, so the hashing, writing and
    /// sizing code test it before use.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<CdtTableViewRows> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Takes the second message type (index 1) of the CdtTableViewRowReflection descriptor, so
      // that descriptor must list its messages in matching order.
      get { return global::DrariRia.Dto.CdtTableViewRowReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtTableViewRows() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtTableViewRows(CdtTableViewRows other) : this() {
      messageVersion_ = other.messageVersion_;
      // Gives the copy its own list, so adding or removing rows on one instance leaves the other's
      // list unchanged.
      tableViewRow_ = other.tableViewRow_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtTableViewRows Clone() {
      return new CdtTableViewRows(this);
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

    /// <summary>Field number for the "tableViewRow" field.</summary>
    public const int TableViewRowFieldNumber = 2;
    /// <summary>
    /// Tag 18 is field 2 with wire type 2, length-delimited: (2 &lt;&lt; 3) | 2 = 18. Each row is
    /// written and read as its own length-prefixed message under this tag.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.CdtTableViewRow> _repeated_tableViewRow_codec
        = pb::FieldCodec.ForMessage(18, global::DrariRia.Dto.CdtTableViewRow.Parser);
    private readonly pbc::RepeatedField<global::DrariRia.Dto.CdtTableViewRow> tableViewRow_ = new pbc::RepeatedField<global::DrariRia.Dto.CdtTableViewRow>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::DrariRia.Dto.CdtTableViewRow> TableViewRow {
      get { return tableViewRow_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as CdtTableViewRows);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(CdtTableViewRows other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      // Compares rows pairwise in order, so the same rows in a different order make the messages
      // unequal.
      if(!tableViewRow_.Equals(other.tableViewRow_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      hash ^= tableViewRow_.GetHashCode();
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
        // Tag 8 is field 1 with varint wire type 0: (1 << 3) | 0 = 8.
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      tableViewRow_.WriteTo(output, _repeated_tableViewRow_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (MessageVersion != 0) {
        // One tag byte plus the varint; for example, version 5 takes 1 + 1 = 2 bytes, while a
        // negative version is sign-extended to a 10-byte varint, giving 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      size += tableViewRow_.CalculateSize(_repeated_tableViewRow_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CdtTableViewRows other) {
      if (other == null) {
        return;
      }
      // A version of 0 in other counts as unset, so it never overwrites a non-zero version here.
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      // Appends rather than replaces: merging a message with 3 rows into one with 2 leaves 5 rows,
      // with the original 2 first.
      tableViewRow_.Add(other.tableViewRow_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; empty input leaves every
      // property at its default.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unrecognised tags are stored instead of discarded so WriteTo can emit them again.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 18: {
            tableViewRow_.AddEntriesFrom(input, _repeated_tableViewRow_codec);
            break;
          }
        }
      }
    }
  }

}

#endregion Designer generated code

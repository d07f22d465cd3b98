/*
 * Holds one version value that is either a 64-bit number or a string, never both, and converts it
 * to and from protobuf binary form. Both properties share one object slot plus a case marker, so
 * setting either replaces the other. Reads, equality, hashing, size calculation and writing all
 * check the case marker rather than the value. Parsing sends the two known tags to the setters and
 * keeps any other tag as an unknown field, which WriteTo and CalculateSize add after the known
 * field so that a round trip keeps it.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  #region Messages
  /// <summary>
  /// Data version information
  /// </summary>
  public sealed class DataVersion : pb::IMessage<DataVersion>
  {
    /// <summary>
    /// Shared parser whose factory creates an empty instance; bytes are then merged into that
    /// instance through MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<DataVersion> _parser = new pb::MessageParser<DataVersion>(() => new DataVersion());
    /// <summary>
    /// Fields with unrecognised tags; stays null until the first one is read or merged, which is
    /// why each use checks for null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<DataVersion> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::DrariRia.Dto.DataVersionReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DataVersion() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DataVersion(DataVersion other) : this() {
      // Only the active alternative is copied, so a source with case None gives an empty copy;
      // going through the setters also sets the case marker.
      switch (other.VerOneOfCase) {
        case VerOneOfOneofCase.DataVersionNumeric:
          DataVersionNumeric = other.DataVersionNumeric;
          break;
        case VerOneOfOneofCase.DataVersionNonNumeric:
          DataVersionNonNumeric = other.DataVersionNonNumeric;
          break;
      }

      // The unknown set goes through UnknownFieldSet.Clone instead of sharing the reference, so
      // later merges into one message do not change the other.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DataVersion Clone() {
      return new DataVersion(this);
    }

    public const int DataVersionNumericFieldNumber = 1;
    /// <summary>
    /// The version of the data
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long DataVersionNumeric {
      // Returns 0 when the string case or no case is active, so a 0 here does not show whether the
      // number was set; check VerOneOfCase for that.
      get { return verOneOfCase_ == VerOneOfOneofCase.DataVersionNumeric ? (long) verOneOf_ : 0L; }
      set {
        verOneOf_ = value;
        verOneOfCase_ = VerOneOfOneofCase.DataVersionNumeric;
      }
    }

    public const int DataVersionNonNumericFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DataVersionNonNumeric {
      get { return verOneOfCase_ == VerOneOfOneofCase.DataVersionNonNumeric ? (string) verOneOf_ : ""; }
      set {
        // CheckNotNull throws on null, so the slot holds a non-null string while this case is
        // active, and the getter can cast without a null check.
        verOneOf_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        verOneOfCase_ = VerOneOfOneofCase.DataVersionNonNumeric;
      }
    }

    /// <summary>
    /// Storage for both alternatives, a boxed long or a string, read back only through the getter
    /// that matches the case.
    /// </summary>
    private object verOneOf_;
    /// <summary>Enum of possible cases for the "VerOneOf" oneof.</summary>
    public enum VerOneOfOneofCase {
      None = 0,
      DataVersionNumeric = 1,
      DataVersionNonNumeric = 2,
    }
    private VerOneOfOneofCase verOneOfCase_ = VerOneOfOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public VerOneOfOneofCase VerOneOfCase {
      get { return verOneOfCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearVerOneOf() {
      // Both are reset so the getters fall back to 0 and the empty string.
      verOneOfCase_ = VerOneOfOneofCase.None;
      verOneOf_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as DataVersion);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(DataVersion other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The getters alone cannot tell an explicit 0 from an empty message, because both read 0 and
      // ""; the case check below separates them, so numeric 0 against None returns false there.
      if (DataVersionNumeric != other.DataVersionNumeric) return false;
      if (DataVersionNonNumeric != other.DataVersionNonNumeric) return false;
      if (VerOneOfCase != other.VerOneOfCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Only the active alternative is hashed, and the case number is folded in, which keeps the
      // hash consistent with Equals.
      if (verOneOfCase_ == VerOneOfOneofCase.DataVersionNumeric) hash ^= DataVersionNumeric.GetHashCode();
      if (verOneOfCase_ == VerOneOfOneofCase.DataVersionNonNumeric) hash ^= DataVersionNonNumeric.GetHashCode();
      hash ^= (int) verOneOfCase_;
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
      // Presence is judged by the case, not the value, so a numeric 0 that was set is still
      // written. Tag 8 is field 1 as a varint, and 18 is field 2 as length-delimited.
      if (verOneOfCase_ == VerOneOfOneofCase.DataVersionNumeric) {
        output.WriteRawTag(8);
        output.WriteInt64(DataVersionNumeric);
      }
      if (verOneOfCase_ == VerOneOfOneofCase.DataVersionNonNumeric) {
        output.WriteRawTag(18);
        output.WriteString(DataVersionNonNumeric);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (verOneOfCase_ == VerOneOfOneofCase.DataVersionNumeric) {
        // One tag byte plus the varint length: 300 needs 2 bytes, giving 3, and a negative value
        // takes 10. This must match what WriteTo emits.
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(DataVersionNumeric);
      }
      if (verOneOfCase_ == VerOneOfOneofCase.DataVersionNonNumeric) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DataVersionNonNumeric);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(DataVersion other) {
      if (other == null) {
        return;
      }
      // A source with case None leaves this value alone; otherwise the source's alternative
      // replaces this one, even if it is of the other kind.
      switch (other.VerOneOfCase) {
        case VerOneOfOneofCase.DataVersionNumeric:
          DataVersionNumeric = other.DataVersionNumeric;
          break;
        case VerOneOfOneofCase.DataVersionNonNumeric:
          DataVersionNonNumeric = other.DataVersionNonNumeric;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. If both tags appear, the
      // last one read wins, because each setter switches the case.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
            default:
              // Unrecognised tags are kept, not dropped, so that WriteTo can write them out again.
              _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
              break;
            case 8: {
              DataVersionNumeric = input.ReadInt64();
              break;
            }
            case 18: {
              DataVersionNonNumeric = input.ReadString();
              break;
            }
          }
      }
    }

  }

  #endregion

}

#endregion Designer generated code

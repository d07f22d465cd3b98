/*
 * Carries one integer input level as a protocol message. The value lives in inputLevel_: WriteTo
 * and CalculateSize emit it only when it is non-zero, and MergeFrom(CodedInputStream) reads it
 * back by its tag. Any field the parser does not recognise is kept in _unknownFields, so it
 * survives a read and write round trip. Clone and the copy constructor carry both the level and
 * the unknown fields, and Equals and GetHashCode compare both.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  public sealed class IntercomInputLevel : pb::IMessage<IntercomInputLevel>
  {
    /// <summary>
    /// Stays null until an unrecognised field is read or merged, and each method that touches it
    /// handles the null case.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "input_level" field.</summary>
    public const int InputLevelFieldNumber = 1;
    private int inputLevel_;

    /// <summary>
    /// A single shared parser whose factory lambda gives every parse a fresh, empty message to
    /// fill.
    /// </summary>
    private static readonly pb::MessageParser<IntercomInputLevel> _parser = new pb::MessageParser<IntercomInputLevel>(() => new IntercomInputLevel());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<IntercomInputLevel> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 44 picks this message's entry in the schema's list of message types, so it must
      // match the message's position in that list.
      get { return global::C9LocalController.Protocol.MessagesReflection.Descriptor.MessageTypes[44]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IntercomInputLevel() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IntercomInputLevel(IntercomInputLevel other) : this() {
      inputLevel_ = other.inputLevel_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IntercomInputLevel Clone() {
      return new IntercomInputLevel(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int InputLevel {
      get { return inputLevel_; }
      set {
        inputLevel_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as IntercomInputLevel);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(IntercomInputLevel other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Levels are compared by value, and unknown fields are then compared as well, so equal
      // levels alone do not make two messages equal.
      if (InputLevel != other.InputLevel) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // A level of zero is skipped, as in WriteTo, so an explicit 0 hashes the same as an unset
      // level.
      if (InputLevel != 0) hash ^= InputLevel.GetHashCode();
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
      // Tag 8 is field 1 with wire type 0 (varint): (1 << 3) | 0 = 8. A zero level writes nothing,
      // and a reader takes the missing field as 0.
      if (InputLevel != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(InputLevel);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (InputLevel != 0) {
        // One tag byte plus the varint. A level of 5 needs 1 + 1 = 2 bytes, while a negative level
        // is sign-extended to ten varint bytes, giving 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(InputLevel);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(IntercomInputLevel other) {
      if (other == null) {
        return;
      }
      // A zero in other cannot be told apart from unset, so it never clears a level already set
      // here.
      if (other.InputLevel != 0) {
        InputLevel = other.InputLevel;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which is what ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unrecognised tags are stored rather than dropped, so WriteTo sends them on
            // unchanged.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            InputLevel = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code

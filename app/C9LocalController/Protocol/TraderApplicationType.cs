/*
 * Wraps one enum value, TraderProductType, as a protocol message. The value is kept in
 * traderProductType_. WriteTo emits it, and CalculateSize counts it, only when it is not
 * Unspecified. MergeFrom(CodedInputStream) reads it back under tag 8 and keeps every other tag in
 * _unknownFields. Clone, Equals and GetHashCode each cover both the enum and the unknown fields,
 * so unrecognised data travels with the message.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  public sealed class TraderApplicationType : pb::IMessage<TraderApplicationType>
  {
    /// <summary>
    /// Null until something unrecognised is parsed or merged in, and every method here handles that
    /// null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "trader_product_type" field.</summary>
    public const int TraderProductTypeFieldNumber = 1;
    /// <summary>
    /// Starts at Unspecified, the value a missing field decodes to, so a new message and one parsed
    /// from empty input compare equal.
    /// </summary>
    private global::C9LocalController.Protocol.TraderProductType traderProductType_ = global::C9LocalController.Protocol.TraderProductType.Unspecified;

    /// <summary>
    /// A shared parser whose factory gives each parse a fresh message at defaults.
    /// </summary>
    private static readonly pb::MessageParser<TraderApplicationType> _parser = new pb::MessageParser<TraderApplicationType>(() => new TraderApplicationType());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<TraderApplicationType> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 43 selects this message's entry in the schema's message type list and must match its
      // position there.
      get { return global::C9LocalController.Protocol.MessagesReflection.Descriptor.MessageTypes[43]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TraderApplicationType() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TraderApplicationType(TraderApplicationType other) : this() {
      // The enum is a value type, so this copies it outright, while the unknown fields go through
      // UnknownFieldSet.Clone.
      traderProductType_ = other.traderProductType_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TraderApplicationType Clone() {
      return new TraderApplicationType(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.TraderProductType TraderProductType {
      get { return traderProductType_; }
      set {
        traderProductType_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as TraderApplicationType);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(TraderApplicationType other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Enums compare by their numeric value, so two unrecognised numbers that are equal still
      // count as equal.
      if (TraderProductType != other.TraderProductType) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Unspecified adds nothing to the hash, the same rule WriteTo uses when it skips the field.
      if (TraderProductType != global::C9LocalController.Protocol.TraderProductType.Unspecified) hash ^= TraderProductType.GetHashCode();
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
      if (TraderProductType != global::C9LocalController.Protocol.TraderProductType.Unspecified) {
        // Tag 8 is field 1 with wire type 0 (varint): (1 << 3) | 0 = 8. The enum is written as its
        // int value.
        output.WriteRawTag(8);
        output.WriteEnum((int) TraderProductType);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (TraderProductType != global::C9LocalController.Protocol.TraderProductType.Unspecified) {
        // One tag byte plus the varint of the enum's int value. Any value from 1 to 127 takes 1 +
        // 1 = 2 bytes.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) TraderProductType);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(TraderApplicationType other) {
      if (other == null) {
        return;
      }
      // Unspecified in other never overwrites a value already set here.
      if (other.TraderProductType != global::C9LocalController.Protocol.TraderProductType.Unspecified) {
        TraderProductType = other.TraderProductType;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, ending the loop, and a repeated tag 8 leaves the
      // last value read.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // The cast keeps any int, even one with no TraderProductType member, and WriteTo later
            // writes that same number back out.
            TraderProductType = (global::C9LocalController.Protocol.TraderProductType) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code

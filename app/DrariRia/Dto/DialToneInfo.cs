/*
 * Holds one protobuf message made of an int version and five strings, and converts it to and from
 * the protobuf binary wire format. Properties read and write private backing fields. WriteTo and
 * CalculateSize walk the same fields in field-number order, and both skip any field left at its
 * default (0 or empty string), so the reported size matches the bytes written.
 * MergeFrom(CodedInputStream) reads tags until the input ends and routes each one to a setter,
 * while unrecognised fields are kept in _unknownFields so they survive a round trip. Equality,
 * hashing, cloning and message merging all cover the same six fields plus that unknown-field set.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  #region Messages
  public sealed partial class DialToneInfo : pb::IMessage<DialToneInfo>
      , pb::IMessage {
    /// <summary>
    /// Fields read from input whose tag matches none of the reader's cases. It stays null until one
    /// is seen, and is written back out after the known fields.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    public const int MessageVersionFieldNumber = 1;
    /// <summary>
    /// Shared parser whose factory creates an empty message for each parse. That message is then
    /// filled through MergeFrom(CodedInputStream).
    /// </summary>
    private readonly static pb::MessageParser<DialToneInfo> __parser = new pb::MessageParser<DialToneInfo>(() => new DialToneInfo());
    private int messageVersion_;

    /// <summary>
    /// Parser
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<DialToneInfo> Parser { get { return __parser; } }

    /// <summary>
    /// Descriptor
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Takes the descriptor at position 2 of CtiComponentsReflection's message types, so this
      // message relies on holding that position.
      get { return global::DrariRia.Dto.CtiComponentsReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DialToneInfo() {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DialToneInfo(DialToneInfo other) : this() {
      messageVersion_ = other.messageVersion_;
      nearEndNumber_ = other.nearEndNumber_;
      dialedNumber_ = other.dialedNumber_;
      appearance_ = other.appearance_;
      farEndNumber_ = other.farEndNumber_;
      farEndName_ = other.farEndName_;
      // The strings can be shared because they are immutable. The unknown-field set is cloned so
      // that later merges into the copy do not reach the original's set.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Clone
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DialToneInfo Clone() {
      return new DialToneInfo(this);
    }

    public const int NearEndNumberFieldNumber = 2;
    private string nearEndNumber_ = "";

    public const int DialedNumberFieldNumber = 3;
    private string dialedNumber_ = "";

    public const int AppearanceFieldNumber = 4;
    private string appearance_ = "";

    public const int FarEndNumberFieldNumber = 5;
    private string farEndNumber_ = "";

    public const int FarEndNameFieldNumber = 6;
    private string farEndName_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string NearEndNumber {
      get { return nearEndNumber_; }
      set {
        // ProtoPreconditions throws ArgumentNullException on null. That keeps every string field
        // non-null, which lets WriteTo, CalculateSize, MergeFrom and GetHashCode read .Length
        // without a null check.
        nearEndNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DialedNumber {
      get { return dialedNumber_; }
      set {
        dialedNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Appearance {
      get { return appearance_; }
      set {
        appearance_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string FarEndNumber {
      get { return farEndNumber_; }
      set {
        farEndNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string FarEndName {
      get { return farEndName_; }
      set {
        farEndName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>
    /// Determines whether the specified message is equal to the current message.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as DialToneInfo);
    }

    /// <summary>
    /// Determines whether the specified message is equal to the current message.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(DialToneInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares field by field using ordinal string equality and stops at the first difference.
      // Unknown fields count as well, so two messages that differ only in unrecognised data are
      // not equal.
      if (MessageVersion != other.MessageVersion) return false;
      if (NearEndNumber != other.NearEndNumber) return false;
      if (DialedNumber != other.DialedNumber) return false;
      if (Appearance != other.Appearance) return false;
      if (FarEndNumber != other.FarEndNumber) return false;
      if (FarEndName != other.FarEndName) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Gets the hash code.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field, skipping defaults just as
      // WriteTo omits them. Because XOR ignores order, the same text in two different string
      // fields can cancel out or collide, and Equals makes the final decision.
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (NearEndNumber.Length != 0) hash ^= NearEndNumber.GetHashCode();
      if (DialedNumber.Length != 0) hash ^= DialedNumber.GetHashCode();
      if (Appearance.Length != 0) hash ^= Appearance.GetHashCode();
      if (FarEndNumber.Length != 0) hash ^= FarEndNumber.GetHashCode();
      if (FarEndName.Length != 0) hash ^= FarEndName.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    /// <summary>
    /// Returns a string representation of this object.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Produces JSON text of the message for logging and debugging, not for wire transfer.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes the message to the given CodedOutputStream.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Each tag byte is (field number << 3) | wire type. MessageVersion is field 1 as a varint,
      // so 1<<3|0 = 8. NearEndNumber is field 2, length-delimited, so 2<<3|2 = 18, and the next
      // strings give 26, 34, 42 and 50. A changed field number must change the tag here, in
      // CalculateSize and in the reader.
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      if (NearEndNumber.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(NearEndNumber);
      }
      if (DialedNumber.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(DialedNumber);
      }
      if (Appearance.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(Appearance);
      }
      if (FarEndNumber.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(FarEndNumber);
      }
      if (FarEndName.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(FarEndName);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Calculates the size of this object.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Must mirror WriteTo exactly. The leading 1 is the one-byte tag (every field number here is
      // under 16), and ComputeStringSize adds the length prefix plus the UTF-8 bytes.
      // NearEndNumber = "555" therefore costs 1 + 1 + 3 = 5 bytes, and MessageVersion = 2 costs 1
      // + 1 = 2.
      int size = 0;
      if (MessageVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (NearEndNumber.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(NearEndNumber);
      }
      if (DialedNumber.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DialedNumber);
      }
      if (Appearance.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Appearance);
      }
      if (FarEndNumber.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FarEndNumber);
      }
      if (FarEndName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FarEndName);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Merges another message into this one, overwriting any singular fields in this one,
    /// appending to any repeated fields, and merging any singular sub-messages.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(DialToneInfo other) {
      // A null source is treated as nothing to merge rather than as an error.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so a merge can never reset a field to 0 or empty. For
      // example, merging a message whose DialedNumber is "" leaves this DialedNumber unchanged.
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      if (other.NearEndNumber.Length != 0) {
        NearEndNumber = other.NearEndNumber;
      }
      if (other.DialedNumber.Length != 0) {
        DialedNumber = other.DialedNumber;
      }
      if (other.Appearance.Length != 0) {
        Appearance = other.Appearance;
      }
      if (other.FarEndNumber.Length != 0) {
        FarEndNumber = other.FarEndNumber;
      }
      if (other.FarEndName.Length != 0) {
        FarEndName = other.FarEndName;
      }
      // Combines both unknown-field sets so that unrecognised data from either message is kept.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Merges the fields read from the given CodedInputStream into this message.
    /// </summary>
    /// <param name="input">CodedInputStream to read the fields from.</param>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which ends the loop. When a tag repeats, the later
      // value replaces the earlier one.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unrecognised tags are kept in _unknownFields rather than causing a failure. This
            // includes a known field number sent with a different wire type, such as field 1 as
            // tag 10.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 18: {
            NearEndNumber = input.ReadString();
            break;
          }
          case 26: {
            DialedNumber = input.ReadString();
            break;
          }
          case 34: {
            Appearance = input.ReadString();
            break;
          }
          case 42: {
            FarEndNumber = input.ReadString();
            break;
          }
          case 50: {
            FarEndName = input.ReadString();
            break;
          }
        }
      }
    }
  }

  #endregion
}
#endregion

/*
 * Defines two protobuf messages with the same layout, each holding two bool fields, auto_answer as
 * field 1 and half_duplex as field 2. Each type writes a field only when it is true and counts the
 * same bytes in CalculateSize. Each reads fields back by walking wire tags, keeps unrecognized
 * tags in its own unknown-field set, and can merge another instance of its own type. Because the
 * tags and types match, bytes written from one type parse as the other.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  /// <summary>
  /// * Intercom Messages
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed partial class SetIntercomAutoAnswer : pb::IMessage<SetIntercomAutoAnswer>
  {
    /// <summary>
    /// The shared parser creates an empty SetIntercomAutoAnswer for each parse and then fills it
    /// from the input.
    /// </summary>
    private static readonly pb::MessageParser<SetIntercomAutoAnswer> _parser = new pb::MessageParser<SetIntercomAutoAnswer>(() => new SetIntercomAutoAnswer());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<SetIntercomAutoAnswer> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Returns the entry at position 35 of the reflection descriptor's message list, directly
      // after the audio-device message at 34.
      get { return global::C9LocalController.Protocol.MessagesReflection.Descriptor.MessageTypes[35]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SetIntercomAutoAnswer() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SetIntercomAutoAnswer(SetIntercomAutoAnswer other) : this() {
      // Both flags are bools, so plain assignment copies them fully; only the unknown-field set
      // needs a real clone.
      autoAnswer_ = other.autoAnswer_;
      halfDuplex_ = other.halfDuplex_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SetIntercomAutoAnswer Clone() {
      return new SetIntercomAutoAnswer(this);
    }

    /// <summary>Field number for the "auto_answer" field.</summary>
    public const int AutoAnswerFieldNumber = 1;
    /// <summary>
    /// False is the default: a false flag is never written, so on the wire false and absent look
    /// the same.
    /// </summary>
    private bool autoAnswer_;
    /// <summary>
    /// true sets auto answer, false sets manual answer
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool AutoAnswer {
      get { return autoAnswer_; }
      set {
        autoAnswer_ = value;
      }
    }

    /// <summary>Field number for the "half_duplex" field.</summary>
    public const int HalfDuplexFieldNumber = 2;
    private bool halfDuplex_;
    /// <summary>
    /// true means mode = half-duplex, false means mode = duplex
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool HalfDuplex {
      get { return halfDuplex_; }
      set {
        halfDuplex_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // An object of any other type becomes null through the 'as' cast and compares as unequal.
      return Equals(other as SetIntercomAutoAnswer);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(SetIntercomAutoAnswer other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (AutoAnswer != other.AutoAnswer) return false;
      if (HalfDuplex != other.HalfDuplex) return false;
      // Equality also needs matching unknown fields, so two messages with the same flags but
      // different unrecognized data are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only the flags that are true, where true hashes to 1. For example,
      // AutoAnswer true alone gives 1 ^ 1 = 0.
      int hash = 1;
      if (AutoAnswer != false) hash ^= AutoAnswer.GetHashCode();
      if (HalfDuplex != false) hash ^= HalfDuplex.GetHashCode();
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
      if (AutoAnswer != false) {
        // Tag 8 is (1 << 3) | 0: field 1 as a varint, followed by a single byte holding the true
        // value.
        output.WriteRawTag(8);
        output.WriteBool(AutoAnswer);
      }
      if (HalfDuplex != false) {
        // Tag 16 is (2 << 3) | 0, the varint tag for field 2.
        output.WriteRawTag(16);
        output.WriteBool(HalfDuplex);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (AutoAnswer != false) {
        // Each true flag costs one tag byte plus one value byte, so a message with both flags true
        // and no unknown fields is 4 bytes.
        size += 1 + 1;
      }
      if (HalfDuplex != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(SetIntercomAutoAnswer other) {
      // A null source is a no-op.
      if (other == null) {
        return;
      }
      // Only true values are copied, so a merge can turn a flag on but never off. For example,
      // this true merged with a source set to false stays true.
      if (other.AutoAnswer != false) {
        AutoAnswer = other.AutoAnswer;
      }
      if (other.HalfDuplex != false) {
        HalfDuplex = other.HalfDuplex;
      }
      // The source's unrecognized fields are added to this message's own set.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // The loop stops when ReadTag returns 0 at the end of the input; tags it has no case for go
      // to the default branch.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unrecognized tags are stored so that WriteTo can emit them again unchanged.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // The last occurrence wins, and an explicit false on the wire does clear the flag,
            // unlike the message merge.
            AutoAnswer = input.ReadBool();
            break;
          }
          case 16: {
            HalfDuplex = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// * Broadcast this message whenever intercom auto-answer is changed
  ///    This does not mean it's time to activate intercom in auto-answer mode.
  ///    Takes into account the available of auto_answer seckey and the auto_answer schedule.
  /// * Response to IntercomAutoAnswer is AutoAnswerInfo
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed partial class IntercomAutoAnswer : pb::IMessage<IntercomAutoAnswer>
  {
    /// <summary>
    /// The parser for this second type works like the one above, creating an empty
    /// IntercomAutoAnswer before each parse.
    /// </summary>
    private static readonly pb::MessageParser<IntercomAutoAnswer> _parser = new pb::MessageParser<IntercomAutoAnswer>(() => new IntercomAutoAnswer());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<IntercomAutoAnswer> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Returns position 36 of the same descriptor list, the next index after
      // SetIntercomAutoAnswer.
      get { return global::C9LocalController.Protocol.MessagesReflection.Descriptor.MessageTypes[36]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IntercomAutoAnswer() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IntercomAutoAnswer(IntercomAutoAnswer other) : this() {
      // Copies both bool flags by value and clones only the unknown-field set.
      autoAnswer_ = other.autoAnswer_;
      halfDuplex_ = other.halfDuplex_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IntercomAutoAnswer Clone() {
      return new IntercomAutoAnswer(this);
    }

    /// <summary>Field number for the "auto_answer" field.</summary>
    public const int AutoAnswerFieldNumber = 1;
    private bool autoAnswer_;
    /// <summary>
    /// True if 'intercom.auto_answer' secure key granted to user
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool AutoAnswer {
      get { return autoAnswer_; }
      set {
        autoAnswer_ = value;
      }
    }

    /// <summary>Field number for the "half_duplex" field.</summary>
    public const int HalfDuplexFieldNumber = 2;
    /// <summary>
    /// Like auto_answer, this flag is written only when true, so a receiver cannot tell false from
    /// absent.
    /// </summary>
    private bool halfDuplex_;
    /// <summary>
    /// True mean mode = half-duplex
    ///          False means mode = duplex
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool HalfDuplex {
      get { return halfDuplex_; }
      set {
        halfDuplex_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as IntercomAutoAnswer);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(IntercomAutoAnswer other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (AutoAnswer != other.AutoAnswer) return false;
      if (HalfDuplex != other.HalfDuplex) return false;
      // Both flags and the unknown fields have to match for two instances to be equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // The hash uses the same XOR rule as SetIntercomAutoAnswer, so all-false with no unknown
      // fields hashes to 1.
      if (AutoAnswer != false) hash ^= AutoAnswer.GetHashCode();
      if (HalfDuplex != false) hash ^= HalfDuplex.GetHashCode();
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
      // These are the same tags 8 and 16 that SetIntercomAutoAnswer uses, which is what makes the
      // two encodings interchangeable.
      if (AutoAnswer != false) {
        output.WriteRawTag(8);
        output.WriteBool(AutoAnswer);
      }
      if (HalfDuplex != false) {
        output.WriteRawTag(16);
        output.WriteBool(HalfDuplex);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (AutoAnswer != false) {
        // One tag byte plus one value byte, matching what WriteTo emits for each true flag.
        size += 1 + 1;
      }
      if (HalfDuplex != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(IntercomAutoAnswer other) {
      if (other == null) {
        return;
      }
      // A source flag set to false never clears a true flag here.
      if (other.AutoAnswer != false) {
        AutoAnswer = other.AutoAnswer;
      }
      if (other.HalfDuplex != false) {
        HalfDuplex = other.HalfDuplex;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Parsing applies on top of existing values, and the last value read for a field wins.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // Reads the flag as a varint bool, so an explicit false on the wire sets the flag back
            // to false.
            AutoAnswer = input.ReadBool();
            break;
          }
          case 16: {
            HalfDuplex = input.ReadBool();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code

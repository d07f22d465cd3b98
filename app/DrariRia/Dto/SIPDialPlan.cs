/*
 * Holds a protobuf message with a version number plus a choice of at most one of two values, a
 * string or an int, and converts it to and from the protobuf binary wire format. The choice lives
 * in a single object slot, and an enum records which value that slot holds. Each setter writes
 * both, and each getter returns its value only when the enum names it, otherwise a default.
 * WriteTo, CalculateSize, hashing and merging branch on the enum rather than on the value, so a
 * chosen value is kept and written even when it is empty or zero. Unrecognised input fields are
 * kept in _unknownFields and written after the known ones.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  #region Messages
  public sealed partial class SIPDialPlan : pb::IMessage<SIPDialPlan>
      , pb::IMessage {
    /// <summary>
    /// Fields read from input whose tag matches no case in the reader. It stays null until one
    /// arrives.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    public const int MessageVersionFieldNumber = 1;
    private readonly static pb::MessageParser<SIPDialPlan> __parser = new pb::MessageParser<SIPDialPlan>(() => new SIPDialPlan());
    private int messageVersion_;

    /// <summary>
    /// Parser
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<SIPDialPlan> Parser { get { return __parser; } }

    /// <summary>
    /// Descriptor
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Takes the descriptor at position 3 of CtiComponentsReflection's message types, so this
      // message relies on holding that position.
      get { return global::DrariRia.Dto.CtiComponentsReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Constructor
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SIPDialPlan() {
    }

    /// <summary>
    /// Constructor
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SIPDialPlan(SIPDialPlan other) : this() {
      // Copying through the setters sets the case along with the value. When the source's case is
      // None, the switch matches nothing and the copy also stays None.
      messageVersion_ = other.messageVersion_;
      switch (other.InterFirmSipDialPlanOneOfCase) {
        case InterFirmSipDialPlanOneOfOneofCase.FarEndDialPlanNumber:
          FarEndDialPlanNumber = other.FarEndDialPlanNumber;
          break;
        case InterFirmSipDialPlanOneOfOneofCase.FarEndUserId:
          FarEndUserId = other.FarEndUserId;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    /// <summary>
    /// Clone
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public SIPDialPlan Clone() {
      return new SIPDialPlan(this);
    }

    public const int FarEndDialPlanNumberFieldNumber = 2;

    public const int FarEndUserIdFieldNumber = 3;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string FarEndDialPlanNumber {
      // Returns "" both when nothing is chosen and when FarEndUserId is chosen. Read
      // InterFirmSipDialPlanOneOfCase to tell these apart.
      get { return interFirmSipDialPlanOneOfCase_ == InterFirmSipDialPlanOneOfOneofCase.FarEndDialPlanNumber ? (string) interFirmSipDialPlanOneOf_ : ""; }
      set {
        // Both members share one slot, so setting either one discards whatever the other held.
        interFirmSipDialPlanOneOf_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        interFirmSipDialPlanOneOfCase_ = InterFirmSipDialPlanOneOfOneofCase.FarEndDialPlanNumber;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int FarEndUserId {
      // The case check guarantees the slot holds a boxed int before this cast unboxes it.
      // Otherwise the getter returns 0.
      get { return interFirmSipDialPlanOneOfCase_ == InterFirmSipDialPlanOneOfOneofCase.FarEndUserId ? (int) interFirmSipDialPlanOneOf_ : 0; }
      set {
        // The int is boxed into the shared slot. Assigning 0 still selects this case, unlike
        // MessageVersion, where 0 means absent.
        interFirmSipDialPlanOneOf_ = value;
        interFirmSipDialPlanOneOfCase_ = InterFirmSipDialPlanOneOfOneofCase.FarEndUserId;
      }
    }

    /// <summary>
    /// Holds a string or a boxed int, as recorded by interFirmSipDialPlanOneOfCase_, and is null
    /// when the case is None.
    /// </summary>
    private object interFirmSipDialPlanOneOf_;
    /// <summary>Enum of possible cases for the "InterFirmSipDialPlanOneOf" oneof.</summary>
    public enum InterFirmSipDialPlanOneOfOneofCase {
      /// <summary>
      /// Each case value equals the field number of the member it names, so case 2 means field 2
      /// (FarEndDialPlanNumber) and case 3 means field 3.
      /// </summary>
      None = 0,
      FarEndDialPlanNumber = 2,
      FarEndUserId = 3,
    }
    private InterFirmSipDialPlanOneOfOneofCase interFirmSipDialPlanOneOfCase_ = InterFirmSipDialPlanOneOfOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public InterFirmSipDialPlanOneOfOneofCase InterFirmSipDialPlanOneOfCase {
      get { return interFirmSipDialPlanOneOfCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearInterFirmSipDialPlanOneOf() {
      // Resets to no choice and drops the reference held in the slot.
      interFirmSipDialPlanOneOfCase_ = InterFirmSipDialPlanOneOfOneofCase.None;
      interFirmSipDialPlanOneOf_ = null;
    }

    /// <summary>
    /// Determines whether the specified message is equal to the current message.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as SIPDialPlan);
    }

    /// <summary>
    /// Determines whether the specified message is equal to the current message.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(SIPDialPlan other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // The case is compared as well as both getters. A message with no choice and one with
      // FarEndDialPlanNumber set to "" return the same getter values ("" and 0) yet write
      // different bytes.
      if (MessageVersion != other.MessageVersion) return false;
      if (FarEndDialPlanNumber != other.FarEndDialPlanNumber) return false;
      if (FarEndUserId != other.FarEndUserId) return false;
      if (InterFirmSipDialPlanOneOfCase != other.InterFirmSipDialPlanOneOfCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Gets the hash code.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (interFirmSipDialPlanOneOfCase_ == InterFirmSipDialPlanOneOfOneofCase.FarEndDialPlanNumber) hash ^= FarEndDialPlanNumber.GetHashCode();
      if (interFirmSipDialPlanOneOfCase_ == InterFirmSipDialPlanOneOfOneofCase.FarEndUserId) hash ^= FarEndUserId.GetHashCode();
      // The case's numeric value (0, 2 or 3) is XORed in, so a chosen member holding its default
      // value hashes differently from no choice at all.
      hash ^= (int) interFirmSipDialPlanOneOfCase_;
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
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes the message to the given CodedOutputStream.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      // Tested by case, not by value, so a chosen "" or 0 is still written. FarEndUserId is field
      // 3 as a varint, giving tag 3<<3|0 = 24, while the string is field 2, length-delimited,
      // giving 2<<3|2 = 18.
      if (interFirmSipDialPlanOneOfCase_ == InterFirmSipDialPlanOneOfOneofCase.FarEndDialPlanNumber) {
        output.WriteRawTag(18);
        output.WriteString(FarEndDialPlanNumber);
      }
      if (interFirmSipDialPlanOneOfCase_ == InterFirmSipDialPlanOneOfOneofCase.FarEndUserId) {
        output.WriteRawTag(24);
        output.WriteInt32(FarEndUserId);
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
      // Mirrors WriteTo. For example, MessageVersion = 1 with FarEndUserId = 7 gives (1 + 1) + (1
      // + 1) = 4 bytes, while a negative int32 takes 10 bytes as a varint.
      int size = 0;
      if (MessageVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (interFirmSipDialPlanOneOfCase_ == InterFirmSipDialPlanOneOfOneofCase.FarEndDialPlanNumber) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FarEndDialPlanNumber);
      }
      if (interFirmSipDialPlanOneOfCase_ == InterFirmSipDialPlanOneOfOneofCase.FarEndUserId) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(FarEndUserId);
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
    public void MergeFrom(SIPDialPlan other) {
      if (other == null) {
        return;
      }
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      // The source's member replaces this one whenever the source's case is set, even if its value
      // is "" or 0. A source with no choice leaves this choice untouched.
      switch (other.InterFirmSipDialPlanOneOfCase) {
        case InterFirmSipDialPlanOneOfOneofCase.FarEndDialPlanNumber:
          FarEndDialPlanNumber = other.FarEndDialPlanNumber;
          break;
        case InterFirmSipDialPlanOneOfOneofCase.FarEndUserId:
          FarEndUserId = other.FarEndUserId;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Merges the fields read from the given CodedInputStream into this message.
    /// </summary>
    /// <param name="input">CodedInputStream to read the fields from.</param>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // If both tag 18 and tag 24 appear, the later one wins, because each setter replaces the
      // shared slot and its case.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unrecognised tags are kept here rather than causing a failure, and are written back
            // out by WriteTo.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 18: {
            FarEndDialPlanNumber = input.ReadString();
            break;
          }
          case 24: {
            FarEndUserId = input.ReadInt32();
            break;
          }
        }
      }
    }
  }

  #endregion
}
#endregion

/*
 * Defines three protobuf message classes (ConnectionId, UsersOnCall, TriStateBool), each holding
 * its fields and converting itself to and from the protobuf binary wire format. Each class pairs a
 * static parser and descriptor with deep copying, value equality and hashing, a size calculation
 * and a writer that emit fields in ascending field-number order, and two merge paths: one from
 * another instance and one from a CodedInputStream. ConnectionId and TriStateBool keep their
 * alternative fields in one object slot plus a case enum, so setting one alternative discards the
 * others. Tags the readers do not recognise are kept in an unknown-field set, so they are written
 * back out unchanged.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  #region Messages

  /// <summary>
  /// Carries a version number plus at most one identifier, chosen from a string, two nested
  /// messages or an int. ConnectionIdOneOfCase records which identifier is present.
  /// </summary>
  public sealed class ConnectionId : pb::IMessage<ConnectionId>
  {
    /// <summary>
    /// Shared parser whose factory makes an empty instance for each parse; the parser then fills
    /// that instance through MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<ConnectionId> _parser = new pb::MessageParser<ConnectionId>(() => new ConnectionId());
    /// <summary>
    /// Stays null until an unrecognised tag is read or merged in; WriteTo, CalculateSize, Equals
    /// and GetHashCode all check it for null before use.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ConnectionId> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Looks up this type by its position in the reflection descriptor's message list, so index 4
      // must match where ConnectionId is declared in the schema.
      get { return global::DrariRia.Dto.CtiComponentsReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ConnectionId() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ConnectionId(ConnectionId other) : this() {
      // Copies the current oneof member through its public setter, which also sets the case;
      // nested messages are cloned, so the copy shares no mutable state with the source.
      messageVersion_ = other.messageVersion_;
      switch (other.ConnectionIdOneOfCase) {
        case ConnectionIdOneOfOneofCase.C9RefNumber:
          C9RefNumber = other.C9RefNumber;
          break;
        case ConnectionIdOneOfOneofCase.DialTone:
          DialTone = other.DialTone.Clone();
          break;
        case ConnectionIdOneOfOneofCase.DialPlan:
          DialPlan = other.DialPlan.Clone();
          break;
        case ConnectionIdOneOfOneofCase.DynamicIntercomFarEndUserId:
          DynamicIntercomFarEndUserId = other.DynamicIntercomFarEndUserId;
          break;
      }

      // Unknown fields are cloned too, so tags kept from an earlier parse survive Clone().
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ConnectionId Clone() {
      return new ConnectionId(this);
    }

    /// <summary>Field number for the "MessageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    /// <summary>
    /// Plain proto3 scalar with no presence tracking: a value of 0 is treated as unset and is
    /// neither written nor merged.
    /// </summary>
    private int messageVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    /// <summary>Field number for the "C9RefNumber" field.</summary>
    public const int C9RefNumberFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string C9RefNumber {
      // Reading a member that is not the active case gives the proto default ("" here, null for
      // messages, 0 for the int), so check ConnectionIdOneOfCase to tell "absent" from "empty".
      get { return connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.C9RefNumber ? (string) connectionIdOneOf_ : ""; }
      set {
        // A null string is rejected with an exception; to remove this member, call
        // ClearConnectionIdOneOf instead.
        connectionIdOneOf_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        connectionIdOneOfCase_ = ConnectionIdOneOfOneofCase.C9RefNumber;
      }
    }

    /// <summary>Field number for the "DialTone" field.</summary>
    public const int DialToneFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.DialTone DialTone {
      get { return connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.DialTone ? (global::DrariRia.Dto.DialTone) connectionIdOneOf_ : null; }
      set {
        connectionIdOneOf_ = value;
        // Assigning null clears the whole oneof, not just this member: with C9RefNumber set,
        // DialTone = null leaves the case at None and the slot empty.
        connectionIdOneOfCase_ = value == null ? ConnectionIdOneOfOneofCase.None : ConnectionIdOneOfOneofCase.DialTone;
      }
    }

    /// <summary>Field number for the "DialPlan" field.</summary>
    public const int DialPlanFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.SIPDialPlan DialPlan {
      get { return connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.DialPlan ? (global::DrariRia.Dto.SIPDialPlan) connectionIdOneOf_ : null; }
      set {
        connectionIdOneOf_ = value;
        connectionIdOneOfCase_ = value == null ? ConnectionIdOneOfOneofCase.None : ConnectionIdOneOfOneofCase.DialPlan;
      }
    }

    /// <summary>Field number for the "DynamicIntercomFarEndUserId" field.</summary>
    public const int DynamicIntercomFarEndUserIdFieldNumber = 5;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int DynamicIntercomFarEndUserId {
      get { return connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.DynamicIntercomFarEndUserId ? (int) connectionIdOneOf_ : 0; }
      set {
        // The int is boxed into the shared object slot, and the getter unboxes it only when the
        // case matches.
        connectionIdOneOf_ = value;
        connectionIdOneOfCase_ = ConnectionIdOneOfOneofCase.DynamicIntercomFarEndUserId;
      }
    }

    /// <summary>
    /// Single storage slot for whichever oneof member is active; it is read back with a cast chosen
    /// by connectionIdOneOfCase_.
    /// </summary>
    private object connectionIdOneOf_;
    /// <summary>Enum of possible cases for the "ConnectionIdOneOf" oneof.</summary>
    public enum ConnectionIdOneOfOneofCase {
      /// <summary>
      /// Each case value equals the member's field number (2 to 5); None (0) means no member is
      /// set.
      /// </summary>
      None = 0,
      C9RefNumber = 2,
      DialTone = 3,
      DialPlan = 4,
      DynamicIntercomFarEndUserId = 5,
    }
    private ConnectionIdOneOfOneofCase connectionIdOneOfCase_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ConnectionIdOneOfOneofCase ConnectionIdOneOfCase {
      get { return connectionIdOneOfCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearConnectionIdOneOf() {
      // Resets the case and drops the reference, so every oneof getter returns its default
      // afterwards.
      connectionIdOneOfCase_ = ConnectionIdOneOfOneofCase.None;
      connectionIdOneOf_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ConnectionId);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ConnectionId other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares every getter, including those of inactive members, which return defaults; the
      // case comparison that follows separates states whose getters read the same.
      if (MessageVersion != other.MessageVersion) return false;
      if (C9RefNumber != other.C9RefNumber) return false;
      if (!object.Equals(DialTone, other.DialTone)) return false;
      if (!object.Equals(DialPlan, other.DialPlan)) return false;
      if (DynamicIntercomFarEndUserId != other.DynamicIntercomFarEndUserId) return false;
      // For example, C9RefNumber set to "" and DynamicIntercomFarEndUserId set to 0 agree on every
      // getter, but their cases (2 and 5) differ, so they are not equal.
      if (ConnectionIdOneOfCase != other.ConnectionIdOneOfCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // MessageVersion is skipped at 0 to match Equals, which treats unset and 0 alike.
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.C9RefNumber) hash ^= C9RefNumber.GetHashCode();
      if (connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.DialTone) hash ^= DialTone.GetHashCode();
      if (connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.DialPlan) hash ^= DialPlan.GetHashCode();
      if (connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.DynamicIntercomFarEndUserId) hash ^= DynamicIntercomFarEndUserId.GetHashCode();
      // Mixing in the case number lets states with matching values but different active members
      // hash differently.
      hash ^= (int) connectionIdOneOfCase_;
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
      // Tag 8 is field 1 shifted left by three with wire type 0 (varint); fields are emitted in
      // ascending field-number order.
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      // Oneof members are written whenever their case is active, even at a default value, so an
      // empty C9RefNumber still goes out as tag 18 with zero length.
      if (connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.C9RefNumber) {
        output.WriteRawTag(18);
        output.WriteString(C9RefNumber);
      }
      if (connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.DialTone) {
        // Tag 26 is field 3 with wire type 2 (length-delimited); WriteMessage prefixes the nested
        // message's size.
        output.WriteRawTag(26);
        output.WriteMessage(DialTone);
      }
      if (connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.DialPlan) {
        output.WriteRawTag(34);
        output.WriteMessage(DialPlan);
      }
      if (connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.DynamicIntercomFarEndUserId) {
        // Tag 40 is field 5 with wire type 0, holding the int as a varint.
        output.WriteRawTag(40);
        output.WriteInt32(DynamicIntercomFarEndUserId);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Must mirror WriteTo exactly, because callers size buffers from this result before writing.
      int size = 0;
      if (MessageVersion != 0) {
        // Each tag fits in one byte because every field number here is below 16; the varint size
        // of the value is added to it.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.C9RefNumber) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(C9RefNumber);
      }
      if (connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.DialTone) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(DialTone);
      }
      if (connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.DialPlan) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(DialPlan);
      }
      if (connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.DynamicIntercomFarEndUserId) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(DynamicIntercomFarEndUserId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ConnectionId other) {
      if (other == null) {
        return;
      }
      // A 0 version in the source never overwrites the target's version, because 0 reads as unset.
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      switch (other.ConnectionIdOneOfCase) {
        case ConnectionIdOneOfOneofCase.C9RefNumber:
          C9RefNumber = other.C9RefNumber;
          break;
        case ConnectionIdOneOfOneofCase.DialTone:
          // If the target holds a different member, the DialTone getter returns null, so a fresh
          // DialTone is created; assigning it switches the case and discards the previous member.
          if (DialTone == null) {
            DialTone = new global::DrariRia.Dto.DialTone();
          }
          // Nested messages are merged field by field rather than replaced, which follows protobuf
          // merge rules for singular messages.
          DialTone.MergeFrom(other.DialTone);
          break;
        case ConnectionIdOneOfOneofCase.DialPlan:
          if (DialPlan == null) {
            DialPlan = new global::DrariRia.Dto.SIPDialPlan();
          }
          DialPlan.MergeFrom(other.DialPlan);
          break;
        case ConnectionIdOneOfOneofCase.DynamicIntercomFarEndUserId:
          DynamicIntercomFarEndUserId = other.DynamicIntercomFarEndUserId;
          break;
      }

      // Unknown fields from both sides are combined, and the result is stored back because the
      // target's set may have started out null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; each case consumes exactly
      // its own field's payload.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unrecognised tags are kept with their payload rather than dropped, so WriteTo can
            // write them back out.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 18: {
            C9RefNumber = input.ReadString();
            break;
          }
          case 26: {
            global::DrariRia.Dto.DialTone subBuilder = new global::DrariRia.Dto.DialTone();
            // When the same message field appears more than once in the input, the earlier value
            // is copied into a new builder first, so the occurrences merge instead of the last one
            // winning.
            if (connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.DialTone) {
              subBuilder.MergeFrom(DialTone);
            }
            input.ReadMessage(subBuilder);
            DialTone = subBuilder;
            break;
          }
          case 34: {
            global::DrariRia.Dto.SIPDialPlan subBuilder = new global::DrariRia.Dto.SIPDialPlan();
            if (connectionIdOneOfCase_ == ConnectionIdOneOfOneofCase.DialPlan) {
              subBuilder.MergeFrom(DialPlan);
            }
            input.ReadMessage(subBuilder);
            DialPlan = subBuilder;
            break;
          }
          case 40: {
            DynamicIntercomFarEndUserId = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Holds a version number and two lists of user ids, one for talkers and one for listeners.
  /// Merging appends to the lists rather than replacing them.
  /// </summary>
  public sealed class UsersOnCall : pb::IMessage<UsersOnCall>
  {
    private static readonly pb::MessageParser<UsersOnCall> _parser = new pb::MessageParser<UsersOnCall>(() => new UsersOnCall());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<UsersOnCall> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Position 5 in the reflection descriptor's message list must match this type's place in the
      // schema.
      get { return global::DrariRia.Dto.CtiComponentsReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UsersOnCall() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UsersOnCall(UsersOnCall other) : this() {
      messageVersion_ = other.messageVersion_;
      // Lists are cloned, so a copy can be edited without changing the source's lists.
      talkerUserIds_ = other.talkerUserIds_.Clone();
      listenerUserIds_ = other.listenerUserIds_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public UsersOnCall Clone() {
      return new UsersOnCall(this);
    }

    /// <summary>Field number for the "MessageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    /// <summary>Field number for the "TalkerUserIds" field.</summary>
    public const int TalkerUserIdsFieldNumber = 2;
    /// <summary>
    /// Codec tag 18 is field 2 with wire type 2, so the list is written as one packed,
    /// length-delimited run of varints.
    /// </summary>
    private static readonly pb::FieldCodec<int> _repeated_talkerUserIds_codec
        = pb::FieldCodec.ForInt32(18);
    /// <summary>
    /// Readonly and never null; callers change the contents through the returned RepeatedField
    /// rather than replacing the list.
    /// </summary>
    private readonly pbc::RepeatedField<int> talkerUserIds_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<int> TalkerUserIds {
      get { return talkerUserIds_; }
    }

    /// <summary>Field number for the "ListenerUserIds" field.</summary>
    public const int ListenerUserIdsFieldNumber = 3;
    private static readonly pb::FieldCodec<int> _repeated_listenerUserIds_codec
        = pb::FieldCodec.ForInt32(26);
    private readonly pbc::RepeatedField<int> listenerUserIds_ = new pbc::RepeatedField<int>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<int> ListenerUserIds {
      get { return listenerUserIds_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as UsersOnCall);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(UsersOnCall other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      // List equality compares the elements in order, so [1,2] and [2,1] are not equal.
      if(!talkerUserIds_.Equals(other.talkerUserIds_)) return false;
      if(!listenerUserIds_.Equals(other.listenerUserIds_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      // Empty lists still add to the hash, in a way that matches Equals, which treats two empty
      // lists as equal.
      hash ^= talkerUserIds_.GetHashCode();
      hash ^= listenerUserIds_.GetHashCode();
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
      // An empty list writes nothing; a non-empty list is written as one tag, a length and the
      // packed values.
      talkerUserIds_.WriteTo(output, _repeated_talkerUserIds_codec);
      listenerUserIds_.WriteTo(output, _repeated_listenerUserIds_codec);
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
      size += talkerUserIds_.CalculateSize(_repeated_talkerUserIds_codec);
      size += listenerUserIds_.CalculateSize(_repeated_listenerUserIds_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(UsersOnCall other) {
      if (other == null) {
        return;
      }
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      // Appends rather than replaces and keeps duplicates: merging [2,3] into [1,2] gives
      // [1,2,2,3].
      talkerUserIds_.Add(other.talkerUserIds_);
      listenerUserIds_.Add(other.listenerUserIds_);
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
          // Both the packed form (tag 18, wire type 2) and the one-value-per-tag form (tag 16,
          // wire type 0) are accepted, so input written either way is read into the same list.
          case 18:
          case 16: {
            talkerUserIds_.AddEntriesFrom(input, _repeated_talkerUserIds_codec);
            break;
          }
          case 26:
          case 24: {
            listenerUserIds_.AddEntriesFrom(input, _repeated_listenerUserIds_codec);
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Holds at most one of two bools, IsNull or BoolVal, so an instance is unset, has IsNull set, or
  /// has BoolVal set. TriStateBoolOneOfCase tells which.
  /// </summary>
  public sealed class TriStateBool : pb::IMessage<TriStateBool>
  {
    private static readonly pb::MessageParser<TriStateBool> _parser = new pb::MessageParser<TriStateBool>(() => new TriStateBool());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<TriStateBool> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::DrariRia.Dto.CtiComponentsReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TriStateBool() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TriStateBool(TriStateBool other) : this() {
      switch (other.TriStateBoolOneOfCase) {
        case TriStateBoolOneOfOneofCase.IsNull:
          IsNull = other.IsNull;
          break;
        case TriStateBoolOneOfOneofCase.BoolVal:
          BoolVal = other.BoolVal;
          break;
      }

      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TriStateBool Clone() {
      return new TriStateBool(this);
    }

    /// <summary>Field number for the "IsNull" field.</summary>
    public const int IsNullFieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool IsNull {
      // Returns false both when IsNull is set to false and when another case is active; only
      // TriStateBoolOneOfCase tells these apart.
      get { return triStateBoolOneOfCase_ == TriStateBoolOneOfOneofCase.IsNull ? (bool) triStateBoolOneOf_ : false; }
      set {
        // Setting either bool, even to false, makes it the active case and discards the other one.
        triStateBoolOneOf_ = value;
        triStateBoolOneOfCase_ = TriStateBoolOneOfOneofCase.IsNull;
      }
    }

    /// <summary>Field number for the "BoolVal" field.</summary>
    public const int BoolValFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool BoolVal {
      get { return triStateBoolOneOfCase_ == TriStateBoolOneOfOneofCase.BoolVal ? (bool) triStateBoolOneOf_ : false; }
      set {
        triStateBoolOneOf_ = value;
        triStateBoolOneOfCase_ = TriStateBoolOneOfOneofCase.BoolVal;
      }
    }

    private object triStateBoolOneOf_;
    /// <summary>Enum of possible cases for the "TriStateBoolOneOf" oneof.</summary>
    public enum TriStateBoolOneOfOneofCase {
      None = 0,
      IsNull = 1,
      BoolVal = 2,
    }
    private TriStateBoolOneOfOneofCase triStateBoolOneOfCase_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public TriStateBoolOneOfOneofCase TriStateBoolOneOfCase {
      get { return triStateBoolOneOfCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearTriStateBoolOneOf() {
      triStateBoolOneOfCase_ = TriStateBoolOneOfOneofCase.None;
      triStateBoolOneOf_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as TriStateBool);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(TriStateBool other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (IsNull != other.IsNull) return false;
      if (BoolVal != other.BoolVal) return false;
      // Needed because the getters alone cannot tell IsNull=false from BoolVal=false; both read
      // false for both properties, and only the case number (1 versus 2) differs.
      if (TriStateBoolOneOfCase != other.TriStateBoolOneOfCase) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (triStateBoolOneOfCase_ == TriStateBoolOneOfOneofCase.IsNull) hash ^= IsNull.GetHashCode();
      if (triStateBoolOneOfCase_ == TriStateBoolOneOfOneofCase.BoolVal) hash ^= BoolVal.GetHashCode();
      // The case number is mixed in so that the two false states, which agree on every getter,
      // hash differently.
      hash ^= (int) triStateBoolOneOfCase_;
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
      if (triStateBoolOneOfCase_ == TriStateBoolOneOfOneofCase.IsNull) {
        output.WriteRawTag(8);
        output.WriteBool(IsNull);
      }
      if (triStateBoolOneOfCase_ == TriStateBoolOneOfOneofCase.BoolVal) {
        output.WriteRawTag(16);
        output.WriteBool(BoolVal);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (triStateBoolOneOfCase_ == TriStateBoolOneOfOneofCase.IsNull) {
        // One tag byte plus one varint byte, since a bool is always encoded as a single byte.
        size += 1 + 1;
      }
      if (triStateBoolOneOfCase_ == TriStateBoolOneOfOneofCase.BoolVal) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(TriStateBool other) {
      if (other == null) {
        return;
      }
      // Only the source's active member is copied, replacing whatever member the target held; a
      // source with case None leaves the target's value unchanged.
      switch (other.TriStateBoolOneOfCase) {
        case TriStateBoolOneOfOneofCase.IsNull:
          IsNull = other.IsNull;
          break;
        case TriStateBoolOneOfOneofCase.BoolVal:
          BoolVal = other.BoolVal;
          break;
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
            // Tag 8 is field 1 and tag 16 is field 2, both varints; if both appear in the input,
            // the one read last decides the final case.
            IsNull = input.ReadBool();
            break;
          }
          case 16: {
            BoolVal = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  #endregion


}

#endregion Designer generated code

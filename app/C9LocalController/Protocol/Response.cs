/*
 * Holds a message with an unsigned 32-bit sequence number and at most one of fifteen payload
 * sub-messages, and converts it to and from the protocol buffer binary format. Every payload
 * property reads and writes one shared object slot, and a separate case value records which kind
 * is stored, so setting one payload replaces any other. The static Parser builds an empty Response
 * and fills it through MergeFrom(CodedInputStream). WriteTo emits the bytes, and CalculateSize
 * must report exactly that many, because length prefixes for this message are taken from it.
 * Fields with tags this class does not handle, such as field 3, are kept in an unknown-field set
 * so they survive a read and write.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  /// <summary>
  /// Implements IMessage&lt;Response&gt;, so library helpers such as MessageParser and
  /// CodedOutputStream.WriteMessage can drive it through WriteTo, CalculateSize and the MergeFrom
  /// methods.
  /// </summary>
  public sealed class Response : pb::IMessage<Response>
  {
    /// <summary>
    /// Stays null until a field with an unhandled tag is read. For that reason each use either
    /// checks for null or passes it to the static UnknownFieldSet helpers.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

      /// <summary>
      /// Shared parser. Each parse starts from a fresh Response made by the factory in _parser, so
      /// no state carries over from one parse to the next.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<Response> Parser { get { return _parser; } }

      /// <summary>
      /// DebuggerNonUserCode on these members makes the debugger step over them when only user code
      /// is being debugged.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 selects the second message type in the descriptor exposed by MessagesReflection.
      // Reflection over this class depends on that position matching this type.
      get { return global::C9LocalController.Protocol.MessagesReflection.Descriptor.MessageTypes[1]; }
    }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Explicit interface member that forwards to the static descriptor, so reflection through an
      // IMessage reference and through the concrete type agree.
      get { return Descriptor; }
    }

      /// <summary>
      /// A new instance has SequenceNumber 0, MessageCase None and no unknown fields, so
      /// CalculateSize returns 0 and WriteTo writes nothing.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Response() {
    }

      /// <summary>
      /// Copy constructor behind Clone. It chains to the parameterless constructor so every field
      /// starts at its default before values are copied.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Response(Response other) : this() {
      // The sequence number is a value type, so plain assignment copies it.
      sequenceNumber_ = other.sequenceNumber_;
      // Only the active payload is cloned, because the other properties read as null. Each setter
      // also sets messageCase_, so the copy ends with the same case. When other has case None, no
      // branch runs and the copy keeps an empty oneof.
      switch (other.MessageCase) {
        case MessageOneofCase.ButtonUpdates:
          ButtonUpdates = other.ButtonUpdates.Clone();
          break;
        case MessageOneofCase.IntercomUserState:
          IntercomUserState = other.IntercomUserState.Clone();
          break;
        case MessageOneofCase.AudioDevices:
          AudioDevices = other.AudioDevices.Clone();
          break;
        case MessageOneofCase.AudioDeviceChangedInfo:
          AudioDeviceChangedInfo = other.AudioDeviceChangedInfo.Clone();
          break;
        case MessageOneofCase.WindowState:
          WindowState = other.WindowState.Clone();
          break;
        case MessageOneofCase.IntercomAutoAnswer:
          IntercomAutoAnswer = other.IntercomAutoAnswer.Clone();
          break;
        case MessageOneofCase.IntercomDoNotDisturb:
          IntercomDoNotDisturb = other.IntercomDoNotDisturb.Clone();
          break;
        case MessageOneofCase.Version:
          Version = other.Version.Clone();
          break;
        case MessageOneofCase.GetUserJwt:
          GetUserJwt = other.GetUserJwt.Clone();
          break;
        case MessageOneofCase.QueryDynamicIntercomUsersReply:
          QueryDynamicIntercomUsersReply = other.QueryDynamicIntercomUsersReply.Clone();
          break;
        case MessageOneofCase.LoginStateContext:
          LoginStateContext = other.LoginStateContext.Clone();
          break;
        case MessageOneofCase.TraderApplicationType:
          TraderApplicationType = other.TraderApplicationType.Clone();
          break;
        case MessageOneofCase.QueryIntercomUserStatesReply:
          QueryIntercomUserStatesReply = other.QueryIntercomUserStatesReply.Clone();
          break;
        case MessageOneofCase.IntercomInputLevel:
          IntercomInputLevel = other.IntercomInputLevel.Clone();
          break;
        case MessageOneofCase.NotificationDevice:
          NotificationDevice = other.NotificationDevice.Clone();
          break;
      }

      // Unknown fields are copied as well, so the clone serialises to the same fields as its
      // source, unrecognised ones included.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Response Clone() {
      // The clone owns its own copy of the active payload, made by that payload's Clone, rather
      // than sharing the source's object.
      return new Response(this);
    }

    /// <summary>Field number for the "sequence_number" field.</summary>
    public const int SequenceNumberFieldNumber = 1;
    /// <summary>
    /// Proto3 scalar whose default is 0. WriteTo omits 0, and MergeFrom(Response) treats 0 as
    /// unset, so on the wire 0 cannot be told apart from an absent field.
    /// </summary>
    private uint sequenceNumber_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint SequenceNumber {
      get { return sequenceNumber_; }
      // No range check: any uint value is accepted and stored as given.
      set {
        sequenceNumber_ = value;
      }
    }

    /// <summary>Field number for the "button_updates" field.</summary>
    public const int ButtonUpdatesFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.ButtonUpdates ButtonUpdates {
      // Returns the payload only when the active case matches and otherwise null, even when
      // another payload is set. Callers must check MessageCase or test for null before use.
      get { return messageCase_ == MessageOneofCase.ButtonUpdates ? (global::C9LocalController.Protocol.ButtonUpdates) message_ : null; }
      set {
        // Overwrites the shared slot whatever kind it held. For example, setting ButtonUpdates
        // while Version is active drops the Version object.
        message_ = value;
        // Null clears the whole oneof to None, not just this property. Setting ButtonUpdates to
        // null while Version is active therefore also discards Version.
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.ButtonUpdates;
      }
    }

    /// <summary>Field number for the "intercom_user_state" field.</summary>
    public const int IntercomUserStateFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.IntercomUserState IntercomUserState {
      // Same pattern as ButtonUpdates: one shared slot, with a case check on read and a case
      // update on write.
      get { return messageCase_ == MessageOneofCase.IntercomUserState ? (global::C9LocalController.Protocol.IntercomUserState) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.IntercomUserState;
      }
    }

    /// <summary>Field number for the "audio_devices" field.</summary>
    public const int AudioDevicesFieldNumber = 5;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.AudioDevices AudioDevices {
      get { return messageCase_ == MessageOneofCase.AudioDevices ? (global::C9LocalController.Protocol.AudioDevices) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.AudioDevices;
      }
    }

    /// <summary>Field number for the "audio_device_changed_info" field.</summary>
    public const int AudioDeviceChangedInfoFieldNumber = 6;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.AudioDeviceChangedInfo AudioDeviceChangedInfo {
      get { return messageCase_ == MessageOneofCase.AudioDeviceChangedInfo ? (global::C9LocalController.Protocol.AudioDeviceChangedInfo) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.AudioDeviceChangedInfo;
      }
    }

    /// <summary>Field number for the "window_state" field.</summary>
    public const int WindowStateFieldNumber = 7;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.WindowState WindowState {
      get { return messageCase_ == MessageOneofCase.WindowState ? (global::C9LocalController.Protocol.WindowState) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.WindowState;
      }
    }

    /// <summary>Field number for the "intercom_auto_answer" field.</summary>
    public const int IntercomAutoAnswerFieldNumber = 8;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.IntercomAutoAnswer IntercomAutoAnswer {
      get { return messageCase_ == MessageOneofCase.IntercomAutoAnswer ? (global::C9LocalController.Protocol.IntercomAutoAnswer) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.IntercomAutoAnswer;
      }
    }

    /// <summary>Field number for the "intercom_do_not_disturb" field.</summary>
    public const int IntercomDoNotDisturbFieldNumber = 9;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.IntercomDoNotDisturb IntercomDoNotDisturb {
      get { return messageCase_ == MessageOneofCase.IntercomDoNotDisturb ? (global::C9LocalController.Protocol.IntercomDoNotDisturb) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.IntercomDoNotDisturb;
      }
    }

    /// <summary>Field number for the "version" field.</summary>
    public const int VersionFieldNumber = 10;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.Version Version {
      get { return messageCase_ == MessageOneofCase.Version ? (global::C9LocalController.Protocol.Version) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.Version;
      }
    }

    /// <summary>Field number for the "get_user_jwt" field.</summary>
    public const int GetUserJwtFieldNumber = 11;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.GetUserJwt GetUserJwt {
      get { return messageCase_ == MessageOneofCase.GetUserJwt ? (global::C9LocalController.Protocol.GetUserJwt) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.GetUserJwt;
      }
    }

    /// <summary>Field number for the "query_dynamic_intercom_users_reply" field.</summary>
    public const int QueryDynamicIntercomUsersReplyFieldNumber = 12;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.QueryDynamicIntercomUsersReply QueryDynamicIntercomUsersReply {
      get { return messageCase_ == MessageOneofCase.QueryDynamicIntercomUsersReply ? (global::C9LocalController.Protocol.QueryDynamicIntercomUsersReply) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.QueryDynamicIntercomUsersReply;
      }
    }

    /// <summary>Field number for the "login_state_context" field.</summary>
    public const int LoginStateContextFieldNumber = 13;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.LoginStateContext LoginStateContext {
      get { return messageCase_ == MessageOneofCase.LoginStateContext ? (global::C9LocalController.Protocol.LoginStateContext) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.LoginStateContext;
      }
    }

    /// <summary>Field number for the "trader_application_type" field.</summary>
    public const int TraderApplicationTypeFieldNumber = 14;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.TraderApplicationType TraderApplicationType {
      get { return messageCase_ == MessageOneofCase.TraderApplicationType ? (global::C9LocalController.Protocol.TraderApplicationType) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.TraderApplicationType;
      }
    }

    /// <summary>Field number for the "query_intercom_user_states_reply" field.</summary>
    public const int QueryIntercomUserStatesReplyFieldNumber = 15;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.QueryIntercomUserStatesReply QueryIntercomUserStatesReply {
      get { return messageCase_ == MessageOneofCase.QueryIntercomUserStatesReply ? (global::C9LocalController.Protocol.QueryIntercomUserStatesReply) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.QueryIntercomUserStatesReply;
      }
    }

    /// <summary>Field number for the "intercom_input_level" field.</summary>
    public const int IntercomInputLevelFieldNumber = 16;
    /// <summary>
    /// Field numbers above 15 need a two-byte tag. That is why WriteTo, CalculateSize and
    /// MergeFrom(CodedInputStream) handle this field and NotificationDevice with different
    /// constants from the other payloads.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.IntercomInputLevel IntercomInputLevel {
      get { return messageCase_ == MessageOneofCase.IntercomInputLevel ? (global::C9LocalController.Protocol.IntercomInputLevel) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.IntercomInputLevel;
      }
    }

    /// <summary>Field number for the "notification_device" field.</summary>
    public const int NotificationDeviceFieldNumber = 17;
    /// <summary>
    /// Field 17, the highest field number here, also uses a two-byte tag.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.NotificationDevice NotificationDevice {
      get { return messageCase_ == MessageOneofCase.NotificationDevice ? (global::C9LocalController.Protocol.NotificationDevice) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.NotificationDevice;
      }
    }

    /// <summary>
    /// Single storage slot for whichever payload is active. It is written only by the payload
    /// setters and ClearMessage, and each of those sets messageCase_ at the same time, so the
    /// object's runtime type always matches the case.
    /// </summary>
    private object message_;
    /// <summary>Enum of possible cases for the "message" oneof.</summary>
    public enum MessageOneofCase {
      /// <summary>
      /// None (0) means no payload. Each other value equals its payload's field number constant, so
      /// (int)MessageCase gives the field number: Version is 10, NotificationDevice is 17.
      /// </summary>
      None = 0,
      ButtonUpdates = 2,
      IntercomUserState = 4,
      AudioDevices = 5,
      AudioDeviceChangedInfo = 6,
      WindowState = 7,
      IntercomAutoAnswer = 8,
      IntercomDoNotDisturb = 9,
      Version = 10,
      GetUserJwt = 11,
      QueryDynamicIntercomUsersReply = 12,
      LoginStateContext = 13,
      TraderApplicationType = 14,
      QueryIntercomUserStatesReply = 15,
      IntercomInputLevel = 16,
      NotificationDevice = 17,
    }
    /// <summary>
    /// Starts at None, matching message_ starting as null.
    /// </summary>
    private MessageOneofCase messageCase_ = MessageOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public MessageOneofCase MessageCase {
      // Read-only. The case changes only through the payload setters and ClearMessage; the merge
      // methods and parsing also go through those setters.
      get { return messageCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearMessage() {
      // Resets the case and the slot together so they stay consistent. Afterwards every payload
      // getter returns null.
      messageCase_ = MessageOneofCase.None;
      message_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as-cast turns an argument that is not a Response into null, which the typed overload
      // reports as not equal.
      return Equals(other as Response);
    }

    /// <summary>
    /// Value equality: same sequence number, same active payload by value, same case and same
    /// unknown fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(Response other) {
      // An instance never equals null.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // Identity shortcut that skips the field-by-field walk.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared in a fixed order, and the walk stops at the first difference.
      if (SequenceNumber != other.SequenceNumber) return false;
      // Inactive payloads read as null on both sides, and object.Equals(null, null) is true, so
      // they pass. Only the active payload is compared, through its own Equals.
      if (!object.Equals(ButtonUpdates, other.ButtonUpdates)) return false;
      if (!object.Equals(IntercomUserState, other.IntercomUserState)) return false;
      if (!object.Equals(AudioDevices, other.AudioDevices)) return false;
      if (!object.Equals(AudioDeviceChangedInfo, other.AudioDeviceChangedInfo)) return false;
      if (!object.Equals(WindowState, other.WindowState)) return false;
      if (!object.Equals(IntercomAutoAnswer, other.IntercomAutoAnswer)) return false;
      if (!object.Equals(IntercomDoNotDisturb, other.IntercomDoNotDisturb)) return false;
      if (!object.Equals(Version, other.Version)) return false;
      if (!object.Equals(GetUserJwt, other.GetUserJwt)) return false;
      if (!object.Equals(QueryDynamicIntercomUsersReply, other.QueryDynamicIntercomUsersReply)) return false;
      if (!object.Equals(LoginStateContext, other.LoginStateContext)) return false;
      if (!object.Equals(TraderApplicationType, other.TraderApplicationType)) return false;
      if (!object.Equals(QueryIntercomUserStatesReply, other.QueryIntercomUserStatesReply)) return false;
      if (!object.Equals(IntercomInputLevel, other.IntercomInputLevel)) return false;
      if (!object.Equals(NotificationDevice, other.NotificationDevice)) return false;
      if (MessageCase != other.MessageCase) return false;
      // The static object.Equals accepts null on either side. Two messages with no unknown fields
      // therefore compare equal, while a message that kept an unrecognised field differs from one
      // that did not.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each present field. Skipping a zero SequenceNumber matches Equals,
      // where 0 is the default, so equal messages hash alike.
      int hash = 1;
      if (SequenceNumber != 0) hash ^= SequenceNumber.GetHashCode();
      // Only the active payload is hashed. The case check guarantees its getter is not null here,
      // so GetHashCode cannot be called on null.
      if (messageCase_ == MessageOneofCase.ButtonUpdates) hash ^= ButtonUpdates.GetHashCode();
      if (messageCase_ == MessageOneofCase.IntercomUserState) hash ^= IntercomUserState.GetHashCode();
      if (messageCase_ == MessageOneofCase.AudioDevices) hash ^= AudioDevices.GetHashCode();
      if (messageCase_ == MessageOneofCase.AudioDeviceChangedInfo) hash ^= AudioDeviceChangedInfo.GetHashCode();
      if (messageCase_ == MessageOneofCase.WindowState) hash ^= WindowState.GetHashCode();
      if (messageCase_ == MessageOneofCase.IntercomAutoAnswer) hash ^= IntercomAutoAnswer.GetHashCode();
      if (messageCase_ == MessageOneofCase.IntercomDoNotDisturb) hash ^= IntercomDoNotDisturb.GetHashCode();
      if (messageCase_ == MessageOneofCase.Version) hash ^= Version.GetHashCode();
      if (messageCase_ == MessageOneofCase.GetUserJwt) hash ^= GetUserJwt.GetHashCode();
      if (messageCase_ == MessageOneofCase.QueryDynamicIntercomUsersReply) hash ^= QueryDynamicIntercomUsersReply.GetHashCode();
      if (messageCase_ == MessageOneofCase.LoginStateContext) hash ^= LoginStateContext.GetHashCode();
      if (messageCase_ == MessageOneofCase.TraderApplicationType) hash ^= TraderApplicationType.GetHashCode();
      if (messageCase_ == MessageOneofCase.QueryIntercomUserStatesReply) hash ^= QueryIntercomUserStatesReply.GetHashCode();
      if (messageCase_ == MessageOneofCase.IntercomInputLevel) hash ^= IntercomInputLevel.GetHashCode();
      if (messageCase_ == MessageOneofCase.NotificationDevice) hash ^= NotificationDevice.GetHashCode();
      // Mixes in the case number as well. For a message with no payload, case None, this adds 0.
      hash ^= (int) messageCase_;
      // The set is null when no unknown field was read, so it is skipped rather than dereferenced.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Produces a JSON text form for logs and debugger views. It is not the binary form that
      // WriteTo produces.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

      /// <summary>
      /// Writes the fields in ascending field-number order and writes no length prefix for the
      /// message itself. A caller that nests this message adds the prefix from CalculateSize.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Zero is the proto3 default and is omitted, so a fresh message writes no bytes for this
      // field.
      if (SequenceNumber != 0) {
        // Tag 8 is (field 1 << 3) | wire type 0, varint.
        output.WriteRawTag(8);
        // Written as a varint: 5 takes one byte, and 300 takes two, 0xAC 0x02.
        output.WriteUInt32(SequenceNumber);
      }
      // At most one of these payload branches runs, because messageCase_ holds a single value.
      if (messageCase_ == MessageOneofCase.ButtonUpdates) {
        // Tag 18 is (field 2 << 3) | wire type 2, length-delimited. WriteMessage writes the
        // payload's length and then its bytes. The other one-byte payload tags follow the same
        // rule: field 4 gives 34 and field 15 gives 122.
        output.WriteRawTag(18);
        output.WriteMessage(ButtonUpdates);
      }
      if (messageCase_ == MessageOneofCase.IntercomUserState) {
        output.WriteRawTag(34);
        output.WriteMessage(IntercomUserState);
      }
      if (messageCase_ == MessageOneofCase.AudioDevices) {
        output.WriteRawTag(42);
        output.WriteMessage(AudioDevices);
      }
      if (messageCase_ == MessageOneofCase.AudioDeviceChangedInfo) {
        output.WriteRawTag(50);
        output.WriteMessage(AudioDeviceChangedInfo);
      }
      if (messageCase_ == MessageOneofCase.WindowState) {
        output.WriteRawTag(58);
        output.WriteMessage(WindowState);
      }
      if (messageCase_ == MessageOneofCase.IntercomAutoAnswer) {
        output.WriteRawTag(66);
        output.WriteMessage(IntercomAutoAnswer);
      }
      if (messageCase_ == MessageOneofCase.IntercomDoNotDisturb) {
        output.WriteRawTag(74);
        output.WriteMessage(IntercomDoNotDisturb);
      }
      if (messageCase_ == MessageOneofCase.Version) {
        output.WriteRawTag(82);
        output.WriteMessage(Version);
      }
      if (messageCase_ == MessageOneofCase.GetUserJwt) {
        output.WriteRawTag(90);
        output.WriteMessage(GetUserJwt);
      }
      if (messageCase_ == MessageOneofCase.QueryDynamicIntercomUsersReply) {
        output.WriteRawTag(98);
        output.WriteMessage(QueryDynamicIntercomUsersReply);
      }
      if (messageCase_ == MessageOneofCase.LoginStateContext) {
        output.WriteRawTag(106);
        output.WriteMessage(LoginStateContext);
      }
      if (messageCase_ == MessageOneofCase.TraderApplicationType) {
        output.WriteRawTag(114);
        output.WriteMessage(TraderApplicationType);
      }
      if (messageCase_ == MessageOneofCase.QueryIntercomUserStatesReply) {
        output.WriteRawTag(122);
        output.WriteMessage(QueryIntercomUserStatesReply);
      }
      if (messageCase_ == MessageOneofCase.IntercomInputLevel) {
        // Field 16 gives tag (16 << 3) | 2 = 130, which does not fit in seven bits. Its varint
        // therefore takes two bytes, 0x82 0x01, written here as 130 and 1.
        output.WriteRawTag(130, 1);
        output.WriteMessage(IntercomInputLevel);
      }
      if (messageCase_ == MessageOneofCase.NotificationDevice) {
        // Field 17 gives tag 138, encoded as the two bytes 0x8A 0x01.
        output.WriteRawTag(138, 1);
        output.WriteMessage(NotificationDevice);
      }
      // Unknown fields are written last. A re-serialised parsed message keeps their data, but
      // after the known fields rather than in their original position.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

      /// <summary>
      /// Counts the bytes WriteTo would produce, field by field, in the same order.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Must match WriteTo exactly, because length prefixes for this message are taken from it.
      // Any change to one method needs the same change in the other.
      int size = 0;
      if (SequenceNumber != 0) {
        // One byte for tag 8 plus the varint length of the value: SequenceNumber 300 adds 1 + 2 =
        // 3.
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(SequenceNumber);
      }
      if (messageCase_ == MessageOneofCase.ButtonUpdates) {
        // One tag byte plus ComputeMessageSize, which counts the length prefix and the payload
        // bytes. A 10-byte payload adds 1 + 1 + 10 = 12.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ButtonUpdates);
      }
      if (messageCase_ == MessageOneofCase.IntercomUserState) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(IntercomUserState);
      }
      if (messageCase_ == MessageOneofCase.AudioDevices) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(AudioDevices);
      }
      if (messageCase_ == MessageOneofCase.AudioDeviceChangedInfo) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(AudioDeviceChangedInfo);
      }
      if (messageCase_ == MessageOneofCase.WindowState) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(WindowState);
      }
      if (messageCase_ == MessageOneofCase.IntercomAutoAnswer) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(IntercomAutoAnswer);
      }
      if (messageCase_ == MessageOneofCase.IntercomDoNotDisturb) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(IntercomDoNotDisturb);
      }
      if (messageCase_ == MessageOneofCase.Version) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Version);
      }
      if (messageCase_ == MessageOneofCase.GetUserJwt) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(GetUserJwt);
      }
      if (messageCase_ == MessageOneofCase.QueryDynamicIntercomUsersReply) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(QueryDynamicIntercomUsersReply);
      }
      if (messageCase_ == MessageOneofCase.LoginStateContext) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LoginStateContext);
      }
      if (messageCase_ == MessageOneofCase.TraderApplicationType) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(TraderApplicationType);
      }
      if (messageCase_ == MessageOneofCase.QueryIntercomUserStatesReply) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(QueryIntercomUserStatesReply);
      }
      if (messageCase_ == MessageOneofCase.IntercomInputLevel) {
        // Two bytes for the tag, because field 16's tag 130 is a two-byte varint, matching the
        // pair written in WriteTo.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(IntercomInputLevel);
      }
      if (messageCase_ == MessageOneofCase.NotificationDevice) {
        // Two tag bytes for field 17, matching the pair 138, 1 written in WriteTo.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(NotificationDevice);
      }
      if (_unknownFields != null) {
        // Counts the unknown fields that WriteTo appends at the end.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

      /// <summary>
      /// Merges another message into this one using protobuf merge rules: scalars overwrite when
      /// set, and sub-messages combine when both sides hold the same kind.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Response other) {
      // A null source is ignored rather than raising an error.
      if (other == null) {
        return;
      }
      // Only a non-zero sequence number overwrites. Merging 0 into 7 leaves 7, while merging 9
      // into 7 gives 9.
      if (other.SequenceNumber != 0) {
        SequenceNumber = other.SequenceNumber;
      }
      // When the source case is None, no branch runs and the current payload stays as it is.
      switch (other.MessageCase) {
        case MessageOneofCase.ButtonUpdates:
          // The getter returns null both when nothing is set and when a different kind is active.
          // In either case a new empty payload is assigned, which drops the other kind, so a
          // source with a different case replaces the payload instead of combining with it.
          if (ButtonUpdates == null) {
            ButtonUpdates = new global::C9LocalController.Protocol.ButtonUpdates();
          }
          // When both sides hold this kind, the source is merged into the existing object in
          // place, following that payload's own MergeFrom rules.
          ButtonUpdates.MergeFrom(other.ButtonUpdates);
          break;
        case MessageOneofCase.IntercomUserState:
          if (IntercomUserState == null) {
            IntercomUserState = new global::C9LocalController.Protocol.IntercomUserState();
          }
          IntercomUserState.MergeFrom(other.IntercomUserState);
          break;
        case MessageOneofCase.AudioDevices:
          if (AudioDevices == null) {
            AudioDevices = new global::C9LocalController.Protocol.AudioDevices();
          }
          AudioDevices.MergeFrom(other.AudioDevices);
          break;
        case MessageOneofCase.AudioDeviceChangedInfo:
          if (AudioDeviceChangedInfo == null) {
            AudioDeviceChangedInfo = new global::C9LocalController.Protocol.AudioDeviceChangedInfo();
          }
          AudioDeviceChangedInfo.MergeFrom(other.AudioDeviceChangedInfo);
          break;
        case MessageOneofCase.WindowState:
          if (WindowState == null) {
            WindowState = new global::C9LocalController.Protocol.WindowState();
          }
          WindowState.MergeFrom(other.WindowState);
          break;
        case MessageOneofCase.IntercomAutoAnswer:
          if (IntercomAutoAnswer == null) {
            IntercomAutoAnswer = new global::C9LocalController.Protocol.IntercomAutoAnswer();
          }
          IntercomAutoAnswer.MergeFrom(other.IntercomAutoAnswer);
          break;
        case MessageOneofCase.IntercomDoNotDisturb:
          if (IntercomDoNotDisturb == null) {
            IntercomDoNotDisturb = new global::C9LocalController.Protocol.IntercomDoNotDisturb();
          }
          IntercomDoNotDisturb.MergeFrom(other.IntercomDoNotDisturb);
          break;
        case MessageOneofCase.Version:
          if (Version == null) {
            Version = new global::C9LocalController.Protocol.Version();
          }
          Version.MergeFrom(other.Version);
          break;
        case MessageOneofCase.GetUserJwt:
          if (GetUserJwt == null) {
            GetUserJwt = new global::C9LocalController.Protocol.GetUserJwt();
          }
          GetUserJwt.MergeFrom(other.GetUserJwt);
          break;
        case MessageOneofCase.QueryDynamicIntercomUsersReply:
          if (QueryDynamicIntercomUsersReply == null) {
            QueryDynamicIntercomUsersReply = new global::C9LocalController.Protocol.QueryDynamicIntercomUsersReply();
          }
          QueryDynamicIntercomUsersReply.MergeFrom(other.QueryDynamicIntercomUsersReply);
          break;
        case MessageOneofCase.LoginStateContext:
          if (LoginStateContext == null) {
            LoginStateContext = new global::C9LocalController.Protocol.LoginStateContext();
          }
          LoginStateContext.MergeFrom(other.LoginStateContext);
          break;
        case MessageOneofCase.TraderApplicationType:
          if (TraderApplicationType == null) {
            TraderApplicationType = new global::C9LocalController.Protocol.TraderApplicationType();
          }
          TraderApplicationType.MergeFrom(other.TraderApplicationType);
          break;
        case MessageOneofCase.QueryIntercomUserStatesReply:
          if (QueryIntercomUserStatesReply == null) {
            QueryIntercomUserStatesReply = new global::C9LocalController.Protocol.QueryIntercomUserStatesReply();
          }
          QueryIntercomUserStatesReply.MergeFrom(other.QueryIntercomUserStatesReply);
          break;
        case MessageOneofCase.IntercomInputLevel:
          if (IntercomInputLevel == null) {
            IntercomInputLevel = new global::C9LocalController.Protocol.IntercomInputLevel();
          }
          IntercomInputLevel.MergeFrom(other.IntercomInputLevel);
          break;
        case MessageOneofCase.NotificationDevice:
          if (NotificationDevice == null) {
            NotificationDevice = new global::C9LocalController.Protocol.NotificationDevice();
          }
          NotificationDevice.MergeFrom(other.NotificationDevice);
          break;
      }

      // Adds the source's unknown fields to this message's set, creating the set if it was null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

      /// <summary>
      /// Parses fields from the stream into this instance, on top of whatever it already holds.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length limit, which ends the
      // loop for this message.
      while ((tag = input.ReadTag()) != 0) {
      // Switches on the full tag value, so a known field number that arrives with another wire
      // type matches no case. For example, field 1 as length-delimited arrives as tag 10 and is
      // stored as unknown.
      switch(tag) {
          default:
            // Reads and keeps the unrecognised field together with its value, so the loop resumes
            // at the next tag.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // If the sequence number appears more than once, each read overwrites the last, so the
            // final value wins.
            SequenceNumber = input.ReadUInt32();
            break;
          }
          case 18: {
            // Builds a new payload object instead of reading straight into the current one.
            global::C9LocalController.Protocol.ButtonUpdates subBuilder = new global::C9LocalController.Protocol.ButtonUpdates();
            // If the same kind is already active, its contents are copied in first, so two
            // occurrences of field 2 in one input are merged. A payload of a different kind is
            // discarded instead.
            if (messageCase_ == MessageOneofCase.ButtonUpdates) {
              subBuilder.MergeFrom(ButtonUpdates);
            }
            // Reads the length prefix, then parses that many bytes into subBuilder.
            input.ReadMessage(subBuilder);
            // Assigning through the setter sets the case to ButtonUpdates and replaces any other
            // payload. The last payload field in the input therefore decides the final case.
            ButtonUpdates = subBuilder;
            break;
          }
          case 34: {
            global::C9LocalController.Protocol.IntercomUserState subBuilder = new global::C9LocalController.Protocol.IntercomUserState();
            if (messageCase_ == MessageOneofCase.IntercomUserState) {
              subBuilder.MergeFrom(IntercomUserState);
            }
            input.ReadMessage(subBuilder);
            IntercomUserState = subBuilder;
            break;
          }
          case 42: {
            global::C9LocalController.Protocol.AudioDevices subBuilder = new global::C9LocalController.Protocol.AudioDevices();
            if (messageCase_ == MessageOneofCase.AudioDevices) {
              subBuilder.MergeFrom(AudioDevices);
            }
            input.ReadMessage(subBuilder);
            AudioDevices = subBuilder;
            break;
          }
          case 50: {
            global::C9LocalController.Protocol.AudioDeviceChangedInfo subBuilder = new global::C9LocalController.Protocol.AudioDeviceChangedInfo();
            if (messageCase_ == MessageOneofCase.AudioDeviceChangedInfo) {
              subBuilder.MergeFrom(AudioDeviceChangedInfo);
            }
            input.ReadMessage(subBuilder);
            AudioDeviceChangedInfo = subBuilder;
            break;
          }
          case 58: {
            global::C9LocalController.Protocol.WindowState subBuilder = new global::C9LocalController.Protocol.WindowState();
            if (messageCase_ == MessageOneofCase.WindowState) {
              subBuilder.MergeFrom(WindowState);
            }
            input.ReadMessage(subBuilder);
            WindowState = subBuilder;
            break;
          }
          case 66: {
            global::C9LocalController.Protocol.IntercomAutoAnswer subBuilder = new global::C9LocalController.Protocol.IntercomAutoAnswer();
            if (messageCase_ == MessageOneofCase.IntercomAutoAnswer) {
              subBuilder.MergeFrom(IntercomAutoAnswer);
            }
            input.ReadMessage(subBuilder);
            IntercomAutoAnswer = subBuilder;
            break;
          }
          case 74: {
            global::C9LocalController.Protocol.IntercomDoNotDisturb subBuilder = new global::C9LocalController.Protocol.IntercomDoNotDisturb();
            if (messageCase_ == MessageOneofCase.IntercomDoNotDisturb) {
              subBuilder.MergeFrom(IntercomDoNotDisturb);
            }
            input.ReadMessage(subBuilder);
            IntercomDoNotDisturb = subBuilder;
            break;
          }
          case 82: {
            global::C9LocalController.Protocol.Version subBuilder = new global::C9LocalController.Protocol.Version();
            if (messageCase_ == MessageOneofCase.Version) {
              subBuilder.MergeFrom(Version);
            }
            input.ReadMessage(subBuilder);
            Version = subBuilder;
            break;
          }
          case 90: {
            global::C9LocalController.Protocol.GetUserJwt subBuilder = new global::C9LocalController.Protocol.GetUserJwt();
            if (messageCase_ == MessageOneofCase.GetUserJwt) {
              subBuilder.MergeFrom(GetUserJwt);
            }
            input.ReadMessage(subBuilder);
            GetUserJwt = subBuilder;
            break;
          }
          case 98: {
            global::C9LocalController.Protocol.QueryDynamicIntercomUsersReply subBuilder = new global::C9LocalController.Protocol.QueryDynamicIntercomUsersReply();
            if (messageCase_ == MessageOneofCase.QueryDynamicIntercomUsersReply) {
              subBuilder.MergeFrom(QueryDynamicIntercomUsersReply);
            }
            input.ReadMessage(subBuilder);
            QueryDynamicIntercomUsersReply = subBuilder;
            break;
          }
          case 106: {
            global::C9LocalController.Protocol.LoginStateContext subBuilder = new global::C9LocalController.Protocol.LoginStateContext();
            if (messageCase_ == MessageOneofCase.LoginStateContext) {
              subBuilder.MergeFrom(LoginStateContext);
            }
            input.ReadMessage(subBuilder);
            LoginStateContext = subBuilder;
            break;
          }
          case 114: {
            global::C9LocalController.Protocol.TraderApplicationType subBuilder = new global::C9LocalController.Protocol.TraderApplicationType();
            if (messageCase_ == MessageOneofCase.TraderApplicationType) {
              subBuilder.MergeFrom(TraderApplicationType);
            }
            input.ReadMessage(subBuilder);
            TraderApplicationType = subBuilder;
            break;
          }
          case 122: {
            global::C9LocalController.Protocol.QueryIntercomUserStatesReply subBuilder = new global::C9LocalController.Protocol.QueryIntercomUserStatesReply();
            if (messageCase_ == MessageOneofCase.QueryIntercomUserStatesReply) {
              subBuilder.MergeFrom(QueryIntercomUserStatesReply);
            }
            input.ReadMessage(subBuilder);
            QueryIntercomUserStatesReply = subBuilder;
            break;
          }
          // 130 is the decoded tag of field 16, two bytes on the wire (0x82 0x01), matching the
          // pair written in WriteTo.
          case 130: {
            global::C9LocalController.Protocol.IntercomInputLevel subBuilder = new global::C9LocalController.Protocol.IntercomInputLevel();
            if (messageCase_ == MessageOneofCase.IntercomInputLevel) {
              subBuilder.MergeFrom(IntercomInputLevel);
            }
            input.ReadMessage(subBuilder);
            IntercomInputLevel = subBuilder;
            break;
          }
          // 138 is the decoded tag of field 17, the other two-byte tag.
          case 138: {
            global::C9LocalController.Protocol.NotificationDevice subBuilder = new global::C9LocalController.Protocol.NotificationDevice();
            if (messageCase_ == MessageOneofCase.NotificationDevice) {
              subBuilder.MergeFrom(NotificationDevice);
            }
            input.ReadMessage(subBuilder);
            NotificationDevice = subBuilder;
            break;
          }
        }
      }
    }

      /// <summary>
      /// The factory lambda gives the parser a new empty Response for each parse, which
      /// MergeFrom(CodedInputStream) then fills.
      /// </summary>
      private static readonly pb::MessageParser<Response> _parser = new pb::MessageParser<Response>(() => new Response());
  }

}

#endregion Designer generated code

/*
 * Defines IncomingMessage, a Protocol Buffers message with an int32 version number (field 1) and
 * at most one of fourteen payload messages (fields 2 through 15). All payload properties share one
 * storage slot, messageOneof_, and one case tag, messageOneofCase_. Setting one payload therefore
 * replaces any other, and reading a payload that is not active yields null. WriteTo and
 * CalculateSize must agree byte for byte on what is written, and MergeFrom(CodedInputStream) reads
 * the same tags back. Fields the class does not model are kept in _unknownFields and written out
 * again, so they survive a parse-and-write round trip.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {
  /// <summary>
  /// Holds one version number and one payload chosen from fourteen message types. The payload
  /// properties are views over a single shared slot, so at most one of them is non-null at a time.
  /// Instances are mutable, and every method reads and writes the instance fields directly.
  /// </summary>
  public sealed class IncomingMessage : pb::IMessage<IncomingMessage>
  {
    /// <summary>
    /// Shared static parser whose factory returns a fresh, empty IncomingMessage for each parse.
    /// The Google.Protobuf MessageParser then fills it through MergeFrom(CodedInputStream), so
    /// parsing always starts from the defaults: version 0, no payload and no unknown fields.
    /// </summary>
    private static readonly pb::MessageParser<IncomingMessage> _parser = new pb::MessageParser<IncomingMessage>(() => new IncomingMessage());
    /// <summary>
    /// Stays null until an unrecognized field is read or merged in. WriteTo, CalculateSize and
    /// GetHashCode check for null before using it. Its contents are written back out, so fields
    /// this class does not model survive a parse-and-write round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<IncomingMessage> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Selects the first message type in the TraderIncomingMessageReflection file descriptor by
      // position. Reflection-based tools, such as the JSON formatter used by ToString, read this
      // message's field layout from it.
      get { return global::DrariRia.Dto.TraderIncomingMessageReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IncomingMessage() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IncomingMessage(IncomingMessage other) : this() {
      // Deep copy. The int version is copied by value, then the switch clones only the payload
      // that is active in other. A None case matches no branch, so the copy keeps an empty slot. A
      // setter records a case only for a non-null value, so the active accessor is never null here
      // and Clone() can be called on it directly.
      messageVersion_ = other.messageVersion_;
      switch (other.MessageOneofCase) {
        case MessageOneofOneofCase.InitiateCall:
          InitiateCall = other.InitiateCall.Clone();
          break;
        case MessageOneofOneofCase.ReleaseCall:
          ReleaseCall = other.ReleaseCall.Clone();
          break;
        case MessageOneofOneofCase.Reject:
          Reject = other.Reject.Clone();
          break;
        case MessageOneofOneofCase.ActiveStatusRequest:
          ActiveStatusRequest = other.ActiveStatusRequest.Clone();
          break;
        case MessageOneofOneofCase.Alert:
          Alert = other.Alert.Clone();
          break;
        case MessageOneofOneofCase.InvitationNotification:
          InvitationNotification = other.InvitationNotification.Clone();
          break;
        case MessageOneofOneofCase.ConnectionApprovalState:
          ConnectionApprovalState = other.ConnectionApprovalState.Clone();
          break;
        case MessageOneofOneofCase.NeighborNotification:
          NeighborNotification = other.NeighborNotification.Clone();
          break;
        case MessageOneofOneofCase.DivertNotification:
          DivertNotification = other.DivertNotification.Clone();
          break;
        case MessageOneofOneofCase.CdtExtensionDivertLists:
          CdtExtensionDivertLists = other.CdtExtensionDivertLists.Clone();
          break;
        case MessageOneofOneofCase.CdtUserExtensionDiverManagement:
          CdtUserExtensionDiverManagement = other.CdtUserExtensionDiverManagement.Clone();
          break;
        case MessageOneofOneofCase.UserPreference:
          UserPreference = other.UserPreference.Clone();
          break;
        case MessageOneofOneofCase.UserPages:
          UserPages = other.UserPages.Clone();
          break;
        case MessageOneofOneofCase.HeartBeatPong:
          HeartBeatPong = other.HeartBeatPong.Clone();
          break;
      }

      // Unknown fields are cloned as well, so the copy holds its own set instead of a reference to
      // the source's set.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public IncomingMessage Clone() {
      // Returns an independent copy through the copy constructor. Each sub-message is cloned too,
      // so changing a payload inside the clone leaves this instance untouched.
      return new IncomingMessage(this);
    }

    /// <summary>Field number for the "MessageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    /// <summary>
    /// Backing value for field 1. Zero is the default and also means "not set": WriteTo and
    /// CalculateSize skip it, and MergeFrom(IncomingMessage) never copies a zero over an existing
    /// version.
    /// </summary>
    private int messageVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    /// <summary>Field number for the "InitiateCall" field.</summary>
    public const int InitiateCallFieldNumber = 2;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.InitiateCall InitiateCall {
      // Returns the slot cast to InitiateCall only when the recorded case matches, and null
      // otherwise. The cast cannot fail, because the setter always writes the value and the case
      // together.
      get { return messageOneofCase_ == MessageOneofOneofCase.InitiateCall ? (global::DrariRia.Dto.InitiateCall) messageOneof_ : null; }
      set {
        // The value and the case change together, so assigning a non-null value replaces whichever
        // payload was active, as in every payload setter below. Assigning null sets the case to
        // None no matter which payload was active. For example, after InitiateCall = x;
        // ReleaseCall = null; both InitiateCall and ReleaseCall read null.
        messageOneof_ = value;
        messageOneofCase_ = value == null ? MessageOneofOneofCase.None : MessageOneofOneofCase.InitiateCall;
      }
    }

    /// <summary>Field number for the "ReleaseCall" field.</summary>
    public const int ReleaseCallFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.ReleaseCall ReleaseCall {
      get { return messageOneofCase_ == MessageOneofOneofCase.ReleaseCall ? (global::DrariRia.Dto.ReleaseCall) messageOneof_ : null; }
      set {
        messageOneof_ = value;
        messageOneofCase_ = value == null ? MessageOneofOneofCase.None : MessageOneofOneofCase.ReleaseCall;
      }
    }

    /// <summary>Field number for the "Reject" field.</summary>
    public const int RejectFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.RejectMessage Reject {
      get { return messageOneofCase_ == MessageOneofOneofCase.Reject ? (global::DrariRia.Dto.RejectMessage) messageOneof_ : null; }
      set {
        messageOneof_ = value;
        messageOneofCase_ = value == null ? MessageOneofOneofCase.None : MessageOneofOneofCase.Reject;
      }
    }

    /// <summary>Field number for the "ActiveStatusRequest" field.</summary>
    public const int ActiveStatusRequestFieldNumber = 5;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.ActiveStatusRequest ActiveStatusRequest {
      get { return messageOneofCase_ == MessageOneofOneofCase.ActiveStatusRequest ? (global::DrariRia.Dto.ActiveStatusRequest) messageOneof_ : null; }
      set {
        messageOneof_ = value;
        messageOneofCase_ = value == null ? MessageOneofOneofCase.None : MessageOneofOneofCase.ActiveStatusRequest;
      }
    }

    /// <summary>Field number for the "Alert" field.</summary>
    public const int AlertFieldNumber = 6;
    /// <summary>
    /// The property name Alert differs from its type, SystemAlert, just as Reject carries a
    /// RejectMessage. Storage, case handling and encoding work exactly as they do for the other
    /// payloads.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.SystemAlert Alert {
      get { return messageOneofCase_ == MessageOneofOneofCase.Alert ? (global::DrariRia.Dto.SystemAlert) messageOneof_ : null; }
      set {
        messageOneof_ = value;
        messageOneofCase_ = value == null ? MessageOneofOneofCase.None : MessageOneofOneofCase.Alert;
      }
    }

    /// <summary>Field number for the "InvitationNotification" field.</summary>
    public const int InvitationNotificationFieldNumber = 7;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.Invitation.InvitationNotification InvitationNotification {
      get { return messageOneofCase_ == MessageOneofOneofCase.InvitationNotification ? (global::DrariRia.Dto.Invitation.InvitationNotification) messageOneof_ : null; }
      set {
        messageOneof_ = value;
        messageOneofCase_ = value == null ? MessageOneofOneofCase.None : MessageOneofOneofCase.InvitationNotification;
      }
    }

    /// <summary>Field number for the "ConnectionApprovalState" field.</summary>
    public const int ConnectionApprovalStateFieldNumber = 8;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.ConnectionApprovalState ConnectionApprovalState {
      get { return messageOneofCase_ == MessageOneofOneofCase.ConnectionApprovalState ? (global::DrariRia.Dto.ConnectionApprovalState) messageOneof_ : null; }
      set {
        messageOneof_ = value;
        messageOneofCase_ = value == null ? MessageOneofOneofCase.None : MessageOneofOneofCase.ConnectionApprovalState;
      }
    }

    /// <summary>Field number for the "NeighborNotification" field.</summary>
    public const int NeighborNotificationFieldNumber = 9;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.Neighbor.NeighborNotification NeighborNotification {
      get { return messageOneofCase_ == MessageOneofOneofCase.NeighborNotification ? (global::DrariRia.Dto.Neighbor.NeighborNotification) messageOneof_ : null; }
      set {
        messageOneof_ = value;
        messageOneofCase_ = value == null ? MessageOneofOneofCase.None : MessageOneofOneofCase.NeighborNotification;
      }
    }

    /// <summary>Field number for the "DivertNotification" field.</summary>
    public const int DivertNotificationFieldNumber = 10;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.DivertNotification DivertNotification {
      get { return messageOneofCase_ == MessageOneofOneofCase.DivertNotification ? (global::DrariRia.Dto.DivertNotification) messageOneof_ : null; }
      set {
        messageOneof_ = value;
        messageOneofCase_ = value == null ? MessageOneofOneofCase.None : MessageOneofOneofCase.DivertNotification;
      }
    }

    /// <summary>Field number for the "CdtExtensionDivertLists" field.</summary>
    public const int CdtExtensionDivertListsFieldNumber = 11;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.CdtExtensionDivertLists CdtExtensionDivertLists {
      get { return messageOneofCase_ == MessageOneofOneofCase.CdtExtensionDivertLists ? (global::DrariRia.Dto.CdtExtensionDivertLists) messageOneof_ : null; }
      set {
        messageOneof_ = value;
        messageOneofCase_ = value == null ? MessageOneofOneofCase.None : MessageOneofOneofCase.CdtExtensionDivertLists;
      }
    }

    /// <summary>Field number for the "CdtUserExtensionDiverManagement" field.</summary>
    public const int CdtUserExtensionDiverManagementFieldNumber = 12;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.CdtUserExtensionDiverManagement CdtUserExtensionDiverManagement {
      get { return messageOneofCase_ == MessageOneofOneofCase.CdtUserExtensionDiverManagement ? (global::DrariRia.Dto.CdtUserExtensionDiverManagement) messageOneof_ : null; }
      set {
        messageOneof_ = value;
        messageOneofCase_ = value == null ? MessageOneofOneofCase.None : MessageOneofOneofCase.CdtUserExtensionDiverManagement;
      }
    }

    /// <summary>Field number for the "UserPreference" field.</summary>
    public const int UserPreferenceFieldNumber = 13;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.UserPreference UserPreference {
      get { return messageOneofCase_ == MessageOneofOneofCase.UserPreference ? (global::DrariRia.Dto.UserPreference) messageOneof_ : null; }
      set {
        messageOneof_ = value;
        messageOneofCase_ = value == null ? MessageOneofOneofCase.None : MessageOneofOneofCase.UserPreference;
      }
    }

    /// <summary>Field number for the "UserPages" field.</summary>
    public const int UserPagesFieldNumber = 14;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.UserPages UserPages {
      get { return messageOneofCase_ == MessageOneofOneofCase.UserPages ? (global::DrariRia.Dto.UserPages) messageOneof_ : null; }
      set {
        messageOneof_ = value;
        messageOneofCase_ = value == null ? MessageOneofOneofCase.None : MessageOneofOneofCase.UserPages;
      }
    }

    /// <summary>Field number for the "HeartBeatPong" field.</summary>
    public const int HeartBeatPongFieldNumber = 15;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.HeartBeatPong HeartBeatPong {
      get { return messageOneofCase_ == MessageOneofOneofCase.HeartBeatPong ? (global::DrariRia.Dto.HeartBeatPong) messageOneof_ : null; }
      set {
        messageOneof_ = value;
        messageOneofCase_ = value == null ? MessageOneofOneofCase.None : MessageOneofOneofCase.HeartBeatPong;
      }
    }

    /// <summary>
    /// The one storage slot shared by all fourteen payload properties. Its runtime type matches
    /// messageOneofCase_, and it is null exactly when the case is None, because the setters and
    /// ClearMessageOneof always change both together.
    /// </summary>
    private object messageOneof_;
    /// <summary>Enum of possible cases for the "MessageOneof" oneof.</summary>
    public enum MessageOneofOneofCase {
      /// <summary>
      /// Each non-None value equals its payload's field number; for example, InitiateCall = 2
      /// matches InitiateCallFieldNumber and HeartBeatPong = 15 matches HeartBeatPongFieldNumber.
      /// Field 1 is MessageVersion, so the cases run from 2 to 15 and None uses 0.
      /// </summary>
      None = 0,
      InitiateCall = 2,
      ReleaseCall = 3,
      Reject = 4,
      ActiveStatusRequest = 5,
      Alert = 6,
      InvitationNotification = 7,
      ConnectionApprovalState = 8,
      NeighborNotification = 9,
      DivertNotification = 10,
      CdtExtensionDivertLists = 11,
      CdtUserExtensionDiverManagement = 12,
      UserPreference = 13,
      UserPages = 14,
      HeartBeatPong = 15,
    }
    /// <summary>
    /// Discriminator for messageOneof_. It is exposed read-only through MessageOneofCase and is
    /// changed only by the payload setters and ClearMessageOneof.
    /// </summary>
    private MessageOneofOneofCase messageOneofCase_ = MessageOneofOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public MessageOneofOneofCase MessageOneofCase {
      get { return messageOneofCase_; }
    }

    /// <summary>Clears the value of the oneof if it's currently set to any value.</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearMessageOneof() {
      // Resets both halves of the oneof together, which keeps the slot null exactly when the case
      // is None. MessageVersion and the unknown fields are left unchanged.
      messageOneofCase_ = MessageOneofOneofCase.None;
      messageOneof_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as cast turns any argument that is not an IncomingMessage into null, and the typed
      // overload then returns false.
      return Equals(other as IncomingMessage);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(IncomingMessage other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares field by field and returns at the first difference. Each payload accessor returns
      // null unless its case is active. So when two messages both carry only an Alert, the
      // thirteen other comparisons are object.Equals(null, null), which is true, and only the two
      // Alert values decide the result.
      if (MessageVersion != other.MessageVersion) return false;
      if (!object.Equals(InitiateCall, other.InitiateCall)) return false;
      if (!object.Equals(ReleaseCall, other.ReleaseCall)) return false;
      if (!object.Equals(Reject, other.Reject)) return false;
      if (!object.Equals(ActiveStatusRequest, other.ActiveStatusRequest)) return false;
      if (!object.Equals(Alert, other.Alert)) return false;
      if (!object.Equals(InvitationNotification, other.InvitationNotification)) return false;
      if (!object.Equals(ConnectionApprovalState, other.ConnectionApprovalState)) return false;
      if (!object.Equals(NeighborNotification, other.NeighborNotification)) return false;
      if (!object.Equals(DivertNotification, other.DivertNotification)) return false;
      if (!object.Equals(CdtExtensionDivertLists, other.CdtExtensionDivertLists)) return false;
      if (!object.Equals(CdtUserExtensionDiverManagement, other.CdtUserExtensionDiverManagement)) return false;
      if (!object.Equals(UserPreference, other.UserPreference)) return false;
      if (!object.Equals(UserPages, other.UserPages)) return false;
      if (!object.Equals(HeartBeatPong, other.HeartBeatPong)) return false;
      if (MessageOneofCase != other.MessageOneofCase) return false;
      // The two-argument Equals here is the static object.Equals. Two messages with no unknown
      // fields (both null) compare equal, while a null set against a non-null set does not.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts from 1 and XORs in the hash of each part that is present. The version counts only
      // when it is non-zero, and a payload counts only when its case is active.
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (messageOneofCase_ == MessageOneofOneofCase.InitiateCall) hash ^= InitiateCall.GetHashCode();
      if (messageOneofCase_ == MessageOneofOneofCase.ReleaseCall) hash ^= ReleaseCall.GetHashCode();
      if (messageOneofCase_ == MessageOneofOneofCase.Reject) hash ^= Reject.GetHashCode();
      if (messageOneofCase_ == MessageOneofOneofCase.ActiveStatusRequest) hash ^= ActiveStatusRequest.GetHashCode();
      if (messageOneofCase_ == MessageOneofOneofCase.Alert) hash ^= Alert.GetHashCode();
      if (messageOneofCase_ == MessageOneofOneofCase.InvitationNotification) hash ^= InvitationNotification.GetHashCode();
      if (messageOneofCase_ == MessageOneofOneofCase.ConnectionApprovalState) hash ^= ConnectionApprovalState.GetHashCode();
      if (messageOneofCase_ == MessageOneofOneofCase.NeighborNotification) hash ^= NeighborNotification.GetHashCode();
      if (messageOneofCase_ == MessageOneofOneofCase.DivertNotification) hash ^= DivertNotification.GetHashCode();
      if (messageOneofCase_ == MessageOneofOneofCase.CdtExtensionDivertLists) hash ^= CdtExtensionDivertLists.GetHashCode();
      if (messageOneofCase_ == MessageOneofOneofCase.CdtUserExtensionDiverManagement) hash ^= CdtUserExtensionDiverManagement.GetHashCode();
      if (messageOneofCase_ == MessageOneofOneofCase.UserPreference) hash ^= UserPreference.GetHashCode();
      if (messageOneofCase_ == MessageOneofOneofCase.UserPages) hash ^= UserPages.GetHashCode();
      if (messageOneofCase_ == MessageOneofOneofCase.HeartBeatPong) hash ^= HeartBeatPong.GetHashCode();
      // Mixing in the case number separates an empty message from one whose payload hash happens
      // to be zero. An empty message hashes to 1, but a HeartBeatPong whose hash is 0 gives 1 ^ 15
      // = 14.
      hash ^= (int) messageOneofCase_;
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message with the Google.Protobuf JSON formatter in its diagnostic form, which
      // is meant for logs and debugging rather than for exchanging data.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Fields are written in field-number order. Each tag is (field number << 3) | wire type, so
      // field 1 as a varint (wire type 0) gives 8. A zero version writes nothing, and a reader
      // then sees the default, 0.
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      // Payloads use wire type 2 (length-delimited), so field 2 gives (2 << 3) | 2 = 18. Each
      // later field adds 8, up to 122 for field 15. WriteMessage writes the payload's length
      // before its bytes. Only the active case matches a branch, so at most one payload is
      // emitted.
      if (messageOneofCase_ == MessageOneofOneofCase.InitiateCall) {
        output.WriteRawTag(18);
        output.WriteMessage(InitiateCall);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.ReleaseCall) {
        output.WriteRawTag(26);
        output.WriteMessage(ReleaseCall);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.Reject) {
        output.WriteRawTag(34);
        output.WriteMessage(Reject);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.ActiveStatusRequest) {
        output.WriteRawTag(42);
        output.WriteMessage(ActiveStatusRequest);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.Alert) {
        output.WriteRawTag(50);
        output.WriteMessage(Alert);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.InvitationNotification) {
        output.WriteRawTag(58);
        output.WriteMessage(InvitationNotification);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.ConnectionApprovalState) {
        output.WriteRawTag(66);
        output.WriteMessage(ConnectionApprovalState);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.NeighborNotification) {
        output.WriteRawTag(74);
        output.WriteMessage(NeighborNotification);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.DivertNotification) {
        output.WriteRawTag(82);
        output.WriteMessage(DivertNotification);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.CdtExtensionDivertLists) {
        output.WriteRawTag(90);
        output.WriteMessage(CdtExtensionDivertLists);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.CdtUserExtensionDiverManagement) {
        output.WriteRawTag(98);
        output.WriteMessage(CdtUserExtensionDiverManagement);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.UserPreference) {
        output.WriteRawTag(106);
        output.WriteMessage(UserPreference);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.UserPages) {
        output.WriteRawTag(114);
        output.WriteMessage(UserPages);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.HeartBeatPong) {
        output.WriteRawTag(122);
        output.WriteMessage(HeartBeatPong);
      }
      // Unrecognized fields read earlier are appended after the known fields, in the form in which
      // they were read.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Must count exactly the bytes WriteTo emits, because the length prefix written when this
      // message is nested in another message comes from this total. Every tag here is below 128,
      // so each takes one varint byte, which is the constant 1 in each term.
      int size = 0;
      if (MessageVersion != 0) {
        // Example: a version of 300 needs a two-byte varint, so this adds 1 + 2 = 3. A negative
        // version is sign-extended to ten bytes and adds 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.InitiateCall) {
        // ComputeMessageSize covers the payload's length prefix plus its body. A payload whose
        // CalculateSize is 5 adds 1 + 1 + 5 = 7 bytes. A payload of 200 bytes needs a two-byte
        // prefix and adds 203.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(InitiateCall);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.ReleaseCall) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ReleaseCall);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.Reject) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Reject);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.ActiveStatusRequest) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ActiveStatusRequest);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.Alert) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Alert);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.InvitationNotification) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(InvitationNotification);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.ConnectionApprovalState) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ConnectionApprovalState);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.NeighborNotification) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(NeighborNotification);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.DivertNotification) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(DivertNotification);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.CdtExtensionDivertLists) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CdtExtensionDivertLists);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.CdtUserExtensionDiverManagement) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CdtUserExtensionDiverManagement);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.UserPreference) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(UserPreference);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.UserPages) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(UserPages);
      }
      if (messageOneofCase_ == MessageOneofOneofCase.HeartBeatPong) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(HeartBeatPong);
      }
      if (_unknownFields != null) {
        // Unknown fields carry their own tags, so their size is added without the extra tag byte.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(IncomingMessage other) {
      // A null source is treated as empty and leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Zero in the source means "not set", so it never overwrites a version already held here.
      // Merging a message with version 0 into one with version 4 keeps 4.
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      // Only the source's active payload is merged. If this message already holds the same case,
      // the source's fields are merged into that existing instance. If it holds another case or
      // none, the getter returns null, and a new empty payload is assigned (replacing the old
      // case) before the merge. A source whose case is None leaves this message's payload as it
      // was.
      switch (other.MessageOneofCase) {
        case MessageOneofOneofCase.InitiateCall:
          if (InitiateCall == null) {
            InitiateCall = new global::DrariRia.Dto.InitiateCall();
          }
          // The existing sub-message is changed in place, so any other reference to that same
          // object also sees the merged values.
          InitiateCall.MergeFrom(other.InitiateCall);
          break;
        case MessageOneofOneofCase.ReleaseCall:
          if (ReleaseCall == null) {
            ReleaseCall = new global::DrariRia.Dto.ReleaseCall();
          }
          ReleaseCall.MergeFrom(other.ReleaseCall);
          break;
        case MessageOneofOneofCase.Reject:
          if (Reject == null) {
            Reject = new global::DrariRia.Dto.RejectMessage();
          }
          Reject.MergeFrom(other.Reject);
          break;
        case MessageOneofOneofCase.ActiveStatusRequest:
          if (ActiveStatusRequest == null) {
            ActiveStatusRequest = new global::DrariRia.Dto.ActiveStatusRequest();
          }
          ActiveStatusRequest.MergeFrom(other.ActiveStatusRequest);
          break;
        case MessageOneofOneofCase.Alert:
          if (Alert == null) {
            Alert = new global::DrariRia.Dto.SystemAlert();
          }
          Alert.MergeFrom(other.Alert);
          break;
        case MessageOneofOneofCase.InvitationNotification:
          if (InvitationNotification == null) {
            InvitationNotification = new global::DrariRia.Dto.Invitation.InvitationNotification();
          }
          InvitationNotification.MergeFrom(other.InvitationNotification);
          break;
        case MessageOneofOneofCase.ConnectionApprovalState:
          if (ConnectionApprovalState == null) {
            ConnectionApprovalState = new global::DrariRia.Dto.ConnectionApprovalState();
          }
          ConnectionApprovalState.MergeFrom(other.ConnectionApprovalState);
          break;
        case MessageOneofOneofCase.NeighborNotification:
          if (NeighborNotification == null) {
            NeighborNotification = new global::DrariRia.Dto.Neighbor.NeighborNotification();
          }
          NeighborNotification.MergeFrom(other.NeighborNotification);
          break;
        case MessageOneofOneofCase.DivertNotification:
          if (DivertNotification == null) {
            DivertNotification = new global::DrariRia.Dto.DivertNotification();
          }
          DivertNotification.MergeFrom(other.DivertNotification);
          break;
        case MessageOneofOneofCase.CdtExtensionDivertLists:
          if (CdtExtensionDivertLists == null) {
            CdtExtensionDivertLists = new global::DrariRia.Dto.CdtExtensionDivertLists();
          }
          CdtExtensionDivertLists.MergeFrom(other.CdtExtensionDivertLists);
          break;
        case MessageOneofOneofCase.CdtUserExtensionDiverManagement:
          if (CdtUserExtensionDiverManagement == null) {
            CdtUserExtensionDiverManagement = new global::DrariRia.Dto.CdtUserExtensionDiverManagement();
          }
          CdtUserExtensionDiverManagement.MergeFrom(other.CdtUserExtensionDiverManagement);
          break;
        case MessageOneofOneofCase.UserPreference:
          if (UserPreference == null) {
            UserPreference = new global::DrariRia.Dto.UserPreference();
          }
          UserPreference.MergeFrom(other.UserPreference);
          break;
        case MessageOneofOneofCase.UserPages:
          if (UserPages == null) {
            UserPages = new global::DrariRia.Dto.UserPages();
          }
          UserPages.MergeFrom(other.UserPages);
          break;
        case MessageOneofOneofCase.HeartBeatPong:
          if (HeartBeatPong == null) {
            HeartBeatPong = new global::DrariRia.Dto.HeartBeatPong();
          }
          HeartBeatPong.MergeFrom(other.HeartBeatPong);
          break;
      }

      // Unknown fields from the source are combined with this message's own.
      // UnknownFieldSet.MergeFrom returns the set to keep, so its result is stored back into the
      // field.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Reads tags until ReadTag returns 0, which marks the end of the input, or the end of the
      // enclosing length-delimited payload when this message is nested. Each tag is matched on its
      // full value, so the field number and the wire type must both match.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed below, including a known field number that arrives with a
            // different wire type, is copied into _unknownFields rather than dropped, so WriteTo
            // can emit it again.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // If the version field appears more than once, each value overwrites the one before,
            // so the last value read wins.
            MessageVersion = input.ReadInt32();
            break;
          }
          case 18: {
            // Each payload is read into a fresh builder. If this same field was already set
            // earlier, its current value is merged into the builder first, so two occurrences of
            // field 2 combine. The assignment afterward replaces the slot and sets the case. If a
            // different payload field was set earlier, it is discarded, so the last payload field
            // read decides the case.
            global::DrariRia.Dto.InitiateCall subBuilder = new global::DrariRia.Dto.InitiateCall();
            if (messageOneofCase_ == MessageOneofOneofCase.InitiateCall) {
              subBuilder.MergeFrom(InitiateCall);
            }
            // ReadMessage reads the length prefix, limits the builder to that many bytes, and
            // fills it from them.
            input.ReadMessage(subBuilder);
            InitiateCall = subBuilder;
            break;
          }
          case 26: {
            global::DrariRia.Dto.ReleaseCall subBuilder = new global::DrariRia.Dto.ReleaseCall();
            if (messageOneofCase_ == MessageOneofOneofCase.ReleaseCall) {
              subBuilder.MergeFrom(ReleaseCall);
            }
            input.ReadMessage(subBuilder);
            ReleaseCall = subBuilder;
            break;
          }
          case 34: {
            global::DrariRia.Dto.RejectMessage subBuilder = new global::DrariRia.Dto.RejectMessage();
            if (messageOneofCase_ == MessageOneofOneofCase.Reject) {
              subBuilder.MergeFrom(Reject);
            }
            input.ReadMessage(subBuilder);
            Reject = subBuilder;
            break;
          }
          case 42: {
            global::DrariRia.Dto.ActiveStatusRequest subBuilder = new global::DrariRia.Dto.ActiveStatusRequest();
            if (messageOneofCase_ == MessageOneofOneofCase.ActiveStatusRequest) {
              subBuilder.MergeFrom(ActiveStatusRequest);
            }
            input.ReadMessage(subBuilder);
            ActiveStatusRequest = subBuilder;
            break;
          }
          case 50: {
            global::DrariRia.Dto.SystemAlert subBuilder = new global::DrariRia.Dto.SystemAlert();
            if (messageOneofCase_ == MessageOneofOneofCase.Alert) {
              subBuilder.MergeFrom(Alert);
            }
            input.ReadMessage(subBuilder);
            Alert = subBuilder;
            break;
          }
          case 58: {
            global::DrariRia.Dto.Invitation.InvitationNotification subBuilder = new global::DrariRia.Dto.Invitation.InvitationNotification();
            if (messageOneofCase_ == MessageOneofOneofCase.InvitationNotification) {
              subBuilder.MergeFrom(InvitationNotification);
            }
            input.ReadMessage(subBuilder);
            InvitationNotification = subBuilder;
            break;
          }
          case 66: {
            global::DrariRia.Dto.ConnectionApprovalState subBuilder = new global::DrariRia.Dto.ConnectionApprovalState();
            if (messageOneofCase_ == MessageOneofOneofCase.ConnectionApprovalState) {
              subBuilder.MergeFrom(ConnectionApprovalState);
            }
            input.ReadMessage(subBuilder);
            ConnectionApprovalState = subBuilder;
            break;
          }
          case 74: {
            global::DrariRia.Dto.Neighbor.NeighborNotification subBuilder = new global::DrariRia.Dto.Neighbor.NeighborNotification();
            if (messageOneofCase_ == MessageOneofOneofCase.NeighborNotification) {
              subBuilder.MergeFrom(NeighborNotification);
            }
            input.ReadMessage(subBuilder);
            NeighborNotification = subBuilder;
            break;
          }
          case 82: {
            global::DrariRia.Dto.DivertNotification subBuilder = new global::DrariRia.Dto.DivertNotification();
            if (messageOneofCase_ == MessageOneofOneofCase.DivertNotification) {
              subBuilder.MergeFrom(DivertNotification);
            }
            input.ReadMessage(subBuilder);
            DivertNotification = subBuilder;
            break;
          }
          case 90: {
            global::DrariRia.Dto.CdtExtensionDivertLists subBuilder = new global::DrariRia.Dto.CdtExtensionDivertLists();
            if (messageOneofCase_ == MessageOneofOneofCase.CdtExtensionDivertLists) {
              subBuilder.MergeFrom(CdtExtensionDivertLists);
            }
            input.ReadMessage(subBuilder);
            CdtExtensionDivertLists = subBuilder;
            break;
          }
          case 98: {
            global::DrariRia.Dto.CdtUserExtensionDiverManagement subBuilder = new global::DrariRia.Dto.CdtUserExtensionDiverManagement();
            if (messageOneofCase_ == MessageOneofOneofCase.CdtUserExtensionDiverManagement) {
              subBuilder.MergeFrom(CdtUserExtensionDiverManagement);
            }
            input.ReadMessage(subBuilder);
            CdtUserExtensionDiverManagement = subBuilder;
            break;
          }
          case 106: {
            global::DrariRia.Dto.UserPreference subBuilder = new global::DrariRia.Dto.UserPreference();
            if (messageOneofCase_ == MessageOneofOneofCase.UserPreference) {
              subBuilder.MergeFrom(UserPreference);
            }
            input.ReadMessage(subBuilder);
            UserPreference = subBuilder;
            break;
          }
          case 114: {
            global::DrariRia.Dto.UserPages subBuilder = new global::DrariRia.Dto.UserPages();
            if (messageOneofCase_ == MessageOneofOneofCase.UserPages) {
              subBuilder.MergeFrom(UserPages);
            }
            input.ReadMessage(subBuilder);
            UserPages = subBuilder;
            break;
          }
          // The last payload case. Like the others, it replaces any payload already held, unless
          // that payload is also a HeartBeatPong, in which case the two are merged.
          case 122: {
            global::DrariRia.Dto.HeartBeatPong subBuilder = new global::DrariRia.Dto.HeartBeatPong();
            if (messageOneofCase_ == MessageOneofOneofCase.HeartBeatPong) {
              subBuilder.MergeFrom(HeartBeatPong);
            }
            input.ReadMessage(subBuilder);
            HeartBeatPong = subBuilder;
            break;
          }
        }
      }
    }

  }
}

#endregion Designer generated code

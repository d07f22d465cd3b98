/*
 * Holds one request as a protobuf message that carries at most one of twenty-one command payloads
 * (button, intercom, window, audio-device, login and notification commands) in a single shared
 * slot. Every payload property reads and writes the same pair of fields, message_ and
 * messageCase_, so setting one payload replaces whichever was set before. WriteTo and
 * CalculateSize emit only the active payload plus any preserved unknown fields, and the two must
 * agree byte for byte. MergeFrom(CodedInputStream) parses wire data back into that slot, and
 * MergeFrom(Request), the copy constructor, Equals and GetHashCode all branch on the same case
 * value. Fields the parser does not recognise are kept in _unknownFields and written back out, so
 * a parse-then-write round trip preserves them.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  #region Messages
  /// <summary>
  /// The class is sealed and implements the generic protobuf message interface, so
  /// Google.Protobuf's parser, formatter and reflection can work with it directly. Its whole state
  /// is the active payload object, its case tag and the unknown-field set. Any new payload kind
  /// must be added to the enum, a property, the copy constructor, Equals, GetHashCode, WriteTo,
  /// CalculateSize and both MergeFrom overloads, or it will be silently dropped by whichever of
  /// them was missed.
  /// </summary>
  public sealed class Request : pb::IMessage<Request>
  {
    /// <summary>Field numbers for the oneof case.</summary>
    public enum MessageOneofCase {
      /// <summary>
      /// None is the default state of a new Request. ClearMessage returns to it, and so does
      /// assigning null to any payload property. Because the value is 0, the final XOR of the case
      /// in GetHashCode leaves the hash unchanged when no payload is set.
      /// </summary>
      None = 0,
      /// <summary>
      /// Each member's value equals the wire field number of its payload, the same number as the
      /// matching FieldNumber constant. The wire tag therefore follows as (value &lt;&lt; 3) | 2,
      /// since every payload is a length-delimited message. For example, InvokeButton = 1 gives (1
      /// &lt;&lt; 3) | 2 = 10, which is the tag WriteTo writes and MergeFrom switches on.
      /// </summary>
      InvokeButton = 1,
      StartIntercom = 3,
      SubscribeIntercomUserState = 4,
      SetButtonVolume = 5,
      SetButtonIsMuted = 6,
      SetIntercomAudioDevice = 7,
      /// <summary>
      /// Field numbers 2, 8 and 9 have no member here. An incoming field with one of those numbers
      /// therefore reaches the default branch of the parser. It is stored in _unknownFields and
      /// re-emitted by WriteTo rather than being treated as a payload.
      /// </summary>
      HideWindow = 10,
      ShowWindow = 11,
      SetIntercomAutoAnswer = 12,
      RefreshAudioDevices = 13,
      SetIntercomDoNotDisturb = 14,
      SetUserJwt = 15,
      /// <summary>
      /// From field 16 onward, the tag (16 &lt;&lt; 3) | 2 = 130 no longer fits in seven bits, so
      /// its varint takes two bytes. That is why WriteTo writes these tags as two raw bytes and
      /// CalculateSize adds 2 instead of 1 for them.
      /// </summary>
      StartGroupIntercom = 16,
      AddUsersToIntercom = 17,
      QueryDynamicIntercomUsers = 18,
      QueryIntercomUserStates = 19,
      LoginAction = 20,
      TestIntercomAudioOutput = 21,
      SubscribeIntercomInputLevel = 22,
      UnsubscribeIntercomInputLevel = 23,
      SetNotificationDevice = 24,
    }

    /// <summary>
    /// The factory lambda gives every parse a fresh, empty Request for the parser to merge input
    /// into, so parsed messages never share state with each other.
    /// </summary>
    private static readonly pb::MessageParser<Request> _parser = new pb::MessageParser<Request>(() => new Request());
    /// <summary>
    /// This field stays null until an unrecognised field is read or merged in. It takes part in
    /// Equals, GetHashCode, WriteTo, CalculateSize, cloning and merging, so preserved unknown data
    /// affects equality and output size.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<Request> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // The descriptor is looked up by position: entry 0 of the message types in this protocol's
      // file descriptor. If messages are reordered in that descriptor, this index must still point
      // at Request.
      get { return global::C9LocalController.Protocol.MessagesReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // This explicit interface member forwards to the static property, so code that reaches the
      // descriptor through IMessage gets the same object as code that uses Request.Descriptor.
      get { return Descriptor; }
    }

    /// <summary>
    /// The parameterless constructor leaves messageCase_ at None, message_ null and _unknownFields
    /// null. Parse and merge routines start from this empty state.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Request() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Request(Request other) : this() {
      // Only the active case is copied, and the copy is a deep one: the payload's own Clone is
      // called, so later edits to the copy's payload do not reach the source. If the source's case
      // is None, no branch runs and the copy keeps no payload.
      switch (other.MessageCase) {
        case MessageOneofCase.InvokeButton:
          InvokeButton = other.InvokeButton.Clone();
          break;
        case MessageOneofCase.StartIntercom:
          StartIntercom = other.StartIntercom.Clone();
          break;
        case MessageOneofCase.SubscribeIntercomUserState:
          SubscribeIntercomUserState = other.SubscribeIntercomUserState.Clone();
          break;
        case MessageOneofCase.SetButtonVolume:
          SetButtonVolume = other.SetButtonVolume.Clone();
          break;
        case MessageOneofCase.SetButtonIsMuted:
          SetButtonIsMuted = other.SetButtonIsMuted.Clone();
          break;
        case MessageOneofCase.SetIntercomAudioDevice:
          SetIntercomAudioDevice = other.SetIntercomAudioDevice.Clone();
          break;
        case MessageOneofCase.HideWindow:
          HideWindow = other.HideWindow.Clone();
          break;
        case MessageOneofCase.ShowWindow:
          ShowWindow = other.ShowWindow.Clone();
          break;
        case MessageOneofCase.SetIntercomAutoAnswer:
          SetIntercomAutoAnswer = other.SetIntercomAutoAnswer.Clone();
          break;
        case MessageOneofCase.RefreshAudioDevices:
          RefreshAudioDevices = other.RefreshAudioDevices.Clone();
          break;
        case MessageOneofCase.SetIntercomDoNotDisturb:
          SetIntercomDoNotDisturb = other.SetIntercomDoNotDisturb.Clone();
          break;
        case MessageOneofCase.SetUserJwt:
          SetUserJwt = other.SetUserJwt.Clone();
          break;
        case MessageOneofCase.StartGroupIntercom:
          StartGroupIntercom = other.StartGroupIntercom.Clone();
          break;
        case MessageOneofCase.AddUsersToIntercom:
          AddUsersToIntercom = other.AddUsersToIntercom.Clone();
          break;
        case MessageOneofCase.QueryDynamicIntercomUsers:
          QueryDynamicIntercomUsers = other.QueryDynamicIntercomUsers.Clone();
          break;
        case MessageOneofCase.QueryIntercomUserStates:
          QueryIntercomUserStates = other.QueryIntercomUserStates.Clone();
          break;
        case MessageOneofCase.LoginAction:
          LoginAction = other.LoginAction.Clone();
          break;
        case MessageOneofCase.TestIntercomAudioOutput:
          TestIntercomAudioOutput = other.TestIntercomAudioOutput.Clone();
          break;
        case MessageOneofCase.SubscribeIntercomInputLevel:
          SubscribeIntercomInputLevel = other.SubscribeIntercomInputLevel.Clone();
          break;
        case MessageOneofCase.UnsubscribeIntercomInputLevel:
          UnsubscribeIntercomInputLevel = other.UnsubscribeIntercomInputLevel.Clone();
          break;
        case MessageOneofCase.SetNotificationDevice:
          SetNotificationDevice = other.SetNotificationDevice.Clone();
          break;
      }

      // The unknown-field set is cloned rather than shared, so merging further unknown data into
      // the copy leaves the source's set as it was.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public Request Clone() {
      // Clone delegates to the copy constructor, so it gets the same deep-copy behaviour for the
      // payload and unknown fields.
      return new Request(this);
    }

    /// <summary>Field number for the "invoke_button" field.</summary>
    public const int InvokeButtonFieldNumber = 1;
    /// <summary>
    /// The getter returns the payload only while its own case is active and returns null otherwise.
    /// The cast cannot fail because every setter stores the object and its matching case together.
    /// Every payload property below follows this same pattern over the shared message_ and
    /// messageCase_ fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.InvokeButton InvokeButton {
      get { return messageCase_ == MessageOneofCase.InvokeButton ? (global::C9LocalController.Protocol.InvokeButton) message_ : null; }
      set {
        // Assigning replaces whatever payload was active before, even one of a different kind. For
        // example, setting InvokeButton while StartIntercom is active drops the StartIntercom
        // object.
        message_ = value;
        // A null assignment sets the case to None and clears message_, whichever payload was
        // active. So setting InvokeButton = null while SetButtonVolume is active also removes the
        // SetButtonVolume payload.
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.InvokeButton;
      }
    }

    /// <summary>Field number for the "start_intercom" field.</summary>
    public const int StartIntercomFieldNumber = 3;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.StartIntercom StartIntercom {
      get { return messageCase_ == MessageOneofCase.StartIntercom ? (global::C9LocalController.Protocol.StartIntercom) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.StartIntercom;
      }
    }

    /// <summary>Field number for the "subscribe_intercom_user_state" field.</summary>
    public const int SubscribeIntercomUserStateFieldNumber = 4;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.SubscribeIntercomUserState SubscribeIntercomUserState {
      get { return messageCase_ == MessageOneofCase.SubscribeIntercomUserState ? (global::C9LocalController.Protocol.SubscribeIntercomUserState) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.SubscribeIntercomUserState;
      }
    }

    /// <summary>Field number for the "set_button_volume" field.</summary>
    public const int SetButtonVolumeFieldNumber = 5;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.SetButtonVolume SetButtonVolume {
      get { return messageCase_ == MessageOneofCase.SetButtonVolume ? (global::C9LocalController.Protocol.SetButtonVolume) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.SetButtonVolume;
      }
    }

    /// <summary>Field number for the "set_button_is_muted" field.</summary>
    public const int SetButtonIsMutedFieldNumber = 6;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.SetButtonIsMuted SetButtonIsMuted {
      get { return messageCase_ == MessageOneofCase.SetButtonIsMuted ? (global::C9LocalController.Protocol.SetButtonIsMuted) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.SetButtonIsMuted;
      }
    }

    /// <summary>Field number for the "set_intercom_audio_device" field.</summary>
    public const int SetIntercomAudioDeviceFieldNumber = 7;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.SetIntercomAudioDevice SetIntercomAudioDevice {
      get { return messageCase_ == MessageOneofCase.SetIntercomAudioDevice ? (global::C9LocalController.Protocol.SetIntercomAudioDevice) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.SetIntercomAudioDevice;
      }
    }

    /// <summary>Field number for the "hide_window" field.</summary>
    public const int HideWindowFieldNumber = 10;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.HideWindow HideWindow {
      get { return messageCase_ == MessageOneofCase.HideWindow ? (global::C9LocalController.Protocol.HideWindow) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.HideWindow;
      }
    }

    /// <summary>Field number for the "show_window" field.</summary>
    public const int ShowWindowFieldNumber = 11;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.ShowWindow ShowWindow {
      get { return messageCase_ == MessageOneofCase.ShowWindow ? (global::C9LocalController.Protocol.ShowWindow) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.ShowWindow;
      }
    }

    /// <summary>Field number for the "set_intercom_auto_answer" field.</summary>
    public const int SetIntercomAutoAnswerFieldNumber = 12;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.SetIntercomAutoAnswer SetIntercomAutoAnswer {
      get { return messageCase_ == MessageOneofCase.SetIntercomAutoAnswer ? (global::C9LocalController.Protocol.SetIntercomAutoAnswer) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.SetIntercomAutoAnswer;
      }
    }

    /// <summary>Field number for the "refresh_audio_devices" field.</summary>
    public const int RefreshAudioDevicesFieldNumber = 13;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.RefreshAudioDevices RefreshAudioDevices {
      get { return messageCase_ == MessageOneofCase.RefreshAudioDevices ? (global::C9LocalController.Protocol.RefreshAudioDevices) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.RefreshAudioDevices;
      }
    }

    /// <summary>Field number for the "set_intercom_do_not_disturb" field.</summary>
    public const int SetIntercomDoNotDisturbFieldNumber = 14;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.SetIntercomDoNotDisturb SetIntercomDoNotDisturb {
      get { return messageCase_ == MessageOneofCase.SetIntercomDoNotDisturb ? (global::C9LocalController.Protocol.SetIntercomDoNotDisturb) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.SetIntercomDoNotDisturb;
      }
    }

    /// <summary>Field number for the "set_user_jwt" field.</summary>
    public const int SetUserJwtFieldNumber = 15;
    /// <summary>
    /// Field 15 is the last payload whose tag, (15 &lt;&lt; 3) | 2 = 122, fits in a single varint
    /// byte.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.SetUserJwt SetUserJwt {
      get { return messageCase_ == MessageOneofCase.SetUserJwt ? (global::C9LocalController.Protocol.SetUserJwt) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.SetUserJwt;
      }
    }

    /// <summary>Field number for the "start_group_intercom" field.</summary>
    public const int StartGroupIntercomFieldNumber = 16;
    /// <summary>
    /// Field 16 is the first payload with a two-byte tag, which is why WriteTo writes 130, 1 and
    /// CalculateSize counts 2 tag bytes for it and every later field.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.StartGroupIntercom StartGroupIntercom {
      get { return messageCase_ == MessageOneofCase.StartGroupIntercom ? (global::C9LocalController.Protocol.StartGroupIntercom) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.StartGroupIntercom;
      }
    }

    /// <summary>Field number for the "add_users_to_intercom" field.</summary>
    public const int AddUsersToIntercomFieldNumber = 17;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.AddUsersToIntercom AddUsersToIntercom {
      get { return messageCase_ == MessageOneofCase.AddUsersToIntercom ? (global::C9LocalController.Protocol.AddUsersToIntercom) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.AddUsersToIntercom;
      }
    }

    /// <summary>Field number for the "query_dynamic_intercom_users" field.</summary>
    public const int QueryDynamicIntercomUsersFieldNumber = 18;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.QueryDynamicIntercomUsers QueryDynamicIntercomUsers {
      get { return messageCase_ == MessageOneofCase.QueryDynamicIntercomUsers ? (global::C9LocalController.Protocol.QueryDynamicIntercomUsers) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.QueryDynamicIntercomUsers;
      }
    }

    /// <summary>Field number for the "query_intercom_user_states" field.</summary>
    public const int QueryIntercomUserStatesFieldNumber = 19;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.QueryIntercomUserStates QueryIntercomUserStates {
      get { return messageCase_ == MessageOneofCase.QueryIntercomUserStates ? (global::C9LocalController.Protocol.QueryIntercomUserStates) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.QueryIntercomUserStates;
      }
    }

    /// <summary>Field number for the "login_action" field.</summary>
    public const int LoginActionFieldNumber = 20;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.LoginAction LoginAction {
      get { return messageCase_ == MessageOneofCase.LoginAction ? (global::C9LocalController.Protocol.LoginAction) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.LoginAction;
      }
    }

    /// <summary>Field number for the "test_intercom_audio_output" field.</summary>
    public const int TestIntercomAudioOutputFieldNumber = 21;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.TestIntercomAudioOutput TestIntercomAudioOutput {
      get { return messageCase_ == MessageOneofCase.TestIntercomAudioOutput ? (global::C9LocalController.Protocol.TestIntercomAudioOutput) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.TestIntercomAudioOutput;
      }
    }

    /// <summary>Field number for the "subscribe_intercom_input_level" field.</summary>
    public const int SubscribeIntercomInputLevelFieldNumber = 22;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.SubscribeIntercomInputLevel SubscribeIntercomInputLevel {
      get { return messageCase_ == MessageOneofCase.SubscribeIntercomInputLevel ? (global::C9LocalController.Protocol.SubscribeIntercomInputLevel) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.SubscribeIntercomInputLevel;
      }
    }

    /// <summary>Field number for the "unsubscribe_intercom_input_level" field.</summary>
    public const int UnsubscribeIntercomInputLevelFieldNumber = 23;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.UnsubscribeIntercomInputLevel UnsubscribeIntercomInputLevel {
      get { return messageCase_ == MessageOneofCase.UnsubscribeIntercomInputLevel ? (global::C9LocalController.Protocol.UnsubscribeIntercomInputLevel) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.UnsubscribeIntercomInputLevel;
      }
    }

    /// <summary>Field number for the "set_notification_device" field.</summary>
    public const int SetNotificationDeviceFieldNumber = 24;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.SetNotificationDevice SetNotificationDevice {
      get { return messageCase_ == MessageOneofCase.SetNotificationDevice ? (global::C9LocalController.Protocol.SetNotificationDevice) message_ : null; }
      set {
        message_ = value;
        messageCase_ = value == null ? MessageOneofCase.None : MessageOneofCase.SetNotificationDevice;
      }
    }

    /// <summary>
    /// Holds the single active payload as an object. The invariant kept by the setters,
    /// ClearMessage and the constructors is that it is non-null exactly when messageCase_ is not
    /// None.
    /// </summary>
    private object message_;
    /// <summary>
    /// Records which payload message_ holds. Every getter, WriteTo, CalculateSize, GetHashCode and
    /// both MergeFrom overloads branch on this value rather than on type checks.
    /// </summary>
    private MessageOneofCase messageCase_ = MessageOneofCase.None;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public MessageOneofCase MessageCase {
      // Callers can switch on MessageCase to find which payload to read, instead of testing every
      // property for null.
      get { return messageCase_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void ClearMessage() {
      // ClearMessage resets both fields together to keep the invariant between them. It does not
      // touch _unknownFields, so preserved unknown data survives a clear.
      messageCase_ = MessageOneofCase.None;
      message_ = null;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as-cast turns any non-Request argument into null, which the typed overload then
      // reports as not equal.
      return Equals(other as Request);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(Request other) {
      // A null argument is never equal, and the same reference is always equal. The second check
      // skips the property-by-property walk when an instance is compared with itself.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Each getter yields null unless its case is active, so walking all twenty-one properties
      // effectively compares the active payload on each side. object.Equals treats two nulls as
      // equal and otherwise calls the payload's own Equals. For example, if this holds HideWindow
      // and other holds ShowWindow, the HideWindow line sees a non-null versus a null and returns
      // false.
      if (!object.Equals(InvokeButton, other.InvokeButton)) return false;
      if (!object.Equals(StartIntercom, other.StartIntercom)) return false;
      if (!object.Equals(SubscribeIntercomUserState, other.SubscribeIntercomUserState)) return false;
      if (!object.Equals(SetButtonVolume, other.SetButtonVolume)) return false;
      if (!object.Equals(SetButtonIsMuted, other.SetButtonIsMuted)) return false;
      if (!object.Equals(SetIntercomAudioDevice, other.SetIntercomAudioDevice)) return false;
      if (!object.Equals(HideWindow, other.HideWindow)) return false;
      if (!object.Equals(ShowWindow, other.ShowWindow)) return false;
      if (!object.Equals(SetIntercomAutoAnswer, other.SetIntercomAutoAnswer)) return false;
      if (!object.Equals(RefreshAudioDevices, other.RefreshAudioDevices)) return false;
      if (!object.Equals(SetIntercomDoNotDisturb, other.SetIntercomDoNotDisturb)) return false;
      if (!object.Equals(SetUserJwt, other.SetUserJwt)) return false;
      if (!object.Equals(StartGroupIntercom, other.StartGroupIntercom)) return false;
      if (!object.Equals(AddUsersToIntercom, other.AddUsersToIntercom)) return false;
      if (!object.Equals(QueryDynamicIntercomUsers, other.QueryDynamicIntercomUsers)) return false;
      if (!object.Equals(QueryIntercomUserStates, other.QueryIntercomUserStates)) return false;
      if (!object.Equals(LoginAction, other.LoginAction)) return false;
      if (!object.Equals(TestIntercomAudioOutput, other.TestIntercomAudioOutput)) return false;
      if (!object.Equals(SubscribeIntercomInputLevel, other.SubscribeIntercomInputLevel)) return false;
      if (!object.Equals(UnsubscribeIntercomInputLevel, other.UnsubscribeIntercomInputLevel)) return false;
      if (!object.Equals(SetNotificationDevice, other.SetNotificationDevice)) return false;
      // The case tags must match as well, so two requests that pass every payload comparison are
      // still compared on which case each one reports.
      if (MessageCase != other.MessageCase) return false;
      // With two arguments this resolves to the static object.Equals. Two null unknown-field sets
      // are therefore equal, while a null set and a non-null one are not.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // The hash starts at 1, and each present part is XORed in. With no payload and no unknown
      // fields the result is 1 ^ 0 = 1.
      int hash = 1;
      // Only the branch for the active case runs, so at most one payload hash is folded in. For
      // example, a request holding HideWindow hashes to 1 ^ HideWindow.GetHashCode() ^ 10.
      if (messageCase_ == MessageOneofCase.InvokeButton) hash ^= InvokeButton.GetHashCode();
      if (messageCase_ == MessageOneofCase.StartIntercom) hash ^= StartIntercom.GetHashCode();
      if (messageCase_ == MessageOneofCase.SubscribeIntercomUserState) hash ^= SubscribeIntercomUserState.GetHashCode();
      if (messageCase_ == MessageOneofCase.SetButtonVolume) hash ^= SetButtonVolume.GetHashCode();
      if (messageCase_ == MessageOneofCase.SetButtonIsMuted) hash ^= SetButtonIsMuted.GetHashCode();
      if (messageCase_ == MessageOneofCase.SetIntercomAudioDevice) hash ^= SetIntercomAudioDevice.GetHashCode();
      if (messageCase_ == MessageOneofCase.HideWindow) hash ^= HideWindow.GetHashCode();
      if (messageCase_ == MessageOneofCase.ShowWindow) hash ^= ShowWindow.GetHashCode();
      if (messageCase_ == MessageOneofCase.SetIntercomAutoAnswer) hash ^= SetIntercomAutoAnswer.GetHashCode();
      if (messageCase_ == MessageOneofCase.RefreshAudioDevices) hash ^= RefreshAudioDevices.GetHashCode();
      if (messageCase_ == MessageOneofCase.SetIntercomDoNotDisturb) hash ^= SetIntercomDoNotDisturb.GetHashCode();
      if (messageCase_ == MessageOneofCase.SetUserJwt) hash ^= SetUserJwt.GetHashCode();
      if (messageCase_ == MessageOneofCase.StartGroupIntercom) hash ^= StartGroupIntercom.GetHashCode();
      if (messageCase_ == MessageOneofCase.AddUsersToIntercom) hash ^= AddUsersToIntercom.GetHashCode();
      if (messageCase_ == MessageOneofCase.QueryDynamicIntercomUsers) hash ^= QueryDynamicIntercomUsers.GetHashCode();
      if (messageCase_ == MessageOneofCase.QueryIntercomUserStates) hash ^= QueryIntercomUserStates.GetHashCode();
      if (messageCase_ == MessageOneofCase.LoginAction) hash ^= LoginAction.GetHashCode();
      if (messageCase_ == MessageOneofCase.TestIntercomAudioOutput) hash ^= TestIntercomAudioOutput.GetHashCode();
      if (messageCase_ == MessageOneofCase.SubscribeIntercomInputLevel) hash ^= SubscribeIntercomInputLevel.GetHashCode();
      if (messageCase_ == MessageOneofCase.UnsubscribeIntercomInputLevel) hash ^= UnsubscribeIntercomInputLevel.GetHashCode();
      if (messageCase_ == MessageOneofCase.SetNotificationDevice) hash ^= SetNotificationDevice.GetHashCode();
      // Folding in the case number separates the hashes of different cases whose payload hashes
      // happen to coincide, matching the MessageCase check in Equals.
      hash ^= (int) messageCase_;
      // The null guard is needed because _unknownFields stays null until unknown data is seen.
      // Without it, a request that never met unknown fields would throw here.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // ToString produces Google.Protobuf's diagnostic JSON text for the message, which is meant
      // for logs and debugging rather than for exchange.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // At most one of these blocks runs, because they all test the same case value. Each block
      // writes the field's raw tag bytes, and WriteMessage then writes the payload's length prefix
      // followed by its encoded bytes.
      if (messageCase_ == MessageOneofCase.InvokeButton) {
        // 10 is (1 << 3) | 2: field 1 with the length-delimited wire type. The later single-byte
        // tags follow the same rule, for example 26 = (3 << 3) | 2 and 82 = (10 << 3) | 2.
        output.WriteRawTag(10);
        output.WriteMessage(InvokeButton);
      }
      if (messageCase_ == MessageOneofCase.StartIntercom) {
        output.WriteRawTag(26);
        output.WriteMessage(StartIntercom);
      }
      if (messageCase_ == MessageOneofCase.SubscribeIntercomUserState) {
        output.WriteRawTag(34);
        output.WriteMessage(SubscribeIntercomUserState);
      }
      if (messageCase_ == MessageOneofCase.SetButtonVolume) {
        output.WriteRawTag(42);
        output.WriteMessage(SetButtonVolume);
      }
      if (messageCase_ == MessageOneofCase.SetButtonIsMuted) {
        output.WriteRawTag(50);
        output.WriteMessage(SetButtonIsMuted);
      }
      if (messageCase_ == MessageOneofCase.SetIntercomAudioDevice) {
        output.WriteRawTag(58);
        output.WriteMessage(SetIntercomAudioDevice);
      }
      if (messageCase_ == MessageOneofCase.HideWindow) {
        // The jump from 58 to 82 follows the jump in field numbers from 7 to 10.
        output.WriteRawTag(82);
        output.WriteMessage(HideWindow);
      }
      if (messageCase_ == MessageOneofCase.ShowWindow) {
        output.WriteRawTag(90);
        output.WriteMessage(ShowWindow);
      }
      if (messageCase_ == MessageOneofCase.SetIntercomAutoAnswer) {
        output.WriteRawTag(98);
        output.WriteMessage(SetIntercomAutoAnswer);
      }
      if (messageCase_ == MessageOneofCase.RefreshAudioDevices) {
        output.WriteRawTag(106);
        output.WriteMessage(RefreshAudioDevices);
      }
      if (messageCase_ == MessageOneofCase.SetIntercomDoNotDisturb) {
        output.WriteRawTag(114);
        output.WriteMessage(SetIntercomDoNotDisturb);
      }
      if (messageCase_ == MessageOneofCase.SetUserJwt) {
        output.WriteRawTag(122);
        output.WriteMessage(SetUserJwt);
      }
      if (messageCase_ == MessageOneofCase.StartGroupIntercom) {
        // Tag 130 as a varint is the low seven bits (2) with the continuation bit set, giving 130,
        // followed by 130 >> 7 = 1. The raw bytes 130, 1 therefore encode field 16 with wire type
        // 2.
        output.WriteRawTag(130, 1);
        output.WriteMessage(StartGroupIntercom);
      }
      if (messageCase_ == MessageOneofCase.AddUsersToIntercom) {
        output.WriteRawTag(138, 1);
        output.WriteMessage(AddUsersToIntercom);
      }
      if (messageCase_ == MessageOneofCase.QueryDynamicIntercomUsers) {
        output.WriteRawTag(146, 1);
        output.WriteMessage(QueryDynamicIntercomUsers);
      }
      if (messageCase_ == MessageOneofCase.QueryIntercomUserStates) {
        output.WriteRawTag(154, 1);
        output.WriteMessage(QueryIntercomUserStates);
      }
      if (messageCase_ == MessageOneofCase.LoginAction) {
        output.WriteRawTag(162, 1);
        output.WriteMessage(LoginAction);
      }
      if (messageCase_ == MessageOneofCase.TestIntercomAudioOutput) {
        output.WriteRawTag(170, 1);
        output.WriteMessage(TestIntercomAudioOutput);
      }
      if (messageCase_ == MessageOneofCase.SubscribeIntercomInputLevel) {
        output.WriteRawTag(178, 1);
        output.WriteMessage(SubscribeIntercomInputLevel);
      }
      if (messageCase_ == MessageOneofCase.UnsubscribeIntercomInputLevel) {
        output.WriteRawTag(186, 1);
        output.WriteMessage(UnsubscribeIntercomInputLevel);
      }
      if (messageCase_ == MessageOneofCase.SetNotificationDevice) {
        // For field 24 the tag is (24 << 3) | 2 = 194. As a varint that becomes (194 & 0x7F) |
        // 0x80 = 194, followed by 194 >> 7 = 1.
        output.WriteRawTag(194, 1);
        output.WriteMessage(SetNotificationDevice);
      }
      // Unknown fields are written after the payload, and CalculateSize counts them the same way,
      // so the computed size and the bytes actually written stay equal.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // The size must match what WriteTo emits exactly, because callers use it to allocate or
      // length-prefix the output. Each present field contributes its tag bytes plus
      // ComputeMessageSize, which includes the payload's own length prefix.
      int size = 0;
      if (messageCase_ == MessageOneofCase.InvokeButton) {
        // For example, an active payload that encodes to zero bytes costs 1 tag byte plus 1 length
        // byte (a zero) = 2 bytes, written as 10, 0.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(InvokeButton);
      }
      if (messageCase_ == MessageOneofCase.StartIntercom) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(StartIntercom);
      }
      if (messageCase_ == MessageOneofCase.SubscribeIntercomUserState) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SubscribeIntercomUserState);
      }
      if (messageCase_ == MessageOneofCase.SetButtonVolume) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SetButtonVolume);
      }
      if (messageCase_ == MessageOneofCase.SetButtonIsMuted) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SetButtonIsMuted);
      }
      if (messageCase_ == MessageOneofCase.SetIntercomAudioDevice) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SetIntercomAudioDevice);
      }
      if (messageCase_ == MessageOneofCase.HideWindow) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(HideWindow);
      }
      if (messageCase_ == MessageOneofCase.ShowWindow) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ShowWindow);
      }
      if (messageCase_ == MessageOneofCase.SetIntercomAutoAnswer) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SetIntercomAutoAnswer);
      }
      if (messageCase_ == MessageOneofCase.RefreshAudioDevices) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RefreshAudioDevices);
      }
      if (messageCase_ == MessageOneofCase.SetIntercomDoNotDisturb) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SetIntercomDoNotDisturb);
      }
      if (messageCase_ == MessageOneofCase.SetUserJwt) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(SetUserJwt);
      }
      if (messageCase_ == MessageOneofCase.StartGroupIntercom) {
        // Two tag bytes are counted here to match the 130, 1 written by WriteTo. A payload that
        // encodes to zero bytes therefore totals 3 bytes.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(StartGroupIntercom);
      }
      if (messageCase_ == MessageOneofCase.AddUsersToIntercom) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(AddUsersToIntercom);
      }
      if (messageCase_ == MessageOneofCase.QueryDynamicIntercomUsers) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(QueryDynamicIntercomUsers);
      }
      if (messageCase_ == MessageOneofCase.QueryIntercomUserStates) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(QueryIntercomUserStates);
      }
      if (messageCase_ == MessageOneofCase.LoginAction) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(LoginAction);
      }
      if (messageCase_ == MessageOneofCase.TestIntercomAudioOutput) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(TestIntercomAudioOutput);
      }
      if (messageCase_ == MessageOneofCase.SubscribeIntercomInputLevel) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SubscribeIntercomInputLevel);
      }
      if (messageCase_ == MessageOneofCase.UnsubscribeIntercomInputLevel) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(UnsubscribeIntercomInputLevel);
      }
      if (messageCase_ == MessageOneofCase.SetNotificationDevice) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SetNotificationDevice);
      }
      // The unknown-field set reports its own encoded size, which is added only when it exists,
      // mirroring the null guard in WriteTo.
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(Request other) {
      // Merging from null is a no-op: it leaves both the payload and the unknown fields untouched.
      if (other == null) {
        return;
      }
      // The merge works on the other message's active case. If other's case is None, no branch
      // runs and this payload stays as it was, though unknown fields are still merged below.
      switch (other.MessageCase) {
        case MessageOneofCase.InvokeButton:
          // The getter returns null both when nothing is set and when a different case is active.
          // In either situation a new empty payload is assigned, which switches the case and drops
          // the previous payload of another kind. If the same case is already active, the existing
          // payload is kept and merged into.
          if (InvokeButton == null) {
            InvokeButton = new global::C9LocalController.Protocol.InvokeButton();
          }
          // The payload-level merge combines the other's values into this one, so merging is field
          // by field within the payload rather than a simple replacement when the cases match.
          InvokeButton.MergeFrom(other.InvokeButton);
          break;
        case MessageOneofCase.StartIntercom:
          if (StartIntercom == null) {
            StartIntercom = new global::C9LocalController.Protocol.StartIntercom();
          }
          StartIntercom.MergeFrom(other.StartIntercom);
          break;
        case MessageOneofCase.SubscribeIntercomUserState:
          if (SubscribeIntercomUserState == null) {
            SubscribeIntercomUserState = new global::C9LocalController.Protocol.SubscribeIntercomUserState();
          }
          SubscribeIntercomUserState.MergeFrom(other.SubscribeIntercomUserState);
          break;
        case MessageOneofCase.SetButtonVolume:
          if (SetButtonVolume == null) {
            SetButtonVolume = new global::C9LocalController.Protocol.SetButtonVolume();
          }
          SetButtonVolume.MergeFrom(other.SetButtonVolume);
          break;
        case MessageOneofCase.SetButtonIsMuted:
          if (SetButtonIsMuted == null) {
            SetButtonIsMuted = new global::C9LocalController.Protocol.SetButtonIsMuted();
          }
          SetButtonIsMuted.MergeFrom(other.SetButtonIsMuted);
          break;
        case MessageOneofCase.SetIntercomAudioDevice:
          if (SetIntercomAudioDevice == null) {
            SetIntercomAudioDevice = new global::C9LocalController.Protocol.SetIntercomAudioDevice();
          }
          SetIntercomAudioDevice.MergeFrom(other.SetIntercomAudioDevice);
          break;
        case MessageOneofCase.HideWindow:
          if (HideWindow == null) {
            HideWindow = new global::C9LocalController.Protocol.HideWindow();
          }
          HideWindow.MergeFrom(other.HideWindow);
          break;
        case MessageOneofCase.ShowWindow:
          if (ShowWindow == null) {
            ShowWindow = new global::C9LocalController.Protocol.ShowWindow();
          }
          ShowWindow.MergeFrom(other.ShowWindow);
          break;
        case MessageOneofCase.SetIntercomAutoAnswer:
          if (SetIntercomAutoAnswer == null) {
            SetIntercomAutoAnswer = new global::C9LocalController.Protocol.SetIntercomAutoAnswer();
          }
          SetIntercomAutoAnswer.MergeFrom(other.SetIntercomAutoAnswer);
          break;
        case MessageOneofCase.RefreshAudioDevices:
          if (RefreshAudioDevices == null) {
            RefreshAudioDevices = new global::C9LocalController.Protocol.RefreshAudioDevices();
          }
          RefreshAudioDevices.MergeFrom(other.RefreshAudioDevices);
          break;
        case MessageOneofCase.SetIntercomDoNotDisturb:
          if (SetIntercomDoNotDisturb == null) {
            SetIntercomDoNotDisturb = new global::C9LocalController.Protocol.SetIntercomDoNotDisturb();
          }
          SetIntercomDoNotDisturb.MergeFrom(other.SetIntercomDoNotDisturb);
          break;
        case MessageOneofCase.SetUserJwt:
          if (SetUserJwt == null) {
            SetUserJwt = new global::C9LocalController.Protocol.SetUserJwt();
          }
          SetUserJwt.MergeFrom(other.SetUserJwt);
          break;
        case MessageOneofCase.StartGroupIntercom:
          if (StartGroupIntercom == null) {
            StartGroupIntercom = new global::C9LocalController.Protocol.StartGroupIntercom();
          }
          StartGroupIntercom.MergeFrom(other.StartGroupIntercom);
          break;
        case MessageOneofCase.AddUsersToIntercom:
          if (AddUsersToIntercom == null) {
            AddUsersToIntercom = new global::C9LocalController.Protocol.AddUsersToIntercom();
          }
          AddUsersToIntercom.MergeFrom(other.AddUsersToIntercom);
          break;
        case MessageOneofCase.QueryDynamicIntercomUsers:
          if (QueryDynamicIntercomUsers == null) {
            QueryDynamicIntercomUsers = new global::C9LocalController.Protocol.QueryDynamicIntercomUsers();
          }
          QueryDynamicIntercomUsers.MergeFrom(other.QueryDynamicIntercomUsers);
          break;
        case MessageOneofCase.QueryIntercomUserStates:
          if (QueryIntercomUserStates == null) {
            QueryIntercomUserStates = new global::C9LocalController.Protocol.QueryIntercomUserStates();
          }
          QueryIntercomUserStates.MergeFrom(other.QueryIntercomUserStates);
          break;
        case MessageOneofCase.LoginAction:
          if (LoginAction == null) {
            LoginAction = new global::C9LocalController.Protocol.LoginAction();
          }
          LoginAction.MergeFrom(other.LoginAction);
          break;
        case MessageOneofCase.TestIntercomAudioOutput:
          if (TestIntercomAudioOutput == null) {
            TestIntercomAudioOutput = new global::C9LocalController.Protocol.TestIntercomAudioOutput();
          }
          TestIntercomAudioOutput.MergeFrom(other.TestIntercomAudioOutput);
          break;
        case MessageOneofCase.SubscribeIntercomInputLevel:
          if (SubscribeIntercomInputLevel == null) {
            SubscribeIntercomInputLevel = new global::C9LocalController.Protocol.SubscribeIntercomInputLevel();
          }
          SubscribeIntercomInputLevel.MergeFrom(other.SubscribeIntercomInputLevel);
          break;
        case MessageOneofCase.UnsubscribeIntercomInputLevel:
          if (UnsubscribeIntercomInputLevel == null) {
            UnsubscribeIntercomInputLevel = new global::C9LocalController.Protocol.UnsubscribeIntercomInputLevel();
          }
          UnsubscribeIntercomInputLevel.MergeFrom(other.UnsubscribeIntercomInputLevel);
          break;
        case MessageOneofCase.SetNotificationDevice:
          if (SetNotificationDevice == null) {
            SetNotificationDevice = new global::C9LocalController.Protocol.SetNotificationDevice();
          }
          SetNotificationDevice.MergeFrom(other.SetNotificationDevice);
          break;
      }

      // The unknown-field sets are combined. The result is stored back because the merge can
      // produce a new set when this one was null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      // ReadTag returns 0 at the end of the input, which ends the loop. Each nonzero tag is
      // handled by matching its full numeric value, field number and wire type together.
      uint @tag;
      while ((@tag = input.ReadTag()) != 0) {
        switch(tag) {
          // Any tag not listed falls through to here: unused field numbers and listed field
          // numbers arriving with a different wire type alike. For example, field 1 sent as a
          // varint has tag 8 and lands here, not in the InvokeButton branch. The field is read
          // from the input and kept so it can be written out again.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // Every payload branch follows the same steps: build a fresh instance, copy in any
          // payload of the same case already held, read the length-delimited bytes on top, then
          // assign. This gives protobuf's rule that repeated occurrences of one message field
          // merge together.
          case 10: {
            global::C9LocalController.Protocol.InvokeButton subBuilder = new global::C9LocalController.Protocol.InvokeButton();
            // Only a payload of the same case is carried over. If a different case was active, its
            // payload is discarded when the new one is assigned, so the last payload field in the
            // input wins.
            if (messageCase_ == MessageOneofCase.InvokeButton) {
              subBuilder.MergeFrom(InvokeButton);
            }
            // ReadMessage reads the length prefix and merges exactly that many bytes into
            // subBuilder. A truncated or malformed payload causes the input stream to throw, in
            // which case the assignment below never happens.
            input.ReadMessage(subBuilder);
            // The assignment goes through the property setter, which updates message_ and
            // messageCase_ together and so keeps their invariant.
            InvokeButton = subBuilder;
            break;
          }
          case 26: {
            global::C9LocalController.Protocol.StartIntercom subBuilder = new global::C9LocalController.Protocol.StartIntercom();
            if (messageCase_ == MessageOneofCase.StartIntercom) {
              subBuilder.MergeFrom(StartIntercom);
            }
            input.ReadMessage(subBuilder);
            StartIntercom = subBuilder;
            break;
          }
          case 34: {
            global::C9LocalController.Protocol.SubscribeIntercomUserState subBuilder = new global::C9LocalController.Protocol.SubscribeIntercomUserState();
            if (messageCase_ == MessageOneofCase.SubscribeIntercomUserState) {
              subBuilder.MergeFrom(SubscribeIntercomUserState);
            }
            input.ReadMessage(subBuilder);
            SubscribeIntercomUserState = subBuilder;
            break;
          }
          case 42: {
            global::C9LocalController.Protocol.SetButtonVolume subBuilder = new global::C9LocalController.Protocol.SetButtonVolume();
            if (messageCase_ == MessageOneofCase.SetButtonVolume) {
              subBuilder.MergeFrom(SetButtonVolume);
            }
            input.ReadMessage(subBuilder);
            SetButtonVolume = subBuilder;
            break;
          }
          case 50: {
            global::C9LocalController.Protocol.SetButtonIsMuted subBuilder = new global::C9LocalController.Protocol.SetButtonIsMuted();
            if (messageCase_ == MessageOneofCase.SetButtonIsMuted) {
              subBuilder.MergeFrom(SetButtonIsMuted);
            }
            input.ReadMessage(subBuilder);
            SetButtonIsMuted = subBuilder;
            break;
          }
          case 58: {
            global::C9LocalController.Protocol.SetIntercomAudioDevice subBuilder = new global::C9LocalController.Protocol.SetIntercomAudioDevice();
            if (messageCase_ == MessageOneofCase.SetIntercomAudioDevice) {
              subBuilder.MergeFrom(SetIntercomAudioDevice);
            }
            input.ReadMessage(subBuilder);
            SetIntercomAudioDevice = subBuilder;
            break;
          }
          case 82: {
            global::C9LocalController.Protocol.HideWindow subBuilder = new global::C9LocalController.Protocol.HideWindow();
            if (messageCase_ == MessageOneofCase.HideWindow) {
              subBuilder.MergeFrom(HideWindow);
            }
            input.ReadMessage(subBuilder);
            HideWindow = subBuilder;
            break;
          }
          case 90: {
            global::C9LocalController.Protocol.ShowWindow subBuilder = new global::C9LocalController.Protocol.ShowWindow();
            if (messageCase_ == MessageOneofCase.ShowWindow) {
              subBuilder.MergeFrom(ShowWindow);
            }
            input.ReadMessage(subBuilder);
            ShowWindow = subBuilder;
            break;
          }
          case 98: {
            global::C9LocalController.Protocol.SetIntercomAutoAnswer subBuilder = new global::C9LocalController.Protocol.SetIntercomAutoAnswer();
            if (messageCase_ == MessageOneofCase.SetIntercomAutoAnswer) {
              subBuilder.MergeFrom(SetIntercomAutoAnswer);
            }
            input.ReadMessage(subBuilder);
            SetIntercomAutoAnswer = subBuilder;
            break;
          }
          case 106: {
            global::C9LocalController.Protocol.RefreshAudioDevices subBuilder = new global::C9LocalController.Protocol.RefreshAudioDevices();
            if (messageCase_ == MessageOneofCase.RefreshAudioDevices) {
              subBuilder.MergeFrom(RefreshAudioDevices);
            }
            input.ReadMessage(subBuilder);
            RefreshAudioDevices = subBuilder;
            break;
          }
          case 114: {
            global::C9LocalController.Protocol.SetIntercomDoNotDisturb subBuilder = new global::C9LocalController.Protocol.SetIntercomDoNotDisturb();
            if (messageCase_ == MessageOneofCase.SetIntercomDoNotDisturb) {
              subBuilder.MergeFrom(SetIntercomDoNotDisturb);
            }
            input.ReadMessage(subBuilder);
            SetIntercomDoNotDisturb = subBuilder;
            break;
          }
          case 122: {
            global::C9LocalController.Protocol.SetUserJwt subBuilder = new global::C9LocalController.Protocol.SetUserJwt();
            if (messageCase_ == MessageOneofCase.SetUserJwt) {
              subBuilder.MergeFrom(SetUserJwt);
            }
            input.ReadMessage(subBuilder);
            SetUserJwt = subBuilder;
            break;
          }
          // The case label 130 is the decoded tag value for field 16, not the raw bytes. The two
          // bytes 130, 1 written by WriteTo decode back to 130.
          case 130: {
            global::C9LocalController.Protocol.StartGroupIntercom subBuilder = new global::C9LocalController.Protocol.StartGroupIntercom();
            if (messageCase_ == MessageOneofCase.StartGroupIntercom) {
              subBuilder.MergeFrom(StartGroupIntercom);
            }
            input.ReadMessage(subBuilder);
            StartGroupIntercom = subBuilder;
            break;
          }
          case 138: {
            global::C9LocalController.Protocol.AddUsersToIntercom subBuilder = new global::C9LocalController.Protocol.AddUsersToIntercom();
            if (messageCase_ == MessageOneofCase.AddUsersToIntercom) {
              subBuilder.MergeFrom(AddUsersToIntercom);
            }
            input.ReadMessage(subBuilder);
            AddUsersToIntercom = subBuilder;
            break;
          }
          case 146: {
            global::C9LocalController.Protocol.QueryDynamicIntercomUsers subBuilder = new global::C9LocalController.Protocol.QueryDynamicIntercomUsers();
            if (messageCase_ == MessageOneofCase.QueryDynamicIntercomUsers) {
              subBuilder.MergeFrom(QueryDynamicIntercomUsers);
            }
            input.ReadMessage(subBuilder);
            QueryDynamicIntercomUsers = subBuilder;
            break;
          }
          case 154: {
            global::C9LocalController.Protocol.QueryIntercomUserStates subBuilder = new global::C9LocalController.Protocol.QueryIntercomUserStates();
            if (messageCase_ == MessageOneofCase.QueryIntercomUserStates) {
              subBuilder.MergeFrom(QueryIntercomUserStates);
            }
            input.ReadMessage(subBuilder);
            QueryIntercomUserStates = subBuilder;
            break;
          }
          case 162: {
            global::C9LocalController.Protocol.LoginAction subBuilder = new global::C9LocalController.Protocol.LoginAction();
            if (messageCase_ == MessageOneofCase.LoginAction) {
              subBuilder.MergeFrom(LoginAction);
            }
            input.ReadMessage(subBuilder);
            LoginAction = subBuilder;
            break;
          }
          case 170: {
            global::C9LocalController.Protocol.TestIntercomAudioOutput subBuilder = new global::C9LocalController.Protocol.TestIntercomAudioOutput();
            if (messageCase_ == MessageOneofCase.TestIntercomAudioOutput) {
              subBuilder.MergeFrom(TestIntercomAudioOutput);
            }
            input.ReadMessage(subBuilder);
            TestIntercomAudioOutput = subBuilder;
            break;
          }
          case 178: {
            global::C9LocalController.Protocol.SubscribeIntercomInputLevel subBuilder = new global::C9LocalController.Protocol.SubscribeIntercomInputLevel();
            if (messageCase_ == MessageOneofCase.SubscribeIntercomInputLevel) {
              subBuilder.MergeFrom(SubscribeIntercomInputLevel);
            }
            input.ReadMessage(subBuilder);
            SubscribeIntercomInputLevel = subBuilder;
            break;
          }
          case 186: {
            global::C9LocalController.Protocol.UnsubscribeIntercomInputLevel subBuilder = new global::C9LocalController.Protocol.UnsubscribeIntercomInputLevel();
            if (messageCase_ == MessageOneofCase.UnsubscribeIntercomInputLevel) {
              subBuilder.MergeFrom(UnsubscribeIntercomInputLevel);
            }
            input.ReadMessage(subBuilder);
            UnsubscribeIntercomInputLevel = subBuilder;
            break;
          }
          // 194 is the decoded tag for field 24 with the length-delimited wire type, matching the
          // two bytes 194, 1 that WriteTo writes.
          case 194: {
            global::C9LocalController.Protocol.SetNotificationDevice subBuilder = new global::C9LocalController.Protocol.SetNotificationDevice();
            if (messageCase_ == MessageOneofCase.SetNotificationDevice) {
              subBuilder.MergeFrom(SetNotificationDevice);
            }
            input.ReadMessage(subBuilder);
            SetNotificationDevice = subBuilder;
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code

/*
 * Bundles the login state one side reports to the other: a display message with an error flag,
 * three enum states, and five flags for which login and cancel actions are allowed or shown. Each
 * value sits in a private backing field behind a property. WriteTo and CalculateSize skip any
 * field at its default (an empty string, false or Unspecified), and the two must agree, because
 * Google.Protobuf sizes the output with CalculateSize before calling WriteTo.
 * MergeFrom(CodedInputStream) dispatches on each tag to the property setters. Unrecognised fields
 * collect in _unknownFields and are cloned, compared, hashed and written out along with the known
 * fields.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  /// <summary>
  ///More stuff that we care about during the login process
  /// </summary>
  public sealed class LoginStateContext : pb::IMessage<LoginStateContext>
  {
    /// <summary>
    /// Null until an unrecognised field is parsed or merged in, and every use below either checks
    /// for null or passes it to a Google.Protobuf helper.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "display_message" field.</summary>
    public const int DisplayMessageFieldNumber = 1;
    /// <summary>Field number for the "is_display_message_error" field.</summary>
    public const int IsDisplayMessageErrorFieldNumber = 2;
    /// <summary>
    /// Like the other flags, false is both the starting value and the value that is never written,
    /// so "false" and "not sent" look the same to a reader.
    /// </summary>
    private bool isDisplayMessageError_;
    /// <summary>Field number for the "login_status" field.</summary>
    public const int LoginStatusFieldNumber = 3;
    /// <summary>
    /// The enum fields start at Unspecified (0), which is also what a reader assumes when the field
    /// is missing from the bytes.
    /// </summary>
    private global::C9LocalController.Protocol.LoginStatus loginStatus_ = global::C9LocalController.Protocol.LoginStatus.Unspecified;
    /// <summary>Field number for the "login_progress_state" field.</summary>
    public const int LoginProgressStateFieldNumber = 4;
    private global::C9LocalController.Protocol.LoginProgressState loginProgressState_ = global::C9LocalController.Protocol.LoginProgressState.Unspecified;
    /// <summary>Field number for the "symphony_login_status_code" field.</summary>
    public const int SymphonyLoginStatusCodeFieldNumber = 5;
    private global::C9LocalController.Protocol.SymphonyLoginStatusCode symphonyLoginStatusCode_ = global::C9LocalController.Protocol.SymphonyLoginStatusCode.Unspecified;
    /// <summary>Field number for the "can_cancel" field.</summary>
    public const int CanCancelFieldNumber = 6;
    private bool canCancel_;
    /// <summary>Field number for the "can_login" field.</summary>
    public const int CanLoginFieldNumber = 7;
    private bool canLogin_;
    /// <summary>Field number for the "can_auto_login" field.</summary>
    public const int CanAutoLoginFieldNumber = 8;
    private bool canAutoLogin_;
    /// <summary>Field number for the "show_login_option" field.</summary>
    public const int ShowLoginOptionFieldNumber = 9;
    private bool showLoginOption_;
    /// <summary>Field number for the "show_cancel_option" field.</summary>
    public const int ShowCancelOptionFieldNumber = 10;
    private bool showCancelOption_;

    /// <summary>
    /// A single shared parser; its factory lambda means every parse starts from a new message with
    /// all defaults.
    /// </summary>
    private static readonly pb::MessageParser<LoginStateContext> _parser = new pb::MessageParser<LoginStateContext>(() => new LoginStateContext());
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<LoginStateContext> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 42 selects this message's entry in the schema's message type list, so reordering
      // messages in the schema would have to move this index too.
      get { return global::C9LocalController.Protocol.MessagesReflection.Descriptor.MessageTypes[42]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public LoginStateContext() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public LoginStateContext(LoginStateContext other) : this() {
      // Assigning the string copies the reference, which is enough since strings cannot be changed
      // in place. Every other field is a value type and is copied outright.
      displayMessage_ = other.displayMessage_;
      isDisplayMessageError_ = other.isDisplayMessageError_;
      loginStatus_ = other.loginStatus_;
      loginProgressState_ = other.loginProgressState_;
      symphonyLoginStatusCode_ = other.symphonyLoginStatusCode_;
      canCancel_ = other.canCancel_;
      canLogin_ = other.canLogin_;
      canAutoLogin_ = other.canAutoLogin_;
      showLoginOption_ = other.showLoginOption_;
      showCancelOption_ = other.showCancelOption_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public LoginStateContext Clone() {
      return new LoginStateContext(this);
    }

    /// <summary>
    /// Starts as an empty string, not null, so the Length checks in WriteTo, CalculateSize,
    /// GetHashCode and MergeFrom never see null.
    /// </summary>
    private string displayMessage_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DisplayMessage {
      get { return displayMessage_; }
      set {
        // CheckNotNull rejects null, which keeps the non-null rule above even for values that come
        // from parsing.
        displayMessage_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool IsDisplayMessageError {
      get { return isDisplayMessageError_; }
      set {
        isDisplayMessageError_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.LoginStatus LoginStatus {
      get { return loginStatus_; }
      set {
        loginStatus_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.LoginProgressState LoginProgressState {
      get { return loginProgressState_; }
      set {
        loginProgressState_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.SymphonyLoginStatusCode SymphonyLoginStatusCode {
      get { return symphonyLoginStatusCode_; }
      set {
        symphonyLoginStatusCode_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool CanCancel {
      get { return canCancel_; }
      set {
        canCancel_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool CanLogin {
      get { return canLogin_; }
      set {
        canLogin_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool CanAutoLogin {
      get { return canAutoLogin_; }
      set {
        canAutoLogin_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool ShowLoginOption {
      get { return showLoginOption_; }
      set {
        showLoginOption_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool ShowCancelOption {
      get { return showCancelOption_; }
      set {
        showCancelOption_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as LoginStateContext);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(LoginStateContext other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // String inequality here compares the text, so two separate strings with the same characters
      // count as equal.
      if (DisplayMessage != other.DisplayMessage) return false;
      if (IsDisplayMessageError != other.IsDisplayMessageError) return false;
      if (LoginStatus != other.LoginStatus) return false;
      if (LoginProgressState != other.LoginProgressState) return false;
      if (SymphonyLoginStatusCode != other.SymphonyLoginStatusCode) return false;
      if (CanCancel != other.CanCancel) return false;
      if (CanLogin != other.CanLogin) return false;
      if (CanAutoLogin != other.CanAutoLogin) return false;
      if (ShowLoginOption != other.ShowLoginOption) return false;
      if (ShowCancelOption != other.ShowCancelOption) return false;
      // Unknown fields count as well: two messages with the same known values but different unread
      // fields are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Each field is mixed in only when it is not at its default, the same rule WriteTo uses, so
      // fields left at their defaults add nothing to the hash.
      if (DisplayMessage.Length != 0) hash ^= DisplayMessage.GetHashCode();
      if (IsDisplayMessageError != false) hash ^= IsDisplayMessageError.GetHashCode();
      if (LoginStatus != global::C9LocalController.Protocol.LoginStatus.Unspecified) hash ^= LoginStatus.GetHashCode();
      if (LoginProgressState != global::C9LocalController.Protocol.LoginProgressState.Unspecified) hash ^= LoginProgressState.GetHashCode();
      if (SymphonyLoginStatusCode != global::C9LocalController.Protocol.SymphonyLoginStatusCode.Unspecified) hash ^= SymphonyLoginStatusCode.GetHashCode();
      if (CanCancel != false) hash ^= CanCancel.GetHashCode();
      if (CanLogin != false) hash ^= CanLogin.GetHashCode();
      if (CanAutoLogin != false) hash ^= CanAutoLogin.GetHashCode();
      if (ShowLoginOption != false) hash ^= ShowLoginOption.GetHashCode();
      if (ShowCancelOption != false) hash ^= ShowCancelOption.GetHashCode();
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
      // Tag 10 is field 1 with wire type 2 (length-delimited): (1 << 3) | 2 = 10. The string
      // follows as a length prefix and then its UTF-8 bytes.
      if (DisplayMessage.Length != 0) {
        output.WriteRawTag(10);
        output.WriteString(DisplayMessage);
      }
      if (IsDisplayMessageError != false) {
        // Tag 16 is field 2 as a varint: (2 << 3) | 0 = 16. The later tags follow the same rule,
        // up to 80 for field 10.
        output.WriteRawTag(16);
        output.WriteBool(IsDisplayMessageError);
      }
      if (LoginStatus != global::C9LocalController.Protocol.LoginStatus.Unspecified) {
        output.WriteRawTag(24);
        // The enum goes out as its int value, so a number with no declared member is written just
        // as it was read.
        output.WriteEnum((int) LoginStatus);
      }
      if (LoginProgressState != global::C9LocalController.Protocol.LoginProgressState.Unspecified) {
        output.WriteRawTag(32);
        output.WriteEnum((int) LoginProgressState);
      }
      if (SymphonyLoginStatusCode != global::C9LocalController.Protocol.SymphonyLoginStatusCode.Unspecified) {
        output.WriteRawTag(40);
        output.WriteEnum((int) SymphonyLoginStatusCode);
      }
      if (CanCancel != false) {
        output.WriteRawTag(48);
        output.WriteBool(CanCancel);
      }
      if (CanLogin != false) {
        output.WriteRawTag(56);
        output.WriteBool(CanLogin);
      }
      if (CanAutoLogin != false) {
        output.WriteRawTag(64);
        output.WriteBool(CanAutoLogin);
      }
      if (ShowLoginOption != false) {
        output.WriteRawTag(72);
        output.WriteBool(ShowLoginOption);
      }
      if (ShowCancelOption != false) {
        output.WriteRawTag(80);
        output.WriteBool(ShowCancelOption);
      }
      // Unknown fields are written after all the known ones, whatever order they first arrived in.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (DisplayMessage.Length != 0) {
        // ComputeStringSize counts the length prefix plus the UTF-8 bytes. For example, "Retry" is
        // 1 + 5 = 6, and the tag byte brings the total to 7.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DisplayMessage);
      }
      if (IsDisplayMessageError != false) {
        // A true bool costs one tag byte plus one varint byte. Every tag in this message is below
        // 128, so each tag fits in one byte.
        size += 1 + 1;
      }
      if (LoginStatus != global::C9LocalController.Protocol.LoginStatus.Unspecified) {
        // Enum sizes depend on the value: 1 through 127 take one byte, so a set LoginStatus adds 1
        // + 1 = 2 bytes.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) LoginStatus);
      }
      if (LoginProgressState != global::C9LocalController.Protocol.LoginProgressState.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) LoginProgressState);
      }
      if (SymphonyLoginStatusCode != global::C9LocalController.Protocol.SymphonyLoginStatusCode.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) SymphonyLoginStatusCode);
      }
      if (CanCancel != false) {
        size += 1 + 1;
      }
      if (CanLogin != false) {
        size += 1 + 1;
      }
      if (CanAutoLogin != false) {
        size += 1 + 1;
      }
      if (ShowLoginOption != false) {
        size += 1 + 1;
      }
      if (ShowCancelOption != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(LoginStateContext other) {
      // Merging from null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // Only non-default values overwrite, so a merge can never reset a flag to false, a state to
      // Unspecified or the message to empty.
      if (other.DisplayMessage.Length != 0) {
        DisplayMessage = other.DisplayMessage;
      }
      if (other.IsDisplayMessageError != false) {
        IsDisplayMessageError = other.IsDisplayMessageError;
      }
      if (other.LoginStatus != global::C9LocalController.Protocol.LoginStatus.Unspecified) {
        LoginStatus = other.LoginStatus;
      }
      if (other.LoginProgressState != global::C9LocalController.Protocol.LoginProgressState.Unspecified) {
        LoginProgressState = other.LoginProgressState;
      }
      if (other.SymphonyLoginStatusCode != global::C9LocalController.Protocol.SymphonyLoginStatusCode.Unspecified) {
        SymphonyLoginStatusCode = other.SymphonyLoginStatusCode;
      }
      if (other.CanCancel != false) {
        CanCancel = other.CanCancel;
      }
      if (other.CanLogin != false) {
        CanLogin = other.CanLogin;
      }
      if (other.CanAutoLogin != false) {
        CanAutoLogin = other.CanAutoLogin;
      }
      if (other.ShowLoginOption != false) {
        ShowLoginOption = other.ShowLoginOption;
      }
      if (other.ShowCancelOption != false) {
        ShowCancelOption = other.ShowCancelOption;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of input, which stops the loop. A tag seen twice simply
      // overwrites the earlier value, so the last one wins.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Tags not listed below, including known fields sent with an unexpected wire type, are
            // kept as unknown fields instead of being dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Parsed values go through the property setters, so they pass the same checks as
            // values set in code.
            DisplayMessage = input.ReadString();
            break;
          }
          case 16: {
            IsDisplayMessageError = input.ReadBool();
            break;
          }
          case 24: {
            // ReadEnum yields the raw int, and the cast keeps it even when no member matches, so a
            // state this build does not know survives a parse and rewrite.
            LoginStatus = (global::C9LocalController.Protocol.LoginStatus) input.ReadEnum();
            break;
          }
          case 32: {
            LoginProgressState = (global::C9LocalController.Protocol.LoginProgressState) input.ReadEnum();
            break;
          }
          case 40: {
            SymphonyLoginStatusCode = (global::C9LocalController.Protocol.SymphonyLoginStatusCode) input.ReadEnum();
            break;
          }
          case 48: {
            CanCancel = input.ReadBool();
            break;
          }
          case 56: {
            CanLogin = input.ReadBool();
            break;
          }
          case 64: {
            CanAutoLogin = input.ReadBool();
            break;
          }
          case 72: {
            ShowLoginOption = input.ReadBool();
            break;
          }
          case 80: {
            // Field 10 is the highest tag read here, and it matches the last field that WriteTo
            // emits.
            ShowCancelOption = input.ReadBool();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code

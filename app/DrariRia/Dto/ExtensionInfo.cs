/*
 * Defines ExtensionInfo, a Google.Protobuf message that carries one extension's identifiers,
 * labels, ring settings and on/off flags as 25 numbered fields, and implements its binary
 * encoding, decoding, copying, merging, equality and hashing. Plain numeric and string fields use
 * default-value presence: zero or empty is never written, never merged over an existing value, and
 * left out of the hash. The twelve bool? fields go through wrapper codecs, so null means absent
 * and an explicit false can still travel on the wire. WriteTo and CalculateSize must visit the
 * same fields with the same tag sizes, and the stream MergeFrom must map each of those tags back
 * to its field. Tags it does not know are kept in an unknown-field set and written back out.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  /// <summary>
  /// Sealed message type that implements the library's message, equality and deep-clone contracts;
  /// parsers, formatters and codecs elsewhere in Google.Protobuf reach its fields only through the
  /// members below.
  /// </summary>
  public sealed class ExtensionInfo : pb::IMessage<ExtensionInfo>
      , global::System.IEquatable<ExtensionInfo>
      , pb::IDeepCloneable<ExtensionInfo>
  {
    /// <summary>
    /// One shared parser for all callers; its factory hands it a fresh empty ExtensionInfo for each
    /// parse, which the parser then fills through MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<ExtensionInfo> _parser = new pb::MessageParser<ExtensionInfo>(() => new ExtensionInfo());
    /// <summary>
    /// Stays null until the stream MergeFrom meets a tag it has no case for; from then on it is
    /// deep-copied by the copy constructor, merged by MergeFrom, compared by Equals, hashed, and
    /// written after every known field by WriteTo.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ExtensionInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Looks up entry 0 of the message types in ExtensionInfoReflection's file descriptor, so
      // this class is tied to that position in the descriptor rather than to a lookup by name.
      get { return global::DrariRia.Dto.ExtensionInfoReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Explicit interface member that forwards to the static Descriptor, so code holding only an
      // IMessage reaches the same descriptor object.
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ExtensionInfo() {
    }

    /// <summary>
    /// Copy constructor used by Clone: every field is assigned directly, which is enough because
    /// strings are immutable and bool? values are copied by value.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ExtensionInfo(ExtensionInfo other) : this() {
      id_ = other.id_;
      firmLineId_ = other.firmLineId_;
      extension_ = other.extension_;
      displayName_ = other.displayName_;
      firmDisplayName_ = other.firmDisplayName_;
      buttonLabel_ = other.buttonLabel_;
      isOutboundChannel_ = other.isOutboundChannel_;
      isVoicemailEnabled_ = other.isVoicemailEnabled_;
      pilotNumber_ = other.pilotNumber_;
      isPrimary_ = other.isPrimary_;
      divert_ = other.divert_;
      divertTarget_ = other.divertTarget_;
      ringtone_ = other.ringtone_;
      ringCadence_ = other.ringCadence_;
      ringVolume_ = other.ringVolume_;
      iHoldRecallEnabled_ = other.iHoldRecallEnabled_;
      uHoldRecallEnabled_ = other.uHoldRecallEnabled_;
      buttonBoardFloatEnabled_ = other.buttonBoardFloatEnabled_;
      toastMessageEnabled_ = other.toastMessageEnabled_;
      priority_ = other.priority_;
      privacy_ = other.privacy_;
      volume_ = other.volume_;
      numberOfAppearance_ = other.numberOfAppearance_;
      allowFloat_ = other.allowFloat_;
      remoteActiveFloat_ = other.remoteActiveFloat_;
      // The unknown-field set is the only mutable reference state, so it is cloned to keep later
      // merges into the copy from changing the source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ExtensionInfo Clone() {
      // Returns an independent deep copy built by the copy constructor, satisfying IDeepCloneable.
      return new ExtensionInfo(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    /// <summary>
    /// Field 1, sent as an int64 varint under tag 8 (1 &lt;&lt; 3 | wire type 0); a negative Id
    /// always takes the full 10 varint bytes.
    /// </summary>
    private long id_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    /// <summary>Field number for the "firmLineId" field.</summary>
    public const int FirmLineIdFieldNumber = 2;
    /// <summary>
    /// Field 2, sent as a uint64 varint under tag 16 (2 &lt;&lt; 3 | 0), so it holds values above
    /// long.MaxValue that Id cannot.
    /// </summary>
    private ulong firmLineId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong FirmLineId {
      get { return firmLineId_; }
      set {
        firmLineId_ = value;
      }
    }

    /// <summary>Field number for the "extension" field.</summary>
    public const int ExtensionFieldNumber = 3;
    /// <summary>
    /// Starts as the empty string, which is treated as absent and skipped by WriteTo; the setter
    /// passes the value through CheckNotNull, so assigning null throws ArgumentNullException and
    /// clearing means assigning "".
    /// </summary>
    private string extension_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Extension {
      get { return extension_; }
      set {
        extension_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "displayName" field.</summary>
    public const int DisplayNameFieldNumber = 4;
    private string displayName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DisplayName {
      get { return displayName_; }
      set {
        displayName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "firmDisplayName" field.</summary>
    public const int FirmDisplayNameFieldNumber = 5;
    private string firmDisplayName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string FirmDisplayName {
      get { return firmDisplayName_; }
      set {
        firmDisplayName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "buttonLabel" field.</summary>
    public const int ButtonLabelFieldNumber = 6;
    private string buttonLabel_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ButtonLabel {
      get { return buttonLabel_; }
      set {
        buttonLabel_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "isOutboundChannel" field.</summary>
    public const int IsOutboundChannelFieldNumber = 7;
    /// <summary>
    /// Codec for field 7 as a bool wrapper message: tag 58 is 7 &lt;&lt; 3 | wire type 2
    /// (length-delimited), because the bool travels inside a nested message, which is what lets
    /// false be sent rather than dropped.
    /// </summary>
    private static readonly pb::FieldCodec<bool?> _single_isOutboundChannel_codec = pb::FieldCodec.ForStructWrapper<bool>(58);
    /// <summary>
    /// Null means the field is absent; true and false are both present values, and all three states
    /// survive encoding and decoding.
    /// </summary>
    private bool? isOutboundChannel_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? IsOutboundChannel {
      get { return isOutboundChannel_; }
      set {
        isOutboundChannel_ = value;
      }
    }

    /// <summary>Field number for the "isVoicemailEnabled" field.</summary>
    public const int IsVoicemailEnabledFieldNumber = 8;
    /// <summary>
    /// Tag 66 is 8 &lt;&lt; 3 | 2, following the same wrapper layout as field 7.
    /// </summary>
    private static readonly pb::FieldCodec<bool?> _single_isVoicemailEnabled_codec = pb::FieldCodec.ForStructWrapper<bool>(66);
    private bool? isVoicemailEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? IsVoicemailEnabled {
      get { return isVoicemailEnabled_; }
      set {
        isVoicemailEnabled_ = value;
      }
    }

    /// <summary>Field number for the "pilotNumber" field.</summary>
    public const int PilotNumberFieldNumber = 9;
    private string pilotNumber_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string PilotNumber {
      get { return pilotNumber_; }
      set {
        pilotNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "isPrimary" field.</summary>
    public const int IsPrimaryFieldNumber = 10;
    /// <summary>
    /// Tag 82 is 10 &lt;&lt; 3 | 2 for the wrapped field 10.
    /// </summary>
    private static readonly pb::FieldCodec<bool?> _single_isPrimary_codec = pb::FieldCodec.ForStructWrapper<bool>(82);
    private bool? isPrimary_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? IsPrimary {
      get { return isPrimary_; }
      set {
        isPrimary_ = value;
      }
    }

    /// <summary>Field number for the "divert" field.</summary>
    public const int DivertFieldNumber = 11;
    /// <summary>
    /// Tag 90 is 11 &lt;&lt; 3 | 2 for the wrapped field 11.
    /// </summary>
    private static readonly pb::FieldCodec<bool?> _single_divert_codec = pb::FieldCodec.ForStructWrapper<bool>(90);
    private bool? divert_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? Divert {
      get { return divert_; }
      set {
        divert_ = value;
      }
    }

    /// <summary>Field number for the "divertTarget" field.</summary>
    public const int DivertTargetFieldNumber = 12;
    /// <summary>
    /// Like the other strings, empty counts as unset: WriteTo omits it and MergeFrom never copies
    /// an empty value over a set one.
    /// </summary>
    private string divertTarget_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DivertTarget {
      get { return divertTarget_; }
      set {
        divertTarget_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ringtone" field.</summary>
    public const int RingtoneFieldNumber = 13;
    private string ringtone_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Ringtone {
      get { return ringtone_; }
      set {
        ringtone_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ringCadence" field.</summary>
    public const int RingCadenceFieldNumber = 14;
    private string ringCadence_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string RingCadence {
      get { return ringCadence_; }
      set {
        ringCadence_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ringVolume" field.</summary>
    public const int RingVolumeFieldNumber = 15;
    /// <summary>
    /// Field 15, an int32 varint under tag 120 (15 &lt;&lt; 3 | 0), the highest field number whose
    /// tag still fits in one byte; negative values encode as 10 bytes.
    /// </summary>
    private int ringVolume_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int RingVolume {
      get { return ringVolume_; }
      set {
        ringVolume_ = value;
      }
    }

    /// <summary>Field number for the "iHoldRecallEnabled" field.</summary>
    public const int IHoldRecallEnabledFieldNumber = 16;
    /// <summary>
    /// Tag 130 is 16 &lt;&lt; 3 | 2; from field 16 on, tags exceed 127 and need two varint bytes,
    /// which this codec writes and counts itself.
    /// </summary>
    private static readonly pb::FieldCodec<bool?> _single_iHoldRecallEnabled_codec = pb::FieldCodec.ForStructWrapper<bool>(130);
    private bool? iHoldRecallEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? IHoldRecallEnabled {
      get { return iHoldRecallEnabled_; }
      set {
        iHoldRecallEnabled_ = value;
      }
    }

    /// <summary>Field number for the "uHoldRecallEnabled" field.</summary>
    public const int UHoldRecallEnabledFieldNumber = 17;
    /// <summary>
    /// Tag 138 is 17 &lt;&lt; 3 | 2 for the wrapped field 17.
    /// </summary>
    private static readonly pb::FieldCodec<bool?> _single_uHoldRecallEnabled_codec = pb::FieldCodec.ForStructWrapper<bool>(138);
    private bool? uHoldRecallEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? UHoldRecallEnabled {
      get { return uHoldRecallEnabled_; }
      set {
        uHoldRecallEnabled_ = value;
      }
    }

    /// <summary>Field number for the "buttonBoardFloatEnabled" field.</summary>
    public const int ButtonBoardFloatEnabledFieldNumber = 18;
    private static readonly pb::FieldCodec<bool?> _single_buttonBoardFloatEnabled_codec = pb::FieldCodec.ForStructWrapper<bool>(146);
    private bool? buttonBoardFloatEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? ButtonBoardFloatEnabled {
      get { return buttonBoardFloatEnabled_; }
      set {
        buttonBoardFloatEnabled_ = value;
      }
    }

    /// <summary>Field number for the "toastMessageEnabled" field.</summary>
    public const int ToastMessageEnabledFieldNumber = 19;
    private static readonly pb::FieldCodec<bool?> _single_toastMessageEnabled_codec = pb::FieldCodec.ForStructWrapper<bool>(154);
    private bool? toastMessageEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? ToastMessageEnabled {
      get { return toastMessageEnabled_; }
      set {
        toastMessageEnabled_ = value;
      }
    }

    /// <summary>Field number for the "priority" field.</summary>
    public const int PriorityFieldNumber = 20;
    /// <summary>
    /// Tag 162 is 20 &lt;&lt; 3 | 2 for the wrapped field 20.
    /// </summary>
    private static readonly pb::FieldCodec<bool?> _single_priority_codec = pb::FieldCodec.ForStructWrapper<bool>(162);
    private bool? priority_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? Priority {
      get { return priority_; }
      set {
        priority_ = value;
      }
    }

    /// <summary>Field number for the "privacy" field.</summary>
    public const int PrivacyFieldNumber = 21;
    private static readonly pb::FieldCodec<bool?> _single_privacy_codec = pb::FieldCodec.ForStructWrapper<bool>(170);
    private bool? privacy_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? Privacy {
      get { return privacy_; }
      set {
        privacy_ = value;
      }
    }

    /// <summary>Field number for the "volume" field.</summary>
    public const int VolumeFieldNumber = 22;
    /// <summary>
    /// Field 22, an int32 under tag 176 (22 &lt;&lt; 3 | 0); because 176 exceeds 127, WriteTo emits
    /// it as the two varint bytes 176, 1 and CalculateSize counts 2 tag bytes.
    /// </summary>
    private int volume_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Volume {
      get { return volume_; }
      set {
        volume_ = value;
      }
    }

    /// <summary>Field number for the "numberOfAppearance" field.</summary>
    public const int NumberOfAppearanceFieldNumber = 23;
    /// <summary>
    /// Field 23, tag 184 (23 &lt;&lt; 3 | 0), also a two-byte tag written as 184, 1.
    /// </summary>
    private int numberOfAppearance_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int NumberOfAppearance {
      get { return numberOfAppearance_; }
      set {
        numberOfAppearance_ = value;
      }
    }

    /// <summary>Field number for the "allowFloat" field.</summary>
    public const int AllowFloatFieldNumber = 24;
    /// <summary>
    /// Tag 194 is 24 &lt;&lt; 3 | 2 for the wrapped field 24.
    /// </summary>
    private static readonly pb::FieldCodec<bool?> _single_allowFloat_codec = pb::FieldCodec.ForStructWrapper<bool>(194);
    private bool? allowFloat_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? AllowFloat {
      get { return allowFloat_; }
      set {
        allowFloat_ = value;
      }
    }

    /// <summary>Field number for the "remoteActiveFloat" field.</summary>
    public const int RemoteActiveFloatFieldNumber = 25;
    /// <summary>
    /// Tag 202 is 25 &lt;&lt; 3 | 2 for the wrapped field 25, the highest field number in the
    /// message.
    /// </summary>
    private static readonly pb::FieldCodec<bool?> _single_remoteActiveFloat_codec = pb::FieldCodec.ForStructWrapper<bool>(202);
    private bool? remoteActiveFloat_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? RemoteActiveFloat {
      get { return remoteActiveFloat_; }
      set {
        remoteActiveFloat_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as cast yields null for any object that is not an ExtensionInfo, and the typed
      // overload then returns false.
      return Equals(other as ExtensionInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ExtensionInfo other) {
      // A null argument is never equal; the reference check that follows skips the field walk when
      // comparing an instance with itself.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared by value in field-number order; string != is ordinal content
      // comparison, and bool? != treats null and false as different, so an absent flag never
      // equals a flag set to false.
      if (Id != other.Id) return false;
      if (FirmLineId != other.FirmLineId) return false;
      if (Extension != other.Extension) return false;
      if (DisplayName != other.DisplayName) return false;
      if (FirmDisplayName != other.FirmDisplayName) return false;
      if (ButtonLabel != other.ButtonLabel) return false;
      if (IsOutboundChannel != other.IsOutboundChannel) return false;
      if (IsVoicemailEnabled != other.IsVoicemailEnabled) return false;
      if (PilotNumber != other.PilotNumber) return false;
      if (IsPrimary != other.IsPrimary) return false;
      if (Divert != other.Divert) return false;
      if (DivertTarget != other.DivertTarget) return false;
      if (Ringtone != other.Ringtone) return false;
      if (RingCadence != other.RingCadence) return false;
      if (RingVolume != other.RingVolume) return false;
      if (IHoldRecallEnabled != other.IHoldRecallEnabled) return false;
      if (UHoldRecallEnabled != other.UHoldRecallEnabled) return false;
      if (ButtonBoardFloatEnabled != other.ButtonBoardFloatEnabled) return false;
      if (ToastMessageEnabled != other.ToastMessageEnabled) return false;
      if (Priority != other.Priority) return false;
      if (Privacy != other.Privacy) return false;
      if (Volume != other.Volume) return false;
      if (NumberOfAppearance != other.NumberOfAppearance) return false;
      if (AllowFloat != other.AllowFloat) return false;
      if (RemoteActiveFloat != other.RemoteActiveFloat) return false;
      // Unknown fields take part too, so two messages with equal known fields but different
      // unrecognised data are not equal; the static object.Equals also matches two null sets.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Hash starts at 1 and XORs in the hash of each non-default field, mirroring the presence
      // rules used by WriteTo; for example, with only Id set to 5, the result is 1 ^
      // 5.GetHashCode().
      int hash = 1;
      if (Id != 0L) hash ^= Id.GetHashCode();
      if (FirmLineId != 0UL) hash ^= FirmLineId.GetHashCode();
      if (Extension.Length != 0) hash ^= Extension.GetHashCode();
      if (DisplayName.Length != 0) hash ^= DisplayName.GetHashCode();
      if (FirmDisplayName.Length != 0) hash ^= FirmDisplayName.GetHashCode();
      if (ButtonLabel.Length != 0) hash ^= ButtonLabel.GetHashCode();
      // Wrapper fields are tested on the backing field for null rather than on a default value, so
      // a flag explicitly set to false is still visited here.
      if (isOutboundChannel_ != null) hash ^= IsOutboundChannel.GetHashCode();
      if (isVoicemailEnabled_ != null) hash ^= IsVoicemailEnabled.GetHashCode();
      if (PilotNumber.Length != 0) hash ^= PilotNumber.GetHashCode();
      if (isPrimary_ != null) hash ^= IsPrimary.GetHashCode();
      if (divert_ != null) hash ^= Divert.GetHashCode();
      if (DivertTarget.Length != 0) hash ^= DivertTarget.GetHashCode();
      if (Ringtone.Length != 0) hash ^= Ringtone.GetHashCode();
      if (RingCadence.Length != 0) hash ^= RingCadence.GetHashCode();
      if (RingVolume != 0) hash ^= RingVolume.GetHashCode();
      if (iHoldRecallEnabled_ != null) hash ^= IHoldRecallEnabled.GetHashCode();
      if (uHoldRecallEnabled_ != null) hash ^= UHoldRecallEnabled.GetHashCode();
      if (buttonBoardFloatEnabled_ != null) hash ^= ButtonBoardFloatEnabled.GetHashCode();
      if (toastMessageEnabled_ != null) hash ^= ToastMessageEnabled.GetHashCode();
      if (priority_ != null) hash ^= Priority.GetHashCode();
      if (privacy_ != null) hash ^= Privacy.GetHashCode();
      if (Volume != 0) hash ^= Volume.GetHashCode();
      if (NumberOfAppearance != 0) hash ^= NumberOfAppearance.GetHashCode();
      if (allowFloat_ != null) hash ^= AllowFloat.GetHashCode();
      if (remoteActiveFloat_ != null) hash ^= RemoteActiveFloat.GetHashCode();
      if (_unknownFields != null) {
        // The unknown-field set's own hash is folded in last, matching Equals, which also compares
        // it.
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Produces a JSON rendering through JsonFormatter's diagnostic mode, intended for logs and
      // debugging rather than for parsing back.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes fields in ascending field-number order, skipping zero numbers, empty strings and null
    /// wrappers, so a new message with nothing set writes no bytes at all unless unknown fields are
    /// present.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (Id != 0L) {
        // Tag 8 marks field 1 as a varint, followed by the Id value.
        output.WriteRawTag(8);
        output.WriteInt64(Id);
      }
      if (FirmLineId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(FirmLineId);
      }
      if (Extension.Length != 0) {
        // Tag 26 marks field 3 as length-delimited; WriteString then writes the UTF-8 byte length
        // followed by the bytes.
        output.WriteRawTag(26);
        output.WriteString(Extension);
      }
      if (DisplayName.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(DisplayName);
      }
      if (FirmDisplayName.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(FirmDisplayName);
      }
      if (ButtonLabel.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(ButtonLabel);
      }
      if (isOutboundChannel_ != null) {
        // The codec writes tag 58, the nested message length and the inner bool in one call, and
        // it does so for false as well as true.
        _single_isOutboundChannel_codec.WriteTagAndValue(output, IsOutboundChannel);
      }
      if (isVoicemailEnabled_ != null) {
        _single_isVoicemailEnabled_codec.WriteTagAndValue(output, IsVoicemailEnabled);
      }
      if (PilotNumber.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(PilotNumber);
      }
      if (isPrimary_ != null) {
        _single_isPrimary_codec.WriteTagAndValue(output, IsPrimary);
      }
      if (divert_ != null) {
        _single_divert_codec.WriteTagAndValue(output, Divert);
      }
      if (DivertTarget.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(DivertTarget);
      }
      if (Ringtone.Length != 0) {
        output.WriteRawTag(106);
        output.WriteString(Ringtone);
      }
      if (RingCadence.Length != 0) {
        output.WriteRawTag(114);
        output.WriteString(RingCadence);
      }
      if (RingVolume != 0) {
        output.WriteRawTag(120);
        output.WriteInt32(RingVolume);
      }
      if (iHoldRecallEnabled_ != null) {
        _single_iHoldRecallEnabled_codec.WriteTagAndValue(output, IHoldRecallEnabled);
      }
      if (uHoldRecallEnabled_ != null) {
        _single_uHoldRecallEnabled_codec.WriteTagAndValue(output, UHoldRecallEnabled);
      }
      if (buttonBoardFloatEnabled_ != null) {
        _single_buttonBoardFloatEnabled_codec.WriteTagAndValue(output, ButtonBoardFloatEnabled);
      }
      if (toastMessageEnabled_ != null) {
        _single_toastMessageEnabled_codec.WriteTagAndValue(output, ToastMessageEnabled);
      }
      if (priority_ != null) {
        _single_priority_codec.WriteTagAndValue(output, Priority);
      }
      if (privacy_ != null) {
        _single_privacy_codec.WriteTagAndValue(output, Privacy);
      }
      if (Volume != 0) {
        // The two raw bytes 176, 1 are the varint form of tag 176 for field 22.
        output.WriteRawTag(176, 1);
        output.WriteInt32(Volume);
      }
      if (NumberOfAppearance != 0) {
        // Bytes 184, 1 are the varint form of tag 184 for field 23.
        output.WriteRawTag(184, 1);
        output.WriteInt32(NumberOfAppearance);
      }
      if (allowFloat_ != null) {
        _single_allowFloat_codec.WriteTagAndValue(output, AllowFloat);
      }
      if (remoteActiveFloat_ != null) {
        _single_remoteActiveFloat_codec.WriteTagAndValue(output, RemoteActiveFloat);
      }
      if (_unknownFields != null) {
        // Unknown fields go last, so a message that is read and written again keeps them, though
        // after the known fields.
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Returns the exact byte count WriteTo will produce; each branch must match the corresponding
    /// one in WriteTo or callers that size a buffer from this result will see a mismatch.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (Id != 0L) {
        // The 1 is the single tag byte for fields 1 to 15; for example, Id = 300 needs a 2-byte
        // varint, giving 3.
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Id);
      }
      if (FirmLineId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(FirmLineId);
      }
      if (Extension.Length != 0) {
        // ComputeStringSize includes the length prefix, so Extension = "ab" gives 1 + 1 + 2 = 4
        // bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Extension);
      }
      if (DisplayName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DisplayName);
      }
      if (FirmDisplayName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FirmDisplayName);
      }
      if (ButtonLabel.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ButtonLabel);
      }
      if (isOutboundChannel_ != null) {
        // The wrapper codec's size already includes its own tag and nested length, so no constant
        // is added.
        size += _single_isOutboundChannel_codec.CalculateSizeWithTag(IsOutboundChannel);
      }
      if (isVoicemailEnabled_ != null) {
        size += _single_isVoicemailEnabled_codec.CalculateSizeWithTag(IsVoicemailEnabled);
      }
      if (PilotNumber.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PilotNumber);
      }
      if (isPrimary_ != null) {
        size += _single_isPrimary_codec.CalculateSizeWithTag(IsPrimary);
      }
      if (divert_ != null) {
        size += _single_divert_codec.CalculateSizeWithTag(Divert);
      }
      if (DivertTarget.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DivertTarget);
      }
      if (Ringtone.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Ringtone);
      }
      if (RingCadence.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RingCadence);
      }
      if (RingVolume != 0) {
        // RingVolume = 5 adds 1 + 1 = 2 bytes, while RingVolume = -1 adds 1 + 10 = 11, because
        // negative int32 values are sign-extended to 64 bits on the wire.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(RingVolume);
      }
      if (iHoldRecallEnabled_ != null) {
        size += _single_iHoldRecallEnabled_codec.CalculateSizeWithTag(IHoldRecallEnabled);
      }
      if (uHoldRecallEnabled_ != null) {
        size += _single_uHoldRecallEnabled_codec.CalculateSizeWithTag(UHoldRecallEnabled);
      }
      if (buttonBoardFloatEnabled_ != null) {
        size += _single_buttonBoardFloatEnabled_codec.CalculateSizeWithTag(ButtonBoardFloatEnabled);
      }
      if (toastMessageEnabled_ != null) {
        size += _single_toastMessageEnabled_codec.CalculateSizeWithTag(ToastMessageEnabled);
      }
      if (priority_ != null) {
        size += _single_priority_codec.CalculateSizeWithTag(Priority);
      }
      if (privacy_ != null) {
        size += _single_privacy_codec.CalculateSizeWithTag(Privacy);
      }
      if (Volume != 0) {
        // Adds 2, not 1, for the two-byte tag 176, 1 written for field 22.
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(Volume);
      }
      if (NumberOfAppearance != 0) {
        // Also 2 tag bytes, for tag 184, 1 of field 23.
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(NumberOfAppearance);
      }
      if (allowFloat_ != null) {
        size += _single_allowFloat_codec.CalculateSizeWithTag(AllowFloat);
      }
      if (remoteActiveFloat_ != null) {
        size += _single_remoteActiveFloat_codec.CalculateSizeWithTag(RemoteActiveFloat);
      }
      if (_unknownFields != null) {
        // Unknown fields report their own encoded size, tags included.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Merges another message into this one in place; a null argument is a no-op.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ExtensionInfo other) {
      if (other == null) {
        return;
      }
      // Numbers and strings are copied only when the source value is non-default, so merging can
      // never reset a field here to zero or "".
      if (other.Id != 0L) {
        Id = other.Id;
      }
      if (other.FirmLineId != 0UL) {
        FirmLineId = other.FirmLineId;
      }
      if (other.Extension.Length != 0) {
        Extension = other.Extension;
      }
      if (other.DisplayName.Length != 0) {
        DisplayName = other.DisplayName;
      }
      if (other.FirmDisplayName.Length != 0) {
        FirmDisplayName = other.FirmDisplayName;
      }
      if (other.ButtonLabel.Length != 0) {
        ButtonLabel = other.ButtonLabel;
      }
      if (other.isOutboundChannel_ != null) {
        // A present source flag is taken when this flag is absent or the source value is not
        // false: this null and source false gives false, this false and source true gives true,
        // but this true and source false stays true.
        if (isOutboundChannel_ == null || other.IsOutboundChannel != false) {
          IsOutboundChannel = other.IsOutboundChannel;
        }
      }
      if (other.isVoicemailEnabled_ != null) {
        if (isVoicemailEnabled_ == null || other.IsVoicemailEnabled != false) {
          IsVoicemailEnabled = other.IsVoicemailEnabled;
        }
      }
      if (other.PilotNumber.Length != 0) {
        PilotNumber = other.PilotNumber;
      }
      if (other.isPrimary_ != null) {
        if (isPrimary_ == null || other.IsPrimary != false) {
          IsPrimary = other.IsPrimary;
        }
      }
      if (other.divert_ != null) {
        if (divert_ == null || other.Divert != false) {
          Divert = other.Divert;
        }
      }
      if (other.DivertTarget.Length != 0) {
        DivertTarget = other.DivertTarget;
      }
      if (other.Ringtone.Length != 0) {
        Ringtone = other.Ringtone;
      }
      if (other.RingCadence.Length != 0) {
        RingCadence = other.RingCadence;
      }
      if (other.RingVolume != 0) {
        RingVolume = other.RingVolume;
      }
      if (other.iHoldRecallEnabled_ != null) {
        if (iHoldRecallEnabled_ == null || other.IHoldRecallEnabled != false) {
          IHoldRecallEnabled = other.IHoldRecallEnabled;
        }
      }
      if (other.uHoldRecallEnabled_ != null) {
        if (uHoldRecallEnabled_ == null || other.UHoldRecallEnabled != false) {
          UHoldRecallEnabled = other.UHoldRecallEnabled;
        }
      }
      if (other.buttonBoardFloatEnabled_ != null) {
        if (buttonBoardFloatEnabled_ == null || other.ButtonBoardFloatEnabled != false) {
          ButtonBoardFloatEnabled = other.ButtonBoardFloatEnabled;
        }
      }
      if (other.toastMessageEnabled_ != null) {
        if (toastMessageEnabled_ == null || other.ToastMessageEnabled != false) {
          ToastMessageEnabled = other.ToastMessageEnabled;
        }
      }
      if (other.priority_ != null) {
        if (priority_ == null || other.Priority != false) {
          Priority = other.Priority;
        }
      }
      if (other.privacy_ != null) {
        if (privacy_ == null || other.Privacy != false) {
          Privacy = other.Privacy;
        }
      }
      if (other.Volume != 0) {
        Volume = other.Volume;
      }
      if (other.NumberOfAppearance != 0) {
        NumberOfAppearance = other.NumberOfAppearance;
      }
      if (other.allowFloat_ != null) {
        if (allowFloat_ == null || other.AllowFloat != false) {
          AllowFloat = other.AllowFloat;
        }
      }
      if (other.remoteActiveFloat_ != null) {
        if (remoteActiveFloat_ == null || other.RemoteActiveFloat != false) {
          RemoteActiveFloat = other.RemoteActiveFloat;
        }
      }
      // Unknown fields from both sides are combined, and the result is kept on this instance.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads tag after tag until ReadTag returns 0 at the end of input; each case label must equal
    /// the tag value WriteTo emits for that field, and a field that appears twice keeps the later
    /// value for numbers and strings.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // A tag with no case is read in full and stored, which both moves the stream past its
            // value and keeps it for later WriteTo calls.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // Tag 8 (field 1, varint) is decoded as a signed 64-bit value.
            Id = input.ReadInt64();
            break;
          }
          case 16: {
            FirmLineId = input.ReadUInt64();
            break;
          }
          case 26: {
            // ReadString never returns null, so the setter's null check cannot fail on this path.
            Extension = input.ReadString();
            break;
          }
          case 34: {
            DisplayName = input.ReadString();
            break;
          }
          case 42: {
            FirmDisplayName = input.ReadString();
            break;
          }
          case 50: {
            ButtonLabel = input.ReadString();
            break;
          }
          case 58: {
            // The codec reads the nested wrapper message and returns its bool; the same not-false
            // rule as the message-merge overload applies, so a false read after a true for the
            // same field is not applied.
            bool? value = _single_isOutboundChannel_codec.Read(input);
            if (isOutboundChannel_ == null || value != false) {
              IsOutboundChannel = value;
            }
            break;
          }
          case 66: {
            bool? value = _single_isVoicemailEnabled_codec.Read(input);
            if (isVoicemailEnabled_ == null || value != false) {
              IsVoicemailEnabled = value;
            }
            break;
          }
          case 74: {
            // Tag 74 is 9 << 3 | 2, the length-delimited string in field 9.
            PilotNumber = input.ReadString();
            break;
          }
          case 82: {
            bool? value = _single_isPrimary_codec.Read(input);
            if (isPrimary_ == null || value != false) {
              IsPrimary = value;
            }
            break;
          }
          case 90: {
            bool? value = _single_divert_codec.Read(input);
            if (divert_ == null || value != false) {
              Divert = value;
            }
            break;
          }
          case 98: {
            DivertTarget = input.ReadString();
            break;
          }
          case 106: {
            Ringtone = input.ReadString();
            break;
          }
          case 114: {
            RingCadence = input.ReadString();
            break;
          }
          case 120: {
            // Tag 120 reads field 15 as an int32 varint.
            RingVolume = input.ReadInt32();
            break;
          }
          case 130: {
            // ReadTag already decodes the two-byte varint, so the full value 130 is matched here
            // for field 16.
            bool? value = _single_iHoldRecallEnabled_codec.Read(input);
            if (iHoldRecallEnabled_ == null || value != false) {
              IHoldRecallEnabled = value;
            }
            break;
          }
          case 138: {
            bool? value = _single_uHoldRecallEnabled_codec.Read(input);
            if (uHoldRecallEnabled_ == null || value != false) {
              UHoldRecallEnabled = value;
            }
            break;
          }
          case 146: {
            bool? value = _single_buttonBoardFloatEnabled_codec.Read(input);
            if (buttonBoardFloatEnabled_ == null || value != false) {
              ButtonBoardFloatEnabled = value;
            }
            break;
          }
          case 154: {
            bool? value = _single_toastMessageEnabled_codec.Read(input);
            if (toastMessageEnabled_ == null || value != false) {
              ToastMessageEnabled = value;
            }
            break;
          }
          case 162: {
            bool? value = _single_priority_codec.Read(input);
            if (priority_ == null || value != false) {
              Priority = value;
            }
            break;
          }
          case 170: {
            bool? value = _single_privacy_codec.Read(input);
            if (privacy_ == null || value != false) {
              Privacy = value;
            }
            break;
          }
          case 176: {
            // Tag 176 is matched as a single decoded value even though it arrived as the two bytes
            // 176, 1.
            Volume = input.ReadInt32();
            break;
          }
          case 184: {
            // Tag 184 likewise arrives as the two bytes 184, 1 and is read into field 23 as an
            // int32.
            NumberOfAppearance = input.ReadInt32();
            break;
          }
          case 194: {
            bool? value = _single_allowFloat_codec.Read(input);
            if (allowFloat_ == null || value != false) {
              AllowFloat = value;
            }
            break;
          }
          case 202: {
            bool? value = _single_remoteActiveFloat_codec.Read(input);
            // Field 25 is the last case; a false for it replaces only an absent value, like every
            // other wrapper flag in this loop.
            if (remoteActiveFloat_ == null || value != false) {
              RemoteActiveFloat = value;
            }
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code

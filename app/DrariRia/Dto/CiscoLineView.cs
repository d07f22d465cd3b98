/*
 * Holds one line's settings as a protobuf message: ids, number strings, display text, ring
 * settings and on/off flags, each kept in a private field behind a property. Data comes in two
 * ways. The shared Parser can parse bytes, which runs MergeFrom(CodedInputStream) to send each
 * wire tag to its setter, or the message can be copied or merged from another instance. Data
 * leaves through WriteTo, and CalculateSize walks the same fields under the same conditions so its
 * count matches the bytes written. Zero, empty string and false count as absent on write, on merge
 * and in the hash, and tags the reader does not know are kept in _unknownFields and written back
 * after the known fields.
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
  /// The protobuf runtime parses, merges, compares and writes this class through the members below.
  /// The copy constructor, Equals, GetHashCode, WriteTo, CalculateSize and both MergeFrom overloads
  /// each list the same twenty-nine fields, so a field added to the class must be added to each of
  /// them.
  /// </summary>
  public sealed class CiscoLineView : pb::IMessage<CiscoLineView>
  {
    /// <summary>
    /// All callers share this one parser. Its factory lambda supplies a fresh empty message, which
    /// parsing then fills through MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<CiscoLineView> _parser = new pb::MessageParser<CiscoLineView>(() => new CiscoLineView());
    /// <summary>
    /// Stays null until a tag this class does not handle is read or merged in. Equals, GetHashCode,
    /// WriteTo and CalculateSize each accept the null. Once set, its contents are written after the
    /// known fields, so unrecognized data survives a read-then-write round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<CiscoLineView> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Looks up the schema on each call from the file-level descriptor held by
      // CiscoLineViewReflection, taking the first message type listed there. Reflection-based
      // tools, such as the JSON formatter used by ToString, find the fields through this.
      get { return global::DrariRia.Dto.CiscoLineViewReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Explicit interface member, so code holding only an IMessage reaches the same static
      // descriptor.
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CiscoLineView() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CiscoLineView(CiscoLineView other) : this() {
      id_ = other.id_;
      firmId_ = other.firmId_;
      extension_ = other.extension_;
      pilotNumber_ = other.pilotNumber_;
      divertTarget_ = other.divertTarget_;
      userId_ = other.userId_;
      displayName_ = other.displayName_;
      isOutboundChannel_ = other.isOutboundChannel_;
      isPrimary_ = other.isPrimary_;
      isVoicemailEnabled_ = other.isVoicemailEnabled_;
      divert_ = other.divert_;
      firmCiscoLineDisplayName_ = other.firmCiscoLineDisplayName_;
      lineType_ = other.lineType_;
      iHoldRecallEnabled_ = other.iHoldRecallEnabled_;
      uHoldRecallEnabled_ = other.uHoldRecallEnabled_;
      buttonBoardFloat_ = other.buttonBoardFloat_;
      toastMessage_ = other.toastMessage_;
      ringtone_ = other.ringtone_;
      ringCadence_ = other.ringCadence_;
      ringVolume_ = other.ringVolume_;
      pbxUserCiscoLineId_ = other.pbxUserCiscoLineId_;
      pbxUserCiscoLineDisplayNameId_ = other.pbxUserCiscoLineDisplayNameId_;
      pbxUserExtensionId_ = other.pbxUserExtensionId_;
      firmCiscoLineId_ = other.firmCiscoLineId_;
      priority_ = other.priority_;
      numberOfAppearances_ = other.numberOfAppearances_;
      buttonLabel_ = other.buttonLabel_;
      volume_ = other.volume_;
      remoteActiveFloat_ = other.remoteActiveFloat_;
      // The unknown-field set is cloned rather than assigned, so later merges into the copy do not
      // change the source's set.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CiscoLineView Clone() {
      // The result equals this instance under Equals until either one is changed.
      return new CiscoLineView(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    /// <summary>
    /// Field 1. Like every numeric field here it defaults to zero, and WriteTo skips zero, so a
    /// reader cannot tell an explicit 0 from an absent field.
    /// </summary>
    private ulong id_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    /// <summary>Field number for the "firm_id" field.</summary>
    public const int FirmIdFieldNumber = 2;
    private ulong firmId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong FirmId {
      get { return firmId_; }
      set {
        firmId_ = value;
      }
    }

    /// <summary>Field number for the "extension" field.</summary>
    public const int ExtensionFieldNumber = 3;
    /// <summary>
    /// Strings start as "" rather than null, and the setter's CheckNotNull throws
    /// ArgumentNullException on null. That is why Equals, GetHashCode, WriteTo, CalculateSize and
    /// MergeFrom can all read Length without a null test.
    /// </summary>
    private string extension_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Extension {
      get { return extension_; }
      set {
        extension_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "pilot_number" field.</summary>
    public const int PilotNumberFieldNumber = 4;
    private string pilotNumber_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string PilotNumber {
      get { return pilotNumber_; }
      set {
        pilotNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "divert_target" field.</summary>
    public const int DivertTargetFieldNumber = 5;
    private string divertTarget_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DivertTarget {
      get { return divertTarget_; }
      set {
        divertTarget_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "user_id" field.</summary>
    public const int UserIdFieldNumber = 6;
    private uint userId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint UserId {
      get { return userId_; }
      set {
        userId_ = value;
      }
    }

    /// <summary>Field number for the "display_name" field.</summary>
    public const int DisplayNameFieldNumber = 7;
    private string displayName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DisplayName {
      get { return displayName_; }
      set {
        displayName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "is_outbound_channel" field.</summary>
    public const int IsOutboundChannelFieldNumber = 8;
    /// <summary>
    /// IsOutboundChannel, IsPrimary and IsVoicemailEnabled are uint, not bool. Any value is kept
    /// and written as given, so 2 round-trips as 2, and only 0 counts as unset.
    /// </summary>
    private uint isOutboundChannel_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint IsOutboundChannel {
      get { return isOutboundChannel_; }
      set {
        isOutboundChannel_ = value;
      }
    }

    /// <summary>Field number for the "is_primary" field.</summary>
    public const int IsPrimaryFieldNumber = 9;
    private uint isPrimary_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint IsPrimary {
      get { return isPrimary_; }
      set {
        isPrimary_ = value;
      }
    }

    /// <summary>Field number for the "is_voicemail_enabled" field.</summary>
    public const int IsVoicemailEnabledFieldNumber = 10;
    private uint isVoicemailEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint IsVoicemailEnabled {
      get { return isVoicemailEnabled_; }
      set {
        isVoicemailEnabled_ = value;
      }
    }

    /// <summary>Field number for the "divert" field.</summary>
    public const int DivertFieldNumber = 11;
    /// <summary>
    /// Bools default to false, and false is treated as absent, so only true values go on the wire,
    /// each costing a tag plus one byte.
    /// </summary>
    private bool divert_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Divert {
      get { return divert_; }
      set {
        divert_ = value;
      }
    }

    /// <summary>Field number for the "firm_cisco_line_display_name" field.</summary>
    public const int FirmCiscoLineDisplayNameFieldNumber = 12;
    private string firmCiscoLineDisplayName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string FirmCiscoLineDisplayName {
      get { return firmCiscoLineDisplayName_; }
      set {
        firmCiscoLineDisplayName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "line_type" field.</summary>
    public const int LineTypeFieldNumber = 13;
    private string lineType_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string LineType {
      get { return lineType_; }
      set {
        lineType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "i_hold_recall_enabled" field.</summary>
    public const int IHoldRecallEnabledFieldNumber = 14;
    private bool iHoldRecallEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool IHoldRecallEnabled {
      get { return iHoldRecallEnabled_; }
      set {
        iHoldRecallEnabled_ = value;
      }
    }

    /// <summary>Field number for the "u_hold_recall_enabled" field.</summary>
    public const int UHoldRecallEnabledFieldNumber = 15;
    private bool uHoldRecallEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool UHoldRecallEnabled {
      get { return uHoldRecallEnabled_; }
      set {
        uHoldRecallEnabled_ = value;
      }
    }

    /// <summary>Field number for the "button_board_float" field.</summary>
    public const int ButtonBoardFloatFieldNumber = 16;
    /// <summary>
    /// Field 16 is the first whose tag needs two bytes. For fields 16 to 29, CalculateSize adds 2
    /// for the tag instead of 1.
    /// </summary>
    private bool buttonBoardFloat_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool ButtonBoardFloat {
      get { return buttonBoardFloat_; }
      set {
        buttonBoardFloat_ = value;
      }
    }

    /// <summary>Field number for the "toast_message" field.</summary>
    public const int ToastMessageFieldNumber = 17;
    private bool toastMessage_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool ToastMessage {
      get { return toastMessage_; }
      set {
        toastMessage_ = value;
      }
    }

    /// <summary>Field number for the "ringtone" field.</summary>
    public const int RingtoneFieldNumber = 18;
    private string ringtone_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Ringtone {
      get { return ringtone_; }
      set {
        ringtone_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ring_cadence" field.</summary>
    public const int RingCadenceFieldNumber = 19;
    private string ringCadence_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string RingCadence {
      get { return ringCadence_; }
      set {
        ringCadence_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ring_volume" field.</summary>
    public const int RingVolumeFieldNumber = 20;
    private uint ringVolume_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint RingVolume {
      get { return ringVolume_; }
      set {
        ringVolume_ = value;
      }
    }

    /// <summary>Field number for the "pbx_user_CiscoLine_id" field.</summary>
    public const int PbxUserCiscoLineIdFieldNumber = 21;
    /// <summary>
    /// The four ulong ids from field 21 to 24 follow the same zero-means-absent rule as Id and
    /// FirmId.
    /// </summary>
    private ulong pbxUserCiscoLineId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong PbxUserCiscoLineId {
      get { return pbxUserCiscoLineId_; }
      set {
        pbxUserCiscoLineId_ = value;
      }
    }

    /// <summary>Field number for the "pbx_user_CiscoLine_display_name_id" field.</summary>
    public const int PbxUserCiscoLineDisplayNameIdFieldNumber = 22;
    private ulong pbxUserCiscoLineDisplayNameId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong PbxUserCiscoLineDisplayNameId {
      get { return pbxUserCiscoLineDisplayNameId_; }
      set {
        pbxUserCiscoLineDisplayNameId_ = value;
      }
    }

    /// <summary>Field number for the "pbx_user_extension_id" field.</summary>
    public const int PbxUserExtensionIdFieldNumber = 23;
    private ulong pbxUserExtensionId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong PbxUserExtensionId {
      get { return pbxUserExtensionId_; }
      set {
        pbxUserExtensionId_ = value;
      }
    }

    /// <summary>Field number for the "firm_CiscoLine_id" field.</summary>
    public const int FirmCiscoLineIdFieldNumber = 24;
    private ulong firmCiscoLineId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong FirmCiscoLineId {
      get { return firmCiscoLineId_; }
      set {
        firmCiscoLineId_ = value;
      }
    }

    /// <summary>Field number for the "priority" field.</summary>
    public const int PriorityFieldNumber = 25;
    private bool priority_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Priority {
      get { return priority_; }
      set {
        priority_ = value;
      }
    }

    /// <summary>Field number for the "number_of_appearances" field.</summary>
    public const int NumberOfAppearancesFieldNumber = 26;
    /// <summary>
    /// NumberOfAppearances and Volume are signed int32, so a negative value is nonzero and gets
    /// written. Plain int32 encoding sign-extends it to ten bytes, so -1 costs 2 tag bytes + 10 =
    /// 12 bytes.
    /// </summary>
    private int numberOfAppearances_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int NumberOfAppearances {
      get { return numberOfAppearances_; }
      set {
        numberOfAppearances_ = value;
      }
    }

    /// <summary>Field number for the "button_label" field.</summary>
    public const int ButtonLabelFieldNumber = 27;
    private string buttonLabel_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ButtonLabel {
      get { return buttonLabel_; }
      set {
        buttonLabel_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "volume" field.</summary>
    public const int VolumeFieldNumber = 28;
    private int volume_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Volume {
      get { return volume_; }
      set {
        volume_ = value;
      }
    }

    /// <summary>Field number for the "remote_active_float" field.</summary>
    public const int RemoteActiveFloatFieldNumber = 29;
    private bool remoteActiveFloat_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool RemoteActiveFloat {
      get { return remoteActiveFloat_; }
      set {
        remoteActiveFloat_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as-cast turns null or any other type into null, and the typed overload answers null
      // with false.
      return Equals(other as CiscoLineView);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(CiscoLineView other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // The same reference ends the check before any field is compared.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares every field in field-number order and returns at the first difference. String !=
      // is ordinal and case-sensitive, so "Line" and "line" differ.
      if (Id != other.Id) return false;
      if (FirmId != other.FirmId) return false;
      if (Extension != other.Extension) return false;
      if (PilotNumber != other.PilotNumber) return false;
      if (DivertTarget != other.DivertTarget) return false;
      if (UserId != other.UserId) return false;
      if (DisplayName != other.DisplayName) return false;
      if (IsOutboundChannel != other.IsOutboundChannel) return false;
      if (IsPrimary != other.IsPrimary) return false;
      if (IsVoicemailEnabled != other.IsVoicemailEnabled) return false;
      if (Divert != other.Divert) return false;
      if (FirmCiscoLineDisplayName != other.FirmCiscoLineDisplayName) return false;
      if (LineType != other.LineType) return false;
      if (IHoldRecallEnabled != other.IHoldRecallEnabled) return false;
      if (UHoldRecallEnabled != other.UHoldRecallEnabled) return false;
      if (ButtonBoardFloat != other.ButtonBoardFloat) return false;
      if (ToastMessage != other.ToastMessage) return false;
      if (Ringtone != other.Ringtone) return false;
      if (RingCadence != other.RingCadence) return false;
      if (RingVolume != other.RingVolume) return false;
      if (PbxUserCiscoLineId != other.PbxUserCiscoLineId) return false;
      if (PbxUserCiscoLineDisplayNameId != other.PbxUserCiscoLineDisplayNameId) return false;
      if (PbxUserExtensionId != other.PbxUserExtensionId) return false;
      if (FirmCiscoLineId != other.FirmCiscoLineId) return false;
      if (Priority != other.Priority) return false;
      if (NumberOfAppearances != other.NumberOfAppearances) return false;
      if (ButtonLabel != other.ButtonLabel) return false;
      if (Volume != other.Volume) return false;
      if (RemoteActiveFloat != other.RemoteActiveFloat) return false;
      // Static object.Equals treats two null sets as equal. A message holding an unknown-field set
      // differs from one whose set is null, even when every known field matches.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field. Skipping defaults keeps the
      // hash consistent with Equals, and leaves an all-default message with no unknown fields at
      // exactly 1.
      int hash = 1;
      if (Id != 0UL) hash ^= Id.GetHashCode();
      if (FirmId != 0UL) hash ^= FirmId.GetHashCode();
      if (Extension.Length != 0) hash ^= Extension.GetHashCode();
      if (PilotNumber.Length != 0) hash ^= PilotNumber.GetHashCode();
      if (DivertTarget.Length != 0) hash ^= DivertTarget.GetHashCode();
      if (UserId != 0) hash ^= UserId.GetHashCode();
      if (DisplayName.Length != 0) hash ^= DisplayName.GetHashCode();
      if (IsOutboundChannel != 0) hash ^= IsOutboundChannel.GetHashCode();
      if (IsPrimary != 0) hash ^= IsPrimary.GetHashCode();
      if (IsVoicemailEnabled != 0) hash ^= IsVoicemailEnabled.GetHashCode();
      if (Divert != false) hash ^= Divert.GetHashCode();
      if (FirmCiscoLineDisplayName.Length != 0) hash ^= FirmCiscoLineDisplayName.GetHashCode();
      if (LineType.Length != 0) hash ^= LineType.GetHashCode();
      if (IHoldRecallEnabled != false) hash ^= IHoldRecallEnabled.GetHashCode();
      if (UHoldRecallEnabled != false) hash ^= UHoldRecallEnabled.GetHashCode();
      if (ButtonBoardFloat != false) hash ^= ButtonBoardFloat.GetHashCode();
      if (ToastMessage != false) hash ^= ToastMessage.GetHashCode();
      if (Ringtone.Length != 0) hash ^= Ringtone.GetHashCode();
      if (RingCadence.Length != 0) hash ^= RingCadence.GetHashCode();
      if (RingVolume != 0) hash ^= RingVolume.GetHashCode();
      if (PbxUserCiscoLineId != 0UL) hash ^= PbxUserCiscoLineId.GetHashCode();
      if (PbxUserCiscoLineDisplayNameId != 0UL) hash ^= PbxUserCiscoLineDisplayNameId.GetHashCode();
      if (PbxUserExtensionId != 0UL) hash ^= PbxUserExtensionId.GetHashCode();
      if (FirmCiscoLineId != 0UL) hash ^= FirmCiscoLineId.GetHashCode();
      if (Priority != false) hash ^= Priority.GetHashCode();
      if (NumberOfAppearances != 0) hash ^= NumberOfAppearances.GetHashCode();
      if (ButtonLabel.Length != 0) hash ^= ButtonLabel.GetHashCode();
      if (Volume != 0) hash ^= Volume.GetHashCode();
      if (RemoteActiveFloat != false) hash ^= RemoteActiveFloat.GetHashCode();
      // Unknown fields join the hash only when the set exists, mirroring how Equals compares them.
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the message as JSON text through the protobuf diagnostic formatter, for logs and
      // debugging rather than for data exchange.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes each non-default field in ascending field-number order as a tag followed by its
    /// value. The tag is (field number &lt;&lt; 3) | wire type. Id is field 1 as a varint, so
    /// (1&lt;&lt;3)|0 = 8, and Extension is field 3, length-delimited, so (3&lt;&lt;3)|2 = 26.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (Id != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(Id);
      }
      if (FirmId != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(FirmId);
      }
      // Strings are written as a length prefix plus UTF-8 bytes. An empty string is skipped, so ""
      // cannot be told apart from an absent field.
      if (Extension.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Extension);
      }
      if (PilotNumber.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(PilotNumber);
      }
      if (DivertTarget.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(DivertTarget);
      }
      if (UserId != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(UserId);
      }
      if (DisplayName.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(DisplayName);
      }
      if (IsOutboundChannel != 0) {
        output.WriteRawTag(64);
        output.WriteUInt32(IsOutboundChannel);
      }
      if (IsPrimary != 0) {
        output.WriteRawTag(72);
        output.WriteUInt32(IsPrimary);
      }
      if (IsVoicemailEnabled != 0) {
        output.WriteRawTag(80);
        output.WriteUInt32(IsVoicemailEnabled);
      }
      if (Divert != false) {
        output.WriteRawTag(88);
        output.WriteBool(Divert);
      }
      if (FirmCiscoLineDisplayName.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(FirmCiscoLineDisplayName);
      }
      if (LineType.Length != 0) {
        output.WriteRawTag(106);
        output.WriteString(LineType);
      }
      if (IHoldRecallEnabled != false) {
        output.WriteRawTag(112);
        output.WriteBool(IHoldRecallEnabled);
      }
      if (UHoldRecallEnabled != false) {
        output.WriteRawTag(120);
        output.WriteBool(UHoldRecallEnabled);
      }
      if (ButtonBoardFloat != false) {
        // Field 16 as a varint gives (16<<3)|0 = 128, too large for one varint byte. The low seven
        // bits 0 with the continuation bit give 128, then 128 >> 7 = 1 follows, hence the pair
        // 128, 1.
        output.WriteRawTag(128, 1);
        output.WriteBool(ButtonBoardFloat);
      }
      if (ToastMessage != false) {
        output.WriteRawTag(136, 1);
        output.WriteBool(ToastMessage);
      }
      if (Ringtone.Length != 0) {
        output.WriteRawTag(146, 1);
        output.WriteString(Ringtone);
      }
      if (RingCadence.Length != 0) {
        output.WriteRawTag(154, 1);
        output.WriteString(RingCadence);
      }
      if (RingVolume != 0) {
        output.WriteRawTag(160, 1);
        output.WriteUInt32(RingVolume);
      }
      if (PbxUserCiscoLineId != 0UL) {
        output.WriteRawTag(168, 1);
        output.WriteUInt64(PbxUserCiscoLineId);
      }
      if (PbxUserCiscoLineDisplayNameId != 0UL) {
        output.WriteRawTag(176, 1);
        output.WriteUInt64(PbxUserCiscoLineDisplayNameId);
      }
      if (PbxUserExtensionId != 0UL) {
        output.WriteRawTag(184, 1);
        output.WriteUInt64(PbxUserExtensionId);
      }
      if (FirmCiscoLineId != 0UL) {
        output.WriteRawTag(192, 1);
        output.WriteUInt64(FirmCiscoLineId);
      }
      if (Priority != false) {
        output.WriteRawTag(200, 1);
        output.WriteBool(Priority);
      }
      if (NumberOfAppearances != 0) {
        output.WriteRawTag(208, 1);
        output.WriteInt32(NumberOfAppearances);
      }
      if (ButtonLabel.Length != 0) {
        // Field 27 as a string gives (27<<3)|2 = 218. Its low seven bits are 90, which with the
        // continuation bit gives 218, and 218 >> 7 = 1 follows.
        output.WriteRawTag(218, 1);
        output.WriteString(ButtonLabel);
      }
      if (Volume != 0) {
        output.WriteRawTag(224, 1);
        output.WriteInt32(Volume);
      }
      if (RemoteActiveFloat != false) {
        output.WriteRawTag(232, 1);
        output.WriteBool(RemoteActiveFloat);
      }
      // Unknown fields always go after every known field, so their position in the original input
      // is not kept; protobuf readers accept fields in any order.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Must add up exactly the bytes WriteTo emits, field by field, under the same conditions. Each
    /// term is the tag length (1 byte for fields 1 to 15, 2 for fields 16 to 29) plus the encoded
    /// value.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (Id != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(Id);
      }
      if (FirmId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(FirmId);
      }
      if (Extension.Length != 0) {
        // ComputeStringSize counts the length prefix plus the UTF-8 bytes, so an Extension of
        // "101" adds 1 + (1 + 3) = 5.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Extension);
      }
      if (PilotNumber.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PilotNumber);
      }
      if (DivertTarget.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DivertTarget);
      }
      if (UserId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(UserId);
      }
      if (DisplayName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DisplayName);
      }
      if (IsOutboundChannel != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(IsOutboundChannel);
      }
      if (IsPrimary != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(IsPrimary);
      }
      if (IsVoicemailEnabled != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(IsVoicemailEnabled);
      }
      if (Divert != false) {
        // A bool value is always one varint byte, so a set flag costs 1 tag byte + 1.
        size += 1 + 1;
      }
      if (FirmCiscoLineDisplayName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FirmCiscoLineDisplayName);
      }
      if (LineType.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LineType);
      }
      if (IHoldRecallEnabled != false) {
        size += 1 + 1;
      }
      if (UHoldRecallEnabled != false) {
        size += 1 + 1;
      }
      if (ButtonBoardFloat != false) {
        // Field 16 needs the two tag bytes 128, 1 written in WriteTo, hence 2 + 1.
        size += 2 + 1;
      }
      if (ToastMessage != false) {
        size += 2 + 1;
      }
      if (Ringtone.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(Ringtone);
      }
      if (RingCadence.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(RingCadence);
      }
      if (RingVolume != 0) {
        size += 2 + pb::CodedOutputStream.ComputeUInt32Size(RingVolume);
      }
      if (PbxUserCiscoLineId != 0UL) {
        size += 2 + pb::CodedOutputStream.ComputeUInt64Size(PbxUserCiscoLineId);
      }
      if (PbxUserCiscoLineDisplayNameId != 0UL) {
        size += 2 + pb::CodedOutputStream.ComputeUInt64Size(PbxUserCiscoLineDisplayNameId);
      }
      if (PbxUserExtensionId != 0UL) {
        size += 2 + pb::CodedOutputStream.ComputeUInt64Size(PbxUserExtensionId);
      }
      if (FirmCiscoLineId != 0UL) {
        size += 2 + pb::CodedOutputStream.ComputeUInt64Size(FirmCiscoLineId);
      }
      if (Priority != false) {
        size += 2 + 1;
      }
      if (NumberOfAppearances != 0) {
        // ComputeInt32Size returns 10 for a negative value, matching the ten bytes WriteInt32
        // emits for it.
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(NumberOfAppearances);
      }
      if (ButtonLabel.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(ButtonLabel);
      }
      if (Volume != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(Volume);
      }
      if (RemoteActiveFloat != false) {
        size += 2 + 1;
      }
      if (_unknownFields != null) {
        // The unknown set reports its own encoded size, covering the bytes its WriteTo call
        // appends at the end of WriteTo.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Overlays other onto this: a field is copied only when other holds a non-default value.
    /// Merging can set a field but never clear it, so a zero Id or false Divert in other leaves
    /// this instance's value in place.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CiscoLineView other) {
      // A null source is ignored rather than rejected, leaving this message unchanged.
      if (other == null) {
        return;
      }
      if (other.Id != 0UL) {
        Id = other.Id;
      }
      if (other.FirmId != 0UL) {
        FirmId = other.FirmId;
      }
      // Assignments go through the property setters, so the not-null check still runs, though
      // other's strings are already non-null.
      if (other.Extension.Length != 0) {
        Extension = other.Extension;
      }
      if (other.PilotNumber.Length != 0) {
        PilotNumber = other.PilotNumber;
      }
      if (other.DivertTarget.Length != 0) {
        DivertTarget = other.DivertTarget;
      }
      if (other.UserId != 0) {
        UserId = other.UserId;
      }
      if (other.DisplayName.Length != 0) {
        DisplayName = other.DisplayName;
      }
      if (other.IsOutboundChannel != 0) {
        IsOutboundChannel = other.IsOutboundChannel;
      }
      if (other.IsPrimary != 0) {
        IsPrimary = other.IsPrimary;
      }
      if (other.IsVoicemailEnabled != 0) {
        IsVoicemailEnabled = other.IsVoicemailEnabled;
      }
      if (other.Divert != false) {
        Divert = other.Divert;
      }
      if (other.FirmCiscoLineDisplayName.Length != 0) {
        FirmCiscoLineDisplayName = other.FirmCiscoLineDisplayName;
      }
      if (other.LineType.Length != 0) {
        LineType = other.LineType;
      }
      if (other.IHoldRecallEnabled != false) {
        IHoldRecallEnabled = other.IHoldRecallEnabled;
      }
      if (other.UHoldRecallEnabled != false) {
        UHoldRecallEnabled = other.UHoldRecallEnabled;
      }
      if (other.ButtonBoardFloat != false) {
        ButtonBoardFloat = other.ButtonBoardFloat;
      }
      if (other.ToastMessage != false) {
        ToastMessage = other.ToastMessage;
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
      if (other.PbxUserCiscoLineId != 0UL) {
        PbxUserCiscoLineId = other.PbxUserCiscoLineId;
      }
      if (other.PbxUserCiscoLineDisplayNameId != 0UL) {
        PbxUserCiscoLineDisplayNameId = other.PbxUserCiscoLineDisplayNameId;
      }
      if (other.PbxUserExtensionId != 0UL) {
        PbxUserExtensionId = other.PbxUserExtensionId;
      }
      if (other.FirmCiscoLineId != 0UL) {
        FirmCiscoLineId = other.FirmCiscoLineId;
      }
      if (other.Priority != false) {
        Priority = other.Priority;
      }
      if (other.NumberOfAppearances != 0) {
        NumberOfAppearances = other.NumberOfAppearances;
      }
      if (other.ButtonLabel.Length != 0) {
        ButtonLabel = other.ButtonLabel;
      }
      if (other.Volume != 0) {
        Volume = other.Volume;
      }
      if (other.RemoteActiveFloat != false) {
        RemoteActiveFloat = other.RemoteActiveFloat;
      }
      // Replaces this set with the result of merging other's unknown fields into it, so unknown
      // data from both messages is kept.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0, which marks the end of input, and routes each one by its
    /// full tag value. The tag encodes the wire type as well, so a field sent with an unexpected
    /// type, such as Id as fixed64 with tag (1&lt;&lt;3)|1 = 9, matches no case and goes to the
    /// unknown set.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Only fields present in the input are overwritten, and the others keep their current
      // values. When a field appears twice, the later value wins, as with repeated setter calls.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Consumes the unrecognized field's value from the stream and keeps it in
            // _unknownFields, so the loop stays aligned on the next tag.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Id = input.ReadUInt64();
            break;
          }
          case 16: {
            FirmId = input.ReadUInt64();
            break;
          }
          case 26: {
            // ReadString decodes the length-prefixed UTF-8 text written by WriteString.
            Extension = input.ReadString();
            break;
          }
          case 34: {
            PilotNumber = input.ReadString();
            break;
          }
          case 42: {
            DivertTarget = input.ReadString();
            break;
          }
          case 48: {
            UserId = input.ReadUInt32();
            break;
          }
          case 58: {
            DisplayName = input.ReadString();
            break;
          }
          case 64: {
            IsOutboundChannel = input.ReadUInt32();
            break;
          }
          case 72: {
            IsPrimary = input.ReadUInt32();
            break;
          }
          case 80: {
            IsVoicemailEnabled = input.ReadUInt32();
            break;
          }
          case 88: {
            Divert = input.ReadBool();
            break;
          }
          case 98: {
            FirmCiscoLineDisplayName = input.ReadString();
            break;
          }
          case 106: {
            LineType = input.ReadString();
            break;
          }
          case 112: {
            IHoldRecallEnabled = input.ReadBool();
            break;
          }
          case 120: {
            UHoldRecallEnabled = input.ReadBool();
            break;
          }
          // ReadTag returns the decoded varint, so the two bytes 128, 1 written for field 16
          // arrive here as the single value 128.
          case 128: {
            ButtonBoardFloat = input.ReadBool();
            break;
          }
          case 136: {
            ToastMessage = input.ReadBool();
            break;
          }
          case 146: {
            Ringtone = input.ReadString();
            break;
          }
          case 154: {
            RingCadence = input.ReadString();
            break;
          }
          case 160: {
            RingVolume = input.ReadUInt32();
            break;
          }
          case 168: {
            PbxUserCiscoLineId = input.ReadUInt64();
            break;
          }
          case 176: {
            PbxUserCiscoLineDisplayNameId = input.ReadUInt64();
            break;
          }
          case 184: {
            PbxUserExtensionId = input.ReadUInt64();
            break;
          }
          case 192: {
            FirmCiscoLineId = input.ReadUInt64();
            break;
          }
          case 200: {
            Priority = input.ReadBool();
            break;
          }
          case 208: {
            // ReadInt32 turns the ten-byte sign-extended encoding back into the original negative
            // number, so -1 written by WriteTo reads back as -1.
            NumberOfAppearances = input.ReadInt32();
            break;
          }
          case 218: {
            ButtonLabel = input.ReadString();
            break;
          }
          case 224: {
            Volume = input.ReadInt32();
            break;
          }
          // Field 29 as a varint gives (29<<3)|0 = 232, the last known tag. Any tag with a field
          // number above 29 falls through to the default case.
          case 232: {
            RemoteActiveFloat = input.ReadBool();
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code

/*
 * Defines a Protocol Buffers message with 33 numbered fields, along with its binary encoding,
 * copying, merging and equality. The fields are plain scalars, nullable values carried in wrapper
 * submessages, three enums, two repeated message lists and one long-to-string map. Parsing starts
 * from the static Parser, which makes an empty instance and fills it through
 * MergeFrom(CodedInputStream), one tag at a time. WriteTo emits the set fields in field-number
 * order, and CalculateSize must report exactly the bytes WriteTo will produce, so the two always
 * change together. Tags not recognized on read are kept in _unknownFields, written back out, and
 * count in Equals and GetHashCode.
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
  /// Implements IMessage for encoding and reflection and IDeepCloneable for copying. Every public
  /// member reads or writes the private backing fields below. Nothing here locks or synchronizes,
  /// so one instance should not be mutated from several threads at once.
  /// </summary>
  public sealed class CdtUserExtension : pb::IMessage<CdtUserExtension>
      , pb::IDeepCloneable<CdtUserExtension>
  {
    /// <summary>
    /// Stays null until a read or merge meets a tag this class does not know. Afterwards it holds
    /// those raw fields so WriteTo can emit them again. CalculateSize, Equals and GetHashCode each
    /// treat null as "no extra data".
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>
    /// A single shared parser. Each parse starts from a fresh empty instance made by the factory
    /// lambda in _parser, then merges the input into it.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<CdtUserExtension> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 picks the second message type in the file-level descriptor of
      // CdtExtensionReflection. If messages are reordered in that descriptor, this index must
      // follow, or reflection and JSON formatting will describe the wrong type.
      get { return global::DrariRia.Dto.CdtExtensionReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtUserExtension() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtUserExtension(CdtUserExtension other) : this() {
      messageVersion_ = other.messageVersion_;
      Id = other.Id;
      extensionNumber_ = other.extensionNumber_;
      extensionId_ = other.extensionId_;
      divertTarget_ = other.divertTarget_;
      userId_ = other.userId_;
      displayName_ = other.displayName_;
      isOutbound_ = other.isOutbound_;
      isPrimary_ = other.isPrimary_;
      divert_ = other.divert_;
      iHoldRecallEnabled_ = other.iHoldRecallEnabled_;
      uHoldRecallEnabled_ = other.uHoldRecallEnabled_;
      allowPopUp_ = other.allowPopUp_;
      ringtone_ = other.ringtone_;
      ringCadence_ = other.ringCadence_;
      RingToneVolume = other.RingToneVolume;
      priority_ = other.priority_;
      buttonLabel_ = other.buttonLabel_;
      allowFloat_ = other.allowFloat_;
      // The collection fields are readonly and only have getters, so the copy must receive a
      // cloned collection here. It cannot be assigned afterwards.
      appearances_ = other.appearances_.Clone();
      directInwardDial_ = other.directInwardDial_;
      callForwardNoAnswer_ = other.callForwardNoAnswer_;
      callForwardNoAnswerNoOfRing_ = other.callForwardNoAnswerNoOfRing_;
      callForwardBusy_ = other.callForwardBusy_;
      recordingOption_ = other.recordingOption_;
      portalRecordingOption_ = other.portalRecordingOption_;
      divertTargets_ = other.divertTargets_.Clone();
      remoteActiveFloat_ = other.remoteActiveFloat_;
      TranscriptionEnabled = other.TranscriptionEnabled;
      portalTranscriptionDisplay_ = other.portalTranscriptionDisplay_;
      clrCsvLineNum_ = other.clrCsvLineNum_;
      C9MobileButtonEnabled = other.C9MobileButtonEnabled;
      sharedGroups_ = other.sharedGroups_.Clone();
      // Clones the unknown-field set too, so data this class does not recognize survives a copy
      // and is written out again by the copy's WriteTo.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtUserExtension Clone() {
      return new CdtUserExtension(this);
    }

    /// <summary>Field number for the "MessageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    /// <summary>
    /// A plain int. Zero counts as "not set": WriteTo skips it, CalculateSize adds nothing for it,
    /// and MergeFrom(other) never copies a zero over a non-zero value.
    /// </summary>
    private int messageVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    /// <summary>Field number for the "Id" field.</summary>
    public const int IdFieldNumber = 2;
    /// <summary>
    /// Nullable, and encoded as a wrapper submessage under tag 18. Null means absent and is not
    /// written. An explicit 0 is present and is written, so null and 0 stay distinct through a
    /// write and read.
    /// </summary>
    private long? id_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long? Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    /// <summary>Field number for the "ExtensionNumber" field.</summary>
    public const int ExtensionNumberFieldNumber = 3;
    /// <summary>
    /// Null and "" differ. Null is absent and not written. "" is written as an empty wrapper, and
    /// reading it back gives "" rather than null.
    /// </summary>
    private string extensionNumber_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ExtensionNumber {
      get { return extensionNumber_; }
      set {
        extensionNumber_ = value;
      }
    }

    /// <summary>Field number for the "ExtensionId" field.</summary>
    public const int ExtensionIdFieldNumber = 4;
    private long extensionId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long ExtensionId {
      get { return extensionId_; }
      set {
        extensionId_ = value;
      }
    }

    /// <summary>Field number for the "DivertTarget" field.</summary>
    public const int DivertTargetFieldNumber = 5;
    private string divertTarget_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DivertTarget {
      get { return divertTarget_; }
      set {
        divertTarget_ = value;
      }
    }

    /// <summary>Field number for the "UserId" field.</summary>
    public const int UserIdFieldNumber = 6;
    private int userId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int UserId {
      get { return userId_; }
      set {
        userId_ = value;
      }
    }

    /// <summary>Field number for the "DisplayName" field.</summary>
    public const int DisplayNameFieldNumber = 7;
    private string displayName_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DisplayName {
      get { return displayName_; }
      set {
        displayName_ = value;
      }
    }

    /// <summary>Field number for the "IsOutbound" field.</summary>
    public const int IsOutboundFieldNumber = 8;
    private bool isOutbound_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool IsOutbound {
      get { return isOutbound_; }
      set {
        isOutbound_ = value;
      }
    }

    /// <summary>Field number for the "IsPrimary" field.</summary>
    public const int IsPrimaryFieldNumber = 9;
    private bool isPrimary_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool IsPrimary {
      get { return isPrimary_; }
      set {
        isPrimary_ = value;
      }
    }

    /// <summary>Field number for the "Divert" field.</summary>
    public const int DivertFieldNumber = 10;
    private bool divert_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Divert {
      get { return divert_; }
      set {
        divert_ = value;
      }
    }

    /// <summary>Field number for the "IHoldRecallEnabled" field.</summary>
    public const int IHoldRecallEnabledFieldNumber = 11;
    private bool iHoldRecallEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool IHoldRecallEnabled {
      get { return iHoldRecallEnabled_; }
      set {
        iHoldRecallEnabled_ = value;
      }
    }

    /// <summary>Field number for the "UHoldRecallEnabled" field.</summary>
    public const int UHoldRecallEnabledFieldNumber = 12;
    private bool uHoldRecallEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool UHoldRecallEnabled {
      get { return uHoldRecallEnabled_; }
      set {
        uHoldRecallEnabled_ = value;
      }
    }

    /// <summary>Field number for the "AllowPopUp" field.</summary>
    public const int AllowPopUpFieldNumber = 13;
    private bool allowPopUp_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool AllowPopUp {
      get { return allowPopUp_; }
      set {
        allowPopUp_ = value;
      }
    }

    /// <summary>Field number for the "Ringtone" field.</summary>
    public const int RingtoneFieldNumber = 14;
    private string ringtone_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Ringtone {
      get { return ringtone_; }
      set {
        ringtone_ = value;
      }
    }

    /// <summary>Field number for the "RingCadence" field.</summary>
    public const int RingCadenceFieldNumber = 15;
    private string ringCadence_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string RingCadence {
      get { return ringCadence_; }
      set {
        ringCadence_ = value;
      }
    }

    /// <summary>Field number for the "RingToneVolume" field.</summary>
    public const int RingToneVolumeFieldNumber = 16;
    /// <summary>
    /// A nullable float sent as a wrapper under tag 130. Equals and GetHashCode treat it by bit
    /// pattern rather than with ==.
    /// </summary>
    private float? ringToneVolume_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public float? RingToneVolume {
      get { return ringToneVolume_; }
      set {
        ringToneVolume_ = value;
      }
    }

    /// <summary>Field number for the "Priority" field.</summary>
    public const int PriorityFieldNumber = 17;
    private bool priority_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Priority {
      get { return priority_; }
      set {
        priority_ = value;
      }
    }

    /// <summary>Field number for the "ButtonLabel" field.</summary>
    public const int ButtonLabelFieldNumber = 18;
    private string buttonLabel_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ButtonLabel {
      get { return buttonLabel_; }
      set {
        buttonLabel_ = value;
      }
    }

    /// <summary>Field number for the "AllowFloat" field.</summary>
    public const int AllowFloatFieldNumber = 19;
    private bool allowFloat_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool AllowFloat {
      get { return allowFloat_; }
      set {
        allowFloat_ = value;
      }
    }

    /// <summary>Field number for the "Appearances" field.</summary>
    public const int AppearancesFieldNumber = 20;
    /// <summary>
    /// Readonly, with no setter: callers change the list in place through Appearances. On the wire
    /// each element is a separate length-delimited entry under tag 162.
    /// </summary>
    private readonly pbc::RepeatedField<global::DrariRia.Dto.CdtAppearance> appearances_ = new pbc::RepeatedField<global::DrariRia.Dto.CdtAppearance>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::DrariRia.Dto.CdtAppearance> Appearances {
      get { return appearances_; }
    }

    /// <summary>Field number for the "DirectInwardDial" field.</summary>
    public const int DirectInwardDialFieldNumber = 21;
    private string directInwardDial_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DirectInwardDial {
      get { return directInwardDial_; }
      set {
        directInwardDial_ = value;
      }
    }

    /// <summary>Field number for the "CallForwardNoAnswer" field.</summary>
    public const int CallForwardNoAnswerFieldNumber = 22;
    private string callForwardNoAnswer_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string CallForwardNoAnswer {
      get { return callForwardNoAnswer_; }
      set {
        callForwardNoAnswer_ = value;
      }
    }

    /// <summary>Field number for the "CallForwardNoAnswerNoOfRing" field.</summary>
    public const int CallForwardNoAnswerNoOfRingFieldNumber = 23;
    private int callForwardNoAnswerNoOfRing_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CallForwardNoAnswerNoOfRing {
      get { return callForwardNoAnswerNoOfRing_; }
      set {
        callForwardNoAnswerNoOfRing_ = value;
      }
    }

    /// <summary>Field number for the "CallForwardBusy" field.</summary>
    public const int CallForwardBusyFieldNumber = 24;
    private string callForwardBusy_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string CallForwardBusy {
      get { return callForwardBusy_; }
      set {
        callForwardBusy_ = value;
      }
    }

    /// <summary>Field number for the "RecordingOption" field.</summary>
    public const int RecordingOptionFieldNumber = 25;
    /// <summary>
    /// Starts at the Default member. That value is never written and never copied in by a merge, so
    /// a reader of the encoded bytes also sees Default when the field is missing.
    /// </summary>
    private global::DrariRia.Dto.RecordingOption recordingOption_ = global::DrariRia.Dto.RecordingOption.Default;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.RecordingOption RecordingOption {
      get { return recordingOption_; }
      set {
        recordingOption_ = value;
      }
    }

    /// <summary>Field number for the "PortalRecordingOption" field.</summary>
    public const int PortalRecordingOptionFieldNumber = 26;
    private global::DrariRia.Dto.PortalRecordingOption portalRecordingOption_ = global::DrariRia.Dto.PortalRecordingOption.PortalRecordingDefault;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.PortalRecordingOption PortalRecordingOption {
      get { return portalRecordingOption_; }
      set {
        portalRecordingOption_ = value;
      }
    }

    /// <summary>Field number for the "DivertTargets" field.</summary>
    public const int DivertTargetsFieldNumber = 27;
    private readonly pbc::RepeatedField<global::DrariRia.Dto.DivertTarget> divertTargets_ = new pbc::RepeatedField<global::DrariRia.Dto.DivertTarget>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::DrariRia.Dto.DivertTarget> DivertTargets {
      get { return divertTargets_; }
    }

    /// <summary>Field number for the "RemoteActiveFloat" field.</summary>
    public const int RemoteActiveFloatFieldNumber = 28;
    private bool remoteActiveFloat_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool RemoteActiveFloat {
      get { return remoteActiveFloat_; }
      set {
        remoteActiveFloat_ = value;
      }
    }

    /// <summary>Field number for the "TranscriptionEnabled" field.</summary>
    public const int TranscriptionEnabledFieldNumber = 29;
    /// <summary>
    /// Three states: null is absent, and true and false are both present. On the wire a present
    /// false is an empty wrapper under tag 234. Merge and read both leave an existing value alone
    /// when the incoming value is false.
    /// </summary>
    private bool? transcriptionEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? TranscriptionEnabled {
      get { return transcriptionEnabled_; }
      set {
        transcriptionEnabled_ = value;
      }
    }

    /// <summary>Field number for the "PortalTranscriptionDisplay" field.</summary>
    public const int PortalTranscriptionDisplayFieldNumber = 30;
    private global::DrariRia.Dto.PortalTranscriptionDisplay portalTranscriptionDisplay_ = global::DrariRia.Dto.PortalTranscriptionDisplay.PortalTranscriptionNone;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.PortalTranscriptionDisplay PortalTranscriptionDisplay {
      get { return portalTranscriptionDisplay_; }
      set {
        portalTranscriptionDisplay_ = value;
      }
    }

    /// <summary>Field number for the "ClrCsvLineNum" field.</summary>
    public const int ClrCsvLineNumFieldNumber = 31;
    private int clrCsvLineNum_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int ClrCsvLineNum {
      get { return clrCsvLineNum_; }
      set {
        clrCsvLineNum_ = value;
      }
    }

    /// <summary>Field number for the "C9MobileButtonEnabled" field.</summary>
    public const int C9MobileButtonEnabledFieldNumber = 32;
    private bool? c9MobileButtonEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool? C9MobileButtonEnabled {
      get { return c9MobileButtonEnabled_; }
      set {
        c9MobileButtonEnabled_ = value;
      }
    }

    /// <summary>Field number for the "SharedGroups" field.</summary>
    public const int SharedGroupsFieldNumber = 33;
    /// <summary>
    /// Map from long keys to string values. The encoded form is a sequence of entry submessages
    /// under tag 266. The static codec at the end of the class defines how each entry is laid out.
    /// </summary>
    private readonly pbc::MapField<long, string> sharedGroups_ = new pbc::MapField<long, string>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::MapField<long, string> SharedGroups {
      get { return sharedGroups_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The as cast yields null for any object that is not a CdtUserExtension, so the typed
      // overload then returns false.
      return Equals(other as CdtUserExtension);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(CdtUserExtension other) {
      // Null is never equal. The reference check avoids comparing all 33 fields when both sides
      // are the same instance.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      // Lifted comparison on long?: null and 0 are unequal, and two nulls are equal. This matches
      // the wire rule that an absent wrapper differs from a present zero.
      if (Id != other.Id) return false;
      if (ExtensionNumber != other.ExtensionNumber) return false;
      if (ExtensionId != other.ExtensionId) return false;
      if (DivertTarget != other.DivertTarget) return false;
      if (UserId != other.UserId) return false;
      if (DisplayName != other.DisplayName) return false;
      if (IsOutbound != other.IsOutbound) return false;
      if (IsPrimary != other.IsPrimary) return false;
      if (Divert != other.Divert) return false;
      if (IHoldRecallEnabled != other.IHoldRecallEnabled) return false;
      if (UHoldRecallEnabled != other.UHoldRecallEnabled) return false;
      if (AllowPopUp != other.AllowPopUp) return false;
      if (Ringtone != other.Ringtone) return false;
      if (RingCadence != other.RingCadence) return false;
      // Compares the two float? values by their bit patterns. Two identical NaN values are equal
      // here, while 0 and -0 are not, unlike plain ==.
      if (!pbc::ProtobufEqualityComparers.BitwiseNullableSingleEqualityComparer.Equals(RingToneVolume, other.RingToneVolume)) return false;
      if (Priority != other.Priority) return false;
      if (ButtonLabel != other.ButtonLabel) return false;
      if (AllowFloat != other.AllowFloat) return false;
      // Repeated fields are equal only when they have the same count and equal elements in the
      // same order.
      if(!appearances_.Equals(other.appearances_)) return false;
      if (DirectInwardDial != other.DirectInwardDial) return false;
      if (CallForwardNoAnswer != other.CallForwardNoAnswer) return false;
      if (CallForwardNoAnswerNoOfRing != other.CallForwardNoAnswerNoOfRing) return false;
      if (CallForwardBusy != other.CallForwardBusy) return false;
      if (RecordingOption != other.RecordingOption) return false;
      if (PortalRecordingOption != other.PortalRecordingOption) return false;
      if(!divertTargets_.Equals(other.divertTargets_)) return false;
      if (RemoteActiveFloat != other.RemoteActiveFloat) return false;
      if (TranscriptionEnabled != other.TranscriptionEnabled) return false;
      if (PortalTranscriptionDisplay != other.PortalTranscriptionDisplay) return false;
      if (ClrCsvLineNum != other.ClrCsvLineNum) return false;
      if (C9MobileButtonEnabled != other.C9MobileButtonEnabled) return false;
      // Map equality checks that both maps hold the same keys with equal values. Insertion order
      // does not matter.
      if (!SharedGroups.Equals(other.SharedGroups)) return false;
      // Static object.Equals treats two null sets as equal. Messages that match on every known
      // field still differ if one carries unknown data the other lacks.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts from 1 and XORs in the hash of each field that differs from its default. The result
      // does not depend on the order of the lines below, and default fields leave it unchanged.
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      // Nullable fields go into the hash only when present, so a null Id and a present Id of 0 can
      // hash differently, as Equals also tells them apart.
      if (id_ != null) hash ^= Id.GetHashCode();
      if (extensionNumber_ != null) hash ^= ExtensionNumber.GetHashCode();
      if (ExtensionId != 0L) hash ^= ExtensionId.GetHashCode();
      if (divertTarget_ != null) hash ^= DivertTarget.GetHashCode();
      if (UserId != 0) hash ^= UserId.GetHashCode();
      if (displayName_ != null) hash ^= DisplayName.GetHashCode();
      if (IsOutbound != false) hash ^= IsOutbound.GetHashCode();
      if (IsPrimary != false) hash ^= IsPrimary.GetHashCode();
      if (Divert != false) hash ^= Divert.GetHashCode();
      if (IHoldRecallEnabled != false) hash ^= IHoldRecallEnabled.GetHashCode();
      if (UHoldRecallEnabled != false) hash ^= UHoldRecallEnabled.GetHashCode();
      if (AllowPopUp != false) hash ^= AllowPopUp.GetHashCode();
      if (ringtone_ != null) hash ^= Ringtone.GetHashCode();
      if (ringCadence_ != null) hash ^= RingCadence.GetHashCode();
      // Uses the same bitwise comparer as Equals, so two values that Equals accepts, such as
      // identical NaNs, also produce the same hash.
      if (ringToneVolume_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableSingleEqualityComparer.GetHashCode(RingToneVolume);
      if (Priority != false) hash ^= Priority.GetHashCode();
      if (buttonLabel_ != null) hash ^= ButtonLabel.GetHashCode();
      if (AllowFloat != false) hash ^= AllowFloat.GetHashCode();
      // Collections go into the hash even when empty. Their hashes come from their contents, so
      // two empty lists contribute the same value.
      hash ^= appearances_.GetHashCode();
      if (directInwardDial_ != null) hash ^= DirectInwardDial.GetHashCode();
      if (callForwardNoAnswer_ != null) hash ^= CallForwardNoAnswer.GetHashCode();
      if (CallForwardNoAnswerNoOfRing != 0) hash ^= CallForwardNoAnswerNoOfRing.GetHashCode();
      if (callForwardBusy_ != null) hash ^= CallForwardBusy.GetHashCode();
      if (RecordingOption != global::DrariRia.Dto.RecordingOption.Default) hash ^= RecordingOption.GetHashCode();
      if (PortalRecordingOption != global::DrariRia.Dto.PortalRecordingOption.PortalRecordingDefault) hash ^= PortalRecordingOption.GetHashCode();
      hash ^= divertTargets_.GetHashCode();
      if (RemoteActiveFloat != false) hash ^= RemoteActiveFloat.GetHashCode();
      if (transcriptionEnabled_ != null) hash ^= TranscriptionEnabled.GetHashCode();
      if (PortalTranscriptionDisplay != global::DrariRia.Dto.PortalTranscriptionDisplay.PortalTranscriptionNone) hash ^= PortalTranscriptionDisplay.GetHashCode();
      if (ClrCsvLineNum != 0) hash ^= ClrCsvLineNum.GetHashCode();
      if (c9MobileButtonEnabled_ != null) hash ^= C9MobileButtonEnabled.GetHashCode();
      hash ^= SharedGroups.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Gives a JSON rendering for logs and debugging. It is not meant to be parsed back.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (MessageVersion != 0) {
        // Tag 8 is field 1 with wire type 0 (varint): 1 << 3 | 0 = 8.
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      if (id_ != null) {
        // The wrapper codec writes tag 18 (field 2, length-delimited), then a length and a nested
        // message holding the value. It runs only when the value is present, including an explicit
        // 0.
        _single_id_codec.WriteTagAndValue(output, Id);
      }
      if (extensionNumber_ != null) {
        _single_extensionNumber_codec.WriteTagAndValue(output, ExtensionNumber);
      }
      if (ExtensionId != 0L) {
        output.WriteRawTag(32);
        output.WriteInt64(ExtensionId);
      }
      if (divertTarget_ != null) {
        _single_divertTarget_codec.WriteTagAndValue(output, DivertTarget);
      }
      if (UserId != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(UserId);
      }
      if (displayName_ != null) {
        _single_displayName_codec.WriteTagAndValue(output, DisplayName);
      }
      if (IsOutbound != false) {
        output.WriteRawTag(64);
        output.WriteBool(IsOutbound);
      }
      if (IsPrimary != false) {
        output.WriteRawTag(72);
        output.WriteBool(IsPrimary);
      }
      if (Divert != false) {
        output.WriteRawTag(80);
        output.WriteBool(Divert);
      }
      if (IHoldRecallEnabled != false) {
        output.WriteRawTag(88);
        output.WriteBool(IHoldRecallEnabled);
      }
      if (UHoldRecallEnabled != false) {
        output.WriteRawTag(96);
        output.WriteBool(UHoldRecallEnabled);
      }
      if (AllowPopUp != false) {
        output.WriteRawTag(104);
        output.WriteBool(AllowPopUp);
      }
      if (ringtone_ != null) {
        _single_ringtone_codec.WriteTagAndValue(output, Ringtone);
      }
      if (ringCadence_ != null) {
        _single_ringCadence_codec.WriteTagAndValue(output, RingCadence);
      }
      if (ringToneVolume_ != null) {
        _single_ringToneVolume_codec.WriteTagAndValue(output, RingToneVolume);
      }
      if (Priority != false) {
        // Field 17 as a varint gives tag 17 << 3 = 136. That is 128 or more, so it takes two
        // varint bytes: 136 & 0x7F | 0x80 = 136, then 136 >> 7 = 1. The same reasoning gives the
        // two-byte tags used from here on.
        output.WriteRawTag(136, 1);
        output.WriteBool(Priority);
      }
      if (buttonLabel_ != null) {
        _single_buttonLabel_codec.WriteTagAndValue(output, ButtonLabel);
      }
      if (AllowFloat != false) {
        output.WriteRawTag(152, 1);
        output.WriteBool(AllowFloat);
      }
      // Writes each element under tag 162 (field 20, length-delimited), with its own length
      // prefix. An empty list writes nothing.
      appearances_.WriteTo(output, _repeated_appearances_codec);
      if (directInwardDial_ != null) {
        _single_directInwardDial_codec.WriteTagAndValue(output, DirectInwardDial);
      }
      if (callForwardNoAnswer_ != null) {
        _single_callForwardNoAnswer_codec.WriteTagAndValue(output, CallForwardNoAnswer);
      }
      if (CallForwardNoAnswerNoOfRing != 0) {
        output.WriteRawTag(184, 1);
        output.WriteInt32(CallForwardNoAnswerNoOfRing);
      }
      if (callForwardBusy_ != null) {
        _single_callForwardBusy_codec.WriteTagAndValue(output, CallForwardBusy);
      }
      if (RecordingOption != global::DrariRia.Dto.RecordingOption.Default) {
        output.WriteRawTag(200, 1);
        // The enum is written as its int value in a varint. A negative value would take ten bytes.
        output.WriteEnum((int) RecordingOption);
      }
      if (PortalRecordingOption != global::DrariRia.Dto.PortalRecordingOption.PortalRecordingDefault) {
        output.WriteRawTag(208, 1);
        output.WriteEnum((int) PortalRecordingOption);
      }
      divertTargets_.WriteTo(output, _repeated_divertTargets_codec);
      if (RemoteActiveFloat != false) {
        output.WriteRawTag(224, 1);
        output.WriteBool(RemoteActiveFloat);
      }
      if (transcriptionEnabled_ != null) {
        _single_transcriptionEnabled_codec.WriteTagAndValue(output, TranscriptionEnabled);
      }
      if (PortalTranscriptionDisplay != global::DrariRia.Dto.PortalTranscriptionDisplay.PortalTranscriptionNone) {
        output.WriteRawTag(240, 1);
        output.WriteEnum((int) PortalTranscriptionDisplay);
      }
      if (ClrCsvLineNum != 0) {
        output.WriteRawTag(248, 1);
        output.WriteInt32(ClrCsvLineNum);
      }
      if (c9MobileButtonEnabled_ != null) {
        _single_c9MobileButtonEnabled_codec.WriteTagAndValue(output, C9MobileButtonEnabled);
      }
      // Each map entry is written under tag 266 (33 << 3 | 2) as a small message: the key under
      // tag 8 and the value under tag 18. An empty map writes nothing.
      sharedGroups_.WriteTo(output, _map_sharedGroups_codec);
      if (_unknownFields != null) {
        // Unknown fields always come after the known ones. A parse-then-write round trip keeps
        // their bytes, but can move them to the end of the message.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (MessageVersion != 0) {
        // One tag byte plus the varint length of the value. For example, MessageVersion = 300
        // needs 2 varint bytes, for 3 bytes in total, while a negative int32 needs 10 varint
        // bytes, for 11 in total.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (id_ != null) {
        size += _single_id_codec.CalculateSizeWithTag(Id);
      }
      if (extensionNumber_ != null) {
        size += _single_extensionNumber_codec.CalculateSizeWithTag(ExtensionNumber);
      }
      if (ExtensionId != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(ExtensionId);
      }
      if (divertTarget_ != null) {
        size += _single_divertTarget_codec.CalculateSizeWithTag(DivertTarget);
      }
      if (UserId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(UserId);
      }
      if (displayName_ != null) {
        size += _single_displayName_codec.CalculateSizeWithTag(DisplayName);
      }
      if (IsOutbound != false) {
        // One tag byte plus one byte for true. False is never written, so it is never counted.
        size += 1 + 1;
      }
      if (IsPrimary != false) {
        size += 1 + 1;
      }
      if (Divert != false) {
        size += 1 + 1;
      }
      if (IHoldRecallEnabled != false) {
        size += 1 + 1;
      }
      if (UHoldRecallEnabled != false) {
        size += 1 + 1;
      }
      if (AllowPopUp != false) {
        size += 1 + 1;
      }
      if (ringtone_ != null) {
        size += _single_ringtone_codec.CalculateSizeWithTag(Ringtone);
      }
      if (ringCadence_ != null) {
        size += _single_ringCadence_codec.CalculateSizeWithTag(RingCadence);
      }
      if (ringToneVolume_ != null) {
        size += _single_ringToneVolume_codec.CalculateSizeWithTag(RingToneVolume);
      }
      if (Priority != false) {
        // Field 17 and above need two tag bytes (see the 136, 1 tag in WriteTo), plus one byte for
        // the bool.
        size += 2 + 1;
      }
      if (buttonLabel_ != null) {
        size += _single_buttonLabel_codec.CalculateSizeWithTag(ButtonLabel);
      }
      if (AllowFloat != false) {
        size += 2 + 1;
      }
      size += appearances_.CalculateSize(_repeated_appearances_codec);
      if (directInwardDial_ != null) {
        size += _single_directInwardDial_codec.CalculateSizeWithTag(DirectInwardDial);
      }
      if (callForwardNoAnswer_ != null) {
        size += _single_callForwardNoAnswer_codec.CalculateSizeWithTag(CallForwardNoAnswer);
      }
      if (CallForwardNoAnswerNoOfRing != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(CallForwardNoAnswerNoOfRing);
      }
      if (callForwardBusy_ != null) {
        size += _single_callForwardBusy_codec.CalculateSizeWithTag(CallForwardBusy);
      }
      if (RecordingOption != global::DrariRia.Dto.RecordingOption.Default) {
        // Two tag bytes plus the varint size of the enum's int value. For example, a value of 2
        // gives 2 + 1 = 3 bytes.
        size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) RecordingOption);
      }
      if (PortalRecordingOption != global::DrariRia.Dto.PortalRecordingOption.PortalRecordingDefault) {
        size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) PortalRecordingOption);
      }
      size += divertTargets_.CalculateSize(_repeated_divertTargets_codec);
      if (RemoteActiveFloat != false) {
        size += 2 + 1;
      }
      if (transcriptionEnabled_ != null) {
        size += _single_transcriptionEnabled_codec.CalculateSizeWithTag(TranscriptionEnabled);
      }
      if (PortalTranscriptionDisplay != global::DrariRia.Dto.PortalTranscriptionDisplay.PortalTranscriptionNone) {
        size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) PortalTranscriptionDisplay);
      }
      if (ClrCsvLineNum != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(ClrCsvLineNum);
      }
      if (c9MobileButtonEnabled_ != null) {
        size += _single_c9MobileButtonEnabled_codec.CalculateSizeWithTag(C9MobileButtonEnabled);
      }
      size += sharedGroups_.CalculateSize(_map_sharedGroups_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CdtUserExtension other) {
      if (other == null) {
        return;
      }
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      if (other.id_ != null) {
        // Rule for wrapper fields: a present value is taken when this side is still null, or when
        // the incoming value is non-zero. For example, if this Id is 5 and other's Id is 0, the
        // result is 5; if this Id is null and other's is 0, it becomes 0.
        if (id_ == null || other.Id != 0L) {
          Id = other.Id;
        }
      }
      if (other.extensionNumber_ != null) {
        // The same rule for strings: an incoming "" fills a null field but does not replace an
        // existing non-empty value.
        if (extensionNumber_ == null || other.ExtensionNumber != "") {
          ExtensionNumber = other.ExtensionNumber;
        }
      }
      if (other.ExtensionId != 0L) {
        ExtensionId = other.ExtensionId;
      }
      if (other.divertTarget_ != null) {
        if (divertTarget_ == null || other.DivertTarget != "") {
          DivertTarget = other.DivertTarget;
        }
      }
      if (other.UserId != 0) {
        UserId = other.UserId;
      }
      if (other.displayName_ != null) {
        if (displayName_ == null || other.DisplayName != "") {
          DisplayName = other.DisplayName;
        }
      }
      if (other.IsOutbound != false) {
        IsOutbound = other.IsOutbound;
      }
      if (other.IsPrimary != false) {
        IsPrimary = other.IsPrimary;
      }
      if (other.Divert != false) {
        Divert = other.Divert;
      }
      if (other.IHoldRecallEnabled != false) {
        IHoldRecallEnabled = other.IHoldRecallEnabled;
      }
      if (other.UHoldRecallEnabled != false) {
        UHoldRecallEnabled = other.UHoldRecallEnabled;
      }
      if (other.AllowPopUp != false) {
        AllowPopUp = other.AllowPopUp;
      }
      if (other.ringtone_ != null) {
        if (ringtone_ == null || other.Ringtone != "") {
          Ringtone = other.Ringtone;
        }
      }
      if (other.ringCadence_ != null) {
        if (ringCadence_ == null || other.RingCadence != "") {
          RingCadence = other.RingCadence;
        }
      }
      if (other.ringToneVolume_ != null) {
        // The same rule for the float wrapper: an incoming 0 fills a null volume but leaves an
        // existing one unchanged.
        if (ringToneVolume_ == null || other.RingToneVolume != 0F) {
          RingToneVolume = other.RingToneVolume;
        }
      }
      if (other.Priority != false) {
        Priority = other.Priority;
      }
      if (other.buttonLabel_ != null) {
        if (buttonLabel_ == null || other.ButtonLabel != "") {
          ButtonLabel = other.ButtonLabel;
        }
      }
      if (other.AllowFloat != false) {
        AllowFloat = other.AllowFloat;
      }
      // Appends other's elements after the existing ones rather than replacing the list, so
      // merging the same message twice doubles its items.
      appearances_.Add(other.appearances_);
      if (other.directInwardDial_ != null) {
        if (directInwardDial_ == null || other.DirectInwardDial != "") {
          DirectInwardDial = other.DirectInwardDial;
        }
      }
      if (other.callForwardNoAnswer_ != null) {
        if (callForwardNoAnswer_ == null || other.CallForwardNoAnswer != "") {
          CallForwardNoAnswer = other.CallForwardNoAnswer;
        }
      }
      if (other.CallForwardNoAnswerNoOfRing != 0) {
        CallForwardNoAnswerNoOfRing = other.CallForwardNoAnswerNoOfRing;
      }
      if (other.callForwardBusy_ != null) {
        if (callForwardBusy_ == null || other.CallForwardBusy != "") {
          CallForwardBusy = other.CallForwardBusy;
        }
      }
      if (other.RecordingOption != global::DrariRia.Dto.RecordingOption.Default) {
        RecordingOption = other.RecordingOption;
      }
      if (other.PortalRecordingOption != global::DrariRia.Dto.PortalRecordingOption.PortalRecordingDefault) {
        PortalRecordingOption = other.PortalRecordingOption;
      }
      divertTargets_.Add(other.divertTargets_);
      if (other.RemoteActiveFloat != false) {
        RemoteActiveFloat = other.RemoteActiveFloat;
      }
      if (other.transcriptionEnabled_ != null) {
        // For bool wrappers, an incoming false fills a null field, but it never turns an existing
        // true to false.
        if (transcriptionEnabled_ == null || other.TranscriptionEnabled != false) {
          TranscriptionEnabled = other.TranscriptionEnabled;
        }
      }
      if (other.PortalTranscriptionDisplay != global::DrariRia.Dto.PortalTranscriptionDisplay.PortalTranscriptionNone) {
        PortalTranscriptionDisplay = other.PortalTranscriptionDisplay;
      }
      if (other.ClrCsvLineNum != 0) {
        ClrCsvLineNum = other.ClrCsvLineNum;
      }
      if (other.c9MobileButtonEnabled_ != null) {
        if (c9MobileButtonEnabled_ == null || other.C9MobileButtonEnabled != false) {
          C9MobileButtonEnabled = other.C9MobileButtonEnabled;
        }
      }
      // Keys from other overwrite matching keys here, and keys present on only one side are kept.
      sharedGroups_.MergeFrom(other.sharedGroups_);
      // Combines both sides' unknown data so that neither side's extra fields are lost. If both
      // sides are null, the result stays null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed below, including a known field number sent with a different wire
            // type, is stored in _unknownFields rather than being dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // When a scalar tag appears more than once, the last value read wins.
            MessageVersion = input.ReadInt32();
            break;
          }
          case 18: {
            long? value = _single_id_codec.Read(input);
            // Uses the same wrapper rule as MergeFrom(other). A later 0 does not replace an Id
            // already read, but it does fill an Id that is still null.
            if (id_ == null || value != 0L) {
              Id = value;
            }
            break;
          }
          case 26: {
            string value = _single_extensionNumber_codec.Read(input);
            if (extensionNumber_ == null || value != "") {
              ExtensionNumber = value;
            }
            break;
          }
          case 32: {
            ExtensionId = input.ReadInt64();
            break;
          }
          case 42: {
            string value = _single_divertTarget_codec.Read(input);
            if (divertTarget_ == null || value != "") {
              DivertTarget = value;
            }
            break;
          }
          case 48: {
            UserId = input.ReadInt32();
            break;
          }
          case 58: {
            string value = _single_displayName_codec.Read(input);
            if (displayName_ == null || value != "") {
              DisplayName = value;
            }
            break;
          }
          case 64: {
            IsOutbound = input.ReadBool();
            break;
          }
          case 72: {
            IsPrimary = input.ReadBool();
            break;
          }
          case 80: {
            Divert = input.ReadBool();
            break;
          }
          case 88: {
            IHoldRecallEnabled = input.ReadBool();
            break;
          }
          case 96: {
            UHoldRecallEnabled = input.ReadBool();
            break;
          }
          case 104: {
            AllowPopUp = input.ReadBool();
            break;
          }
          case 114: {
            string value = _single_ringtone_codec.Read(input);
            if (ringtone_ == null || value != "") {
              Ringtone = value;
            }
            break;
          }
          case 122: {
            string value = _single_ringCadence_codec.Read(input);
            if (ringCadence_ == null || value != "") {
              RingCadence = value;
            }
            break;
          }
          case 130: {
            float? value = _single_ringToneVolume_codec.Read(input);
            // Float wrapper: a 0 read later keeps any volume already set.
            if (ringToneVolume_ == null || value != 0F) {
              RingToneVolume = value;
            }
            break;
          }
          case 136: {
            Priority = input.ReadBool();
            break;
          }
          case 146: {
            string value = _single_buttonLabel_codec.Read(input);
            if (buttonLabel_ == null || value != "") {
              ButtonLabel = value;
            }
            break;
          }
          case 152: {
            AllowFloat = input.ReadBool();
            break;
          }
          case 162: {
            // Each occurrence of tag 162 parses one CdtAppearance and appends it, so the elements
            // keep their wire order.
            appearances_.AddEntriesFrom(input, _repeated_appearances_codec);
            break;
          }
          case 170: {
            string value = _single_directInwardDial_codec.Read(input);
            if (directInwardDial_ == null || value != "") {
              DirectInwardDial = value;
            }
            break;
          }
          case 178: {
            string value = _single_callForwardNoAnswer_codec.Read(input);
            if (callForwardNoAnswer_ == null || value != "") {
              CallForwardNoAnswer = value;
            }
            break;
          }
          case 184: {
            CallForwardNoAnswerNoOfRing = input.ReadInt32();
            break;
          }
          case 194: {
            string value = _single_callForwardBusy_codec.Read(input);
            if (callForwardBusy_ == null || value != "") {
              CallForwardBusy = value;
            }
            break;
          }
          case 200: {
            // The int read from the wire is cast to the enum without checking it against the
            // defined members. An unknown number is kept as is and written back unchanged.
            RecordingOption = (global::DrariRia.Dto.RecordingOption) input.ReadEnum();
            break;
          }
          case 208: {
            PortalRecordingOption = (global::DrariRia.Dto.PortalRecordingOption) input.ReadEnum();
            break;
          }
          case 218: {
            divertTargets_.AddEntriesFrom(input, _repeated_divertTargets_codec);
            break;
          }
          case 224: {
            RemoteActiveFloat = input.ReadBool();
            break;
          }
          case 234: {
            bool? value = _single_transcriptionEnabled_codec.Read(input);
            // An incoming false fills a null value but keeps any value already read.
            if (transcriptionEnabled_ == null || value != false) {
              TranscriptionEnabled = value;
            }
            break;
          }
          case 240: {
            PortalTranscriptionDisplay = (global::DrariRia.Dto.PortalTranscriptionDisplay) input.ReadEnum();
            break;
          }
          case 248: {
            ClrCsvLineNum = input.ReadInt32();
            break;
          }
          case 258: {
            bool? value = _single_c9MobileButtonEnabled_codec.Read(input);
            if (c9MobileButtonEnabled_ == null || value != false) {
              C9MobileButtonEnabled = value;
            }
            break;
          }
          case 266: {
            // Each occurrence of tag 266 adds one entry. If a key repeats, the later entry's value
            // replaces the earlier one.
            sharedGroups_.AddEntriesFrom(input, _map_sharedGroups_codec);
            break;
          }
        }
      }
    }

    /// <summary>
    /// Factory for Parser: each parse gets a new empty instance, with all collections empty and all
    /// enums at their defaults.
    /// </summary>
    private static readonly pb::MessageParser<CdtUserExtension> _parser = new pb::MessageParser<CdtUserExtension>(() => new CdtUserExtension());
    /// <summary>
    /// Wrapper codec for tag 18: it reads and writes Id as a nested message, and null is taken to
    /// mean the field is absent.
    /// </summary>
    private static readonly pb::FieldCodec<long?> _single_id_codec = pb::FieldCodec.ForStructWrapper<long>(18);
    /// <summary>
    /// Class-wrapper codec for strings under tag 26. The tags in the lines that follow are field
    /// number &lt;&lt; 3 | 2 in the same way, for example 7 &lt;&lt; 3 | 2 = 58.
    /// </summary>
    private static readonly pb::FieldCodec<string> _single_extensionNumber_codec = pb::FieldCodec.ForClassWrapper<string>(26);
    private static readonly pb::FieldCodec<string> _single_divertTarget_codec = pb::FieldCodec.ForClassWrapper<string>(42);
    private static readonly pb::FieldCodec<string> _single_displayName_codec = pb::FieldCodec.ForClassWrapper<string>(58);
    private static readonly pb::FieldCodec<string> _single_ringtone_codec = pb::FieldCodec.ForClassWrapper<string>(114);
    private static readonly pb::FieldCodec<string> _single_ringCadence_codec = pb::FieldCodec.ForClassWrapper<string>(122);
    private static readonly pb::FieldCodec<float?> _single_ringToneVolume_codec = pb::FieldCodec.ForStructWrapper<float>(130);
    private static readonly pb::FieldCodec<string> _single_buttonLabel_codec = pb::FieldCodec.ForClassWrapper<string>(146);
    /// <summary>
    /// Codec for list elements under tag 162 (20 &lt;&lt; 3 | 2). Each element is decoded by
    /// CdtAppearance.Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.CdtAppearance> _repeated_appearances_codec
        = pb::FieldCodec.ForMessage(162, global::DrariRia.Dto.CdtAppearance.Parser);
    private static readonly pb::FieldCodec<string> _single_directInwardDial_codec = pb::FieldCodec.ForClassWrapper<string>(170);
    private static readonly pb::FieldCodec<string> _single_callForwardNoAnswer_codec = pb::FieldCodec.ForClassWrapper<string>(178);
    private static readonly pb::FieldCodec<string> _single_callForwardBusy_codec = pb::FieldCodec.ForClassWrapper<string>(194);
    /// <summary>
    /// Element codec for DivertTargets under tag 218 (27 &lt;&lt; 3 | 2), decoded by
    /// DivertTarget.Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.DivertTarget> _repeated_divertTargets_codec
        = pb::FieldCodec.ForMessage(218, global::DrariRia.Dto.DivertTarget.Parser);
    private static readonly pb::FieldCodec<bool?> _single_transcriptionEnabled_codec = pb::FieldCodec.ForStructWrapper<bool>(234);
    /// <summary>
    /// Bool wrapper codec under tag 258 (32 &lt;&lt; 3 | 2). That value needs two varint bytes,
    /// which is why its case label in MergeFrom(CodedInputStream) is 258.
    /// </summary>
    private static readonly pb::FieldCodec<bool?> _single_c9MobileButtonEnabled_codec = pb::FieldCodec.ForStructWrapper<bool>(258);
    /// <summary>
    /// Map entry layout: the key is an int64 under tag 8 and the value a string under tag 18, with
    /// "" used when an entry carries no value. The whole entry goes under tag 266.
    /// </summary>
    private static readonly pbc::MapField<long, string>.Codec _map_sharedGroups_codec
        = new pbc::MapField<long, string>.Codec(pb::FieldCodec.ForInt64(8), pb::FieldCodec.ForString(18, ""), 266);
  }

  #endregion

}

#endregion Designer generated code

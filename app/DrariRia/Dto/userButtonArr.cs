/*
 * Models one userButtonArr protobuf message and implements its binary encoding, decoding, deep
 * copying, merging and value equality by hand against the Google.Protobuf runtime. Most fields are
 * stored in one of three ways. Nullable wrapper fields use null to mean "absent" and travel as
 * small nested messages. Plain scalar, string and enum fields count as absent when zero, empty or
 * false. LastUpdated and Hoot are sub-messages held by reference. WriteTo and CalculateSize must
 * test exactly the same conditions in the same order, and both MergeFrom overloads follow the same
 * presence rules. Fields the type does not recognise are kept in _unknownFields, so they survive a
 * read, merge and write round trip.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

#region Messages
public sealed partial class userButtonArr : pb::IMessage<userButtonArr> {
  /// <summary>
  /// The factory lambda hands the runtime a fresh, empty instance for each parse. That instance is
  /// then filled through MergeFrom(CodedInputStream), so parsing always begins from default values
  /// and never from shared state.
  /// </summary>
  private static readonly pb::MessageParser<userButtonArr> _parser = new pb::MessageParser<userButtonArr>(() => new userButtonArr());
  /// <summary>
  /// Stays null until an unrecognised tag is read or merged in. For that reason GetHashCode,
  /// WriteTo and CalculateSize all guard it with a null check before using it.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  public static pb::MessageParser<userButtonArr> Parser { get { return _parser; } }

  /// <summary>
  /// Index 0 ties this class to the first message type declared in ButtonReflection's file
  /// descriptor. Reordering the messages in that descriptor would silently hand this type another
  /// message's reflection data.
  /// </summary>
  public static pbr::MessageDescriptor Descriptor {
    get { return global::DrariRia.Dto.ButtonReflection.Descriptor.MessageTypes[0]; }
  }

  /// <summary>
  /// The explicit interface member returns the same static descriptor, so reflection through
  /// IMessage and through the class itself see identical metadata.
  /// </summary>
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  public userButtonArr() {
  }

  /// <summary>
  /// Produces an independent copy. Value types and immutable strings are copied directly, while the
  /// two sub-messages and the unknown-field set are cloned. As a result, mutating the copy's
  /// LastUpdated, Hoot or unknown data never reaches the source instance.
  /// </summary>
  public userButtonArr(userButtonArr other) : this() {
    Id = other.Id;
    SpeakerPosition = other.SpeakerPosition;
    ButtonNumber = other.ButtonNumber;
    ButtonLabel = other.ButtonLabel;
    UserId = other.UserId;
    VcInstId = other.VcInstId;
    vcId_ = other.vcId_;
    groupId_ = other.groupId_;
    groupName_ = other.groupName_;
    c9RefNum_ = other.c9RefNum_;
    vcType_ = other.vcType_;
    sfu_ = other.sfu_;
    AllowFloat = other.AllowFloat;
    AutoAnswer = other.AutoAnswer;
    peerToPeer_ = other.peerToPeer_;
    IsTalker = other.IsTalker;
    // The null guard keeps an unset timestamp unset in the copy. Cloning into an empty Timestamp
    // instead would make the field present, and it would then be written and counted.
    lastUpdated_ = other.lastUpdated_ != null ? other.lastUpdated_.Clone() : null;
    AllowPopUp = other.AllowPopUp;
    Priority = other.Priority;
    RingToneVolume = other.RingToneVolume;
    AutoSignal = other.AutoSignal;
    hoot_ = other.hoot_ != null ? other.hoot_.Clone() : null;
    IsLatching = other.IsLatching;
    ringTone_ = other.ringTone_;
    ringCadence_ = other.ringCadence_;
    ListenOnly = other.ListenOnly;
    GlobalMuteExcluded = other.GlobalMuteExcluded;
    receiveCallState_ = other.receiveCallState_;
    recordingOption_ = other.recordingOption_;
    portalRecordingOption_ = other.portalRecordingOption_;
    IntercomMuteExcluded = other.IntercomMuteExcluded;
    audioDevicePreferred_ = other.audioDevicePreferred_;
    TranscriptionEnabled = other.TranscriptionEnabled;
    portalTranscriptionDisplay_ = other.portalTranscriptionDisplay_;
    clrCsvLineNum_ = other.clrCsvLineNum_;
    counterPartyFirmId_ = other.counterPartyFirmId_;
    C9MobileButtonEnabled = other.C9MobileButtonEnabled;
    // The static helper handles a source with no unknown data, so this line needs no null guard of
    // its own.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  /// <summary>
  /// Delegates to the copy constructor, so any field added to the class must also be copied there,
  /// or Clone will drop it.
  /// </summary>
  public userButtonArr Clone() {
    return new userButtonArr(this);
  }

  public const int IdFieldNumber = 1;
  /// <summary>
  /// Tag 10 is (field 1 &lt;&lt; 3) | wire type 2. The value travels as a length-delimited wrapper
  /// message rather than a bare varint, which is how an explicit 0 can be distinguished from "not
  /// set".
  /// </summary>
  private static readonly pb::FieldCodec<int?> _single_id_codec = pb::FieldCodec.ForStructWrapper<int>(10);
  private int? id_;
  /// <summary>
  /// A null Id means absent and is skipped on write, while 0 is present and is written. This
  /// differs from VcId, where 0 and absent cannot be told apart.
  /// </summary>
  public int? Id {
    get { return id_; }
    set {
      id_ = value;
    }
  }

  public const int SpeakerPositionFieldNumber = 2;
  private static readonly pb::FieldCodec<int?> _single_speakerPosition_codec = pb::FieldCodec.ForStructWrapper<int>(18);
  private int? speakerPosition_;
  public int? SpeakerPosition {
    get { return speakerPosition_; }
    set {
      speakerPosition_ = value;
    }
  }

  public const int ButtonNumberFieldNumber = 3;
  private static readonly pb::FieldCodec<int?> _single_buttonNumber_codec = pb::FieldCodec.ForStructWrapper<int>(26);
  private int? buttonNumber_;
  public int? ButtonNumber {
    get { return buttonNumber_; }
    set {
      buttonNumber_ = value;
    }
  }

  public const int ButtonLabelFieldNumber = 4;
  /// <summary>
  /// ButtonLabel is a string wrapper, so unlike GroupName its setter accepts null, and null means
  /// the field is absent. An empty string is still present and is still written.
  /// </summary>
  private static readonly pb::FieldCodec<string> _single_buttonLabel_codec = pb::FieldCodec.ForClassWrapper<string>(34);
  private string buttonLabel_;
  public string ButtonLabel {
    get { return buttonLabel_; }
    set {
      buttonLabel_ = value;
    }
  }

  public const int UserIdFieldNumber = 5;
  private static readonly pb::FieldCodec<int?> _single_userId_codec = pb::FieldCodec.ForStructWrapper<int>(42);
  private int? userId_;
  public int? UserId {
    get { return userId_; }
    set {
      userId_ = value;
    }
  }

  public const int VcInstIdFieldNumber = 6;
  private static readonly pb::FieldCodec<int?> _single_vcInstId_codec = pb::FieldCodec.ForStructWrapper<int>(50);
  private int? vcInstId_;
  public int? VcInstId {
    get { return vcInstId_; }
    set {
      vcInstId_ = value;
    }
  }

  public const int VcIdFieldNumber = 7;
  /// <summary>
  /// VcId is a plain int32 with tag 56 = (7 &lt;&lt; 3) | 0. Zero is its default: it is neither
  /// written nor hashed, and a zero in another message never overwrites a value during
  /// MergeFrom(userButtonArr).
  /// </summary>
  private int vcId_;
  public int VcId {
    get { return vcId_; }
    set {
      vcId_ = value;
    }
  }

  public const int GroupIdFieldNumber = 8;
  private int groupId_;
  public int GroupId {
    get { return groupId_; }
    set {
      groupId_ = value;
    }
  }

  public const int GroupNameFieldNumber = 9;
  /// <summary>
  /// Starts as "" and the setter rejects null. This guarantees that GroupName.Length, used in
  /// GetHashCode, WriteTo and CalculateSize, can never dereference null.
  /// </summary>
  private string groupName_ = "";
  public string GroupName {
    get { return groupName_; }
    set {
      groupName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>
  /// Field numbering jumps from 9 to 11 here. A field 10 arriving on the wire therefore matches no
  /// case in the parser and is kept in _unknownFields. C9RefNum's tag is 90 = (11 &lt;&lt; 3) | 2.
  /// </summary>
  public const int C9RefNumFieldNumber = 11;
  private string c9RefNum_ = "";
  public string C9RefNum {
    get { return c9RefNum_; }
    set {
      c9RefNum_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  public const int VcTypeFieldNumber = 12;
  private string vcType_ = "";
  public string VcType {
    get { return vcType_; }
    set {
      vcType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  public const int SfuFieldNumber = 13;
  /// <summary>
  /// Plain int32 using tag 104 = (13 &lt;&lt; 3) | 0. The value 0 is treated as absent everywhere,
  /// just as for VcId.
  /// </summary>
  private int sfu_;
  public int Sfu {
    get { return sfu_; }
    set {
      sfu_ = value;
    }
  }

  public const int AllowFloatFieldNumber = 14;
  /// <summary>
  /// Tag 114 = (14 &lt;&lt; 3) | 2. Each bool? wrapper in this class follows the same pattern: null
  /// is absent, while false is present and is serialized as a wrapper message.
  /// </summary>
  private static readonly pb::FieldCodec<bool?> _single_allowFloat_codec = pb::FieldCodec.ForStructWrapper<bool>(114);
  private bool? allowFloat_;
  public bool? AllowFloat {
    get { return allowFloat_; }
    set {
      allowFloat_ = value;
    }
  }

  public const int AutoAnswerFieldNumber = 15;
  private static readonly pb::FieldCodec<bool?> _single_autoAnswer_codec = pb::FieldCodec.ForStructWrapper<bool>(122);
  private bool? autoAnswer_;
  public bool? AutoAnswer {
    get { return autoAnswer_; }
    set {
      autoAnswer_ = value;
    }
  }

  public const int PeerToPeerFieldNumber = 16;
  /// <summary>
  /// Field 16 is the first field whose tag value (128) needs two varint bytes. As a plain bool,
  /// false is never written, so a true value can only be cleared by assignment, not by merging.
  /// </summary>
  private bool peerToPeer_;
  public bool PeerToPeer {
    get { return peerToPeer_; }
    set {
      peerToPeer_ = value;
    }
  }

  public const int IsTalkerFieldNumber = 17;
  private static readonly pb::FieldCodec<bool?> _single_isTalker_codec = pb::FieldCodec.ForStructWrapper<bool>(138);
  private bool? isTalker_;
  public bool? IsTalker {
    get { return isTalker_; }
    set {
      isTalker_ = value;
    }
  }

  public const int LastUpdatedFieldNumber = 18;
  /// <summary>
  /// A null reference means the timestamp is absent. Parsing or merging creates the object on
  /// demand and then merges into it rather than replacing it.
  /// </summary>
  private global::Google.Protobuf.WellKnownTypes.Timestamp lastUpdated_;
  public global::Google.Protobuf.WellKnownTypes.Timestamp LastUpdated {
    get { return lastUpdated_; }
    set {
      lastUpdated_ = value;
    }
  }

  public const int AllowPopUpFieldNumber = 19;
  private static readonly pb::FieldCodec<bool?> _single_allowPopUp_codec = pb::FieldCodec.ForStructWrapper<bool>(154);
  private bool? allowPopUp_;
  public bool? AllowPopUp {
    get { return allowPopUp_; }
    set {
      allowPopUp_ = value;
    }
  }

  public const int PriorityFieldNumber = 20;
  private static readonly pb::FieldCodec<bool?> _single_priority_codec = pb::FieldCodec.ForStructWrapper<bool>(162);
  private bool? priority_;
  public bool? Priority {
    get { return priority_; }
    set {
      priority_ = value;
    }
  }

  public const int RingToneVolumeFieldNumber = 21;
  /// <summary>
  /// A nullable float carried in a wrapper message. Equals and GetHashCode compare its bit pattern
  /// rather than using ==, so NaN equals NaN, and 0f and -0f differ.
  /// </summary>
  private static readonly pb::FieldCodec<float?> _single_ringToneVolume_codec = pb::FieldCodec.ForStructWrapper<float>(170);
  private float? ringToneVolume_;
  public float? RingToneVolume {
    get { return ringToneVolume_; }
    set {
      ringToneVolume_ = value;
    }
  }

  public const int AutoSignalFieldNumber = 22;
  private static readonly pb::FieldCodec<bool?> _single_autoSignal_codec = pb::FieldCodec.ForStructWrapper<bool>(178);
  /// <summary>
  /// Nullable&lt;bool&gt; is the same type as the bool? used by the other wrapper fields and
  /// behaves identically in every method below.
  /// </summary>
  private global::System.Nullable<bool> autoSignal_;
  public global::System.Nullable<bool> AutoSignal {
    get { return autoSignal_; }
    set {
      autoSignal_ = value;
    }
  }

  public const int HootFieldNumber = 23;
  /// <summary>
  /// A nested message of type hoot. Null means absent. Clone, MergeFrom and the parser all work on
  /// the object itself, cloning it or merging into it rather than sharing the reference.
  /// </summary>
  private global::DrariRia.Dto.hoot hoot_;
  public global::DrariRia.Dto.hoot Hoot {
    get { return hoot_; }
    set {
      hoot_ = value;
    }
  }

  public const int IsLatchingFieldNumber = 24;
  private static readonly pb::FieldCodec<bool?> _single_isLatching_codec = pb::FieldCodec.ForStructWrapper<bool>(194);
  private bool? isLatching_;
  public bool? IsLatching {
    get { return isLatching_; }
    set {
      isLatching_ = value;
    }
  }

  public const int RingToneFieldNumber = 25;
  /// <summary>
  /// Field 25 uses a two-byte tag, (202, 1). Like the other non-wrapper strings, an empty value is
  /// treated as absent and is not written.
  /// </summary>
  private string ringTone_ = "";
  public string RingTone {
    get { return ringTone_; }
    set {
      ringTone_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  public const int RingCadenceFieldNumber = 26;
  private string ringCadence_ = "";
  public string RingCadence {
    get { return ringCadence_; }
    set {
      ringCadence_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  public const int ListenOnlyFieldNumber = 27;
  private static readonly pb::FieldCodec<bool?> _single_listenOnly_codec = pb::FieldCodec.ForStructWrapper<bool>(218);
  private bool? listenOnly_;
  public bool? ListenOnly {
    get { return listenOnly_; }
    set {
      listenOnly_ = value;
    }
  }

  public const int GlobalMuteExcludedFieldNumber = 28;
  private static readonly pb::FieldCodec<bool?> _single_globalMuteExcluded_codec = pb::FieldCodec.ForStructWrapper<bool>(226);
  private bool? globalMuteExcluded_;
  public bool? GlobalMuteExcluded {
    get { return globalMuteExcluded_; }
    set {
      globalMuteExcluded_ = value;
    }
  }

  public const int ReceiveCallStateFieldNumber = 29;
  /// <summary>
  /// Enum fields store the numeric value. The member with value 0 is the default: it is never
  /// written, and a 0 from another message does not overwrite during merge.
  /// </summary>
  private global::DrariRia.Dto.ReceiveCallState receiveCallState_;
  public global::DrariRia.Dto.ReceiveCallState ReceiveCallState {
    get { return receiveCallState_; }
    set {
      receiveCallState_ = value;
    }
  }

  public const int RecordingOptionFieldNumber = 30;
  private global::DrariRia.Dto.RecordingOption recordingOption_;
  public global::DrariRia.Dto.RecordingOption RecordingOption {
    get { return recordingOption_; }
    set {
      recordingOption_ = value;
    }
  }

  public const int PortalRecordingOptionFieldNumber = 31;
  private global::DrariRia.Dto.PortalRecordingOption portalRecordingOption_;
  public global::DrariRia.Dto.PortalRecordingOption PortalRecordingOption {
    get { return portalRecordingOption_; }
    set {
      portalRecordingOption_ = value;
    }
  }

  public const int IntercomMuteExcludedFieldNumber = 32;
  private static readonly pb::FieldCodec<bool?> _single_intercomMuteExcluded_codec = pb::FieldCodec.ForStructWrapper<bool>(258);
  private bool? intercomMuteExcluded_;
  public bool? IntercomMuteExcluded {
    get { return intercomMuteExcluded_; }
    set {
      intercomMuteExcluded_ = value;
    }
  }

  public const int AudioDevicePreferredFieldNumber = 33;
  /// <summary>
  /// Field 33 is an enum with tag value 264 = (33 &lt;&lt; 3) | 0, written as the two raw bytes
  /// (136, 2).
  /// </summary>
  private global::DrariRia.Dto.AudioDevicePreferred audioDevicePreferred_;
  public global::DrariRia.Dto.AudioDevicePreferred AudioDevicePreferred {
    get { return audioDevicePreferred_; }
    set {
      audioDevicePreferred_ = value;
    }
  }

  public const int TranscriptionEnabledFieldNumber = 34;
  private static readonly pb::FieldCodec<bool?> _single_transcriptionEnabled_codec = pb::FieldCodec.ForStructWrapper<bool>(274);
  private bool? transcriptionEnabled_;
  public bool? TranscriptionEnabled {
    get { return transcriptionEnabled_; }
    set {
      transcriptionEnabled_ = value;
    }
  }

  public const int PortalTranscriptionDisplayFieldNumber = 35;
  private global::DrariRia.Dto.PortalTranscriptionDisplay portalTranscriptionDisplay_;
  public global::DrariRia.Dto.PortalTranscriptionDisplay PortalTranscriptionDisplay {
    get { return portalTranscriptionDisplay_; }
    set {
      portalTranscriptionDisplay_ = value;
    }
  }

  public const int ClrCsvLineNumFieldNumber = 36;
  /// <summary>
  /// Plain int32 for field 36 with tag value 288. Zero counts as absent.
  /// </summary>
  private int clrCsvLineNum_;
  public int ClrCsvLineNum {
    get { return clrCsvLineNum_; }
    set {
      clrCsvLineNum_ = value;
    }
  }

  public const int CounterPartyFirmIdFieldNumber = 37;
  /// <summary>
  /// Plain int32 for field 37 with tag value 296. Zero counts as absent.
  /// </summary>
  private int counterPartyFirmId_;
  public int CounterPartyFirmId {
    get { return counterPartyFirmId_; }
    set {
      counterPartyFirmId_ = value;
    }
  }

  public const int C9MobileButtonEnabledFieldNumber = 38;
  /// <summary>
  /// Tag 306 = (38 &lt;&lt; 3) | 2. This is the highest field number the class knows, so any higher
  /// field on the wire ends up in _unknownFields.
  /// </summary>
  private static readonly pb::FieldCodec<bool?> _single_c9MobileButtonEnabled_codec = pb::FieldCodec.ForStructWrapper<bool>(306);
  private bool? c9MobileButtonEnabled_;
  public bool? C9MobileButtonEnabled {
    get { return c9MobileButtonEnabled_; }
    set {
      c9MobileButtonEnabled_ = value;
    }
  }

  public override bool Equals(object other) {
    // The as cast turns a value of any other type into null, which the typed overload then reports
    // as not equal.
    return Equals(other as userButtonArr);
  }

  /// <summary>
  /// Compares every field in field-number order and returns at the first mismatch. Nullable ==
  /// treats two nulls as equal but null and 0 as different, so an unset Id and Id = 0 are unequal.
  /// By contrast, VcId = 0 cannot be distinguished from VcId never being set.
  /// </summary>
  public bool Equals(userButtonArr other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (Id != other.Id) return false;
    if (SpeakerPosition != other.SpeakerPosition) return false;
    if (ButtonNumber != other.ButtonNumber) return false;
    if (ButtonLabel != other.ButtonLabel) return false;
    if (UserId != other.UserId) return false;
    if (VcInstId != other.VcInstId) return false;
    if (VcId != other.VcId) return false;
    if (GroupId != other.GroupId) return false;
    if (GroupName != other.GroupName) return false;
    if (C9RefNum != other.C9RefNum) return false;
    if (VcType != other.VcType) return false;
    if (Sfu != other.Sfu) return false;
    if (AllowFloat != other.AllowFloat) return false;
    if (AutoAnswer != other.AutoAnswer) return false;
    if (PeerToPeer != other.PeerToPeer) return false;
    if (IsTalker != other.IsTalker) return false;
    // object.Equals copes with null on either side before deferring to Timestamp's own value
    // equality. An absent timestamp therefore equals only another absent one.
    if (!object.Equals(LastUpdated, other.LastUpdated)) return false;
    if (AllowPopUp != other.AllowPopUp) return false;
    if (Priority != other.Priority) return false;
    // The bitwise comparer keeps Equals consistent with the hash below. A NaN volume equals a NaN
    // volume with the same bits, and 0f is not equal to -0f.
    if (!pbc::ProtobufEqualityComparers.BitwiseNullableSingleEqualityComparer.Equals(RingToneVolume, other.RingToneVolume)) return false;
    if (AutoSignal != other.AutoSignal) return false;
    if (!object.Equals(Hoot, other.Hoot)) return false;
    if (IsLatching != other.IsLatching) return false;
    if (RingTone != other.RingTone) return false;
    if (RingCadence != other.RingCadence) return false;
    if (ListenOnly != other.ListenOnly) return false;
    if (GlobalMuteExcluded != other.GlobalMuteExcluded) return false;
    if (ReceiveCallState != other.ReceiveCallState) return false;
    if (RecordingOption != other.RecordingOption) return false;
    if (PortalRecordingOption != other.PortalRecordingOption) return false;
    if (IntercomMuteExcluded != other.IntercomMuteExcluded) return false;
    if (AudioDevicePreferred != other.AudioDevicePreferred) return false;
    if (TranscriptionEnabled != other.TranscriptionEnabled) return false;
    if (PortalTranscriptionDisplay != other.PortalTranscriptionDisplay) return false;
    if (ClrCsvLineNum != other.ClrCsvLineNum) return false;
    if (CounterPartyFirmId != other.CounterPartyFirmId) return false;
    if (C9MobileButtonEnabled != other.C9MobileButtonEnabled) return false;
    // Unknown fields are part of equality. Two messages whose known fields all match but which
    // carry different unrecognised data compare unequal. The static two-argument Equals also
    // covers either set being null.
    return Equals(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// XORs each present or non-default field's hash into a seed of 1. Absent and default fields
  /// contribute nothing, matching Equals, which sees them as equal. For example, with only VcId = 7
  /// set, the result is 1 ^ 7 = 6, since an int hashes to its own value.
  /// </summary>
  public override int GetHashCode() {
    int hash = 1;
    if (id_ != null) hash ^= Id.GetHashCode();
    if (speakerPosition_ != null) hash ^= SpeakerPosition.GetHashCode();
    if (buttonNumber_ != null) hash ^= ButtonNumber.GetHashCode();
    if (buttonLabel_ != null) hash ^= ButtonLabel.GetHashCode();
    if (userId_ != null) hash ^= UserId.GetHashCode();
    if (vcInstId_ != null) hash ^= VcInstId.GetHashCode();
    if (VcId != 0) hash ^= VcId.GetHashCode();
    if (GroupId != 0) hash ^= GroupId.GetHashCode();
    if (GroupName.Length != 0) hash ^= GroupName.GetHashCode();
    if (C9RefNum.Length != 0) hash ^= C9RefNum.GetHashCode();
    if (VcType.Length != 0) hash ^= VcType.GetHashCode();
    if (Sfu != 0) hash ^= Sfu.GetHashCode();
    if (allowFloat_ != null) hash ^= AllowFloat.GetHashCode();
    if (autoAnswer_ != null) hash ^= AutoAnswer.GetHashCode();
    if (PeerToPeer != false) hash ^= PeerToPeer.GetHashCode();
    if (isTalker_ != null) hash ^= IsTalker.GetHashCode();
    if (lastUpdated_ != null) hash ^= LastUpdated.GetHashCode();
    if (allowPopUp_ != null) hash ^= AllowPopUp.GetHashCode();
    if (priority_ != null) hash ^= Priority.GetHashCode();
    // Uses the same bitwise comparer as Equals so that equal NaN volumes hash alike.
    if (ringToneVolume_ != null) hash ^= pbc::ProtobufEqualityComparers.BitwiseNullableSingleEqualityComparer.GetHashCode(RingToneVolume);
    if (autoSignal_ != null) hash ^= AutoSignal.GetHashCode();
    if (hoot_ != null) hash ^= Hoot.GetHashCode();
    if (isLatching_ != null) hash ^= IsLatching.GetHashCode();
    if (RingTone.Length != 0) hash ^= RingTone.GetHashCode();
    if (RingCadence.Length != 0) hash ^= RingCadence.GetHashCode();
    if (listenOnly_ != null) hash ^= ListenOnly.GetHashCode();
    if (globalMuteExcluded_ != null) hash ^= GlobalMuteExcluded.GetHashCode();
    if (ReceiveCallState != 0) hash ^= ReceiveCallState.GetHashCode();
    if (RecordingOption != 0) hash ^= RecordingOption.GetHashCode();
    if (PortalRecordingOption != 0) hash ^= PortalRecordingOption.GetHashCode();
    if (intercomMuteExcluded_ != null) hash ^= IntercomMuteExcluded.GetHashCode();
    if (AudioDevicePreferred != 0) hash ^= AudioDevicePreferred.GetHashCode();
    if (transcriptionEnabled_ != null) hash ^= TranscriptionEnabled.GetHashCode();
    if (PortalTranscriptionDisplay != 0) hash ^= PortalTranscriptionDisplay.GetHashCode();
    if (ClrCsvLineNum != 0) hash ^= ClrCsvLineNum.GetHashCode();
    if (CounterPartyFirmId != 0) hash ^= CounterPartyFirmId.GetHashCode();
    if (c9MobileButtonEnabled_ != null) hash ^= C9MobileButtonEnabled.GetHashCode();
    if (_unknownFields != null) {
      hash ^= _unknownFields.GetHashCode();
    }
    return hash;
  }

  /// <summary>
  /// Renders the message as JSON for logging and debugging. This text is not the binary wire
  /// format.
  /// </summary>
  public override string ToString() {
    return pb::JsonFormatter.ToDiagnosticString(this);
  }

  /// <summary>
  /// Emits fields in ascending field-number order, followed by any unknown fields. Each guard here
  /// must match the corresponding guard in CalculateSize. Otherwise the size that an enclosing
  /// message writes as this message's length prefix would disagree with the bytes actually
  /// produced.
  /// </summary>
  public void WriteTo(pb::CodedOutputStream output) {
    if (id_ != null) {
      // The wrapper codec writes tag 10, then a length, then the inner value. Because presence is
      // tested on the nullable field, an explicit Id = 0 is still sent.
      _single_id_codec.WriteTagAndValue(output, Id);
    }
    if (speakerPosition_ != null) {
      _single_speakerPosition_codec.WriteTagAndValue(output, SpeakerPosition);
    }
    if (buttonNumber_ != null) {
      _single_buttonNumber_codec.WriteTagAndValue(output, ButtonNumber);
    }
    if (buttonLabel_ != null) {
      _single_buttonLabel_codec.WriteTagAndValue(output, ButtonLabel);
    }
    if (userId_ != null) {
      _single_userId_codec.WriteTagAndValue(output, UserId);
    }
    if (vcInstId_ != null) {
      _single_vcInstId_codec.WriteTagAndValue(output, VcInstId);
    }
    if (VcId != 0) {
      // Single-byte tag 56 followed by a varint. A negative int32 is sign-extended, so it takes 10
      // bytes on the wire.
      output.WriteRawTag(56);
      output.WriteInt32(VcId);
    }
    if (GroupId != 0) {
      output.WriteRawTag(64);
      output.WriteInt32(GroupId);
    }
    if (GroupName.Length != 0) {
      output.WriteRawTag(74);
      output.WriteString(GroupName);
    }
    if (C9RefNum.Length != 0) {
      output.WriteRawTag(90);
      output.WriteString(C9RefNum);
    }
    if (VcType.Length != 0) {
      output.WriteRawTag(98);
      output.WriteString(VcType);
    }
    if (Sfu != 0) {
      output.WriteRawTag(104);
      output.WriteInt32(Sfu);
    }
    if (allowFloat_ != null) {
      _single_allowFloat_codec.WriteTagAndValue(output, AllowFloat);
    }
    if (autoAnswer_ != null) {
      _single_autoAnswer_codec.WriteTagAndValue(output, AutoAnswer);
    }
    if (PeerToPeer != false) {
      // (128, 1) is the varint encoding of 128: the low seven bits are 0 with the continuation bit
      // set, giving 128, and the remainder is 1. That is field 16, wire type 0.
      output.WriteRawTag(128, 1);
      output.WriteBool(PeerToPeer);
    }
    if (isTalker_ != null) {
      _single_isTalker_codec.WriteTagAndValue(output, IsTalker);
    }
    if (lastUpdated_ != null) {
      // (146, 1) encodes the tag value 146 = (18 << 3) | 2. WriteMessage then writes the
      // timestamp's length followed by its bytes.
      output.WriteRawTag(146, 1);
      output.WriteMessage(LastUpdated);
    }
    if (allowPopUp_ != null) {
      _single_allowPopUp_codec.WriteTagAndValue(output, AllowPopUp);
    }
    if (priority_ != null) {
      _single_priority_codec.WriteTagAndValue(output, Priority);
    }
    if (ringToneVolume_ != null) {
      _single_ringToneVolume_codec.WriteTagAndValue(output, RingToneVolume);
    }
    if (autoSignal_ != null) {
      _single_autoSignal_codec.WriteTagAndValue(output, AutoSignal);
    }
    if (hoot_ != null) {
      output.WriteRawTag(186, 1);
      output.WriteMessage(Hoot);
    }
    if (isLatching_ != null) {
      _single_isLatching_codec.WriteTagAndValue(output, IsLatching);
    }
    if (RingTone.Length != 0) {
      output.WriteRawTag(202, 1);
      output.WriteString(RingTone);
    }
    if (RingCadence.Length != 0) {
      output.WriteRawTag(210, 1);
      output.WriteString(RingCadence);
    }
    if (listenOnly_ != null) {
      _single_listenOnly_codec.WriteTagAndValue(output, ListenOnly);
    }
    if (globalMuteExcluded_ != null) {
      _single_globalMuteExcluded_codec.WriteTagAndValue(output, GlobalMuteExcluded);
    }
    if (ReceiveCallState != 0) {
      output.WriteRawTag(232, 1);
      // Enums are written as their int value. An enum value outside the declared members still
      // serializes as that number.
      output.WriteEnum((int) ReceiveCallState);
    }
    if (RecordingOption != 0) {
      output.WriteRawTag(240, 1);
      output.WriteEnum((int) RecordingOption);
    }
    if (PortalRecordingOption != 0) {
      output.WriteRawTag(248, 1);
      output.WriteEnum((int) PortalRecordingOption);
    }
    if (intercomMuteExcluded_ != null) {
      _single_intercomMuteExcluded_codec.WriteTagAndValue(output, IntercomMuteExcluded);
    }
    if (AudioDevicePreferred != 0) {
      // (136, 2) encodes 264: the low seven bits are 8, and with the continuation bit set the
      // first byte is 136. The second byte is 264 >> 7 = 2.
      output.WriteRawTag(136, 2);
      output.WriteEnum((int) AudioDevicePreferred);
    }
    if (transcriptionEnabled_ != null) {
      _single_transcriptionEnabled_codec.WriteTagAndValue(output, TranscriptionEnabled);
    }
    if (PortalTranscriptionDisplay != 0) {
      output.WriteRawTag(152, 2);
      output.WriteEnum((int) PortalTranscriptionDisplay);
    }
    if (ClrCsvLineNum != 0) {
      output.WriteRawTag(160, 2);
      output.WriteInt32(ClrCsvLineNum);
    }
    if (CounterPartyFirmId != 0) {
      output.WriteRawTag(168, 2);
      output.WriteInt32(CounterPartyFirmId);
    }
    if (c9MobileButtonEnabled_ != null) {
      _single_c9MobileButtonEnabled_codec.WriteTagAndValue(output, C9MobileButtonEnabled);
    }
    if (_unknownFields != null) {
      // Unknown fields are written back verbatim after the known ones, preserving data this class
      // cannot interpret.
      _unknownFields.WriteTo(output);
    }
  }

  /// <summary>
  /// Returns the exact number of bytes WriteTo will emit. The leading constants are tag lengths: 1
  /// byte for fields 1 to 15, whose tag values are below 128, and 2 bytes for fields 16 to 38.
  /// Wrapper codecs include their own tag in the result.
  /// </summary>
  public int CalculateSize() {
    int size = 0;
    if (id_ != null) {
      size += _single_id_codec.CalculateSizeWithTag(Id);
    }
    if (speakerPosition_ != null) {
      size += _single_speakerPosition_codec.CalculateSizeWithTag(SpeakerPosition);
    }
    if (buttonNumber_ != null) {
      size += _single_buttonNumber_codec.CalculateSizeWithTag(ButtonNumber);
    }
    if (buttonLabel_ != null) {
      size += _single_buttonLabel_codec.CalculateSizeWithTag(ButtonLabel);
    }
    if (userId_ != null) {
      size += _single_userId_codec.CalculateSizeWithTag(UserId);
    }
    if (vcInstId_ != null) {
      size += _single_vcInstId_codec.CalculateSizeWithTag(VcInstId);
    }
    if (VcId != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(VcId);
    }
    if (GroupId != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(GroupId);
    }
    if (GroupName.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(GroupName);
    }
    if (C9RefNum.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(C9RefNum);
    }
    if (VcType.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(VcType);
    }
    if (Sfu != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(Sfu);
    }
    if (allowFloat_ != null) {
      size += _single_allowFloat_codec.CalculateSizeWithTag(AllowFloat);
    }
    if (autoAnswer_ != null) {
      size += _single_autoAnswer_codec.CalculateSizeWithTag(AutoAnswer);
    }
    if (PeerToPeer != false) {
      // 2 bytes of tag (128, 1) plus 1 byte, because a bool is always a single-byte varint.
      size += 2 + 1;
    }
    if (isTalker_ != null) {
      size += _single_isTalker_codec.CalculateSizeWithTag(IsTalker);
    }
    if (lastUpdated_ != null) {
      // ComputeMessageSize already includes the length prefix, so only the 2 tag bytes are added
      // on top.
      size += 2 + pb::CodedOutputStream.ComputeMessageSize(LastUpdated);
    }
    if (allowPopUp_ != null) {
      size += _single_allowPopUp_codec.CalculateSizeWithTag(AllowPopUp);
    }
    if (priority_ != null) {
      size += _single_priority_codec.CalculateSizeWithTag(Priority);
    }
    if (ringToneVolume_ != null) {
      size += _single_ringToneVolume_codec.CalculateSizeWithTag(RingToneVolume);
    }
    if (autoSignal_ != null) {
      size += _single_autoSignal_codec.CalculateSizeWithTag(AutoSignal);
    }
    if (hoot_ != null) {
      size += 2 + pb::CodedOutputStream.ComputeMessageSize(Hoot);
    }
    if (isLatching_ != null) {
      size += _single_isLatching_codec.CalculateSizeWithTag(IsLatching);
    }
    if (RingTone.Length != 0) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(RingTone);
    }
    if (RingCadence.Length != 0) {
      size += 2 + pb::CodedOutputStream.ComputeStringSize(RingCadence);
    }
    if (listenOnly_ != null) {
      size += _single_listenOnly_codec.CalculateSizeWithTag(ListenOnly);
    }
    if (globalMuteExcluded_ != null) {
      size += _single_globalMuteExcluded_codec.CalculateSizeWithTag(GlobalMuteExcluded);
    }
    if (ReceiveCallState != 0) {
      // The enum is sized as an int32 varint of its numeric value plus the two-byte tag (232, 1).
      size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) ReceiveCallState);
    }
    if (RecordingOption != 0) {
      size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) RecordingOption);
    }
    if (PortalRecordingOption != 0) {
      size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) PortalRecordingOption);
    }
    if (intercomMuteExcluded_ != null) {
      size += _single_intercomMuteExcluded_codec.CalculateSizeWithTag(IntercomMuteExcluded);
    }
    if (AudioDevicePreferred != 0) {
      size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) AudioDevicePreferred);
    }
    if (transcriptionEnabled_ != null) {
      size += _single_transcriptionEnabled_codec.CalculateSizeWithTag(TranscriptionEnabled);
    }
    if (PortalTranscriptionDisplay != 0) {
      size += 2 + pb::CodedOutputStream.ComputeEnumSize((int) PortalTranscriptionDisplay);
    }
    if (ClrCsvLineNum != 0) {
      size += 2 + pb::CodedOutputStream.ComputeInt32Size(ClrCsvLineNum);
    }
    if (CounterPartyFirmId != 0) {
      size += 2 + pb::CodedOutputStream.ComputeInt32Size(CounterPartyFirmId);
    }
    if (c9MobileButtonEnabled_ != null) {
      size += _single_c9MobileButtonEnabled_codec.CalculateSizeWithTag(C9MobileButtonEnabled);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  /// <summary>
  /// A null argument is a no-op. Plain fields are copied only when non-default in other. Wrapper
  /// fields are copied when other has them set and either this one is unset or other's value is
  /// non-default. For example, with this.Id = 5, another message's Id = 0 leaves 5 in place. With
  /// this.Id unset, the same merge sets Id to 0.
  /// </summary>
  public void MergeFrom(userButtonArr other) {
    if (other == null) {
      return;
    }
    if (other.id_ != null) {
      if (id_ == null || other.Id != 0) {
        Id = other.Id;
      }
    }
    if (other.speakerPosition_ != null) {
      if (speakerPosition_ == null || other.SpeakerPosition != 0) {
        SpeakerPosition = other.SpeakerPosition;
      }
    }
    if (other.buttonNumber_ != null) {
      if (buttonNumber_ == null || other.ButtonNumber != 0) {
        ButtonNumber = other.ButtonNumber;
      }
    }
    if (other.buttonLabel_ != null) {
      // The same wrapper rule applies with "" as the default: an empty label from other only fills
      // a label that is absent here and never replaces an existing one.
      if (buttonLabel_ == null || other.ButtonLabel != "") {
        ButtonLabel = other.ButtonLabel;
      }
    }
    if (other.userId_ != null) {
      if (userId_ == null || other.UserId != 0) {
        UserId = other.UserId;
      }
    }
    if (other.vcInstId_ != null) {
      if (vcInstId_ == null || other.VcInstId != 0) {
        VcInstId = other.VcInstId;
      }
    }
    // A zero in other cannot clear VcId here. Resetting it to zero requires direct assignment.
    if (other.VcId != 0) {
      VcId = other.VcId;
    }
    if (other.GroupId != 0) {
      GroupId = other.GroupId;
    }
    if (other.GroupName.Length != 0) {
      GroupName = other.GroupName;
    }
    if (other.C9RefNum.Length != 0) {
      C9RefNum = other.C9RefNum;
    }
    if (other.VcType.Length != 0) {
      VcType = other.VcType;
    }
    if (other.Sfu != 0) {
      Sfu = other.Sfu;
    }
    if (other.allowFloat_ != null) {
      if (allowFloat_ == null || other.AllowFloat != false) {
        AllowFloat = other.AllowFloat;
      }
    }
    if (other.autoAnswer_ != null) {
      if (autoAnswer_ == null || other.AutoAnswer != false) {
        AutoAnswer = other.AutoAnswer;
      }
    }
    if (other.PeerToPeer != false) {
      PeerToPeer = other.PeerToPeer;
    }
    if (other.isTalker_ != null) {
      if (isTalker_ == null || other.IsTalker != false) {
        IsTalker = other.IsTalker;
      }
    }
    // Merges field by field into this message's own timestamp, creating it first if absent. The
    // two messages therefore never share one Timestamp instance.
    if (other.lastUpdated_ != null) {
      if (lastUpdated_ == null) {
        LastUpdated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
      }
      LastUpdated.MergeFrom(other.LastUpdated);
    }
    if (other.allowPopUp_ != null) {
      if (allowPopUp_ == null || other.AllowPopUp != false) {
        AllowPopUp = other.AllowPopUp;
      }
    }
    if (other.priority_ != null) {
      if (priority_ == null || other.Priority != false) {
        Priority = other.Priority;
      }
    }
    if (other.ringToneVolume_ != null) {
      // 0F from other keeps an existing volume. Because NaN != 0F is true, a NaN volume in other
      // does overwrite.
      if (ringToneVolume_ == null || other.RingToneVolume != 0F) {
        RingToneVolume = other.RingToneVolume;
      }
    }
    if (other.autoSignal_ != null) {
      if (autoSignal_ == null || other.AutoSignal != false) {
        AutoSignal = other.AutoSignal;
      }
    }
    if (other.hoot_ != null) {
      // hoot is merged recursively just like the timestamp. Existing content here is combined with
      // other's rather than replaced wholesale.
      if (hoot_ == null) {
        Hoot = new global::DrariRia.Dto.hoot();
      }
      Hoot.MergeFrom(other.Hoot);
    }
    if (other.isLatching_ != null) {
      if (isLatching_ == null || other.IsLatching != false) {
        IsLatching = other.IsLatching;
      }
    }
    if (other.RingTone.Length != 0) {
      RingTone = other.RingTone;
    }
    if (other.RingCadence.Length != 0) {
      RingCadence = other.RingCadence;
    }
    if (other.listenOnly_ != null) {
      if (listenOnly_ == null || other.ListenOnly != false) {
        ListenOnly = other.ListenOnly;
      }
    }
    if (other.globalMuteExcluded_ != null) {
      if (globalMuteExcluded_ == null || other.GlobalMuteExcluded != false) {
        GlobalMuteExcluded = other.GlobalMuteExcluded;
      }
    }
    if (other.ReceiveCallState != 0) {
      ReceiveCallState = other.ReceiveCallState;
    }
    if (other.RecordingOption != 0) {
      RecordingOption = other.RecordingOption;
    }
    if (other.PortalRecordingOption != 0) {
      PortalRecordingOption = other.PortalRecordingOption;
    }
    if (other.intercomMuteExcluded_ != null) {
      if (intercomMuteExcluded_ == null || other.IntercomMuteExcluded != false) {
        IntercomMuteExcluded = other.IntercomMuteExcluded;
      }
    }
    if (other.AudioDevicePreferred != 0) {
      AudioDevicePreferred = other.AudioDevicePreferred;
    }
    if (other.transcriptionEnabled_ != null) {
      if (transcriptionEnabled_ == null || other.TranscriptionEnabled != false) {
        TranscriptionEnabled = other.TranscriptionEnabled;
      }
    }
    if (other.PortalTranscriptionDisplay != 0) {
      PortalTranscriptionDisplay = other.PortalTranscriptionDisplay;
    }
    if (other.ClrCsvLineNum != 0) {
      ClrCsvLineNum = other.ClrCsvLineNum;
    }
    if (other.CounterPartyFirmId != 0) {
      CounterPartyFirmId = other.CounterPartyFirmId;
    }
    if (other.c9MobileButtonEnabled_ != null) {
      if (c9MobileButtonEnabled_ == null || other.C9MobileButtonEnabled != false) {
        C9MobileButtonEnabled = other.C9MobileButtonEnabled;
      }
    }
    // Unknown data from both messages is combined, so fields neither side understands are still
    // carried forward.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  /// <summary>
  /// Reads tags until ReadTag returns 0, which happens at the end of the input or at the limit of
  /// an enclosing length-delimited message. Each case value combines field number and wire type. A
  /// known field arriving with an unexpected wire type therefore falls through to default and is
  /// kept as unknown data.
  /// </summary>
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
        default:
          // Any unmatched tag, including field 10 and numbers above 38, is consumed together with
          // its payload and stored for re-serialization.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 10: {
          // The wrapper presence rule also applies while parsing. If Id is already 5, for example
          // from an earlier occurrence or a prior merge, a later wire Id of 0 leaves it at 5.
          int? value = _single_id_codec.Read(input);
          if (id_ == null || value != 0) {
            Id = value;
          }
          break;
        }
        case 18: {
          int? value = _single_speakerPosition_codec.Read(input);
          if (speakerPosition_ == null || value != 0) {
            SpeakerPosition = value;
          }
          break;
        }
        case 26: {
          int? value = _single_buttonNumber_codec.Read(input);
          if (buttonNumber_ == null || value != 0) {
            ButtonNumber = value;
          }
          break;
        }
        case 34: {
          string value = _single_buttonLabel_codec.Read(input);
          if (buttonLabel_ == null || value != "") {
            ButtonLabel = value;
          }
          break;
        }
        case 42: {
          int? value = _single_userId_codec.Read(input);
          if (userId_ == null || value != 0) {
            UserId = value;
          }
          break;
        }
        case 50: {
          int? value = _single_vcInstId_codec.Read(input);
          if (vcInstId_ == null || value != 0) {
            VcInstId = value;
          }
          break;
        }
        case 56: {
          // Plain fields take the last value read, even 0. This differs from
          // MergeFrom(userButtonArr), where a zero is ignored.
          VcId = input.ReadInt32();
          break;
        }
        case 64: {
          GroupId = input.ReadInt32();
          break;
        }
        case 74: {
          GroupName = input.ReadString();
          break;
        }
        case 90: {
          C9RefNum = input.ReadString();
          break;
        }
        case 98: {
          VcType = input.ReadString();
          break;
        }
        case 104: {
          Sfu = input.ReadInt32();
          break;
        }
        case 114: {
          bool? value = _single_allowFloat_codec.Read(input);
          if (allowFloat_ == null || value != false) {
            AllowFloat = value;
          }
          break;
        }
        case 122: {
          bool? value = _single_autoAnswer_codec.Read(input);
          if (autoAnswer_ == null || value != false) {
            AutoAnswer = value;
          }
          break;
        }
        case 128: {
          // Case 128 is the decoded tag value for field 16, wire type 0, not the first raw byte. A
          // wire value of false does overwrite a previously read true.
          PeerToPeer = input.ReadBool();
          break;
        }
        case 138: {
          bool? value = _single_isTalker_codec.Read(input);
          if (isTalker_ == null || value != false) {
            IsTalker = value;
          }
          break;
        }
        case 146: {
          // A repeated occurrence of field 18 merges into the timestamp already read instead of
          // replacing it.
          if (lastUpdated_ == null) {
            LastUpdated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
          }
          input.ReadMessage(LastUpdated);
          break;
        }
        case 154: {
          bool? value = _single_allowPopUp_codec.Read(input);
          if (allowPopUp_ == null || value != false) {
            AllowPopUp = value;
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
          float? value = _single_ringToneVolume_codec.Read(input);
          if (ringToneVolume_ == null || value != 0F) {
            RingToneVolume = value;
          }
          break;
        }
        case 178: {
          bool? value = _single_autoSignal_codec.Read(input);
          if (autoSignal_ == null || value != false) {
            AutoSignal = value;
          }
          break;
        }
        case 186: {
          // As with LastUpdated, several field-23 occurrences are merged into one hoot instance.
          if (hoot_ == null) {
            Hoot = new global::DrariRia.Dto.hoot();
          }
          input.ReadMessage(Hoot);
          break;
        }
        case 194: {
          bool? value = _single_isLatching_codec.Read(input);
          if (isLatching_ == null || value != false) {
            IsLatching = value;
          }
          break;
        }
        case 202: {
          RingTone = input.ReadString();
          break;
        }
        case 210: {
          RingCadence = input.ReadString();
          break;
        }
        case 218: {
          bool? value = _single_listenOnly_codec.Read(input);
          if (listenOnly_ == null || value != false) {
            ListenOnly = value;
          }
          break;
        }
        case 226: {
          bool? value = _single_globalMuteExcluded_codec.Read(input);
          if (globalMuteExcluded_ == null || value != false) {
            GlobalMuteExcluded = value;
          }
          break;
        }
        case 232: {
          // The int-to-enum cast does no range check, so a number not defined in ReceiveCallState
          // is stored as-is and written back unchanged.
          ReceiveCallState = (global::DrariRia.Dto.ReceiveCallState) input.ReadEnum();
          break;
        }
        case 240: {
          RecordingOption = (global::DrariRia.Dto.RecordingOption) input.ReadEnum();
          break;
        }
        case 248: {
          PortalRecordingOption = (global::DrariRia.Dto.PortalRecordingOption) input.ReadEnum();
          break;
        }
        case 258: {
          // Tag 258 = (32 << 3) | 2. This is the bool wrapper for field 32 and follows the same
          // "zero does not overwrite" rule as the other wrappers.
          bool? value = _single_intercomMuteExcluded_codec.Read(input);
          if (intercomMuteExcluded_ == null || value != false) {
            IntercomMuteExcluded = value;
          }
          break;
        }
        case 264: {
          // Tag 264 = (33 << 3) | 0. The raw enum number is cast without validation.
          AudioDevicePreferred = (global::DrariRia.Dto.AudioDevicePreferred) input.ReadEnum();
          break;
        }
        case 274: {
          bool? value = _single_transcriptionEnabled_codec.Read(input);
          if (transcriptionEnabled_ == null || value != false) {
            TranscriptionEnabled = value;
          }
          break;
        }
        case 280: {
          // Tag 280 = (35 << 3) | 0. It is written as the bytes (152, 2).
          PortalTranscriptionDisplay = (global::DrariRia.Dto.PortalTranscriptionDisplay) input.ReadEnum();
          break;
        }
        case 288: {
          ClrCsvLineNum = input.ReadInt32();
          break;
        }
        case 296: {
          CounterPartyFirmId = input.ReadInt32();
          break;
        }
        case 306: {
          // Tag 306 is the last case. A false value read here keeps an existing
          // C9MobileButtonEnabled and only fills it when it is unset.
          bool? value = _single_c9MobileButtonEnabled_codec.Read(input);
          if (c9MobileButtonEnabled_ == null || value != false) {
            C9MobileButtonEnabled = value;
          }
          break;
        }
      }
    }
  }

}

#endregion

}

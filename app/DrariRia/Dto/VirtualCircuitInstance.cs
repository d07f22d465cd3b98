/*
 * Holds one virtual circuit instance record as a Protocol Buffers message and converts it to and
 * from the binary wire format. Values live in private backing fields reached through properties.
 * WriteTo and CalculateSize walk the same fields in field-number order and must agree byte for
 * byte, so a buffer sized by CalculateSize fits exactly what WriteTo emits. The stream MergeFrom
 * reads tags until the input ends, sends each known tag to a property setter, and keeps every
 * other tag in _unknownFields so WriteTo can emit it again. Four fields go through wrapper codecs,
 * so a null backing field means absent rather than a default value, and merge, equality, hashing
 * and sizing all test for that null.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  /// <summary>
  /// A virtual circuit instance - represents a virtual circuit's properties
  /// and many of the properties of a call
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed partial class VirtualCircuitInstance : pb::IMessage<VirtualCircuitInstance>
      , pb::IMessage
  {
    /// <summary>
    /// One shared parser for the type; its factory supplies an empty instance, and the parser fills
    /// it by calling the stream MergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<VirtualCircuitInstance> _parser = new pb::MessageParser<VirtualCircuitInstance>(() => new VirtualCircuitInstance());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<VirtualCircuitInstance> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Takes the first message type registered in VirtualCircuitInstanceReflection's file
      // descriptor; reflection and JSON formatting rely on this index pointing at this message.
      get { return global::DrariRia.Dto.VirtualCircuitInstanceReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Stays null until the stream MergeFrom meets an unrecognised tag, so a message with no
    /// unknown data adds nothing to size, hash or output.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "circuitType" field.</summary>
    public const int CircuitTypeFieldNumber = 1;
    /// <summary>
    /// Starts at the enum's zero value, VirtualCircuitType.Default, which counts as unset: it is
    /// never written, hashed or merged over another value.
    /// </summary>
    private global::DrariRia.Dto.VirtualCircuitType circuitType_;

    /// <summary>Field number for the "buttonLabel" field.</summary>
    public const int ButtonLabelFieldNumber = 2;

    /// <summary>Field number for the "vcId" field.</summary>
    public const int VcIdFieldNumber = 3;
    private int vcId_;

    /// <summary>Field number for the "vcInstId" field.</summary>
    public const int VcInstIdFieldNumber = 4;
    private int vcInstId_;

    /// <summary>Field number for the "c9RefNum" field.</summary>
    public const int C9RefNumFieldNumber = 5;

    /// <summary>Field number for the "firmId" field.</summary>
    public const int FirmIdFieldNumber = 6;
    private long firmId_;

    /// <summary>Field number for the "encryption" field.</summary>
    public const int EncryptionFieldNumber = 7;
    /// <summary>
    /// A null here means the wrapped value is absent, which differs from a present zero; sizing and
    /// writing test this field directly rather than comparing with 0.
    /// </summary>
    private int? encryption_;

    /// <summary>Field number for the "createdOn" field.</summary>
    public const int CreatedOnFieldNumber = 8;
    /// <summary>
    /// A null here means the timestamp is unset; both MergeFrom methods create an empty Timestamp
    /// on demand before merging into it.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp createdOn_;

    /// <summary>Field number for the "lastUpdatedOn" field.</summary>
    public const int LastUpdatedOnFieldNumber = 9;
    private global::Google.Protobuf.WellKnownTypes.Timestamp lastUpdatedOn_;

    /// <summary>Field number for the "firmName" field.</summary>
    public const int FirmNameFieldNumber = 10;

    /// <summary>Field number for the "groupId" field.</summary>
    public const int GroupIdFieldNumber = 11;
    /// <summary>
    /// Nullable like encryption_, so absent and present-but-zero are distinct states for GroupId.
    /// </summary>
    private long? groupId_;

    /// <summary>Field number for the "groupName" field.</summary>
    public const int GroupNameFieldNumber = 12;
    /// <summary>
    /// Starts as null rather than "", so GroupName reads null until it is set or read from input,
    /// unlike the plain string fields.
    /// </summary>
    private string groupName_;

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 13;

    /// <summary>Field number for the "sfu" field.</summary>
    public const int SfuFieldNumber = 14;
    private bool sfu_;

    /// <summary>Field number for the "sip" field.</summary>
    public const int SipFieldNumber = 15;
    private bool sip_;

    /// <summary>Field number for the "createdBy" field.</summary>
    public const int CreatedByFieldNumber = 16;

    /// <summary>Field number for the "categoryId" field.</summary>
    public const int CategoryIdFieldNumber = 17;
    private int categoryId_;

    /// <summary>Field number for the "messageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 18;
    private int messageVersion_;

    /// <summary>Field number for the "isPooled" field.</summary>
    public const int IsPooledFieldNumber = 19;
    private bool isPooled_;

    /// <summary>Field number for the "listenOnly" field.</summary>
    public const int ListenOnlyFieldNumber = 20;
    private bool listenOnly_;

    /// <summary>Field number for the "approvalStatus" field.</summary>
    public const int ApprovalStatusFieldNumber = 21;

    /// <summary>Field number for the "globalMuteExcluded" field.</summary>
    public const int GlobalMuteExcludedFieldNumber = 22;
    private bool globalMuteExcluded_;

    /// <summary>Field number for the CreatedByFirmID field.</summary>
    public const int CreatedByFirmIDFieldNumber = 23;
    private long createdByFirmID_;

    /// <summary>Field number for the "regionId" field.</summary>
    public const int RegionIdFieldNumber = 24;
    private long regionId_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public VirtualCircuitInstance() {
    }

    /// <summary>
    /// Copy constructor used by Clone; strings are immutable and can be shared, but each mutable
    /// member is copied so the two instances never alias.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public VirtualCircuitInstance(VirtualCircuitInstance other) : this() {
      circuitType_ = other.circuitType_;
      buttonLabel_ = other.buttonLabel_;
      vcId_ = other.vcId_;
      vcInstId_ = other.vcInstId_;
      c9RefNum_ = other.c9RefNum_;
      firmId_ = other.firmId_;
      encryption_ = other.encryption_;
      // Timestamp is a mutable message, so it is cloned; sharing it would let an edit to one
      // copy's CreatedOn show up in the other.
      createdOn_ = other.createdOn_ != null ? other.createdOn_.Clone() : null;
      lastUpdatedOn_ = other.lastUpdatedOn_ != null ? other.lastUpdatedOn_.Clone() : null;
      firmName_ = other.firmName_;
      groupId_ = other.groupId_;
      groupName_ = other.groupName_;
      description_ = other.description_;
      sfu_ = other.sfu_;
      sip_ = other.sip_;
      createdBy_ = other.createdBy_;
      categoryId_ = other.categoryId_;
      messageVersion_ = other.messageVersion_;
      isPooled_ = other.isPooled_;
      listenOnly_ = other.listenOnly_;
      approvalStatus_ = other.approvalStatus_;
      globalMuteExcluded_ = other.globalMuteExcluded_;
      createdByFirmID_ = other.createdByFirmID_;
      regionId_ = other.regionId_;
      // UnknownFieldSet.Clone handles a null source, so a message without unknown data stays
      // without it after copying.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public VirtualCircuitInstance Clone() {
      // Deep copy through the copy constructor; callers can change the result without touching
      // this instance.
      return new VirtualCircuitInstance(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::DrariRia.Dto.VirtualCircuitType CircuitType {
      get { return circuitType_; }
      set {
        circuitType_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string ButtonLabel {
      get { return buttonLabel_; }
      set {
        // The non-wrapper string setters reject null with an ArgumentNullException, which keeps
        // the invariant that these fields are never null; the Length checks in WriteTo,
        // CalculateSize and GetHashCode depend on it.
        buttonLabel_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    private string buttonLabel_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int VcId {
      get { return vcId_; }
      set {
        vcId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int VcInstId {
      get { return vcInstId_; }
      set {
        vcInstId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string C9RefNum {
      get { return c9RefNum_; }
      set {
        c9RefNum_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    private string c9RefNum_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public long FirmId {
      get { return firmId_; }
      set {
        firmId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int? Encryption {
      get { return encryption_; }
      set {
        encryption_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Google.Protobuf.WellKnownTypes.Timestamp CreatedOn {
      get { return createdOn_; }
      set {
        // Accepts null, which clears the timestamp; CalculateSize and WriteTo then omit field 8.
        createdOn_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public global::Google.Protobuf.WellKnownTypes.Timestamp LastUpdatedOn {
      get { return lastUpdatedOn_; }
      set {
        lastUpdatedOn_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string FirmName {
      get { return firmName_; }
      set {
        firmName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    private string firmName_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public long? GroupId {
      get { return groupId_; }
      set {
        groupId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string GroupName {
      get { return groupName_; }
      set {
        // No null check here, because null is the wrapper's way of saying the value is absent.
        groupName_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    private string description_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Sfu {
      get { return sfu_; }
      set {
        sfu_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Sip {
      get { return sip_; }
      set {
        sip_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string CreatedBy {
      get { return createdBy_; }
      set {
        createdBy_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }
    private string createdBy_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CategoryId {
      get { return categoryId_; }
      set {
        categoryId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool IsPooled {
      get { return isPooled_; }
      set {
        isPooled_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool ListenOnly {
      get { return listenOnly_; }
      set {
        listenOnly_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string ApprovalStatus {
      get { return approvalStatus_; }
      set {
        approvalStatus_ = value;
      }
    }
    /// <summary>
    /// Has no initialiser, so a new instance reports ApprovalStatus as null, meaning absent, until
    /// a value is assigned.
    /// </summary>
    private string approvalStatus_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool GlobalMuteExcluded {
      get { return globalMuteExcluded_; }
      set {
        globalMuteExcluded_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public long CreatedByFirmID {
      get { return createdByFirmID_; }
      set {
        createdByFirmID_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public long RegionId {
      get { return regionId_; }
      set {
        regionId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      // Returns false for null or for any other type, because the as cast yields null and the
      // typed overload rejects it.
      return Equals(other as VirtualCircuitInstance);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(VirtualCircuitInstance other) {
      // Null is never equal, and the same reference is always equal, without comparing any fields.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares every field by value in field-number order and stops at the first difference;
      // nullable fields compare null against null as equal, and null against zero as different.
      if (CircuitType != other.CircuitType) return false;
      if (ButtonLabel != other.ButtonLabel) return false;
      if (VcId != other.VcId) return false;
      if (VcInstId != other.VcInstId) return false;
      if (C9RefNum != other.C9RefNum) return false;
      if (FirmId != other.FirmId) return false;
      if (Encryption != other.Encryption) return false;
      // object.Equals covers one or both timestamps being null, then falls back to Timestamp's own
      // value comparison.
      if (!object.Equals(CreatedOn, other.CreatedOn)) return false;
      if (!object.Equals(LastUpdatedOn, other.LastUpdatedOn)) return false;
      if (FirmName != other.FirmName) return false;
      if (GroupId != other.GroupId) return false;
      if (GroupName != other.GroupName) return false;
      if (Description != other.Description) return false;
      if (Sfu != other.Sfu) return false;
      if (Sip != other.Sip) return false;
      if (CreatedBy != other.CreatedBy) return false;
      if (CategoryId != other.CategoryId) return false;
      if (MessageVersion != other.MessageVersion) return false;
      if (IsPooled != other.IsPooled) return false;
      if (ListenOnly != other.ListenOnly) return false;
      if (ApprovalStatus != other.ApprovalStatus) return false;
      if (GlobalMuteExcluded != other.GlobalMuteExcluded) return false;
      if (CreatedByFirmID != other.CreatedByFirmID) return false;
      if (RegionId != other.RegionId) return false;
      // Unknown fields take part, so two messages with identical known fields can still differ if
      // they carried different unrecognised data.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      // Seeds the hash with 1 and XORs in the hash of each non-default field; a fresh empty
      // instance therefore hashes to 1. Default-valued fields are skipped, and equal messages have
      // equal defaults, so equal messages get equal hashes.
      int hash = 1;
      if (CircuitType != global::DrariRia.Dto.VirtualCircuitType.Default) hash ^= CircuitType.GetHashCode();
      if (ButtonLabel.Length != 0) hash ^= ButtonLabel.GetHashCode();
      if (VcId != 0) hash ^= VcId.GetHashCode();
      if (VcInstId != 0) hash ^= VcInstId.GetHashCode();
      if (C9RefNum.Length != 0) hash ^= C9RefNum.GetHashCode();
      if (FirmId != 0L) hash ^= FirmId.GetHashCode();
      // Wrapper fields count whenever they are present, even when zero or empty, which matches
      // Equals treating present-zero as different from absent.
      if (encryption_ != null) hash ^= Encryption.GetHashCode();
      if (createdOn_ != null) hash ^= CreatedOn.GetHashCode();
      if (lastUpdatedOn_ != null) hash ^= LastUpdatedOn.GetHashCode();
      if (FirmName.Length != 0) hash ^= FirmName.GetHashCode();
      if (groupId_ != null) hash ^= GroupId.GetHashCode();
      if (groupName_ != null) hash ^= GroupName.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (Sfu != false) hash ^= Sfu.GetHashCode();
      if (Sip != false) hash ^= Sip.GetHashCode();
      if (CreatedBy.Length != 0) hash ^= CreatedBy.GetHashCode();
      if (CategoryId != 0) hash ^= CategoryId.GetHashCode();
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (IsPooled != false) hash ^= IsPooled.GetHashCode();
      if (ListenOnly != false) hash ^= ListenOnly.GetHashCode();
      if (approvalStatus_ != null) hash ^= ApprovalStatus.GetHashCode();
      if (GlobalMuteExcluded != false) hash ^= GlobalMuteExcluded.GetHashCode();
      if (CreatedByFirmID != 0L) hash ^= CreatedByFirmID.GetHashCode();
      if (RegionId != 0L) hash ^= RegionId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      // Renders the message as JSON through the library's diagnostic formatter, for logs and
      // debugging only.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      // Each raw tag is the field number shifted left three bits, ORed with the wire type; for
      // example, 8 is field 1 as a varint and 18 is field 2 as length-delimited (2 << 3 | 2).
      // Fields holding their default value are skipped.
      if (CircuitType != global::DrariRia.Dto.VirtualCircuitType.Default) {
        output.WriteRawTag(8);
        output.WriteEnum((int) CircuitType);
      }
      if (ButtonLabel.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(ButtonLabel);
      }
      if (VcId != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(VcId);
      }
      if (VcInstId != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(VcInstId);
      }
      if (C9RefNum.Length != 0) {
        output.WriteRawTag(42);
        output.WriteString(C9RefNum);
      }
      if (FirmId != 0L) {
        output.WriteRawTag(48);
        output.WriteInt64(FirmId);
      }
      if (encryption_ != null) {
        // The wrapper codec writes tag 58 (field 7, length-delimited) followed by an embedded
        // wrapper message, and it does so even for a present zero.
        _single_encryption_codec.WriteTagAndValue(output, Encryption);
      }
      if (createdOn_ != null) {
        output.WriteRawTag(66);
        output.WriteMessage(CreatedOn);
      }
      if (lastUpdatedOn_ != null) {
        output.WriteRawTag(74);
        output.WriteMessage(LastUpdatedOn);
      }
      if (FirmName.Length != 0) {
        output.WriteRawTag(82);
        output.WriteString(FirmName);
      }
      if (groupId_ != null) {
        _single_groupId_codec.WriteTagAndValue(output, GroupId);
      }
      if (groupName_ != null) {
        _single_groupName_codec.WriteTagAndValue(output, GroupName);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(106);
        output.WriteString(Description);
      }
      if (Sfu != false) {
        output.WriteRawTag(112);
        output.WriteBool(Sfu);
      }
      if (Sip != false) {
        output.WriteRawTag(120);
        output.WriteBool(Sip);
      }
      if (CreatedBy.Length != 0) {
        // Field numbers from 16 up need a two-byte varint tag; for example, field 16 as a string
        // is 16 << 3 | 2 = 130, encoded as the bytes 130 and 1.
        output.WriteRawTag(130, 1);
        output.WriteString(CreatedBy);
      }
      if (CategoryId != 0) {
        output.WriteRawTag(136, 1);
        output.WriteInt32(CategoryId);
      }
      if (MessageVersion != 0) {
        output.WriteRawTag(144, 1);
        output.WriteInt32(MessageVersion);
      }
      if (IsPooled != false) {
        output.WriteRawTag(152, 1);
        output.WriteBool(IsPooled);
      }
      if (ListenOnly != false) {
        output.WriteRawTag(160, 1);
        output.WriteBool(ListenOnly);
      }
      if (approvalStatus_ != null) {
        _single_approvalStatus_codec.WriteTagAndValue(output, ApprovalStatus);
      }
      if (GlobalMuteExcluded != false) {
        output.WriteRawTag(176, 1);
        output.WriteBool(GlobalMuteExcluded);
      }
      if (CreatedByFirmID != 0L) {
        output.WriteRawTag(184, 1);
        output.WriteInt64(CreatedByFirmID);
      }
      if (RegionId != 0L) {
        output.WriteRawTag(192, 1);
        output.WriteInt64(RegionId);
      }
      if (_unknownFields != null) {
        // Unknown fields are written last, after all known fields, in the order they were read.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      // Must mirror WriteTo exactly. Each present field adds its tag length, 1 byte for fields 1
      // to 15 and 2 bytes from 16 up, plus its encoded value.
      int size = 0;
      if (CircuitType != global::DrariRia.Dto.VirtualCircuitType.Default) {
        // Enums and int32 values are varints; for example, VcId = 300 costs 1 tag byte plus 2
        // value bytes, 3 in all. A negative int32 is sign-extended and takes 10 value bytes.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) CircuitType);
      }
      if (ButtonLabel.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ButtonLabel);
      }
      if (VcId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(VcId);
      }
      if (VcInstId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(VcInstId);
      }
      if (C9RefNum.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(C9RefNum);
      }
      if (FirmId != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(FirmId);
      }
      if (encryption_ != null) {
        // The wrapper codec's size already includes its own tag and length prefix, so no extra tag
        // byte is added here.
        size += _single_encryption_codec.CalculateSizeWithTag(Encryption);
      }
      if (createdOn_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(CreatedOn);
      }
      if (lastUpdatedOn_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LastUpdatedOn);
      }
      if (FirmName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FirmName);
      }
      if (groupId_ != null) {
        size += _single_groupId_codec.CalculateSizeWithTag(GroupId);
      }
      if (groupName_ != null) {
        size += _single_groupName_codec.CalculateSizeWithTag(GroupName);
      }
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (Sfu != false) {
        // A true bool encodes as the single byte 1, so the field costs 1 tag byte plus 1 value
        // byte.
        size += 1 + 1;
      }
      if (Sip != false) {
        size += 1 + 1;
      }
      if (CreatedBy.Length != 0) {
        // ComputeStringSize counts the length prefix plus the UTF-8 bytes, and the 2 covers the
        // two-byte tag for field 16.
        size += 2 + pb::CodedOutputStream.ComputeStringSize(CreatedBy);
      }
      if (CategoryId != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(CategoryId);
      }
      if (MessageVersion != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (IsPooled != false) {
        size += 2 + 1;
      }
      if (ListenOnly != false) {
        size += 2 + 1;
      }
      if (approvalStatus_ != null) {
        size += _single_approvalStatus_codec.CalculateSizeWithTag(ApprovalStatus);
      }
      if (GlobalMuteExcluded != false) {
        size += 2 + 1;
      }
      if (CreatedByFirmID != 0L) {
        size += 2 + pb::CodedOutputStream.ComputeInt64Size(CreatedByFirmID);
      }
      if (RegionId != 0L) {
        size += 2 + pb::CodedOutputStream.ComputeInt64Size(RegionId);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(VirtualCircuitInstance other) {
      // A null source merges nothing and leaves this instance unchanged.
      if (other == null) {
        return;
      }
      // Plain scalar and string fields copy over only when the source holds a non-default value,
      // so a default in the source never clears a value already set here.
      if (other.CircuitType != global::DrariRia.Dto.VirtualCircuitType.Default) {
        CircuitType = other.CircuitType;
      }
      if (other.ButtonLabel.Length != 0) {
        ButtonLabel = other.ButtonLabel;
      }
      if (other.VcId != 0) {
        VcId = other.VcId;
      }
      if (other.VcInstId != 0) {
        VcInstId = other.VcInstId;
      }
      if (other.C9RefNum.Length != 0) {
        C9RefNum = other.C9RefNum;
      }
      if (other.FirmId != 0L) {
        FirmId = other.FirmId;
      }
      if (other.encryption_ != null) {
        // A present wrapper value replaces the current one unless it is zero while this side
        // already holds a value; for example, 5 merged with a present 0 stays 5, while null merged
        // with a present 0 becomes 0.
        if (encryption_ == null || other.Encryption != 0) {
          Encryption = other.Encryption;
        }
      }
      if (other.createdOn_ != null) {
        // Creates an empty timestamp before merging, so a missing target gains the source's values
        // rather than causing a null dereference.
        if (createdOn_ == null) {
          CreatedOn = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        // Merges field by field into the existing Timestamp instead of replacing the reference, so
        // this instance never shares the source's object.
        CreatedOn.MergeFrom(other.CreatedOn);
      }
      if (other.lastUpdatedOn_ != null) {
        if (lastUpdatedOn_ == null) {
          LastUpdatedOn = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        LastUpdatedOn.MergeFrom(other.LastUpdatedOn);
      }
      if (other.FirmName.Length != 0) {
        FirmName = other.FirmName;
      }
      if (other.groupId_ != null) {
        if (groupId_ == null || other.GroupId != 0L) {
          GroupId = other.GroupId;
        }
      }
      if (other.groupName_ != null) {
        // String wrappers follow the same rule as numeric ones: a present "" fills an absent value
        // but never overwrites an existing one.
        if (groupName_ == null || other.GroupName != "") {
          GroupName = other.GroupName;
        }
      }
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      if (other.Sfu != false) {
        Sfu = other.Sfu;
      }
      if (other.Sip != false) {
        Sip = other.Sip;
      }
      if (other.CreatedBy.Length != 0) {
        CreatedBy = other.CreatedBy;
      }
      if (other.CategoryId != 0) {
        CategoryId = other.CategoryId;
      }
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      if (other.IsPooled != false) {
        IsPooled = other.IsPooled;
      }
      if (other.ListenOnly != false) {
        ListenOnly = other.ListenOnly;
      }
      if (other.approvalStatus_ != null) {
        if (approvalStatus_ == null || other.ApprovalStatus != "") {
          ApprovalStatus = other.ApprovalStatus;
        }
      }
      if (other.GlobalMuteExcluded != false) {
        GlobalMuteExcluded = other.GlobalMuteExcluded;
      }
      if (other.CreatedByFirmID != 0L) {
        CreatedByFirmID = other.CreatedByFirmID;
      }
      if (other.RegionId != 0L) {
        RegionId = other.RegionId;
      }
      // Combines both unknown field sets; if both are null the result stays null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop. A repeated scalar field
      // overwrites the earlier value, so the last occurrence wins.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // A tag not matched below, including a known field number arriving with an unexpected
            // wire type, is kept as an unknown field rather than dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // The enum is cast straight from the wire integer, so a number with no named member is
            // kept as its raw value rather than rejected.
            CircuitType = (global::DrariRia.Dto.VirtualCircuitType) input.ReadEnum();
            break;
          }
          case 18: {
            ButtonLabel = input.ReadString();
            break;
          }
          case 24: {
            VcId = input.ReadInt32();
            break;
          }
          case 32: {
            VcInstId = input.ReadInt32();
            break;
          }
          case 42: {
            C9RefNum = input.ReadString();
            break;
          }
          case 48: {
            FirmId = input.ReadInt64();
            break;
          }
          case 58: {
            int? value = _single_encryption_codec.Read(input);
            // Applies the same rule as the object MergeFrom: a decoded zero does not overwrite a
            // value that is already present.
            if (encryption_ == null || value != 0) {
              Encryption = value;
            }
            break;
          }
          case 66: {
            if (createdOn_ == null) {
              CreatedOn = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            // ReadMessage merges into the existing timestamp, so a second occurrence of field 8
            // combines with the first instead of replacing it.
            input.ReadMessage(CreatedOn);
            break;
          }
          case 74: {
            if (lastUpdatedOn_ == null) {
              LastUpdatedOn = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(LastUpdatedOn);
            break;
          }
          case 82: {
            FirmName = input.ReadString();
            break;
          }
          case 90: {
            long? value = _single_groupId_codec.Read(input);
            if (groupId_ == null || value != 0L) {
              GroupId = value;
            }
            break;
          }
          case 98: {
            string value = _single_groupName_codec.Read(input);
            if (groupName_ == null || value != "") {
              GroupName = value;
            }
            break;
          }
          case 106: {
            Description = input.ReadString();
            break;
          }
          case 112: {
            Sfu = input.ReadBool();
            break;
          }
          case 120: {
            Sip = input.ReadBool();
            break;
          }
          // The switch matches the decoded tag value, so field 16 as a string appears as 130 here,
          // not as the two raw bytes used in WriteTo.
          case 130: {
            CreatedBy = input.ReadString();
            break;
          }
          case 136: {
            CategoryId = input.ReadInt32();
            break;
          }
          case 144: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 152: {
            IsPooled = input.ReadBool();
            break;
          }
          case 160: {
            ListenOnly = input.ReadBool();
            break;
          }
          // Tag 170 is field 21 as length-delimited (21 << 3 | 2), holding a string wrapper; an
          // empty decoded value only fills an absent ApprovalStatus.
          case 170: {
            string value = _single_approvalStatus_codec.Read(input);
            if (approvalStatus_ == null || value != "") {
              ApprovalStatus = value;
            }
            break;
          }
          case 176: {
            GlobalMuteExcluded = input.ReadBool();
            break;
          }
          case 184: {
            CreatedByFirmID = input.ReadInt64();
            break;
          }
          case 192: {
            RegionId = input.ReadInt64();
            break;
          }
        }
      }
    }

    /// <summary>
    /// Each wrapper codec is built with its full tag (field number &lt;&lt; 3 | 2), so the same
    /// codec reads, writes and sizes the tag along with the wrapper message body.
    /// </summary>
    private static readonly pb::FieldCodec<int?> _single_encryption_codec = pb::FieldCodec.ForStructWrapper<int>(58);
    private static readonly pb::FieldCodec<long?> _single_groupId_codec = pb::FieldCodec.ForStructWrapper<long>(90);
    /// <summary>
    /// Class wrappers use null for absent, matching the string backing fields that start as null.
    /// </summary>
    private static readonly pb::FieldCodec<string> _single_groupName_codec = pb::FieldCodec.ForClassWrapper<string>(98);
    private static readonly pb::FieldCodec<string> _single_approvalStatus_codec = pb::FieldCodec.ForClassWrapper<string>(170);
  }

}

#endregion Designer generated code

/*
 * Defines two protobuf message classes: a per-connection record and a page wrapper that holds a
 * list of those records. The record holds scalar fields, two Timestamp messages, a repeated list
 * of user-info messages and a string-to-uint map. The wrapper holds a version, a total and a
 * repeated list of records. Each class reads and writes the protobuf wire format through WriteTo,
 * CalculateSize and MergeFrom, and deep-copies itself through its copy constructor. Fields at
 * their default value (0, false, empty string, null) are left out when writing and are ignored
 * when merging. Tags the reader does not recognise are kept in _unknownFields and written back
 * out.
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
  /// search view message for non-multicast TV/COLLAB_AUDIO connections
  /// </summary>
  public sealed class NonMulticastTVAudioConnectionWithUsersProto : pb::IMessage<NonMulticastTVAudioConnectionWithUsersProto>
      , pb::IDeepCloneable<NonMulticastTVAudioConnectionWithUsersProto>
  {
    /// <summary>
    /// The parser's factory makes an empty instance, and the parser then fills it through
    /// MergeFrom(CodedInputStream), so parsing starts from all-default fields.
    /// </summary>
    private static readonly pb::MessageParser<NonMulticastTVAudioConnectionWithUsersProto> _parser = new pb::MessageParser<NonMulticastTVAudioConnectionWithUsersProto>(() => new NonMulticastTVAudioConnectionWithUsersProto());
    /// <summary>
    /// Stays null until an unrecognised tag is read or merged in. Equals, GetHashCode, WriteTo and
    /// CalculateSize all handle the null case.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<NonMulticastTVAudioConnectionWithUsersProto> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Takes the entry at index 1 of the reflection class's message list. If the messages in the
      // schema are reordered, this index and the one used by the other class no longer point at
      // the right types.
      get { return global::DrariRia.Dto.NonMulticastTvAudioConnectionSearchReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NonMulticastTVAudioConnectionWithUsersProto() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NonMulticastTVAudioConnectionWithUsersProto(NonMulticastTVAudioConnectionWithUsersProto other) : this() {
      // Strings and scalars are copied by assignment, and strings are immutable. Timestamps, the
      // repeated list and the map are cloned, so the copy shares no mutable message state with the
      // source.
      messageVersion_ = other.messageVersion_;
      firmId_ = other.firmId_;
      vcId_ = other.vcId_;
      c9RefNum_ = other.c9RefNum_;
      vcInstId_ = other.vcInstId_;
      buttonLabel_ = other.buttonLabel_;
      sfu_ = other.sfu_;
      listenOnly_ = other.listenOnly_;
      createdBy_ = other.createdBy_;
      // A null timestamp stays null in the copy, so the field's absence carries over.
      provisionDate_ = other.provisionDate_ != null ? other.provisionDate_.Clone() : null;
      lastUpdated_ = other.lastUpdated_ != null ? other.lastUpdated_.Clone() : null;
      description_ = other.description_;
      firmName_ = other.firmName_;
      // RepeatedField.Clone clones each user-info element, so editing a user in the copy leaves
      // the source unchanged.
      userInfo_ = other.userInfo_.Clone();
      maxSfuUsersPerRegion_ = other.maxSfuUsersPerRegion_.Clone();
      sfuModeType_ = other.sfuModeType_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NonMulticastTVAudioConnectionWithUsersProto Clone() {
      return new NonMulticastTVAudioConnectionWithUsersProto(this);
    }

    /// <summary>Field number for the "message_version" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    /// <summary>Field number for the "firmId" field.</summary>
    public const int FirmIdFieldNumber = 2;
    private long firmId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long FirmId {
      get { return firmId_; }
      set {
        firmId_ = value;
      }
    }

    /// <summary>Field number for the "vcId" field.</summary>
    public const int VcIdFieldNumber = 3;
    private int vcId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int VcId {
      get { return vcId_; }
      set {
        vcId_ = value;
      }
    }

    /// <summary>Field number for the "c9RefNum" field.</summary>
    public const int C9RefNumFieldNumber = 4;
    /// <summary>
    /// Starts as "" rather than null, and the setter throws on null through CheckNotNull. The
    /// Length checks in GetHashCode, WriteTo, CalculateSize and MergeFrom depend on the value never
    /// being null.
    /// </summary>
    private string c9RefNum_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string C9RefNum {
      get { return c9RefNum_; }
      set {
        c9RefNum_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "vcInstId" field.</summary>
    public const int VcInstIdFieldNumber = 5;
    private int vcInstId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int VcInstId {
      get { return vcInstId_; }
      set {
        vcInstId_ = value;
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

    /// <summary>Field number for the "sfu" field.</summary>
    public const int SfuFieldNumber = 7;
    private bool sfu_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Sfu {
      get { return sfu_; }
      set {
        sfu_ = value;
      }
    }

    /// <summary>Field number for the "listenOnly" field.</summary>
    public const int ListenOnlyFieldNumber = 8;
    private bool listenOnly_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool ListenOnly {
      get { return listenOnly_; }
      set {
        listenOnly_ = value;
      }
    }

    /// <summary>Field number for the "createdBy" field.</summary>
    public const int CreatedByFieldNumber = 9;
    private string createdBy_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string CreatedBy {
      get { return createdBy_; }
      set {
        createdBy_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "provisionDate" field.</summary>
    public const int ProvisionDateFieldNumber = 10;
    /// <summary>
    /// A message-typed field: null means absent, so unlike the scalars it has real presence. The
    /// setter accepts null, which clears the field.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp provisionDate_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp ProvisionDate {
      get { return provisionDate_; }
      set {
        provisionDate_ = value;
      }
    }

    /// <summary>Field number for the "lastUpdated" field.</summary>
    public const int LastUpdatedFieldNumber = 11;
    private global::Google.Protobuf.WellKnownTypes.Timestamp lastUpdated_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp LastUpdated {
      get { return lastUpdated_; }
      set {
        lastUpdated_ = value;
      }
    }

    /// <summary>Field number for the "description" field.</summary>
    public const int DescriptionFieldNumber = 12;
    private string description_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "firmName" field.</summary>
    public const int FirmNameFieldNumber = 13;
    private string firmName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string FirmName {
      get { return firmName_; }
      set {
        firmName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "userInfo" field.</summary>
    public const int UserInfoFieldNumber = 14;
    /// <summary>
    /// Tag 114 is field 14 shifted left by 3, ORed with wire type 2 (length-delimited): 14*8+2 =
    /// 114. It must match case 114 in the reader.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.NonMulticastTVAudioConnectionUserInfoProto> _repeated_userInfo_codec
        = pb::FieldCodec.ForMessage(114, global::DrariRia.Dto.NonMulticastTVAudioConnectionUserInfoProto.Parser);
    /// <summary>
    /// Readonly and exposed only through a getter, so callers change the list's contents but never
    /// replace the list, and it is never null.
    /// </summary>
    private readonly pbc::RepeatedField<global::DrariRia.Dto.NonMulticastTVAudioConnectionUserInfoProto> userInfo_ = new pbc::RepeatedField<global::DrariRia.Dto.NonMulticastTVAudioConnectionUserInfoProto>();
    /// <summary>
    /// Users in the connection
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::DrariRia.Dto.NonMulticastTVAudioConnectionUserInfoProto> UserInfo {
      get { return userInfo_; }
    }

    /// <summary>Field number for the "maxSfuUsersPerRegion" field.</summary>
    public const int MaxSfuUsersPerRegionFieldNumber = 15;
    /// <summary>
    /// Each map entry is written as a nested message. The key uses tag 10 (field 1,
    /// length-delimited), the value uses tag 16 (field 2, varint), and each entry uses tag 122
    /// (15*8+2). The defaults are "" and 0.
    /// </summary>
    private static readonly pbc::MapField<string, uint>.Codec _map_maxSfuUsersPerRegion_codec
        = new pbc::MapField<string, uint>.Codec(pb::FieldCodec.ForString(10, ""), pb::FieldCodec.ForUInt32(16, 0), 122);
    private readonly pbc::MapField<string, uint> maxSfuUsersPerRegion_ = new pbc::MapField<string, uint>();
    /// <summary>
    /// Sfu user max counts
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::MapField<string, uint> MaxSfuUsersPerRegion {
      get { return maxSfuUsersPerRegion_; }
    }

    /// <summary>Field number for the "sfuModeType" field.</summary>
    public const int SfuModeTypeFieldNumber = 16;
    /// <summary>
    /// Field 16 is the first field whose tag, 16*8+2 = 130, does not fit in one varint byte. That
    /// is why its write, size and read paths differ from the other fields.
    /// </summary>
    private string sfuModeType_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string SfuModeType {
      get { return sfuModeType_; }
      set {
        sfuModeType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as NonMulticastTVAudioConnectionWithUsersProto);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(NonMulticastTVAudioConnectionWithUsersProto other) {
      // A null argument, which is also what a non-matching type becomes through the object
      // overload, is never equal. The same reference is equal without checking any fields.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      if (FirmId != other.FirmId) return false;
      if (VcId != other.VcId) return false;
      if (C9RefNum != other.C9RefNum) return false;
      if (VcInstId != other.VcInstId) return false;
      if (ButtonLabel != other.ButtonLabel) return false;
      if (Sfu != other.Sfu) return false;
      if (ListenOnly != other.ListenOnly) return false;
      if (CreatedBy != other.CreatedBy) return false;
      // object.Equals treats two null timestamps as equal and one null against one set as unequal,
      // then falls back to Timestamp's value equality.
      if (!object.Equals(ProvisionDate, other.ProvisionDate)) return false;
      if (!object.Equals(LastUpdated, other.LastUpdated)) return false;
      if (Description != other.Description) return false;
      if (FirmName != other.FirmName) return false;
      // The user list compares element by element in order. The map compares by key and value
      // regardless of insertion order.
      if(!userInfo_.Equals(other.userInfo_)) return false;
      if (!MaxSfuUsersPerRegion.Equals(other.MaxSfuUsersPerRegion)) return false;
      if (SfuModeType != other.SfuModeType) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in only the fields that are not at their default. A field at its
      // default therefore adds the same amount as an absent field, which matches the way
      // serialisation skips defaults.
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (FirmId != 0L) hash ^= FirmId.GetHashCode();
      if (VcId != 0) hash ^= VcId.GetHashCode();
      if (C9RefNum.Length != 0) hash ^= C9RefNum.GetHashCode();
      if (VcInstId != 0) hash ^= VcInstId.GetHashCode();
      if (ButtonLabel.Length != 0) hash ^= ButtonLabel.GetHashCode();
      if (Sfu != false) hash ^= Sfu.GetHashCode();
      if (ListenOnly != false) hash ^= ListenOnly.GetHashCode();
      if (CreatedBy.Length != 0) hash ^= CreatedBy.GetHashCode();
      if (provisionDate_ != null) hash ^= ProvisionDate.GetHashCode();
      if (lastUpdated_ != null) hash ^= LastUpdated.GetHashCode();
      if (Description.Length != 0) hash ^= Description.GetHashCode();
      if (FirmName.Length != 0) hash ^= FirmName.GetHashCode();
      hash ^= userInfo_.GetHashCode();
      hash ^= MaxSfuUsersPerRegion.GetHashCode();
      if (SfuModeType.Length != 0) hash ^= SfuModeType.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Returns the message as diagnostic JSON.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Writes fields in ascending field-number order, each as a tag followed by its value. Tag 8
      // is field 1 with wire type 0 (varint).
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      if (FirmId != 0L) {
        output.WriteRawTag(16);
        output.WriteInt64(FirmId);
      }
      if (VcId != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(VcId);
      }
      if (C9RefNum.Length != 0) {
        // Tag 34 = 4*8+2, a length-delimited string. WriteString writes the UTF-8 byte length
        // first.
        output.WriteRawTag(34);
        output.WriteString(C9RefNum);
      }
      if (VcInstId != 0) {
        output.WriteRawTag(40);
        output.WriteInt32(VcInstId);
      }
      if (ButtonLabel.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(ButtonLabel);
      }
      if (Sfu != false) {
        output.WriteRawTag(56);
        output.WriteBool(Sfu);
      }
      if (ListenOnly != false) {
        output.WriteRawTag(64);
        output.WriteBool(ListenOnly);
      }
      if (CreatedBy.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(CreatedBy);
      }
      if (provisionDate_ != null) {
        // Tag 82 = 10*8+2. WriteMessage writes the Timestamp's size prefix and then its body.
        output.WriteRawTag(82);
        output.WriteMessage(ProvisionDate);
      }
      if (lastUpdated_ != null) {
        output.WriteRawTag(90);
        output.WriteMessage(LastUpdated);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(Description);
      }
      if (FirmName.Length != 0) {
        output.WriteRawTag(106);
        output.WriteString(FirmName);
      }
      // Writes each user with tag 114 and then the map entries with tag 122. Nothing is written
      // when either collection is empty.
      userInfo_.WriteTo(output, _repeated_userInfo_codec);
      maxSfuUsersPerRegion_.WriteTo(output, _map_maxSfuUsersPerRegion_codec);
      if (SfuModeType.Length != 0) {
        // Writes the two-byte varint of 130: 130 is 0b1_0000010, which gives the bytes 0x82 (130)
        // and 0x01. So the raw bytes (130, 1) encode tag 130.
        output.WriteRawTag(130, 1);
        output.WriteString(SfuModeType);
      }
      // Unknown fields go last, so a message parsed and written again keeps data this class does
      // not model.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Must match WriteTo byte for byte, because a size prefix on a nested message is taken from
      // this value. Each "1 +" below is the one-byte tag.
      int size = 0;
      if (MessageVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (FirmId != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(FirmId);
      }
      if (VcId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(VcId);
      }
      if (C9RefNum.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(C9RefNum);
      }
      if (VcInstId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(VcInstId);
      }
      if (ButtonLabel.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ButtonLabel);
      }
      if (Sfu != false) {
        // A bool costs one tag byte plus one value byte, because true encodes as the single varint
        // byte 1.
        size += 1 + 1;
      }
      if (ListenOnly != false) {
        size += 1 + 1;
      }
      if (CreatedBy.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(CreatedBy);
      }
      if (provisionDate_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ProvisionDate);
      }
      if (lastUpdated_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LastUpdated);
      }
      if (Description.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Description);
      }
      if (FirmName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FirmName);
      }
      size += userInfo_.CalculateSize(_repeated_userInfo_codec);
      size += maxSfuUsersPerRegion_.CalculateSize(_map_maxSfuUsersPerRegion_codec);
      if (SfuModeType.Length != 0) {
        // The 2 accounts for the two-byte tag of field 16 written in WriteTo.
        size += 2 + pb::CodedOutputStream.ComputeStringSize(SfuModeType);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(NonMulticastTVAudioConnectionWithUsersProto other) {
      // Merging null leaves this message unchanged.
      if (other == null) {
        return;
      }
      // Only values that are not at their default overwrite. For example, if other.FirmId is 0 and
      // this FirmId is 7, the result stays 7. A field therefore cannot be reset to its default
      // through a merge.
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      if (other.FirmId != 0L) {
        FirmId = other.FirmId;
      }
      if (other.VcId != 0) {
        VcId = other.VcId;
      }
      if (other.C9RefNum.Length != 0) {
        C9RefNum = other.C9RefNum;
      }
      if (other.VcInstId != 0) {
        VcInstId = other.VcInstId;
      }
      if (other.ButtonLabel.Length != 0) {
        ButtonLabel = other.ButtonLabel;
      }
      if (other.Sfu != false) {
        Sfu = other.Sfu;
      }
      if (other.ListenOnly != false) {
        ListenOnly = other.ListenOnly;
      }
      if (other.CreatedBy.Length != 0) {
        CreatedBy = other.CreatedBy;
      }
      if (other.provisionDate_ != null) {
        // When the other timestamp is set, it is merged into this one, and an empty instance is
        // created first if this one is absent. An existing timestamp is merged into rather than
        // replaced, so its seconds and nanos follow the same rule that only non-default values
        // overwrite.
        if (provisionDate_ == null) {
          ProvisionDate = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        ProvisionDate.MergeFrom(other.ProvisionDate);
      }
      if (other.lastUpdated_ != null) {
        if (lastUpdated_ == null) {
          LastUpdated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        LastUpdated.MergeFrom(other.LastUpdated);
      }
      if (other.Description.Length != 0) {
        Description = other.Description;
      }
      if (other.FirmName.Length != 0) {
        FirmName = other.FirmName;
      }
      // Other's users are appended after the existing ones, and duplicates are kept. In the map,
      // other's keys overwrite matching keys and the remaining keys stay.
      userInfo_.Add(other.userInfo_);
      maxSfuUsersPerRegion_.MergeFrom(other.maxSfuUsersPerRegion_);
      if (other.SfuModeType.Length != 0) {
        SfuModeType = other.SfuModeType;
      }
      // Combines both sets of unknown fields, keeping this one's and adding other's.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length limit, which ends the
      // loop. Fields may arrive in any order.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed is stored. This includes a known field number arriving with a
            // different wire type, because the cases match the whole tag value.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 16: {
            FirmId = input.ReadInt64();
            break;
          }
          case 24: {
            VcId = input.ReadInt32();
            break;
          }
          case 34: {
            C9RefNum = input.ReadString();
            break;
          }
          case 40: {
            VcInstId = input.ReadInt32();
            break;
          }
          case 50: {
            ButtonLabel = input.ReadString();
            break;
          }
          case 56: {
            Sfu = input.ReadBool();
            break;
          }
          case 64: {
            ListenOnly = input.ReadBool();
            break;
          }
          case 74: {
            CreatedBy = input.ReadString();
            break;
          }
          case 82: {
            if (provisionDate_ == null) {
              ProvisionDate = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            // ReadMessage merges into the existing timestamp. If tag 82 appears twice, the second
            // occurrence merges over the first instead of replacing it.
            input.ReadMessage(ProvisionDate);
            break;
          }
          case 90: {
            if (lastUpdated_ == null) {
              LastUpdated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(LastUpdated);
            break;
          }
          case 98: {
            Description = input.ReadString();
            break;
          }
          case 106: {
            FirmName = input.ReadString();
            break;
          }
          case 114: {
            // Each occurrence of tag 114 parses one user message and appends it, so the list grows
            // in wire order.
            userInfo_.AddEntriesFrom(input, _repeated_userInfo_codec);
            break;
          }
          case 122: {
            // Reads one map entry per occurrence. A later entry with a key already present
            // replaces that key's value.
            maxSfuUsersPerRegion_.AddEntriesFrom(input, _map_maxSfuUsersPerRegion_codec);
            break;
          }
          // ReadTag returns the decoded tag value, so the two wire bytes (130, 1) arrive here as
          // the single value 130.
          case 130: {
            SfuModeType = input.ReadString();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Wraps a page of connection records. Total is its own field set by whoever fills the message,
  /// and nothing here derives it from or checks it against the number of Searchviews.
  /// </summary>
  public sealed class NonMulticastTVAudioConnectionsSearchViewProto : pb::IMessage<NonMulticastTVAudioConnectionsSearchViewProto>
      , pb::IDeepCloneable<NonMulticastTVAudioConnectionsSearchViewProto>
  {
    private static readonly pb::MessageParser<NonMulticastTVAudioConnectionsSearchViewProto> _parser = new pb::MessageParser<NonMulticastTVAudioConnectionsSearchViewProto>(() => new NonMulticastTVAudioConnectionsSearchViewProto());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<NonMulticastTVAudioConnectionsSearchViewProto> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 2 in the same reflection message list; it shifts if the schema order changes.
      get { return global::DrariRia.Dto.NonMulticastTvAudioConnectionSearchReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NonMulticastTVAudioConnectionsSearchViewProto() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NonMulticastTVAudioConnectionsSearchViewProto(NonMulticastTVAudioConnectionsSearchViewProto other) : this() {
      messageVersion_ = other.messageVersion_;
      total_ = other.total_;
      // Clones each contained connection record deeply, including its users, map and timestamps.
      searchviews_ = other.searchviews_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NonMulticastTVAudioConnectionsSearchViewProto Clone() {
      return new NonMulticastTVAudioConnectionsSearchViewProto(this);
    }

    /// <summary>Field number for the "message_version" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    /// <summary>Field number for the "total" field.</summary>
    public const int TotalFieldNumber = 2;
    /// <summary>
    /// A 64-bit count that is independent of Searchviews.Count. It can exceed the number of records
    /// carried when only part of a result set is sent.
    /// </summary>
    private long total_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long Total {
      get { return total_; }
      set {
        total_ = value;
      }
    }

    /// <summary>Field number for the "searchviews" field.</summary>
    public const int SearchviewsFieldNumber = 3;
    /// <summary>
    /// Tag 26 = 3*8+2. Each record is written as a length-delimited nested message using the
    /// record's parser above.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.NonMulticastTVAudioConnectionWithUsersProto> _repeated_searchviews_codec
        = pb::FieldCodec.ForMessage(26, global::DrariRia.Dto.NonMulticastTVAudioConnectionWithUsersProto.Parser);
    private readonly pbc::RepeatedField<global::DrariRia.Dto.NonMulticastTVAudioConnectionWithUsersProto> searchviews_ = new pbc::RepeatedField<global::DrariRia.Dto.NonMulticastTVAudioConnectionWithUsersProto>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::DrariRia.Dto.NonMulticastTVAudioConnectionWithUsersProto> Searchviews {
      get { return searchviews_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as NonMulticastTVAudioConnectionsSearchViewProto);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(NonMulticastTVAudioConnectionsSearchViewProto other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      if (Total != other.Total) return false;
      // The record lists must match element for element in the same order, and each element is
      // compared with the record's full Equals.
      if(!searchviews_.Equals(other.searchviews_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (Total != 0L) hash ^= Total.GetHashCode();
      hash ^= searchviews_.GetHashCode();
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
      if (Total != 0L) {
        output.WriteRawTag(16);
        output.WriteInt64(Total);
      }
      // Writes each record with tag 26, with its length taken from that record's CalculateSize. An
      // empty list writes nothing.
      searchviews_.WriteTo(output, _repeated_searchviews_codec);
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
      if (Total != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Total);
      }
      // Adds, for each record, the tag byte, the length prefix and the record's own CalculateSize.
      size += searchviews_.CalculateSize(_repeated_searchviews_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(NonMulticastTVAudioConnectionsSearchViewProto other) {
      if (other == null) {
        return;
      }
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      if (other.Total != 0L) {
        Total = other.Total;
      }
      // Other's records are appended after the existing ones and never deduplicated. Total is
      // overwritten only when other's value is not zero.
      searchviews_.Add(other.searchviews_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Reads tag by tag until the end of the input. Tags 8 and 16 overwrite, tag 26 appends, and
      // any other tag goes into _unknownFields.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 16: {
            Total = input.ReadInt64();
            break;
          }
          case 26: {
            // Each occurrence parses exactly one record and appends it, so a page of N records
            // carries N tag-26 entries.
            searchviews_.AddEntriesFrom(input, _repeated_searchviews_codec);
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code

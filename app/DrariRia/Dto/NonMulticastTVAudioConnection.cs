/*
 * Holds one non-multicast TV audio connection record as a protobuf message with seventeen fields:
 * version, flags, approval and invitation enums, ids, labels, two timestamps, firm details and a
 * subscriber count. It converts the record to and from the protobuf binary wire format. The
 * library sizes output with CalculateSize before calling WriteTo, so those two must agree field
 * for field. MergeFrom(CodedInputStream) is the reverse path and maps each wire tag back to a
 * property. Fields at their default value are not written, hashed or merged, and tags this type
 * does not recognise are kept in _unknownFields so they survive a parse-and-write round trip.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  public sealed partial class NonMulticastTVAudioConnection : pb::IMessage<NonMulticastTVAudioConnection>
      , global::System.IEquatable<NonMulticastTVAudioConnection>
      , pb::IDeepCloneable<NonMulticastTVAudioConnection>
  {
    /// <summary>
    /// Collects fields read from the wire whose tag matches no case in MergeFrom(CodedInputStream).
    /// It stays null until the first such field arrives, which is why its direct uses here check
    /// for null first.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>
    /// Each FieldNumber constant is a protobuf field number. The wire tag is that number times
    /// eight plus the wire type, so field 1 as a varint gives tag 8, and field 7 as a
    /// length-delimited string gives 7*8+2 = 58.
    /// </summary>
    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;
    public const int AllowFloatButtonFieldNumber = 2;
    private bool allowFloatButton_;
    public const int ApprovalStateFieldNumber = 3;
    /// <summary>
    /// ApprovalPending is both the starting value and the value that WriteTo, GetHashCode and
    /// MergeFrom treat as unset. A connection in that state sends no bytes for field 3, and a merge
    /// can never move another state back to it.
    /// </summary>
    private global::DrariRia.Dto.State approvalState_ = global::DrariRia.Dto.State.ApprovalPending;
    public const int InvitationStatusFieldNumber = 4;
    /// <summary>
    /// NonInvite works the same way for the invitation status: it is the starting value, it is
    /// skipped on write, and a source holding it is ignored by MergeFrom.
    /// </summary>
    private global::DrariRia.Dto.InvitationStatus invitationStatus_ = global::DrariRia.Dto.InvitationStatus.NonInvite;
    public const int FirmIdFieldNumber = 5;
    private long firmId_;
    public const int VcIdFieldNumber = 6;
    private int vcId_;
    public const int C9RefNumFieldNumber = 7;
    /// <summary>
    /// String fields start as empty rather than null, and their setters reject null, so the Length
    /// checks elsewhere need no null guard. An empty string counts as unset.
    /// </summary>
    private string c9RefNum_ = "";
    public const int VcInstIdFieldNumber = 8;
    private int vcInstId_;
    public const int ButtonLabelFieldNumber = 9;
    private string buttonLabel_ = "";
    public const int SfuFieldNumber = 10;
    private bool sfu_;
    public const int ListenOnlyFieldNumber = 11;
    private bool listenOnly_;
    public const int CreatedByFieldNumber = 12;
    private string createdBy_ = "";
    public const int ProvisionDateFieldNumber = 13;
    /// <summary>
    /// The two timestamps are the only fields that start null, and null means absent. Presence is
    /// decided by the reference, not the value, so a Timestamp holding zero seconds is still
    /// written.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp provisionDate_;
    public const int LastUpdatedFieldNumber = 14;
    private global::Google.Protobuf.WellKnownTypes.Timestamp lastUpdated_;
    public const int DescriptionFieldNumber = 15;
    private string description_ = "";
    public const int FirmNameFieldNumber = 16;
    private string firmName_ = "";
    public const int SubscribersFieldNumber = 17;
    private int subscribers_;

    /// <summary>
    /// Shared parser whose factory makes a fresh empty instance for each parse, which is then
    /// filled through MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<NonMulticastTVAudioConnection> _parser = new pb::MessageParser<NonMulticastTVAudioConnection>(() => new NonMulticastTVAudioConnection());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<NonMulticastTVAudioConnection> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Looks up position 0 among the message types of
      // NonMulticastTvAudioConnectionResponseReflection; the collection message in this namespace
      // reads position 1 of the same list.
      get { return global::DrariRia.Dto.NonMulticastTvAudioConnectionResponseReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NonMulticastTVAudioConnection() {
      // The copy constructor also runs this hook through this(), before any field is copied.
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NonMulticastTVAudioConnection(NonMulticastTVAudioConnection other) : this() {
      messageVersion_ = other.messageVersion_;
      allowFloatButton_ = other.allowFloatButton_;
      approvalState_ = other.approvalState_;
      invitationStatus_ = other.invitationStatus_;
      firmId_ = other.firmId_;
      vcId_ = other.vcId_;
      c9RefNum_ = other.c9RefNum_;
      vcInstId_ = other.vcInstId_;
      buttonLabel_ = other.buttonLabel_;
      sfu_ = other.sfu_;
      listenOnly_ = other.listenOnly_;
      createdBy_ = other.createdBy_;
      provisionDate_ = other.provisionDate_ != null ? other.provisionDate_.Clone() : null;
      lastUpdated_ = other.lastUpdated_ != null ? other.lastUpdated_.Clone() : null;
      description_ = other.description_;
      firmName_ = other.firmName_;
      subscribers_ = other.subscribers_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NonMulticastTVAudioConnection Clone() {
      // Defers to the copy constructor, so deep cloning and copy construction always produce the
      // same result.
      return new NonMulticastTVAudioConnection(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool AllowFloatButton {
      get { return allowFloatButton_; }
      set {
        allowFloatButton_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.State ApprovalState {
      get { return approvalState_; }
      set {
        approvalState_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.InvitationStatus InvitationStatus {
      get { return invitationStatus_; }
      set {
        invitationStatus_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long FirmId {
      get { return firmId_; }
      set {
        firmId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int VcId {
      get { return vcId_; }
      set {
        vcId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string C9RefNum {
      get { return c9RefNum_; }
      set {
        // CheckNotNull throws ArgumentNullException for null, which keeps every string field
        // non-null. To clear a string, assign "" instead.
        c9RefNum_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int VcInstId {
      get { return vcInstId_; }
      set {
        vcInstId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ButtonLabel {
      get { return buttonLabel_; }
      set {
        buttonLabel_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Sfu {
      get { return sfu_; }
      set {
        sfu_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool ListenOnly {
      get { return listenOnly_; }
      set {
        listenOnly_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string CreatedBy {
      get { return createdBy_; }
      set {
        createdBy_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp ProvisionDate {
      get { return provisionDate_; }
      // The setter stores the given reference, so the caller and the message then share that
      // Timestamp; assigning null marks the field absent.
      set {
        provisionDate_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp LastUpdated {
      get { return lastUpdated_; }
      set {
        lastUpdated_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Description {
      get { return description_; }
      set {
        description_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string FirmName {
      get { return firmName_; }
      set {
        firmName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Subscribers {
      get { return subscribers_; }
      set {
        subscribers_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The cast yields null for an object of any other type, and the typed overload answers null
      // with false.
      return Equals(other as NonMulticastTVAudioConnection);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(NonMulticastTVAudioConnection other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared in field-number order, and the first difference ends the check.
      // Strings use value equality through !=, and timestamps go through object.Equals, so two
      // nulls match while null against a value does not.
      if (MessageVersion != other.MessageVersion) return false;
      if (AllowFloatButton != other.AllowFloatButton) return false;
      if (ApprovalState != other.ApprovalState) return false;
      if (InvitationStatus != other.InvitationStatus) return false;
      if (FirmId != other.FirmId) return false;
      if (VcId != other.VcId) return false;
      if (C9RefNum != other.C9RefNum) return false;
      if (VcInstId != other.VcInstId) return false;
      if (ButtonLabel != other.ButtonLabel) return false;
      if (Sfu != other.Sfu) return false;
      if (ListenOnly != other.ListenOnly) return false;
      if (CreatedBy != other.CreatedBy) return false;
      if (!object.Equals(ProvisionDate, other.ProvisionDate)) return false;
      if (!object.Equals(LastUpdated, other.LastUpdated)) return false;
      if (Description != other.Description) return false;
      if (FirmName != other.FirmName) return false;
      if (Subscribers != other.Subscribers) return false;
      // Unknown fields count toward equality, so two messages with identical known fields still
      // differ if one carried an extra unrecognised field from the wire.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each field that differs from its default, so default
      // fields add nothing. Equal messages hold the same values and therefore get the same hash.
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (AllowFloatButton != false) hash ^= AllowFloatButton.GetHashCode();
      if (ApprovalState != global::DrariRia.Dto.State.ApprovalPending) hash ^= ApprovalState.GetHashCode();
      if (InvitationStatus != global::DrariRia.Dto.InvitationStatus.NonInvite) hash ^= InvitationStatus.GetHashCode();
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
      if (Subscribers != 0) hash ^= Subscribers.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Produces a JSON rendering through JsonFormatter.ToDiagnosticString, which suits logs and
      // debugging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Fields are written in ascending field-number order, each as a tag followed by its value,
      // and only when not at default. A message with every field at default writes nothing except
      // its unknown fields.
      if (MessageVersion != 0) {
        // Tag 8 is field 1 with wire type 0 (varint): 1*8+0.
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      if (AllowFloatButton != false) {
        output.WriteRawTag(16);
        output.WriteBool(AllowFloatButton);
      }
      if (ApprovalState != global::DrariRia.Dto.State.ApprovalPending) {
        output.WriteRawTag(24);
        output.WriteEnum((int) ApprovalState);
      }
      if (InvitationStatus != global::DrariRia.Dto.InvitationStatus.NonInvite) {
        output.WriteRawTag(32);
        output.WriteEnum((int) InvitationStatus);
      }
      if (FirmId != 0L) {
        output.WriteRawTag(40);
        output.WriteInt64(FirmId);
      }
      if (VcId != 0) {
        output.WriteRawTag(48);
        output.WriteInt32(VcId);
      }
      if (C9RefNum.Length != 0) {
        // Tag 58 is field 7 with wire type 2 (length-delimited): 7*8+2. It is followed by the
        // UTF-8 byte count and then the bytes.
        output.WriteRawTag(58);
        output.WriteString(C9RefNum);
      }
      if (VcInstId != 0) {
        output.WriteRawTag(64);
        output.WriteInt32(VcInstId);
      }
      if (ButtonLabel.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(ButtonLabel);
      }
      if (Sfu != false) {
        output.WriteRawTag(80);
        output.WriteBool(Sfu);
      }
      if (ListenOnly != false) {
        output.WriteRawTag(88);
        output.WriteBool(ListenOnly);
      }
      if (CreatedBy.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(CreatedBy);
      }
      if (provisionDate_ != null) {
        // Tag 106 is field 13 with wire type 2, so the Timestamp is written as a nested message
        // prefixed with its length.
        output.WriteRawTag(106);
        output.WriteMessage(ProvisionDate);
      }
      if (lastUpdated_ != null) {
        output.WriteRawTag(114);
        output.WriteMessage(LastUpdated);
      }
      if (Description.Length != 0) {
        output.WriteRawTag(122);
        output.WriteString(Description);
      }
      if (FirmName.Length != 0) {
        // Field 16 with wire type 2 gives tag 16*8+2 = 130. That exceeds the seven payload bits of
        // one varint byte, so the tag is written as two bytes, 130 and 1 (0x82 0x01).
        output.WriteRawTag(130, 1);
        output.WriteString(FirmName);
      }
      if (Subscribers != 0) {
        // Field 17 as a varint gives tag 17*8+0 = 136, which again takes two varint bytes, 136 and
        // 1.
        output.WriteRawTag(136, 1);
        output.WriteInt32(Subscribers);
      }
      if (_unknownFields != null) {
        // Unknown fields go out after all known fields, so fields this type could not decode are
        // passed on rather than dropped.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Returns the byte count WriteTo will produce, so every branch here must match its branch
      // there. Each term is the tag length plus the encoded value length.
      int size = 0;
      if (MessageVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (AllowFloatButton != false) {
        // A bool is a single-byte varint, 0 or 1, so each one costs the tag byte plus one.
        size += 1 + 1;
      }
      if (ApprovalState != global::DrariRia.Dto.State.ApprovalPending) {
        // Enums are sized as varints of their int value; a negative value would take ten bytes.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ApprovalState);
      }
      if (InvitationStatus != global::DrariRia.Dto.InvitationStatus.NonInvite) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) InvitationStatus);
      }
      if (FirmId != 0L) {
        // For example, a FirmId of 300 encodes as two varint bytes, so this adds 1 + 2 = 3.
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(FirmId);
      }
      if (VcId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(VcId);
      }
      if (C9RefNum.Length != 0) {
        // ComputeStringSize includes the length prefix. A five-character ASCII value costs 1 + 5
        // bytes, and the tag makes it 7.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(C9RefNum);
      }
      if (VcInstId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(VcInstId);
      }
      if (ButtonLabel.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ButtonLabel);
      }
      if (Sfu != false) {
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
        // Fields 16 and 17 add 2 for the tag because their tags need two varint bytes, matching
        // the WriteRawTag(130, 1) and WriteRawTag(136, 1) calls.
        size += 2 + pb::CodedOutputStream.ComputeStringSize(FirmName);
      }
      if (Subscribers != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(Subscribers);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(NonMulticastTVAudioConnection other) {
      // A null source is ignored rather than rejected.
      if (other == null) {
        return;
      }
      // Scalars and strings are copied only when the source value is not the default, so merging
      // can set a field but never clear it. Merging a source with Sfu false into a target with Sfu
      // true leaves it true.
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      if (other.AllowFloatButton != false) {
        AllowFloatButton = other.AllowFloatButton;
      }
      if (other.ApprovalState != global::DrariRia.Dto.State.ApprovalPending) {
        ApprovalState = other.ApprovalState;
      }
      if (other.InvitationStatus != global::DrariRia.Dto.InvitationStatus.NonInvite) {
        InvitationStatus = other.InvitationStatus;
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
        // A missing target timestamp is created first, and then the source is merged into it. An
        // existing target Timestamp is therefore updated in place rather than replaced, and any
        // holder of that object sees the change.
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
      if (other.Subscribers != 0) {
        Subscribers = other.Subscribers;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length-limited message, which
      // ends the loop. The switch is on the full tag (field number and wire type together), so a
      // known field arriving with an unexpected wire type falls to default and is kept as unknown.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // Each case overwrites the field, so when the same field appears twice in the input
            // the later value wins.
            MessageVersion = input.ReadInt32();
            break;
          }
          case 16: {
            AllowFloatButton = input.ReadBool();
            break;
          }
          case 24: {
            // The raw int is cast to the enum without a range check, so a number with no named
            // State member is kept as that number and written back unchanged.
            ApprovalState = (global::DrariRia.Dto.State) input.ReadEnum();
            break;
          }
          case 32: {
            InvitationStatus = (global::DrariRia.Dto.InvitationStatus) input.ReadEnum();
            break;
          }
          case 40: {
            FirmId = input.ReadInt64();
            break;
          }
          case 48: {
            VcId = input.ReadInt32();
            break;
          }
          case 58: {
            C9RefNum = input.ReadString();
            break;
          }
          case 64: {
            VcInstId = input.ReadInt32();
            break;
          }
          case 74: {
            ButtonLabel = input.ReadString();
            break;
          }
          case 80: {
            Sfu = input.ReadBool();
            break;
          }
          case 88: {
            ListenOnly = input.ReadBool();
            break;
          }
          case 98: {
            CreatedBy = input.ReadString();
            break;
          }
          case 106: {
            // A repeated occurrence of field 13 merges into the Timestamp already present instead
            // of replacing it.
            if (provisionDate_ == null) {
              ProvisionDate = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(ProvisionDate);
            break;
          }
          case 114: {
            if (lastUpdated_ == null) {
              LastUpdated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(LastUpdated);
            break;
          }
          case 122: {
            Description = input.ReadString();
            break;
          }
          case 130: {
            // Case 130 is the decoded value of the two-byte tag for field 16, the same tag WriteTo
            // emits as bytes 130, 1.
            FirmName = input.ReadString();
            break;
          }
          case 136: {
            Subscribers = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code

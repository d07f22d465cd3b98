/*
 * Defines two protobuf messages: a single user extension record with seventeen scalar and string
 * fields, and a container holding a list of those records plus a message version. Each message
 * serializes itself with WriteTo after CalculateSize has given the byte count, and reads itself
 * back through its static Parser, which creates an empty instance and fills it with MergeFrom from
 * a CodedInputStream. Fields equal to their default (0, false or "") are skipped when writing,
 * hashing and merging. Tags this code does not recognize are kept in _unknownFields, so a
 * read-then-write round trip preserves them.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  #region Messages
  /// <summary>Generated from: log/pbx_user_extension.proto</summary>
  public sealed class PbxUserExtension :
      pb::IMessage<PbxUserExtension>
  {
    /// <summary>
    /// One shared parser per type; its factory returns a fresh empty instance, which the parser
    /// then fills by calling MergeFrom on the input.
    /// </summary>
    private static readonly pb::MessageParser<PbxUserExtension> _parser = new pb::MessageParser<PbxUserExtension>(() => new PbxUserExtension());
    /// <summary>
    /// Stays null until an unrecognized tag is read or a merge brings unknown data in; every method
    /// below checks for null before using it.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<PbxUserExtension> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 0 picks this message out of the file descriptor's message list; the container type
      // below uses index 1, so both indexes must follow the order of messages in that descriptor.
      get { return global::DrariRia.Dto.PbxUserExtensionReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PbxUserExtension() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PbxUserExtension(PbxUserExtension other) : this() {
      // Strings are immutable and all other fields are value types, so plain assignment gives an
      // independent copy; only the unknown-field set needs a real clone.
      id_ = other.id_;
      userId_ = other.userId_;
      extension_ = other.extension_;
      displayName_ = other.displayName_;
      isOutboundChannel_ = other.isOutboundChannel_;
      iHoldRecallEnabled_ = other.iHoldRecallEnabled_;
      uHoldRecallEnabled_ = other.uHoldRecallEnabled_;
      ringVolume_ = other.ringVolume_;
      buttonBoardFloat_ = other.buttonBoardFloat_;
      toastMessage_ = other.toastMessage_;
      ringCadence_ = other.ringCadence_;
      ringtone_ = other.ringtone_;
      priority_ = other.priority_;
      numberOfAppearances_ = other.numberOfAppearances_;
      buttonLabel_ = other.buttonLabel_;
      volume_ = other.volume_;
      remoteActiveFloat_ = other.remoteActiveFloat_;
      // Cloning the unknown fields keeps a later merge into this copy from changing the source
      // object.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PbxUserExtension Clone() {
      return new PbxUserExtension(this);
    }

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 1;
    private ulong id_;
    /// <summary>
    ///identifier
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    /// <summary>Field number for the "userId" field.</summary>
    public const int UserIdFieldNumber = 2;
    private uint userId_;
    /// <summary>
    ///**
    /// userId:
    /// user id this extension is associated to. see com.c9tec.model.User
    ///
    /// Type: Number
    /// Field access: read/write
    /// Field Name: userId
    /// Clarification: n/a
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint UserId {
      get { return userId_; }
      set {
        userId_ = value;
      }
    }

    /// <summary>Field number for the "extension" field.</summary>
    public const int ExtensionFieldNumber = 3;
    /// <summary>
    /// String fields start as "" rather than null, so Length checks in WriteTo, CalculateSize and
    /// GetHashCode never meet a null.
    /// </summary>
    private string extension_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Extension {
      get { return extension_; }
      set {
        // Null is rejected with an ArgumentNullException, which keeps the non-null rule that the
        // Length checks depend on.
        extension_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "displayName" field.</summary>
    public const int DisplayNameFieldNumber = 4;
    private string displayName_ = "";
    /// <summary>
    ///**
    /// displayName:
    /// the display name. this could be the user name or group name.
    ///
    /// Type: String
    /// Field access: read
    /// Units: n/a
    /// possible values: any string
    /// default value: ""
    /// Field Name: displayName
    /// Clarification: n/a
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DisplayName {
      get { return displayName_; }
      set {
        displayName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "isOutboundChannel" field.</summary>
    public const int IsOutboundChannelFieldNumber = 5;
    private uint isOutboundChannel_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint IsOutboundChannel {
      get { return isOutboundChannel_; }
      set {
        isOutboundChannel_ = value;
      }
    }

    /// <summary>Field number for the "iHoldRecallEnabled" field.</summary>
    public const int IHoldRecallEnabledFieldNumber = 6;
    private bool iHoldRecallEnabled_;
    /// <summary>
    ///**checked
    /// iHoldRecallEnabled:
    /// indication if the im extension has recall enabled.
    ///
    /// Type: Boolean
    /// Field access: read/write
    /// Units: n/a
    /// possible values: true,false
    /// default value: false
    /// Field Name: iHoldRecallEnabled
    /// Clarification: n/a
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool IHoldRecallEnabled {
      get { return iHoldRecallEnabled_; }
      set {
        iHoldRecallEnabled_ = value;
      }
    }

    /// <summary>Field number for the "uHoldRecallEnabled" field.</summary>
    public const int UHoldRecallEnabledFieldNumber = 7;
    private bool uHoldRecallEnabled_;
    /// <summary>
    ///**checked
    /// uHoldRecallEnabled:
    /// unknown.
    ///
    /// Type: Boolean
    /// Field access: read/write
    /// Units: n/a
    /// possible values: true,false
    /// default value: false
    /// Field Name: uHoldRecallEnabled
    /// Clarification: n/a
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool UHoldRecallEnabled {
      get { return uHoldRecallEnabled_; }
      set {
        uHoldRecallEnabled_ = value;
      }
    }

    /// <summary>Field number for the "ringVolume" field.</summary>
    public const int RingVolumeFieldNumber = 8;
    /// <summary>
    /// The documented 0 to 100 range is not checked by the setter; any uint is stored and
    /// serialized as given.
    /// </summary>
    private uint ringVolume_;
    /// <summary>
    ///**
    /// RingVolume:
    /// any permitted value 0-100
    /// the ring volume for this mobility phone
    /// Type: Number
    /// Field access: read/write
    /// Units: percent
    /// possible values: any value [0..100]
    /// default value: n/a
    /// Field Name: ringVolume
    /// Clarification: 0 is volume of 0.0 and 100 is volume of 1.0.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint RingVolume {
      get { return ringVolume_; }
      set {
        ringVolume_ = value;
      }
    }

    /// <summary>Field number for the "buttonBoardFloat" field.</summary>
    public const int ButtonBoardFloatFieldNumber = 9;
    private bool buttonBoardFloat_;
    /// <summary>
    ///**
    /// buttonBoardFloat:
    /// unknown.
    ///
    /// possible values: true,false
    /// default value: n/a
    /// Field Name: buttonBoardFloat
    /// Clarification: n/a
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool ButtonBoardFloat {
      get { return buttonBoardFloat_; }
      set {
        buttonBoardFloat_ = value;
      }
    }

    /// <summary>Field number for the "toastMessage" field.</summary>
    public const int ToastMessageFieldNumber = 10;
    private bool toastMessage_;
    /// <summary>
    ///**
    /// toastMessage:
    /// unknown.
    ///
    /// possible values: true,false
    /// default value: n/a
    /// Field Name: toastMessage
    /// Clarification: n/a
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool ToastMessage {
      get { return toastMessage_; }
      set {
        toastMessage_ = value;
      }
    }

    /// <summary>Field number for the "ringCadence" field.</summary>
    public const int RingCadenceFieldNumber = 11;
    private string ringCadence_ = "";
    /// <summary>
    ///**
    /// ringCadence:
    /// unknown.
    ///
    /// default value: n/a
    /// Field Name: ringCadence
    /// Clarification: n/a
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string RingCadence {
      get { return ringCadence_; }
      set {
        ringCadence_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ringtone" field.</summary>
    public const int RingtoneFieldNumber = 12;
    private string ringtone_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Ringtone {
      get { return ringtone_; }
      set {
        ringtone_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "priority" field.</summary>
    public const int PriorityFieldNumber = 13;
    private bool priority_;
    /// <summary>
    ///**checked
    /// priority:
    /// is priority.
    /// possible values: true,false
    /// default value: n/a
    /// Field Name: priority
    /// Clarification: it considered always true.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Priority {
      get { return priority_; }
      set {
        priority_ = value;
      }
    }

    /// <summary>Field number for the "numberOfAppearances" field.</summary>
    public const int NumberOfAppearancesFieldNumber = 14;
    private int numberOfAppearances_;
    /// <summary>
    ///**checked
    /// numberOfAppearances
    /// any permitted value
    /// the  numberOfAppearances for this mobility phone
    /// possible values: any number
    /// default value: n/a
    /// Field Name: numberOfAppearances
    /// Clarification: how many calls servers to support. alters the M+Pmax relationship.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int NumberOfAppearances {
      get { return numberOfAppearances_; }
      set {
        numberOfAppearances_ = value;
      }
    }

    /// <summary>Field number for the "buttonLabel" field.</summary>
    public const int ButtonLabelFieldNumber = 15;
    private string buttonLabel_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ButtonLabel {
      get { return buttonLabel_; }
      set {
        buttonLabel_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "volume" field.</summary>
    public const int VolumeFieldNumber = 16;
    /// <summary>
    /// Negative values are legal here; as an int32 a negative number is sign-extended on the wire,
    /// so it takes ten varint bytes.
    /// </summary>
    private int volume_;
    /// <summary>
    ///**
    /// Volume:
    /// any permitted value -15 to 15
    /// the volume for this mobility phone
    /// Type: Number
    /// Field access: read/write
    /// Units: helper points
    /// possible values: any value [-15..15]
    /// default value: n/a
    /// Field Name: volume
    /// Clarification: helper points used for juicing up volume in helper mode for this phone. 0 means no correction (just use system level default).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int Volume {
      get { return volume_; }
      set {
        volume_ = value;
      }
    }

    /// <summary>Field number for the "remoteActiveFloat" field.</summary>
    public const int RemoteActiveFloatFieldNumber = 17;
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
      // A non-PbxUserExtension argument becomes null through the as cast and so compares unequal.
      return Equals(other as PbxUserExtension);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(PbxUserExtension other) {
      // Null check comes first so the field comparisons below never dereference a null other.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // Same instance short-circuits to true without comparing the seventeen fields.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Id != other.Id) return false;
      if (UserId != other.UserId) return false;
      // C# string != compares contents ordinally, so two distinct strings with the same characters
      // count as equal.
      if (Extension != other.Extension) return false;
      if (DisplayName != other.DisplayName) return false;
      if (IsOutboundChannel != other.IsOutboundChannel) return false;
      if (IHoldRecallEnabled != other.IHoldRecallEnabled) return false;
      if (UHoldRecallEnabled != other.UHoldRecallEnabled) return false;
      if (RingVolume != other.RingVolume) return false;
      if (ButtonBoardFloat != other.ButtonBoardFloat) return false;
      if (ToastMessage != other.ToastMessage) return false;
      if (RingCadence != other.RingCadence) return false;
      if (Ringtone != other.Ringtone) return false;
      if (Priority != other.Priority) return false;
      if (NumberOfAppearances != other.NumberOfAppearances) return false;
      if (ButtonLabel != other.ButtonLabel) return false;
      if (Volume != other.Volume) return false;
      if (RemoteActiveFloat != other.RemoteActiveFloat) return false;
      // Static object.Equals treats two null unknown-field sets as equal and delegates to
      // UnknownFieldSet equality otherwise.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each field's hash only when the field differs from its default, so
      // an all-default message hashes to 1, and equal messages hash the same because Equals
      // compares the same fields.
      int hash = 1;
      if (Id != 0UL) hash ^= Id.GetHashCode();
      if (UserId != 0) hash ^= UserId.GetHashCode();
      if (Extension.Length != 0) hash ^= Extension.GetHashCode();
      if (DisplayName.Length != 0) hash ^= DisplayName.GetHashCode();
      if (IsOutboundChannel != 0) hash ^= IsOutboundChannel.GetHashCode();
      if (IHoldRecallEnabled != false) hash ^= IHoldRecallEnabled.GetHashCode();
      if (UHoldRecallEnabled != false) hash ^= UHoldRecallEnabled.GetHashCode();
      if (RingVolume != 0) hash ^= RingVolume.GetHashCode();
      if (ButtonBoardFloat != false) hash ^= ButtonBoardFloat.GetHashCode();
      if (ToastMessage != false) hash ^= ToastMessage.GetHashCode();
      if (RingCadence.Length != 0) hash ^= RingCadence.GetHashCode();
      if (Ringtone.Length != 0) hash ^= Ringtone.GetHashCode();
      if (Priority != false) hash ^= Priority.GetHashCode();
      if (NumberOfAppearances != 0) hash ^= NumberOfAppearances.GetHashCode();
      if (ButtonLabel.Length != 0) hash ^= ButtonLabel.GetHashCode();
      if (Volume != 0) hash ^= Volume.GetHashCode();
      if (RemoteActiveFloat != false) hash ^= RemoteActiveFloat.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Formats the message as JSON text for logs and debugging, not for wire transfer.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes fields in field-number order, each as a precomputed tag followed by its value; a tag
    /// is field number shifted left by three ORed with wire type, so Id (field 1, varint) is
    /// 1&lt;&lt;3|0 = 8 and Extension (field 3, length-delimited) is 3&lt;&lt;3|2 = 26.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Defaults are omitted entirely, so a reader sees an absent field and falls back to 0; this
      // mirrors the skips in CalculateSize.
      if (Id != 0UL) {
        output.WriteRawTag(8);
        output.WriteUInt64(Id);
      }
      if (UserId != 0) {
        output.WriteRawTag(16);
        output.WriteUInt32(UserId);
      }
      if (Extension.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Extension);
      }
      if (DisplayName.Length != 0) {
        output.WriteRawTag(34);
        output.WriteString(DisplayName);
      }
      if (IsOutboundChannel != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(IsOutboundChannel);
      }
      if (IHoldRecallEnabled != false) {
        output.WriteRawTag(48);
        output.WriteBool(IHoldRecallEnabled);
      }
      if (UHoldRecallEnabled != false) {
        output.WriteRawTag(56);
        output.WriteBool(UHoldRecallEnabled);
      }
      if (RingVolume != 0) {
        output.WriteRawTag(64);
        output.WriteUInt32(RingVolume);
      }
      if (ButtonBoardFloat != false) {
        output.WriteRawTag(72);
        output.WriteBool(ButtonBoardFloat);
      }
      if (ToastMessage != false) {
        output.WriteRawTag(80);
        output.WriteBool(ToastMessage);
      }
      if (RingCadence.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(RingCadence);
      }
      if (Ringtone.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(Ringtone);
      }
      if (Priority != false) {
        output.WriteRawTag(104);
        output.WriteBool(Priority);
      }
      if (NumberOfAppearances != 0) {
        output.WriteRawTag(112);
        output.WriteInt32(NumberOfAppearances);
      }
      if (ButtonLabel.Length != 0) {
        output.WriteRawTag(122);
        output.WriteString(ButtonLabel);
      }
      if (Volume != 0) {
        // Volume is field 16: 16<<3|0 = 128, and 128 does not fit in one varint byte, so the tag
        // is written as the two bytes 0x80 0x01.
        output.WriteRawTag(128, 1);
        output.WriteInt32(Volume);
      }
      if (RemoteActiveFloat != false) {
        output.WriteRawTag(136, 1);
        output.WriteBool(RemoteActiveFloat);
      }
      if (_unknownFields != null) {
        // Unknown fields read earlier are written back after the known ones, so passing data
        // through this type does not drop them.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (Id != 0UL) {
        // One byte of tag plus the varint length of the value; for example Id = 300 costs 1 + 2 =
        // 3 bytes, while Id = 0 costs nothing because it is skipped.
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(Id);
      }
      if (UserId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(UserId);
      }
      if (Extension.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Extension);
      }
      if (DisplayName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(DisplayName);
      }
      if (IsOutboundChannel != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(IsOutboundChannel);
      }
      if (IHoldRecallEnabled != false) {
        // A bool is one tag byte plus a varint that is always one byte, whether 0 or 1.
        size += 1 + 1;
      }
      if (UHoldRecallEnabled != false) {
        size += 1 + 1;
      }
      if (RingVolume != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RingVolume);
      }
      if (ButtonBoardFloat != false) {
        size += 1 + 1;
      }
      if (ToastMessage != false) {
        size += 1 + 1;
      }
      if (RingCadence.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RingCadence);
      }
      if (Ringtone.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Ringtone);
      }
      if (Priority != false) {
        size += 1 + 1;
      }
      if (NumberOfAppearances != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(NumberOfAppearances);
      }
      if (ButtonLabel.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ButtonLabel);
      }
      if (Volume != 0) {
        // Two tag bytes for field 16 (see WriteTo); the value adds 1 byte for 0 to 127 and 10 for
        // any negative number, so Volume = -15 costs 2 + 10 = 12 bytes.
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(Volume);
      }
      if (RemoteActiveFloat != false) {
        // Field 17 also needs a two-byte tag (17<<3 = 136), plus one byte for the bool.
        size += 2 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(PbxUserExtension other) {
      // Merging from null is a no-op rather than an error.
      if (other == null) {
        return;
      }
      // Only non-default values in other overwrite this instance, so a merge can set fields but
      // can never reset one to 0, false or "".
      if (other.Id != 0UL) {
        Id = other.Id;
      }
      if (other.UserId != 0) {
        UserId = other.UserId;
      }
      if (other.Extension.Length != 0) {
        Extension = other.Extension;
      }
      if (other.DisplayName.Length != 0) {
        DisplayName = other.DisplayName;
      }
      if (other.IsOutboundChannel != 0) {
        IsOutboundChannel = other.IsOutboundChannel;
      }
      if (other.IHoldRecallEnabled != false) {
        IHoldRecallEnabled = other.IHoldRecallEnabled;
      }
      if (other.UHoldRecallEnabled != false) {
        UHoldRecallEnabled = other.UHoldRecallEnabled;
      }
      if (other.RingVolume != 0) {
        RingVolume = other.RingVolume;
      }
      if (other.ButtonBoardFloat != false) {
        ButtonBoardFloat = other.ButtonBoardFloat;
      }
      if (other.ToastMessage != false) {
        ToastMessage = other.ToastMessage;
      }
      if (other.RingCadence.Length != 0) {
        RingCadence = other.RingCadence;
      }
      if (other.Ringtone.Length != 0) {
        Ringtone = other.Ringtone;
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
      // Unknown fields are combined rather than replaced, so entries from both sides survive.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag without a case, including a known field number sent with a different wire
            // type, is stored as unknown instead of causing an error.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Id = input.ReadUInt64();
            break;
          }
          case 16: {
            UserId = input.ReadUInt32();
            break;
          }
          case 26: {
            // Reads a length-prefixed UTF-8 string; the setter's null check never fires because
            // ReadString returns a string.
            Extension = input.ReadString();
            break;
          }
          case 34: {
            DisplayName = input.ReadString();
            break;
          }
          case 40: {
            IsOutboundChannel = input.ReadUInt32();
            break;
          }
          case 48: {
            IHoldRecallEnabled = input.ReadBool();
            break;
          }
          case 56: {
            UHoldRecallEnabled = input.ReadBool();
            break;
          }
          case 64: {
            RingVolume = input.ReadUInt32();
            break;
          }
          case 72: {
            ButtonBoardFloat = input.ReadBool();
            break;
          }
          case 80: {
            ToastMessage = input.ReadBool();
            break;
          }
          case 90: {
            RingCadence = input.ReadString();
            break;
          }
          case 98: {
            Ringtone = input.ReadString();
            break;
          }
          case 104: {
            Priority = input.ReadBool();
            break;
          }
          case 112: {
            NumberOfAppearances = input.ReadInt32();
            break;
          }
          case 122: {
            ButtonLabel = input.ReadString();
            break;
          }
          // ReadTag returns the two-byte tag 0x80 0x01 decoded as the single number 128, so this
          // case matches what WriteTo wrote for Volume.
          case 128: {
            Volume = input.ReadInt32();
            break;
          }
          case 136: {
            RemoteActiveFloat = input.ReadBool();
            break;
          }
        }
      }
    }
  }

  /// <summary>
  ///****************************************************************************
  /// message PbxUserExtensions:
  /// This message holds extensions. For example, an extension
  /// specific to mobility station would have fields not found in the subscriber message.
  /// It also holds vendor specific settings and lastly user defined fields.
  /// </summary>
  public sealed class PbxUserExtensions :
      pb::IMessage<PbxUserExtensions>
  {
    /// <summary>
    /// Parser for the container; like the single-record parser, it builds an empty instance and
    /// fills it through MergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<PbxUserExtensions> _parser = new pb::MessageParser<PbxUserExtensions>(() => new PbxUserExtensions());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<PbxUserExtensions> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 1 selects the container message in the same file descriptor used by the
      // single-record type at index 0.
      get { return global::DrariRia.Dto.PbxUserExtensionReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PbxUserExtensions() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PbxUserExtensions(PbxUserExtensions other) : this() {
      // The list is cloned rather than shared, so adding to or removing from the copy's list does
      // not affect the original's list.
      pbxUserExtensions_ = other.pbxUserExtensions_.Clone();
      messageVersion_ = other.messageVersion_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public PbxUserExtensions Clone() {
      return new PbxUserExtensions(this);
    }

    /// <summary>
    /// Tag 10 is field 1 with wire type 2 (1&lt;&lt;3|2); each element is written as its own
    /// length-prefixed PbxUserExtension and read back with that type's parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.PbxUserExtension> _repeated_pbxUserExtensions_codec
        = pb::FieldCodec.ForMessage(10, global::DrariRia.Dto.PbxUserExtension.Parser);
    /// <summary>
    /// Readonly and created with the instance, so the list is never null; callers change its
    /// contents instead of replacing it, which is why the property has no setter.
    /// </summary>
    private readonly pbc::RepeatedField<global::DrariRia.Dto.PbxUserExtension> pbxUserExtensions_ = new pbc::RepeatedField<global::DrariRia.Dto.PbxUserExtension>();
    /// <summary>Field number for the "PbxUserExtensions_" field.</summary>
    public const int PbxUserExtensions_FieldNumber = 1;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::DrariRia.Dto.PbxUserExtension> PbxUserExtensions_ {
      get { return pbxUserExtensions_; }
    }

    /// <summary>Field number for the "messageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 2;
    private int messageVersion_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as PbxUserExtensions);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(PbxUserExtensions other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // RepeatedField equality compares element by element in order, so the same records in a
      // different order make the messages unequal.
      if(!pbxUserExtensions_.Equals(other.pbxUserExtensions_)) return false;
      if (MessageVersion != other.MessageVersion) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // The list hash is always mixed in, even when the list is empty, unlike the scalar fields.
      hash ^= pbxUserExtensions_.GetHashCode();
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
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
      // Writes one tagged entry per element and nothing for an empty list.
      pbxUserExtensions_.WriteTo(output, _repeated_pbxUserExtensions_codec);
      if (MessageVersion != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(MessageVersion);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // Sums tag, length prefix and body size for each element, matching what WriteTo emits for
      // the list.
      size += pbxUserExtensions_.CalculateSize(_repeated_pbxUserExtensions_codec);
      if (MessageVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(PbxUserExtensions other) {
      if (other == null) {
        return;
      }
      // Appends other's records to the end of this list, so merging a list of 3 into a list of 2
      // yields 5 records; duplicates are not removed.
      pbxUserExtensions_.Add(other.pbxUserExtensions_);
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Each occurrence of tag 10 adds one record, so records spread across the input or across
      // merged inputs all accumulate in the list.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            pbxUserExtensions_.AddEntriesFrom(input, _repeated_pbxUserExtensions_codec);
            break;
          }
          case 16: {
            MessageVersion = input.ReadInt32();
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code

/*
 * Defines two protocol buffer messages for a button board: one button's settings, and a list that
 * holds many of them. Each message writes itself with WriteTo, counts its encoded bytes with
 * CalculateSize, and fills itself from wire data through MergeFrom(CodedInputStream), which its
 * static Parser calls on a fresh instance. Both messages compare, hash and clone by field value.
 * The list message encodes each element through the single button's Parser and codec, so the two
 * types travel as one nested payload. Tags this code does not recognize are kept per instance and
 * written back out, so such data passes through a read and write unchanged.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
using wkt = global::Google.Protobuf.WellKnownTypes;
namespace DrariRia.Dto {

  #region Messages
  /// <summary>
  /// Button Configuration for the Client
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ButtonConfiguration : pb::IMessage<ButtonConfiguration>
  {
    /// <summary>
    /// The parser builds an empty instance with this factory and then merges the input into it, so
    /// every parsed message starts from default values.
    /// </summary>
    private static readonly pb::MessageParser<ButtonConfiguration> _parser = new pb::MessageParser<ButtonConfiguration>(() => new ButtonConfiguration());
    /// <summary>
    /// Holds wire fields whose tags match no case in MergeFrom. It stays null until such a field
    /// arrives, and the hash, size and write steps skip it while null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ButtonConfiguration> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // The index picks this message's entry from the file's list of message types, so it must
      // match the order in the reflection data.
      get { return global::DrariRia.Dto.ButtonBoardReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonConfiguration() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonConfiguration(ButtonConfiguration other) : this() {
      // Scalars and strings are copied directly, since strings are immutable. ButtonType,
      // Extension and LastUpdated are cloned so the copy shares no mutable nested message with the
      // source. A null nested field stays null.
      id_ = other.id_;
      buttonId_ = other.buttonId_;
      buttonLabel_ = other.buttonLabel_;
      ButtonType = other.buttonType_ != null ? other.ButtonType.Clone() : null;
      buttonPage_ = other.buttonPage_;
      buttonNumber_ = other.buttonNumber_;
      pinned_ = other.pinned_;
      latched_ = other.latched_;
      connectionId_ = other.connectionId_;
      peerToPeer_ = other.peerToPeer_;
      Extension = other.extension_ != null ? other.Extension.Clone() : null;
      // ContactId is nullable, and copying it as-is keeps null meaning "absent" in the copy.
      ContactId = other.contactId_;
      LastUpdated = other.lastUpdated_ != null ? other.LastUpdated.Clone() : null;
      providerType_ = other.providerType_;
      changed_ = other.changed_;
      buttonCustomLabelGoto_ = other.buttonCustomLabelGoto_;
      groupRef_ = other.groupRef_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonConfiguration Clone() {
      return new ButtonConfiguration(this);
    }

    /// <summary>Field number for the "Id" field.</summary>
    public const int IdFieldNumber = 1;
    /// <summary>
    /// Zero is the default here and counts as unset. WriteTo does not write it, GetHashCode skips
    /// it, and MergeFrom never lets it overwrite a value.
    /// </summary>
    private ulong id_;
    /// <summary>
    /// Unique ID for each configuration
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    /// <summary>Field number for the "ButtonId" field.</summary>
    public const int ButtonIdFieldNumber = 2;
    /// <summary>
    /// 18 is the tag: field 2 shifted left three bits gives 16, plus wire type 2 for
    /// length-delimited. The wrapper travels as a small nested message, not as a bare varint.
    /// </summary>
    private static readonly pb::FieldCodec<int?> _single_buttonId_codec = pb::FieldCodec.ForStructWrapper<int>(18);
    /// <summary>
    /// Null means the field is absent. So unlike the plain scalars, a present zero is kept apart
    /// from no value and is written to the wire.
    /// </summary>
    private int? buttonId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int? ButtonId {
      get { return buttonId_; }
      set {
        buttonId_ = value;
      }
    }

    /// <summary>Field number for the "ButtonLabel" field.</summary>
    public const int ButtonLabelFieldNumber = 3;
    private string buttonLabel_ = "";
    /// <summary>
    /// Name of the Button (User Supplied)
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ButtonLabel {
      get { return buttonLabel_; }
      set {
        // Passing null throws ArgumentNullException. The empty string is the unset default, and
        // WriteTo and GetHashCode skip it.
        buttonLabel_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "ButtonType" field.</summary>
    public const int ButtonTypeFieldNumber = 4;
    /// <summary>
    /// Null means absent. The setter accepts null, which clears the field.
    /// </summary>
    private global::DrariRia.Dto.ButtonType buttonType_;
    /// <summary>
    /// Talk , Video , FaceTime , Text , etc ...
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.ButtonType ButtonType {
      get { return buttonType_; }
      set {
        buttonType_ = value;
      }
    }

    /// <summary>Field number for the "ButtonPage" field.</summary>
    public const int ButtonPageFieldNumber = 5;
    private uint buttonPage_;
    /// <summary>
    /// Page that this Button resides on - 1-X ... the first page is 1, second page is 2 , 
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint ButtonPage {
      get { return buttonPage_; }
      set {
        buttonPage_ = value;
      }
    }

    /// <summary>Field number for the "ButtonNumber" field.</summary>
    public const int ButtonNumberFieldNumber = 6;
    private uint buttonNumber_;
    /// <summary>
    /// Index of the Button on the unit - 1-X ... the first button is 1, second button is 2  (page is a separate number)
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint ButtonNumber {
      get { return buttonNumber_; }
      set {
        buttonNumber_ = value;
      }
    }

    /// <summary>Field number for the "Pinned" field.</summary>
    public const int PinnedFieldNumber = 7;
    private bool pinned_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Pinned {
      get { return pinned_; }
      set {
        pinned_ = value;
      }
    }

    /// <summary>Field number for the "Latched" field.</summary>
    public const int LatchedFieldNumber = 8;
    private bool latched_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Latched {
      get { return latched_; }
      set {
        latched_ = value;
      }
    }

    /// <summary>Field number for the "ConnectionId" field.</summary>
    public const int ConnectionIdFieldNumber = 9;
    private string connectionId_ = "";
    /// <summary>
    /// Dialstring/DialCode/Provider Connection ID
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ConnectionId {
      get { return connectionId_; }
      set {
        connectionId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "PeerToPeer" field.</summary>
    public const int PeerToPeerFieldNumber = 10;
    private bool peerToPeer_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool PeerToPeer {
      get { return peerToPeer_; }
      set {
        peerToPeer_ = value;
      }
    }

    /// <summary>Field number for the "Extension" field.</summary>
    public const int ExtensionFieldNumber = 11;
    private global::DrariRia.Dto.Extension extension_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::DrariRia.Dto.Extension Extension {
      get { return extension_; }
      set {
        extension_ = value;
      }
    }

    /// <summary>Field number for the "ContactId" field.</summary>
    public const int ContactIdFieldNumber = 12;
    /// <summary>
    /// 98 is field 12 shifted left three bits (96) plus wire type 2, because the wrapper is encoded
    /// as a nested message.
    /// </summary>
    private static readonly pb::FieldCodec<long?> _single_contactId_codec = pb::FieldCodec.ForStructWrapper<long>(98);
    private long? contactId_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long? ContactId {
      get { return contactId_; }
      set {
        contactId_ = value;
      }
    }

    /// <summary>Field number for the "LastUpdated" field.</summary>
    public const int LastUpdatedFieldNumber = 13;
    /// <summary>
    /// Null means no timestamp was set. A non-null value is written, hashed and merged as a nested
    /// message.
    /// </summary>
    private wkt::Timestamp lastUpdated_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public wkt::Timestamp LastUpdated {
      get { return lastUpdated_; }
      set {
        lastUpdated_ = value;
      }
    }

    /// <summary>Field number for the "ProviderType" field.</summary>
    public const int ProviderTypeFieldNumber = 14;
    private string providerType_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ProviderType {
      get { return providerType_; }
      set {
        providerType_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "Changed" field.</summary>
    public const int ChangedFieldNumber = 15;
    private bool changed_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Changed {
      get { return changed_; }
      set {
        changed_ = value;
      }
    }

    /// <summary>Field number for the "ButtonCustomLabelGoto" field.</summary>
    public const int ButtonCustomLabelGotoFieldNumber = 16;
    private string buttonCustomLabelGoto_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ButtonCustomLabelGoto {
      get { return buttonCustomLabelGoto_; }
      set {
        buttonCustomLabelGoto_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "GroupRef" field.</summary>
    public const int GroupRefFieldNumber = 17;
    private string groupRef_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string GroupRef {
      get { return groupRef_; }
      set {
        groupRef_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The `as` cast yields null for any other type, which the typed overload's null check turns
      // into false.
      return Equals(other as ButtonConfiguration);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ButtonConfiguration other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared in field-number order, and the first difference returns false. Strings
      // use ordinal ==, and nested messages go through object.Equals, which treats two nulls as
      // equal.
      if (Id != other.Id) return false;
      if (ButtonId != other.ButtonId) return false;
      if (ButtonLabel != other.ButtonLabel) return false;
      if (!object.Equals(ButtonType, other.ButtonType)) return false;
      if (ButtonPage != other.ButtonPage) return false;
      if (ButtonNumber != other.ButtonNumber) return false;
      if (Pinned != other.Pinned) return false;
      if (Latched != other.Latched) return false;
      if (ConnectionId != other.ConnectionId) return false;
      if (PeerToPeer != other.PeerToPeer) return false;
      if (!object.Equals(Extension, other.Extension)) return false;
      if (ContactId != other.ContactId) return false;
      if (!object.Equals(LastUpdated, other.LastUpdated)) return false;
      if (ProviderType != other.ProviderType) return false;
      if (Changed != other.Changed) return false;
      if (ButtonCustomLabelGoto != other.ButtonCustomLabelGoto) return false;
      if (GroupRef != other.GroupRef) return false;
      // Unknown fields must match too, so two messages that differ only in unrecognized data are
      // not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field, skipping defaults as WriteTo
      // does. XOR ignores order, so Pinned=true alone and Latched=true alone both give 1 ^ 1 = 0.
      // That collision is allowed, because Equals still tells them apart.
      int hash = 1;
      if (Id != 0UL) hash ^= Id.GetHashCode();
      if (buttonId_ != null) hash ^= ButtonId.GetHashCode();
      if (ButtonLabel.Length != 0) hash ^= ButtonLabel.GetHashCode();
      if (buttonType_ != null) hash ^= ButtonType.GetHashCode();
      if (ButtonPage != 0) hash ^= ButtonPage.GetHashCode();
      if (ButtonNumber != 0) hash ^= ButtonNumber.GetHashCode();
      if (Pinned != false) hash ^= Pinned.GetHashCode();
      if (Latched != false) hash ^= Latched.GetHashCode();
      if (ConnectionId.Length != 0) hash ^= ConnectionId.GetHashCode();
      if (PeerToPeer != false) hash ^= PeerToPeer.GetHashCode();
      if (extension_ != null) hash ^= Extension.GetHashCode();
      if (contactId_ != null) hash ^= ContactId.GetHashCode();
      if (lastUpdated_ != null) hash ^= LastUpdated.GetHashCode();
      if (ProviderType.Length != 0) hash ^= ProviderType.GetHashCode();
      if (Changed != false) hash ^= Changed.GetHashCode();
      if (ButtonCustomLabelGoto.Length != 0) hash ^= ButtonCustomLabelGoto.GetHashCode();
      if (GroupRef.Length != 0) hash ^= GroupRef.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Produces JSON diagnostic text, which the DebuggerDisplay attribute on the class shows.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Writes fields in ascending field-number order, each only when it is non-default or non-null,
    /// using precomputed tag bytes. Every branch here must match a branch in CalculateSize byte for
    /// byte.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (Id != 0UL) {
        // Tag 8 is field 1 shifted left three bits plus wire type 0 (varint).
        output.WriteRawTag(8);
        output.WriteUInt64(Id);
      }
      if (buttonId_ != null) {
        // The codec writes its own tag 18 and the wrapper message, so a present zero still appears
        // on the wire.
        _single_buttonId_codec.WriteTagAndValue(output, ButtonId);
      }
      if (ButtonLabel.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(ButtonLabel);
      }
      if (buttonType_ != null) {
        // Tag 34 is field 4 with wire type 2. WriteMessage puts the nested message's byte length
        // before its body.
        output.WriteRawTag(34);
        output.WriteMessage(ButtonType);
      }
      if (ButtonPage != 0) {
        output.WriteRawTag(40);
        output.WriteUInt32(ButtonPage);
      }
      if (ButtonNumber != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(ButtonNumber);
      }
      if (Pinned != false) {
        output.WriteRawTag(56);
        output.WriteBool(Pinned);
      }
      if (Latched != false) {
        output.WriteRawTag(64);
        output.WriteBool(Latched);
      }
      if (ConnectionId.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(ConnectionId);
      }
      if (PeerToPeer != false) {
        output.WriteRawTag(80);
        output.WriteBool(PeerToPeer);
      }
      if (extension_ != null) {
        output.WriteRawTag(90);
        output.WriteMessage(Extension);
      }
      if (contactId_ != null) {
        _single_contactId_codec.WriteTagAndValue(output, ContactId);
      }
      if (lastUpdated_ != null) {
        output.WriteRawTag(106);
        output.WriteMessage(LastUpdated);
      }
      if (ProviderType.Length != 0) {
        output.WriteRawTag(114);
        output.WriteString(ProviderType);
      }
      if (Changed != false) {
        output.WriteRawTag(120);
        output.WriteBool(Changed);
      }
      if (ButtonCustomLabelGoto.Length != 0) {
        // Field 16 gives 16<<3 | 2 = 130, which is above 127, so the varint tag takes two bytes.
        // The first byte keeps the low seven bits (2) with the continuation bit set, which gives
        // 130. The second byte is 130>>7 = 1.
        output.WriteRawTag(130, 1);
        output.WriteString(ButtonCustomLabelGoto);
      }
      if (GroupRef.Length != 0) {
        // Field 17 gives 17<<3 | 2 = 138, split the same way into the bytes 138 and 1.
        output.WriteRawTag(138, 1);
        output.WriteString(GroupRef);
      }
      if (_unknownFields != null) {
        // Unknown fields go last, after all known fields, so a read-and-write round trip keeps
        // them.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // The total must equal exactly what WriteTo emits, because nested writers use this count as
      // the length prefix.
      int size = 0;
      if (Id != 0UL) {
        // The 1 is the one-byte tag. For example, Id = 300 needs two varint bytes, so this adds 3.
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(Id);
      }
      if (buttonId_ != null) {
        size += _single_buttonId_codec.CalculateSizeWithTag(ButtonId);
      }
      if (ButtonLabel.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ButtonLabel);
      }
      if (buttonType_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(ButtonType);
      }
      if (ButtonPage != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ButtonPage);
      }
      if (ButtonNumber != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(ButtonNumber);
      }
      if (Pinned != false) {
        // A true bool costs one tag byte plus one value byte.
        size += 1 + 1;
      }
      if (Latched != false) {
        size += 1 + 1;
      }
      if (ConnectionId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ConnectionId);
      }
      if (PeerToPeer != false) {
        size += 1 + 1;
      }
      if (extension_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Extension);
      }
      if (contactId_ != null) {
        size += _single_contactId_codec.CalculateSizeWithTag(ContactId);
      }
      if (lastUpdated_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LastUpdated);
      }
      if (ProviderType.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(ProviderType);
      }
      if (Changed != false) {
        size += 1 + 1;
      }
      if (ButtonCustomLabelGoto.Length != 0) {
        // The 2 covers the two-byte tag worked out in WriteTo for fields 16 and 17.
        size += 2 + pb::CodedOutputStream.ComputeStringSize(ButtonCustomLabelGoto);
      }
      if (GroupRef.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(GroupRef);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ButtonConfiguration other) {
      if (other == null) {
        return;
      }
      if (other.Id != 0UL) {
        Id = other.Id;
      }
      if (other.buttonId_ != null) {
        // A present wrapper in other replaces this one only when this is absent or other is
        // non-zero. With this=5 and other=0, ButtonId stays 5. With this=null and other=0, it
        // becomes 0.
        if (buttonId_ == null || other.ButtonId != 0) {
          ButtonId = other.ButtonId;
        }
      }
      if (other.ButtonLabel.Length != 0) {
        ButtonLabel = other.ButtonLabel;
      }
      if (other.buttonType_ != null) {
        // Creates an empty instance first so the merge adds into it. An existing instance keeps
        // any fields that other leaves at default.
        if (buttonType_ == null) {
          ButtonType = new global::DrariRia.Dto.ButtonType();
        }
        ButtonType.MergeFrom(other.ButtonType);
      }
      if (other.ButtonPage != 0) {
        ButtonPage = other.ButtonPage;
      }
      if (other.ButtonNumber != 0) {
        ButtonNumber = other.ButtonNumber;
      }
      if (other.Pinned != false) {
        Pinned = other.Pinned;
      }
      if (other.Latched != false) {
        Latched = other.Latched;
      }
      if (other.ConnectionId.Length != 0) {
        ConnectionId = other.ConnectionId;
      }
      if (other.PeerToPeer != false) {
        PeerToPeer = other.PeerToPeer;
      }
      if (other.extension_ != null) {
        if (extension_ == null) {
          Extension = new global::DrariRia.Dto.Extension();
        }
        Extension.MergeFrom(other.Extension);
      }
      if (other.contactId_ != null) {
        if (contactId_ == null || other.ContactId != 0L) {
          ContactId = other.ContactId;
        }
      }
      if (other.lastUpdated_ != null) {
        if (lastUpdated_ == null) {
          LastUpdated = new wkt::Timestamp();
        }
        LastUpdated.MergeFrom(other.LastUpdated);
      }
      if (other.ProviderType.Length != 0) {
        ProviderType = other.ProviderType;
      }
      if (other.Changed != false) {
        Changed = other.Changed;
      }
      if (other.ButtonCustomLabelGoto.Length != 0) {
        ButtonCustomLabelGoto = other.ButtonCustomLabelGoto;
      }
      if (other.GroupRef.Length != 0) {
        GroupRef = other.GroupRef;
      }
      // Combines both messages' unknown fields, so neither side's unrecognized data is lost.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Reads tags until ReadTag returns 0, which marks the end of the input or of the current
      // nested message. When a tag repeats, the last scalar wins and nested messages merge.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag without a case lands here, including a known field number sent with a
            // different wire type, because that produces a different tag value.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Id = input.ReadUInt64();
            break;
          }
          case 18: {
            int? value = _single_buttonId_codec.Read(input);
            // Same rule as the object merge: a decoded zero replaces ButtonId only when the field
            // is currently absent.
            if (buttonId_ == null || value != 0) {
              ButtonId = value;
            }
            break;
          }
          case 26: {
            ButtonLabel = input.ReadString();
            break;
          }
          case 34: {
            // Reuses the existing instance, so a second occurrence of tag 34 merges into the first
            // rather than replacing it.
            if (buttonType_ == null) {
              ButtonType = new global::DrariRia.Dto.ButtonType();
            }
            input.ReadMessage(ButtonType);
            break;
          }
          case 40: {
            ButtonPage = input.ReadUInt32();
            break;
          }
          case 48: {
            ButtonNumber = input.ReadUInt32();
            break;
          }
          case 56: {
            Pinned = input.ReadBool();
            break;
          }
          case 64: {
            Latched = input.ReadBool();
            break;
          }
          case 74: {
            ConnectionId = input.ReadString();
            break;
          }
          case 80: {
            PeerToPeer = input.ReadBool();
            break;
          }
          case 90: {
            if (extension_ == null) {
              Extension = new global::DrariRia.Dto.Extension();
            }
            input.ReadMessage(Extension);
            break;
          }
          case 98: {
            // The codec reads the nested wrapper message and returns its long value. A zero
            // replaces ContactId only when the field is currently absent.
            long? value = _single_contactId_codec.Read(input);
            if (contactId_ == null || value != 0L) {
              ContactId = value;
            }
            break;
          }
          case 106: {
            // Reuses the existing Timestamp, so repeated occurrences of tag 106 merge into one
            // value.
            if (lastUpdated_ == null) {
              LastUpdated = new wkt::Timestamp();
            }
            input.ReadMessage(LastUpdated);
            break;
          }
          case 114: {
            ProviderType = input.ReadString();
            break;
          }
          case 120: {
            Changed = input.ReadBool();
            break;
          }
          // ReadTag returns the whole varint-decoded tag, so the two-byte tag 130, 1 written by
          // WriteTo arrives as 130 and matches here.
          case 130: {
            ButtonCustomLabelGoto = input.ReadString();
            break;
          }
          // The two-byte tag 138, 1 decodes to 138, field 17.
          case 138: {
            GroupRef = input.ReadString();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// User Button Configuration - comes in a list of Button Configurations
  /// </summary>
  [global::System.Diagnostics.DebuggerDisplayAttribute("{ToString(),nq}")]
  public sealed class ButtonConfigurations : pb::IMessage<ButtonConfigurations>
  {
    /// <summary>
    /// Each parse starts from an empty list built by this factory.
    /// </summary>
    private static readonly pb::MessageParser<ButtonConfigurations> _parser = new pb::MessageParser<ButtonConfigurations>(() => new ButtonConfigurations());
    /// <summary>
    /// Stays null until an unrecognized tag is read, and is skipped while null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ButtonConfigurations> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Picks this message's entry from the file's message list, one position after the single
      // button's entry.
      get { return global::DrariRia.Dto.ButtonBoardReflection.Descriptor.MessageTypes[2]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonConfigurations() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonConfigurations(ButtonConfigurations other) : this() {
      // The copy gets its own list, so adding or removing elements in one list does not change the
      // other.
      buttonConfigurations_ = other.buttonConfigurations_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonConfigurations Clone() {
      return new ButtonConfigurations(this);
    }

    /// <summary>Field number for the "ButtonConfigurations" field.</summary>
    public const int ButtonConfigurations_FieldNumber = 1;
    /// <summary>
    /// Tag 10 is field 1 with wire type 2. Each element is decoded by the single button's Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.ButtonConfiguration> _repeated_buttonConfigurations_codec
        = pb::FieldCodec.ForMessage(10, global::DrariRia.Dto.ButtonConfiguration.Parser);
    /// <summary>
    /// The field is readonly and never null. Callers change the list's contents through the
    /// property but cannot swap the list itself.
    /// </summary>
    private readonly pbc::RepeatedField<global::DrariRia.Dto.ButtonConfiguration> buttonConfigurations_ = new pbc::RepeatedField<global::DrariRia.Dto.ButtonConfiguration>();
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::DrariRia.Dto.ButtonConfiguration> ButtonConfigurations_ {
      get { return buttonConfigurations_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ButtonConfigurations);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ButtonConfigurations other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Lists are equal only when they have the same count and equal elements in the same order.
      if(!buttonConfigurations_.Equals(other.buttonConfigurations_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // The list hash is always mixed in, even when the list is empty, unlike the skipped defaults
      // in the single button's hash.
      hash ^= buttonConfigurations_.GetHashCode();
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
      // Each element is written as its own tag-10 entry with a length prefix. An empty list writes
      // nothing.
      buttonConfigurations_.WriteTo(output, _repeated_buttonConfigurations_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      // The codec adds one tag byte, a length prefix and the body size for each element, matching
      // what WriteTo emits.
      size += buttonConfigurations_.CalculateSize(_repeated_buttonConfigurations_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ButtonConfigurations other) {
      if (other == null) {
        return;
      }
      // Appends other's elements after the existing ones, with no matching by Id. Merging the same
      // list twice therefore doubles its entries.
      buttonConfigurations_.Add(other.buttonConfigurations_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            // Each tag-10 occurrence adds one parsed element to the end, so wire order becomes
            // list order.
            buttonConfigurations_.AddEntriesFrom(input, _repeated_buttonConfigurations_codec);
            break;
          }
        }
      }
    }

  }

  #endregion

}

#endregion Designer generated code

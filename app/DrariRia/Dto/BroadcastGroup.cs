/*
 * Defines two protobuf message classes. BroadcastGroup carries an id, a reference string, a label,
 * a version, a list of ButtonInfo messages and a latching flag, and BroadcastGroups wraps a
 * message version plus a list of BroadcastGroup. Each class encodes itself through WriteTo and
 * CalculateSize, decodes through MergeFrom over a CodedInputStream (normally reached via the
 * static Parser), and combines or copies through MergeFrom(other) and the copy constructor.
 * BroadcastGroups decodes its list with BroadcastGroup.Parser, so groups and their buttons are
 * read recursively. Default-valued fields are skipped on the wire, and unrecognised tags are kept
 * in _unknownFields so they survive a decode and re-encode.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  /// <summary>
  /// A single broadcast group, with its buttons.
  /// </summary>
  public sealed class BroadcastGroup : pb::IMessage<BroadcastGroup>
      , pb::IDeepCloneable<BroadcastGroup>  {
    /// <summary>
    /// Shared parser whose factory creates an empty BroadcastGroup for each parse; BroadcastGroups
    /// also uses it, through its list codec, to decode each nested group.
    /// </summary>
    private static readonly pb::MessageParser<BroadcastGroup> _parser = new pb::MessageParser<BroadcastGroup>(() => new BroadcastGroup());
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<BroadcastGroup> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor => Descriptor;

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor => global::DrariRia.Dto.BroadcastGroupReflection.Descriptor.MessageTypes[1];

    /// <summary>
    /// Stays null until a tag with no matching case is read; WriteTo, CalculateSize, Equals and
    /// GetHashCode all include it, so such data is carried through unchanged.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    public const int IdFieldNumber = 1;
    private long id_;

    public const int GroupRefFieldNumber = 2;
    private string groupRef_ = "";

    public const int LabelFieldNumber = 3;
    private string label_ = "";

    public const int VersionFieldNumber = 4;
    private int version_;

    public const int ButtonsFieldNumber = 5;
    /// <summary>
    /// Codec for the repeated button field: 42 is the wire tag (field 5 &lt;&lt; 3 | wire type 2,
    /// length-delimited), and each element is decoded with ButtonInfo.Parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.ButtonInfo> _repeated_buttons_codec
        = pb::FieldCodec.ForMessage(42, global::DrariRia.Dto.ButtonInfo.Parser);
    /// <summary>
    /// Exposed only through the Buttons getter, so callers edit this list in place rather than
    /// replacing it.
    /// </summary>
    private readonly pbc::RepeatedField<global::DrariRia.Dto.ButtonInfo> buttons_ = new pbc::RepeatedField<global::DrariRia.Dto.ButtonInfo>();

    public const int IsLatchingFieldNumber = 6;
    private bool isLatching_;

    [global::System.Diagnostics.DebuggerNonUserCode]
    public BroadcastGroup() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public BroadcastGroup(BroadcastGroup other) : this() {
      id_ = other.id_;
      groupRef_ = other.groupRef_;
      label_ = other.label_;
      version_ = other.version_;
      // Clones the list so the copy and the source do not share one list instance.
      buttons_ = other.buttons_.Clone();
      isLatching_ = other.isLatching_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public BroadcastGroup Clone() {
      return new BroadcastGroup(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public long Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public string GroupRef {
      get { return groupRef_; }
      set {
        // CheckNotNull throws on null, so GroupRef is never null and the Length checks in WriteTo,
        // CalculateSize and MergeFrom cannot fail; the empty string is the unset value.
        groupRef_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public string Label {
      get { return label_; }
      set {
        // Same null rule as GroupRef; an empty label counts as unset and is not written.
        label_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int Version {
      get { return version_; }
      set {
        version_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public pbc::RepeatedField<global::DrariRia.Dto.ButtonInfo> Buttons {
      get { return buttons_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool IsLatching {
      get { return isLatching_; }
      set {
        isLatching_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override bool Equals(object other) {
      return Equals(other as BroadcastGroup);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(BroadcastGroup other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Id != other.Id) return false;
      if (GroupRef != other.GroupRef) return false;
      if (Label != other.Label) return false;
      if (Version != other.Version) return false;
      // RepeatedField equality compares element by element in order, so two groups holding the
      // same buttons in a different order are unequal.
      if(!buttons_.Equals(other.buttons_)) return false;
      if (IsLatching != other.IsLatching) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      // Only non-default scalars are mixed in, matching the skip rule of WriteTo; for example a
      // group with only Id = 5 hashes to 1 ^ 5L.GetHashCode() ^ the hash of its empty button list.
      int hash = 1;
      if (Id != 0L) hash ^= Id.GetHashCode();
      if (GroupRef.Length != 0) hash ^= GroupRef.GetHashCode();
      if (Label.Length != 0) hash ^= Label.GetHashCode();
      if (Version != 0) hash ^= Version.GetHashCode();
      hash ^= buttons_.GetHashCode();
      if (IsLatching != false) hash ^= IsLatching.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void WriteTo(pb::CodedOutputStream output) {
      // Each field is written as a tag followed by its value, where the tag is field number << 3 |
      // wire type: Id (field 1, varint) uses 8, GroupRef (field 2, length-delimited) 18, Label 26,
      // Version 32 and IsLatching 48. Zero, empty and false values are skipped.
      if (Id != 0L) {
        output.WriteRawTag(8);
        output.WriteInt64(Id);
      }
      if (GroupRef.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(GroupRef);
      }
      if (Label.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Label);
      }
      if (Version != 0) {
        output.WriteRawTag(32);
        output.WriteInt32(Version);
      }
      // Writes each button as its own tag-42 entry with a length prefix; an empty list writes
      // nothing.
      buttons_.WriteTo(output, _repeated_buttons_codec);
      if (IsLatching != false) {
        output.WriteRawTag(48);
        output.WriteBool(IsLatching);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int CalculateSize() {
      // Must add up to exactly the bytes WriteTo emits: each present scalar costs one tag byte
      // plus its varint or length-prefixed size, so Id = 300 costs 1 + 2 = 3 bytes.
      int size = 0;
      if (Id != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(Id);
      }
      if (GroupRef.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(GroupRef);
      }
      if (Label.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Label);
      }
      if (Version != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Version);
      }
      size += buttons_.CalculateSize(_repeated_buttons_codec);
      if (IsLatching != false) {
        // A true bool costs one tag byte plus one value byte.
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(BroadcastGroup other) {
      // A null source is ignored rather than rejected.
      if (other == null) {
        return;
      }
      // Scalars are copied only when non-default in the source, so a source value of 0, empty or
      // false never clears a value already set here.
      if (other.Id != 0L) {
        Id = other.Id;
      }
      if (other.GroupRef.Length != 0) {
        GroupRef = other.GroupRef;
      }
      if (other.Label.Length != 0) {
        Label = other.Label;
      }
      if (other.Version != 0) {
        Version = other.Version;
      }
      // The source's buttons are appended after the existing ones rather than replacing them.
      buttons_.Add(other.buttons_);
      if (other.IsLatching != false) {
        IsLatching = other.IsLatching;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; when a scalar tag appears
      // twice, the later value wins.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unrecognised tags, including a known field number sent with a different wire type,
            // are stored rather than dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Id = input.ReadInt64();
            break;
          }
          case 18: {
            GroupRef = input.ReadString();
            break;
          }
          case 26: {
            Label = input.ReadString();
            break;
          }
          case 32: {
            Version = input.ReadInt32();
            break;
          }
          case 42: {
            // Each tag-42 occurrence appends one more ButtonInfo.
            buttons_.AddEntriesFrom(input, _repeated_buttons_codec);
            break;
          }
          case 48: {
            IsLatching = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Container message holding a message version and a list of BroadcastGroup, each encoded as a
  /// nested length-delimited entry.
  /// </summary>
  public sealed class BroadcastGroups : pb::IMessage<BroadcastGroups>
      , pb::IDeepCloneable<BroadcastGroups>  {
    private static readonly pb::MessageParser<BroadcastGroups> _parser = new pb::MessageParser<BroadcastGroups>(() => new BroadcastGroups());
    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<BroadcastGroups> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor => Descriptor;

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor => global::DrariRia.Dto.BroadcastGroupReflection.Descriptor.MessageTypes[2];

    private pb::UnknownFieldSet _unknownFields;

    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;

    public const int GroupsFieldNumber = 2;
    /// <summary>
    /// 18 is the tag for field 2 with wire type 2; each group is parsed with BroadcastGroup.Parser,
    /// which in turn reads that group's buttons.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.BroadcastGroup> _repeated_groups_codec
        = pb::FieldCodec.ForMessage(18, global::DrariRia.Dto.BroadcastGroup.Parser);
    private readonly pbc::RepeatedField<global::DrariRia.Dto.BroadcastGroup> groups_ = new pbc::RepeatedField<global::DrariRia.Dto.BroadcastGroup>();

    [global::System.Diagnostics.DebuggerNonUserCode]
    public BroadcastGroups() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public BroadcastGroups(BroadcastGroups other) : this() {
      messageVersion_ = other.messageVersion_;
      // Clones the group list so the copy does not share the source's list instance.
      groups_ = other.groups_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public BroadcastGroups Clone() {
      return new BroadcastGroups(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public pbc::RepeatedField<global::DrariRia.Dto.BroadcastGroup> Groups {
      get { return groups_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override bool Equals(object other) {
      return Equals(other as BroadcastGroups);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(BroadcastGroups other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      if(!groups_.Equals(other.groups_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      int hash = 1;
      // As in BroadcastGroup, a zero version is left out of the hash to match the wire form.
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      hash ^= groups_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void WriteTo(pb::CodedOutputStream output) {
      // A version of 0 is not written, so a reader sees 0 whether it was set to 0 or never set.
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      groups_.WriteTo(output, _repeated_groups_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int CalculateSize() {
      int size = 0;
      if (MessageVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      size += groups_.CalculateSize(_repeated_groups_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(BroadcastGroups other) {
      if (other == null) {
        return;
      }
      // A zero version in the source keeps this instance's version, and the source's groups are
      // appended after the existing ones.
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      groups_.Add(other.groups_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Unrecognised tags are stored so they are written back by WriteTo.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 18: {
            // Each tag-18 occurrence appends one decoded group.
            groups_.AddEntriesFrom(input, _repeated_groups_codec);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code

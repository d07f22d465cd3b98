/*
 * Holds a board record (scalar settings, an optional wrapped version number, a timestamp and two
 * maps) and a list message that bundles such records. Each maps to and from the protobuf binary
 * format. A field is written only when it differs from its default of null, zero, false or empty,
 * and CalculateSize follows WriteTo field for field. MergeFrom(CodedInputStream) fills an instance
 * tag by tag from encoded input. MergeFrom(ButtonBoard) overlays only the non-default values of
 * another instance, so it cannot reset a field to zero. Tags the parser does not recognise are
 * kept in _unknownFields and written back by WriteTo.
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
  /// Every field appears in the copy constructor, Equals, GetHashCode, WriteTo, CalculateSize and
  /// both MergeFrom methods in field-number order; a field left out of any of these is lost or
  /// ignored in that operation.
  /// </summary>
  public sealed class ButtonBoard : pb::IMessage<ButtonBoard>
  {
    /// <summary>
    /// Shared parser whose factory creates an empty board, which parsing then fills through
    /// MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<ButtonBoard> _parser = new pb::MessageParser<ButtonBoard>(() => new ButtonBoard());
    /// <summary>
    /// Stays null until an unrecognised tag is read or merged in; WriteTo, CalculateSize and
    /// GetHashCode skip it while it is null.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "version" field.</summary>
    public const int VersionFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field 1 with wire type 2, so the number travels as a length-delimited wrapper
    /// message; that lets an explicit 0 be told apart from an absent value.
    /// </summary>
    private static readonly pb::FieldCodec<long?> _single_version_codec = pb::FieldCodec.ForStructWrapper<long>(10);
    /// <summary>
    /// Null means the version is unset; unlike the plain scalars, a set value of 0 is still
    /// serialized because WriteTo tests for null, not for zero.
    /// </summary>
    private long? version_;
    /// <summary>这里用了google的wrappers，这是wrappers的类import "google/protobuf/wrappers.proto";</summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long? Version {
      get { return version_; }
      set {
        version_ = value;
      }
    }

    /// <summary>Field number for the "lock" field.</summary>
    public const int LockFieldNumber = 2;
    /// <summary>
    /// Like the other plain scalars that follow, zero counts as unset: WriteTo omits it and
    /// MergeFrom(ButtonBoard) does not copy it.
    /// </summary>
    private ulong lock_;

    /// <summary>Field number for the "userId" field.</summary>
    public const int UserIdFieldNumber = 3;
    private uint userId_;

    /// <summary>Field number for the "firmId" field.</summary>
    public const int FirmIdFieldNumber = 4;
    private ulong firmId_;

    /// <summary>Field number for the "id" field.</summary>
    public const int IdFieldNumber = 5;
    private ulong id_;

    /// <summary>Field number for the "rxActivityHangTimeSec" field.</summary>
    public const int RxActivityHangTimeSecFieldNumber = 6;
    private uint rxActivityHangTimeSec_;

    /// <summary>Field number for the "logC9ButtonBoardKeyPress" field.</summary>
    public const int LogC9ButtonBoardKeyPressFieldNumber = 7;
    private bool logC9ButtonBoardKeyPress_;

    /// <summary>Field number for the "isC9ButtonBoardMigrated" field.</summary>
    public const int IsC9ButtonBoardMigratedFieldNumber = 8;
    private bool isC9ButtonBoardMigrated_;

    /// <summary>Field number for the "lastUpdated" field.</summary>
    public const int LastUpdatedFieldNumber = 9;
    /// <summary>
    /// Null when absent; reading tag 74 or merging from another board creates a Timestamp lazily
    /// before filling it.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp lastUpdated_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp LastUpdated {
      get { return lastUpdated_; }
      set {
        lastUpdated_ = value;
      }
    }

    /// <summary>Field number for the "configuration" field.</summary>
    public const int ConfigurationFieldNumber = 10;
    /// <summary>
    /// The outer tag 82 is field 10, length-delimited. Inside each entry the key uses tag 8 (field
    /// 1, varint) and the value uses tag 18 (field 2, a ButtonConfiguration message).
    /// </summary>
    private static readonly pbc::MapField<uint, global::DrariRia.Dto.ButtonConfiguration>.Codec _map_configuration_codec
        = new pbc::MapField<uint, global::DrariRia.Dto.ButtonConfiguration>.Codec(pb::FieldCodec.ForUInt32(8), pb::FieldCodec.ForMessage(18, global::DrariRia.Dto.ButtonConfiguration.Parser), 82);
    /// <summary>
    /// Readonly and exposed without a setter, so callers edit the contents in place rather than
    /// replace the map; the copy constructor may still assign it because it runs as a constructor.
    /// </summary>
    private readonly pbc::MapField<uint, global::DrariRia.Dto.ButtonConfiguration> configuration_ = new pbc::MapField<uint, global::DrariRia.Dto.ButtonConfiguration>();

    /// <summary>Field number for the "buttonCustomLabelGoto" field.</summary>
    public const int ButtonCustomLabelGotoFieldNumber = 11;
    /// <summary>
    /// Same entry layout as the configuration map, with string keys and values under inner tags 10
    /// and 18 and outer tag 90 (field 11).
    /// </summary>
    private static readonly pbc::MapField<string, string>.Codec _map_buttonCustomLabelGoto_codec
        = new pbc::MapField<string, string>.Codec(pb::FieldCodec.ForString(10), pb::FieldCodec.ForString(18), 90);
    private readonly pbc::MapField<string, string> buttonCustomLabelGoto_ = new pbc::MapField<string, string>();

    /// <summary>Field number for the "messageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 12;
    private int messageVersion_;

    /// <summary>Field number for the "versioningEnabled" field.</summary>
    public const int VersioningEnabledFieldNumber = 13;
    private bool versioningEnabled_;

    /// <summary>
    /// Entry point for parsing bytes or streams into a new board.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ButtonBoard> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 3 into the file descriptor's message list; it has to match this message's position
      // there, or reflection and JSON formatting describe the wrong type.
      get { return global::DrariRia.Dto.ButtonBoardReflection.Descriptor.MessageTypes[3]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonBoard() {
    }

    /// <summary>
    /// Scalars are copied by value, while the timestamp, both maps and the unknown fields are
    /// cloned, so the copy does not share those instances with the source.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonBoard(ButtonBoard other) : this() {
      Version = other.Version;
      lock_ = other.lock_;
      userId_ = other.userId_;
      firmId_ = other.firmId_;
      id_ = other.id_;
      rxActivityHangTimeSec_ = other.rxActivityHangTimeSec_;
      logC9ButtonBoardKeyPress_ = other.logC9ButtonBoardKeyPress_;
      isC9ButtonBoardMigrated_ = other.isC9ButtonBoardMigrated_;
      // The null check keeps absence intact: an unset timestamp stays null instead of becoming an
      // empty Timestamp, which would change Equals and WriteTo.
      lastUpdated_ = other.lastUpdated_ != null ? other.lastUpdated_.Clone() : null;
      configuration_ = other.configuration_.Clone();
      buttonCustomLabelGoto_ = other.buttonCustomLabelGoto_.Clone();
      messageVersion_ = other.messageVersion_;
      versioningEnabled_ = other.versioningEnabled_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonBoard Clone() {
      return new ButtonBoard(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong Lock {
      get { return lock_; }
      set {
        lock_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint UserId {
      get { return userId_; }
      set {
        userId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong FirmId {
      get { return firmId_; }
      set {
        firmId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ulong Id {
      get { return id_; }
      set {
        id_ = value;
      }
    }

    /// <summary>
    ///DORBEDEX Button Board 根据该时间来判断注册在线状态
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public uint RxActivityHangTimeSec {
      get { return rxActivityHangTimeSec_; }
      set {
        rxActivityHangTimeSec_ = value;
      }
    }

    /// <summary>
    ///日志记录其按钮按键
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool LogC9ButtonBoardKeyPress {
      get { return logC9ButtonBoardKeyPress_; }
      set {
        logC9ButtonBoardKeyPress_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool IsC9ButtonBoardMigrated {
      get { return isC9ButtonBoardMigrated_; }
      set {
        isC9ButtonBoardMigrated_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.Collections.MapField<uint, global::DrariRia.Dto.ButtonConfiguration> Configuration {
      get { return configuration_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.Collections.MapField<string, string> ButtonCustomLabelGoto {
      get { return buttonCustomLabelGoto_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    /// <summary>
    ///对key的配置进行版本控制
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool VersioningEnabled {
      get { return versioningEnabled_; }
      set {
        versioningEnabled_ = value;
      }
    }

    /// <summary>
    /// Any argument that is not a board becomes null through the as-cast and so compares unequal.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ButtonBoard);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ButtonBoard other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Lifted comparison of nullable longs: an absent version and a version of 0 differ, so two
      // boards that differ only in that way are unequal.
      if (Version != other.Version) return false;
      if (Lock != other.Lock) return false;
      if (UserId != other.UserId) return false;
      if (FirmId != other.FirmId) return false;
      if (Id != other.Id) return false;
      if (RxActivityHangTimeSec != other.RxActivityHangTimeSec) return false;
      if (LogC9ButtonBoardKeyPress != other.LogC9ButtonBoardKeyPress) return false;
      if (IsC9ButtonBoardMigrated != other.IsC9ButtonBoardMigrated) return false;
      // object.Equals handles one or both timestamps being null before it compares values.
      if (!object.Equals(LastUpdated, other.LastUpdated)) return false;
      if (!Configuration.Equals(other.Configuration)) return false;
      if (!ButtonCustomLabelGoto.Equals(other.ButtonCustomLabelGoto)) return false;
      if (MessageVersion != other.MessageVersion) return false;
      if (VersioningEnabled != other.VersioningEnabled) return false;
      // Unknown fields take part in equality, so boards parsed from inputs with different
      // unrecognised fields are unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// XORs each non-default field's hash into a seed of 1, which keeps boards that Equals treats
    /// as equal on the same hash; both map hashes are mixed in unconditionally.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // A present version of 0 still contributes its hash, matching Equals, which separates 0 from
      // absent.
      if (version_ != null) hash ^= Version.GetHashCode();
      if (Lock != 0UL) hash ^= Lock.GetHashCode();
      if (UserId != 0) hash ^= UserId.GetHashCode();
      if (FirmId != 0UL) hash ^= FirmId.GetHashCode();
      if (Id != 0UL) hash ^= Id.GetHashCode();
      if (RxActivityHangTimeSec != 0) hash ^= RxActivityHangTimeSec.GetHashCode();
      if (LogC9ButtonBoardKeyPress != false) hash ^= LogC9ButtonBoardKeyPress.GetHashCode();
      if (IsC9ButtonBoardMigrated != false) hash ^= IsC9ButtonBoardMigrated.GetHashCode();
      if (lastUpdated_ != null) hash ^= LastUpdated.GetHashCode();
      hash ^= Configuration.GetHashCode();
      hash ^= ButtonCustomLabelGoto.GetHashCode();
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (VersioningEnabled != false) hash ^= VersioningEnabled.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    /// <summary>
    /// Emits fields in field-number order. Each raw tag is the field number shifted left three bits
    /// plus the wire type: Lock is field 2 varint, 2 &lt;&lt; 3 | 0 = 16, and LastUpdated is field
    /// 9 length-delimited, 9 &lt;&lt; 3 | 2 = 74.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (version_ != null) {
        _single_version_codec.WriteTagAndValue(output, Version);
      }
      // Only a non-zero Lock is written; a reader that finds no tag 16 keeps the default 0, so
      // zero round-trips without costing bytes.
      if (Lock != 0UL) {
        output.WriteRawTag(16);
        output.WriteUInt64(Lock);
      }
      if (UserId != 0) {
        output.WriteRawTag(24);
        output.WriteUInt32(UserId);
      }
      if (FirmId != 0UL) {
        output.WriteRawTag(32);
        output.WriteUInt64(FirmId);
      }
      if (Id != 0UL) {
        output.WriteRawTag(40);
        output.WriteUInt64(Id);
      }
      if (RxActivityHangTimeSec != 0) {
        output.WriteRawTag(48);
        output.WriteUInt32(RxActivityHangTimeSec);
      }
      if (LogC9ButtonBoardKeyPress != false) {
        output.WriteRawTag(56);
        output.WriteBool(LogC9ButtonBoardKeyPress);
      }
      if (IsC9ButtonBoardMigrated != false) {
        output.WriteRawTag(64);
        output.WriteBool(IsC9ButtonBoardMigrated);
      }
      // Tag 74 is followed by the timestamp's length and bytes; a timestamp that is set but empty
      // is still written, as a zero-length message.
      if (lastUpdated_ != null) {
        output.WriteRawTag(74);
        output.WriteMessage(LastUpdated);
      }
      // An empty map writes nothing; otherwise each entry is emitted as its own tagged entry
      // message.
      configuration_.WriteTo(output, _map_configuration_codec);
      buttonCustomLabelGoto_.WriteTo(output, _map_buttonCustomLabelGoto_codec);
      if (MessageVersion != 0) {
        output.WriteRawTag(96);
        output.WriteInt32(MessageVersion);
      }
      if (VersioningEnabled != false) {
        output.WriteRawTag(104);
        output.WriteBool(VersioningEnabled);
      }
      // Unrecognised fields captured during parsing are re-emitted after the known ones, so those
      // bytes survive a read-then-write round trip.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    /// <summary>
    /// Each tag costs one byte because every tag here is below 128. For example, Lock = 300 needs a
    /// two-byte varint, so it adds 1 + 2 = 3 bytes.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (version_ != null) {
        size += _single_version_codec.CalculateSizeWithTag(Version);
      }
      if (Lock != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(Lock);
      }
      if (UserId != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(UserId);
      }
      if (FirmId != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(FirmId);
      }
      if (Id != 0UL) {
        size += 1 + pb::CodedOutputStream.ComputeUInt64Size(Id);
      }
      if (RxActivityHangTimeSec != 0) {
        size += 1 + pb::CodedOutputStream.ComputeUInt32Size(RxActivityHangTimeSec);
      }
      if (LogC9ButtonBoardKeyPress != false) {
        // One tag byte plus one byte for the bool varint, reached only when the value is true.
        size += 1 + 1;
      }
      if (IsC9ButtonBoardMigrated != false) {
        size += 1 + 1;
      }
      if (lastUpdated_ != null) {
        // ComputeMessageSize counts the length prefix as well as the nested message's bytes.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LastUpdated);
      }
      // Adds zero for an empty map, matching WriteTo, which emits nothing in that case.
      size += configuration_.CalculateSize(_map_configuration_codec);
      size += buttonCustomLabelGoto_.CalculateSize(_map_buttonCustomLabelGoto_codec);
      if (MessageVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (VersioningEnabled != false) {
        size += 1 + 1;
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Overlays another board onto this one. A null argument is ignored, scalars are copied only
    /// when non-default, the timestamp is merged field by field, map entries are merged by key and
    /// unknown fields are combined.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ButtonBoard other) {
      if (other == null) {
        return;
      }
      if (other.version_ != null) {
        // An incoming 0 is copied only when this board has no version yet. With this.Version = 5
        // and other.Version = 0, the 5 is kept; with this.Version null and other.Version = 0, the
        // result is 0.
        if (version_ == null || other.Version != 0L) {
          Version = other.Version;
        }
      }
      // Because only non-zero values are copied, merging cannot clear a field: with Lock = 7 here
      // and 0 in other, Lock stays 7.
      if (other.Lock != 0UL) {
        Lock = other.Lock;
      }
      if (other.UserId != 0) {
        UserId = other.UserId;
      }
      if (other.FirmId != 0UL) {
        FirmId = other.FirmId;
      }
      if (other.Id != 0UL) {
        Id = other.Id;
      }
      if (other.RxActivityHangTimeSec != 0) {
        RxActivityHangTimeSec = other.RxActivityHangTimeSec;
      }
      if (other.LogC9ButtonBoardKeyPress != false) {
        LogC9ButtonBoardKeyPress = other.LogC9ButtonBoardKeyPress;
      }
      if (other.IsC9ButtonBoardMigrated != false) {
        IsC9ButtonBoardMigrated = other.IsC9ButtonBoardMigrated;
      }
      // Merges into the existing timestamp rather than replacing it, creating an empty one first
      // when this board has none.
      if (other.lastUpdated_ != null) {
        if (lastUpdated_ == null) {
          LastUpdated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        LastUpdated.MergeFrom(other.LastUpdated);
      }
      // Matching keys take other's value: MergeFrom overwrites existing entries and keeps the rest.
      configuration_.MergeFrom(other.configuration_);
      buttonCustomLabelGoto_.MergeFrom(other.buttonCustomLabelGoto_);
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      if (other.VersioningEnabled != false) {
        VersioningEnabled = other.VersioningEnabled;
      }
      // Combines both sets, so unknown fields from each board end up in the result.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads tags until ReadTag returns 0, which marks the end of the input. A scalar that appears
    /// twice keeps the later value, while map entries accumulate.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag not listed below is stored in the unknown set rather than rejected, so it
            // can be written out again.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            long? value = _single_version_codec.Read(input);
            // Same rule as MergeFrom(ButtonBoard): a wrapped 0 fills a missing version but does
            // not replace an existing one.
            if (version_ == null || value != 0L) {
              Version = value;
            }
            break;
          }
          case 16: {
            // Unlike MergeFrom(ButtonBoard), the value read is assigned even when it is 0, so an
            // explicitly encoded zero overwrites an earlier value.
            Lock = input.ReadUInt64();
            break;
          }
          case 24: {
            UserId = input.ReadUInt32();
            break;
          }
          case 32: {
            FirmId = input.ReadUInt64();
            break;
          }
          case 40: {
            Id = input.ReadUInt64();
            break;
          }
          case 48: {
            RxActivityHangTimeSec = input.ReadUInt32();
            break;
          }
          case 56: {
            LogC9ButtonBoardKeyPress = input.ReadBool();
            break;
          }
          case 64: {
            IsC9ButtonBoardMigrated = input.ReadBool();
            break;
          }
          // Repeated occurrences of field 9 merge into the same Timestamp instead of replacing it.
          case 74: {
            if (lastUpdated_ == null) {
              LastUpdated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(LastUpdated);
            break;
          }
          // Each tag-82 occurrence carries one entry, which AddEntriesFrom adds to the existing
          // map.
          case 82: {
            configuration_.AddEntriesFrom(input, _map_configuration_codec);
            break;
          }
          case 90: {
            buttonCustomLabelGoto_.AddEntriesFrom(input, _map_buttonCustomLabelGoto_codec);
            break;
          }
          case 96: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 104: {
            VersioningEnabled = input.ReadBool();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Wraps a sequence of boards plus a message version; boards keep the order in which they were
  /// added or read, and duplicates are allowed.
  /// </summary>
  public sealed class ButtonBoardList : pb::IMessage<ButtonBoardList>
  {
    private static readonly pb::MessageParser<ButtonBoardList> _parser = new pb::MessageParser<ButtonBoardList>(() => new ButtonBoardList());
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "buttonBoards" field.</summary>
    public const int ButtonBoardsFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field 1, length-delimited, so each board is written as its own tagged,
    /// length-prefixed message.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.ButtonBoard> _repeated_buttonBoards_codec
        = pb::FieldCodec.ForMessage(10, global::DrariRia.Dto.ButtonBoard.Parser);
    private readonly pbc::RepeatedField<global::DrariRia.Dto.ButtonBoard> buttonBoards_ = new pbc::RepeatedField<global::DrariRia.Dto.ButtonBoard>();

    /// <summary>Field number for the "messageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 2;
    private int messageVersion_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ButtonBoardList> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 4 into the same file descriptor's message list, right after the board message at
      // index 3.
      get { return global::DrariRia.Dto.ButtonBoardReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonBoardList() {
    }

    /// <summary>
    /// Clones the list, so the copy has its own RepeatedField instance rather than sharing the
    /// source's.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonBoardList(ButtonBoardList other) : this() {
      buttonBoards_ = other.buttonBoards_.Clone();
      messageVersion_ = other.messageVersion_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ButtonBoardList Clone() {
      return new ButtonBoardList(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.Collections.RepeatedField<global::DrariRia.Dto.ButtonBoard> ButtonBoards {
      get { return buttonBoards_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as ButtonBoardList);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ButtonBoardList other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // RepeatedField equality compares elements pairwise in order, so the same boards in a
      // different order are unequal.
      if(!buttonBoards_.Equals(other.buttonBoards_)) return false;
      if (MessageVersion != other.MessageVersion) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // The list hash is mixed in even when the list is empty, then MessageVersion only when it is
      // non-zero.
      hash ^= buttonBoards_.GetHashCode();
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
      // Writes nothing for an empty list; otherwise one tag-10 record per board.
      buttonBoards_.WriteTo(output, _repeated_buttonBoards_codec);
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
      // Must match WriteTo: the repeated field's size covers a tag, length prefix and body for
      // each board.
      size += buttonBoards_.CalculateSize(_repeated_buttonBoards_codec);
      if (MessageVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// Appends the other list's boards after the existing ones without removing duplicates, and
    /// copies MessageVersion only when it is non-zero.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ButtonBoardList other) {
      if (other == null) {
        return;
      }
      buttonBoards_.Add(other.buttonBoards_);
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    /// <summary>
    /// Reads until ReadTag returns 0; each tag-10 record parses one board and appends it, and a
    /// tag-16 value is assigned even when it is 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            buttonBoards_.AddEntriesFrom(input, _repeated_buttonBoards_codec);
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

/*
 * Defines four protobuf message types for retention policy data: one firm's policy record
 * (version, firm id, region, policy) and three list wrappers that each pair a version number with
 * a repeated field of firm or user policy entries. Each type reads from a CodedInputStream by
 * looping over wire tags, writes to a CodedOutputStream in field-number order, and computes its
 * encoded size the same way so the two stay in step. Fields at their default value (zero or null)
 * are neither written nor counted. Tags a type does not recognize are kept in an unknown-field set
 * and written back out after the known fields. MergeFrom, Clone, Equals and GetHashCode each visit
 * the same fields as serialization.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  /// <summary>
  /// One firm's retention policy entry; its Parser is also what FirmDataRetentionPolicies uses to
  /// read each element of its repeated field.
  /// </summary>
  public sealed class FirmDataRetentionPolicy : pb::IMessage<FirmDataRetentionPolicy>
      , pb::IMessage
  {
    /// <summary>
    /// Single shared parser whose factory creates an empty instance that MergeFrom then fills.
    /// </summary>
    private static readonly pb::MessageParser<FirmDataRetentionPolicy> _parser = new pb::MessageParser<FirmDataRetentionPolicy>(() => new FirmDataRetentionPolicy());
    /// <summary>
    /// Holds fields read from the wire whose tags this type does not know; it stays null until the
    /// first such field arrives, so null means there are none.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<FirmDataRetentionPolicy> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor {
      // Index 4 is this message's position in the file descriptor held by
      // DataRetentionPolicyReflection; it has to match that file's message order or reflection and
      // JSON formatting would describe a different type.
      get { return global::DrariRia.Dto.DataRetentionPolicyReflection.Descriptor.MessageTypes[4]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public FirmDataRetentionPolicy() {
    }

    /// <summary>
    /// Copy constructor: scalars are copied, and sub-messages and unknown fields are cloned when
    /// present so the copy shares no mutable state with other; a null sub-message stays null.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public FirmDataRetentionPolicy(FirmDataRetentionPolicy other) : this() {
      messageVersion_ = other.messageVersion_;
      firmId_ = other.firmId_;
      region_ = other.region_ != null ? other.region_.Clone() : null;
      dataRetentionPolicy_ = other.dataRetentionPolicy_ != null ? other.dataRetentionPolicy_.Clone() : null;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public FirmDataRetentionPolicy Clone() {
      return new FirmDataRetentionPolicy(this);
    }

    /// <summary>Field number for the "MessageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    /// <summary>Field number for the "FirmId" field.</summary>
    public const int FirmIdFieldNumber = 2;
    private long firmId_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public long FirmId {
      get { return firmId_; }
      set {
        firmId_ = value;
      }
    }

    /// <summary>Field number for the "Region" field.</summary>
    public const int RegionFieldNumber = 3;
    /// <summary>
    /// Null means the field is absent, and WriteTo, CalculateSize and GetHashCode then skip it.
    /// </summary>
    private global::DrariRia.Dto.Region region_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::DrariRia.Dto.Region Region {
      get { return region_; }
      // The setter accepts null, which clears the sub-message so it is no longer serialized.
      set {
        region_ = value;
      }
    }

    /// <summary>Field number for the "DataRetentionPolicy" field.</summary>
    public const int DataRetentionPolicyFieldNumber = 4;
    private global::DrariRia.Dto.DataRetentionPolicy dataRetentionPolicy_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public global::DrariRia.Dto.DataRetentionPolicy DataRetentionPolicy {
      get { return dataRetentionPolicy_; }
      set {
        dataRetentionPolicy_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override bool Equals(object other) {
      return Equals(other as FirmDataRetentionPolicy);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(FirmDataRetentionPolicy other) {
      // A null argument is never equal; the reference check then short-circuits comparing an
      // instance with itself.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      if (FirmId != other.FirmId) return false;
      // object.Equals treats two null sub-messages as equal and otherwise defers to the
      // sub-message's own Equals.
      if (!object.Equals(Region, other.Region)) return false;
      if (!object.Equals(DataRetentionPolicy, other.DataRetentionPolicy)) return false;
      // Unknown fields take part in equality, so two messages with the same known fields but
      // different unrecognized data compare unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      // Combines field hashes by XOR starting from 1; zero and null fields are skipped, which
      // stays consistent with Equals because such fields compare equal anyway.
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (FirmId != 0L) hash ^= FirmId.GetHashCode();
      if (region_ != null) hash ^= Region.GetHashCode();
      if (dataRetentionPolicy_ != null) hash ^= DataRetentionPolicy.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override string ToString() {
      // Renders the message as JSON text for logs and debugging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void WriteTo(pb::CodedOutputStream output) {
      // Each tag byte is the field number shifted left by three, ORed with the wire type: 8 is
      // field 1 as a varint, 16 is field 2 as a varint, and 26 and 34 are fields 3 and 4 as
      // length-delimited messages.
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      if (FirmId != 0L) {
        output.WriteRawTag(16);
        output.WriteInt64(FirmId);
      }
      if (region_ != null) {
        output.WriteRawTag(26);
        // WriteMessage writes the sub-message's length before its bytes, which is why the
        // length-delimited wire type is in the tag.
        output.WriteMessage(Region);
      }
      if (dataRetentionPolicy_ != null) {
        output.WriteRawTag(34);
        output.WriteMessage(DataRetentionPolicy);
      }
      if (_unknownFields != null) {
        // Unknown fields are appended after the known ones, so data under unrecognized tags
        // survives a read-then-write round trip.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int CalculateSize() {
      // Has to mirror WriteTo field for field. Each present field costs one tag byte, as all field
      // numbers here are below 16, plus its payload: MessageVersion 1 costs 1 + 1 = 2 bytes,
      // FirmId 300 costs 1 + 2 = 3, and a negative MessageVersion costs 1 + 10 = 11 because
      // negative varints are sign-extended to ten bytes.
      int size = 0;
      if (MessageVersion != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (FirmId != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(FirmId);
      }
      if (region_ != null) {
        // ComputeMessageSize counts the sub-message's length prefix as well as its body.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Region);
      }
      if (dataRetentionPolicy_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(DataRetentionPolicy);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(FirmDataRetentionPolicy other) {
      // Merging null is a no-op.
      if (other == null) {
        return;
      }
      // Only non-zero scalars overwrite, so merging a message whose MessageVersion is 0 leaves the
      // current value in place; a merge cannot reset a field to zero.
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      if (other.FirmId != 0L) {
        FirmId = other.FirmId;
      }
      // Sub-messages merge recursively rather than being replaced; an empty one is created first
      // when this side has none, and fields set only on this side are kept.
      if (other.region_ != null) {
        if (region_ == null) {
          Region = new global::DrariRia.Dto.Region();
        }
        Region.MergeFrom(other.Region);
      }
      if (other.dataRetentionPolicy_ != null) {
        if (dataRetentionPolicy_ == null) {
          DataRetentionPolicy = new global::DrariRia.Dto.DataRetentionPolicy();
        }
        DataRetentionPolicy.MergeFrom(other.DataRetentionPolicy);
      }
      // Unknown fields from both sides are combined; the result is stored back because this side's
      // set may have been null before the merge.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop; a field may appear any
      // number of times and the last scalar value read wins.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Unrecognized tags are kept rather than dropped, which is what lets WriteTo reproduce
            // them.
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
          // A repeated occurrence of field 3 merges into the existing Region instead of replacing
          // it, the protobuf rule for embedded messages.
          case 26: {
            if (region_ == null) {
              Region = new global::DrariRia.Dto.Region();
            }
            input.ReadMessage(Region);
            break;
          }
          case 34: {
            if (dataRetentionPolicy_ == null) {
              DataRetentionPolicy = new global::DrariRia.Dto.DataRetentionPolicy();
            }
            input.ReadMessage(DataRetentionPolicy);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// A version number plus a list of firm policy entries, all stored under field 2.
  /// </summary>
  public sealed class FirmDataRetentionPolicies : pb::IMessage<FirmDataRetentionPolicies>
      , pb::IMessage
  {
    private static readonly pb::MessageParser<FirmDataRetentionPolicies> _parser = new pb::MessageParser<FirmDataRetentionPolicies>(() => new FirmDataRetentionPolicies());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<FirmDataRetentionPolicies> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor {
      // Index 5 in the same file descriptor; this and the other three types keep their indexes in
      // step with that file's message order.
      get { return global::DrariRia.Dto.DataRetentionPolicyReflection.Descriptor.MessageTypes[5]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public FirmDataRetentionPolicies() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public FirmDataRetentionPolicies(FirmDataRetentionPolicies other) : this() {
      messageVersion_ = other.messageVersion_;
      // The list field is readonly, so the copy constructor assigns a cloned list here;
      // RepeatedField.Clone also clones each message element.
      firmDataRetentionPolicy_ = other.firmDataRetentionPolicy_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public FirmDataRetentionPolicies Clone() {
      return new FirmDataRetentionPolicies(this);
    }

    /// <summary>Field number for the "MessageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    /// <summary>Field number for the "FirmDataRetentionPolicy" field.</summary>
    public const int FirmDataRetentionPolicyFieldNumber = 2;
    /// <summary>
    /// Codec built with tag 18 (field 2, length-delimited) and the element Parser; the same codec
    /// drives writing, sizing and reading of the list, so all three use one encoding.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.FirmDataRetentionPolicy> _repeated_firmDataRetentionPolicy_codec
        = pb::FieldCodec.ForMessage(18, global::DrariRia.Dto.FirmDataRetentionPolicy.Parser);
    /// <summary>
    /// Readonly and never null: callers add and remove entries through the property, which has no
    /// setter, and an empty list writes nothing.
    /// </summary>
    private readonly pbc::RepeatedField<global::DrariRia.Dto.FirmDataRetentionPolicy> firmDataRetentionPolicy_ = new pbc::RepeatedField<global::DrariRia.Dto.FirmDataRetentionPolicy>();
    [global::System.Diagnostics.DebuggerNonUserCode]
    public pbc::RepeatedField<global::DrariRia.Dto.FirmDataRetentionPolicy> FirmDataRetentionPolicy {
      get { return firmDataRetentionPolicy_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override bool Equals(object other) {
      return Equals(other as FirmDataRetentionPolicies);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(FirmDataRetentionPolicies other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      // RepeatedField.Equals compares element by element in order, so the same entries in a
      // different order are not equal.
      if(!firmDataRetentionPolicy_.Equals(other.firmDataRetentionPolicy_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      // The list's hash is mixed in even when empty, since the list is never null.
      hash ^= firmDataRetentionPolicy_.GetHashCode();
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
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      // Writes each element as its own tag 18 record with a length prefix, in list order.
      firmDataRetentionPolicy_.WriteTo(output, _repeated_firmDataRetentionPolicy_codec);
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
      // List size is the sum over elements of one tag byte plus the length-prefixed element size;
      // an empty list adds 0.
      size += firmDataRetentionPolicy_.CalculateSize(_repeated_firmDataRetentionPolicy_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(FirmDataRetentionPolicies other) {
      if (other == null) {
        return;
      }
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      // Repeated entries are appended, not replaced: merging a wrapper with two entries into one
      // holding three leaves five.
      firmDataRetentionPolicy_.Add(other.firmDataRetentionPolicy_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 18: {
            // AddEntriesFrom appends the element found at this tag, so tag 18 records arriving at
            // any position accumulate in read order.
            firmDataRetentionPolicy_.AddEntriesFrom(input, _repeated_firmDataRetentionPolicy_codec);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Same layout as the firm list wrapper, but the repeated field 2 holds UserDataRetentionPolicy
  /// entries.
  /// </summary>
  public sealed class UserRetentionPolicies : pb::IMessage<UserRetentionPolicies>
      , pb::IMessage
  {
    private static readonly pb::MessageParser<UserRetentionPolicies> _parser = new pb::MessageParser<UserRetentionPolicies>(() => new UserRetentionPolicies());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<UserRetentionPolicies> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor {
      // Index 6 in the file descriptor.
      get { return global::DrariRia.Dto.DataRetentionPolicyReflection.Descriptor.MessageTypes[6]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public UserRetentionPolicies() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public UserRetentionPolicies(UserRetentionPolicies other) : this() {
      messageVersion_ = other.messageVersion_;
      // Cloned for the same reason as in the firm wrapper: the field is readonly and the copy must
      // not share its list with other.
      userDataRetentionPolicy_ = other.userDataRetentionPolicy_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public UserRetentionPolicies Clone() {
      return new UserRetentionPolicies(this);
    }

    /// <summary>Field number for the "MessageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    /// <summary>Field number for the "UserDataRetentionPolicy" field.</summary>
    public const int UserDataRetentionPolicyFieldNumber = 2;
    /// <summary>
    /// Tag 18 again because this list is also field 2 with length-delimited elements.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.UserDataRetentionPolicy> _repeated_userDataRetentionPolicy_codec
        = pb::FieldCodec.ForMessage(18, global::DrariRia.Dto.UserDataRetentionPolicy.Parser);
    private readonly pbc::RepeatedField<global::DrariRia.Dto.UserDataRetentionPolicy> userDataRetentionPolicy_ = new pbc::RepeatedField<global::DrariRia.Dto.UserDataRetentionPolicy>();
    [global::System.Diagnostics.DebuggerNonUserCode]
    public pbc::RepeatedField<global::DrariRia.Dto.UserDataRetentionPolicy> UserDataRetentionPolicy {
      get { return userDataRetentionPolicy_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override bool Equals(object other) {
      return Equals(other as UserRetentionPolicies);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(UserRetentionPolicies other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      // Order-sensitive list comparison, as in the firm wrapper.
      if(!userDataRetentionPolicy_.Equals(other.userDataRetentionPolicy_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      // Always mixed in, as the list is never null.
      hash ^= userDataRetentionPolicy_.GetHashCode();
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
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      // One tag 18 record per user entry, in list order.
      userDataRetentionPolicy_.WriteTo(output, _repeated_userDataRetentionPolicy_codec);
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
      // Zero for an empty list, so a message with only a zero version has size 0.
      size += userDataRetentionPolicy_.CalculateSize(_repeated_userDataRetentionPolicy_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(UserRetentionPolicies other) {
      if (other == null) {
        return;
      }
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      // Appends other's entries after this message's own.
      userDataRetentionPolicy_.Add(other.userDataRetentionPolicy_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 18: {
            // Each tag 18 record adds one user policy entry.
            userDataRetentionPolicy_.AddEntriesFrom(input, _repeated_userDataRetentionPolicy_codec);
            break;
          }
        }
      }
    }
  }

  /// <summary>
  /// Same shape again, with elements of type UserDataRetentionPolicyByName; the property keeps the
  /// name UserDataRetentionPolicy, so on the wire it is field 2 exactly as in UserRetentionPolicies
  /// and only the element type differs.
  /// </summary>
  public sealed class UserRetentionPoliciesByName : pb::IMessage<UserRetentionPoliciesByName>
      , pb::IMessage
  {
    private static readonly pb::MessageParser<UserRetentionPoliciesByName> _parser = new pb::MessageParser<UserRetentionPoliciesByName>(() => new UserRetentionPoliciesByName());
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<UserRetentionPoliciesByName> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor {
      // Index 7 in the file descriptor.
      get { return global::DrariRia.Dto.DataRetentionPolicyReflection.Descriptor.MessageTypes[7]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public UserRetentionPoliciesByName() {
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public UserRetentionPoliciesByName(UserRetentionPoliciesByName other) : this() {
      messageVersion_ = other.messageVersion_;
      // Clones the list, and with it each element, so the copy is independent of other.
      userDataRetentionPolicy_ = other.userDataRetentionPolicy_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public UserRetentionPoliciesByName Clone() {
      return new UserRetentionPoliciesByName(this);
    }

    /// <summary>Field number for the "MessageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    /// <summary>Field number for the "UserDataRetentionPolicy" field.</summary>
    public const int UserDataRetentionPolicyFieldNumber = 2;
    /// <summary>
    /// Tag 18 with the by-name element parser; reading, writing and sizing all go through this
    /// codec.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.UserDataRetentionPolicyByName> _repeated_userDataRetentionPolicy_codec
        = pb::FieldCodec.ForMessage(18, global::DrariRia.Dto.UserDataRetentionPolicyByName.Parser);
    private readonly pbc::RepeatedField<global::DrariRia.Dto.UserDataRetentionPolicyByName> userDataRetentionPolicy_ = new pbc::RepeatedField<global::DrariRia.Dto.UserDataRetentionPolicyByName>();
    [global::System.Diagnostics.DebuggerNonUserCode]
    public pbc::RepeatedField<global::DrariRia.Dto.UserDataRetentionPolicyByName> UserDataRetentionPolicy {
      get { return userDataRetentionPolicy_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override bool Equals(object other) {
      return Equals(other as UserRetentionPoliciesByName);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(UserRetentionPoliciesByName other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      // Order-sensitive list comparison, like the other wrappers.
      if(!userDataRetentionPolicy_.Equals(other.userDataRetentionPolicy_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      // Always mixed in, as the list is never null.
      hash ^= userDataRetentionPolicy_.GetHashCode();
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
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      // Writes each by-name entry as a tag 18 record after the version.
      userDataRetentionPolicy_.WriteTo(output, _repeated_userDataRetentionPolicy_codec);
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
      // Adds nothing when the list is empty.
      size += userDataRetentionPolicy_.CalculateSize(_repeated_userDataRetentionPolicy_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(UserRetentionPoliciesByName other) {
      if (other == null) {
        return;
      }
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      // Appends other's entries after this message's own.
      userDataRetentionPolicy_.Add(other.userDataRetentionPolicy_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 18: {
            // Each tag 18 record adds one by-name entry.
            userDataRetentionPolicy_.AddEntriesFrom(input, _repeated_userDataRetentionPolicy_codec);
            break;
          }
        }
      }
    }
  }

}

#endregion Designer generated code

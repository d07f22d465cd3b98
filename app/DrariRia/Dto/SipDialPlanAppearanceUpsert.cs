/*
 * Holds one upsert request for a SIP dial plan appearance as a protobuf message with six fields:
 * four ints, a string label and an optional latching flag held as a nullable bool. WriteTo and
 * CalculateSize walk the same fields in the same order and skip default values, so the size one
 * reports matches the bytes the other writes. MergeFrom takes either another instance or a wire
 * stream, and tags it does not recognise are kept in _unknownFields so they are written back out.
 * The type's schema is reached through SipDialplanAppearanceIdReflection.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {
#region Messages
public sealed class SipDialPlanAppearanceUpsert : pb::IMessage<SipDialPlanAppearanceUpsert> {
  /// <summary>
  /// The factory gives each parse a new instance, so each parsed message starts from default
  /// values.
  /// </summary>
  private static readonly pb::MessageParser<SipDialPlanAppearanceUpsert> _parser = new pb::MessageParser<SipDialPlanAppearanceUpsert>(() => new SipDialPlanAppearanceUpsert());
  /// <summary>
  /// Stays null until an unrecognised tag is read or merged in; WriteTo emits these bytes after the
  /// known fields.
  /// </summary>
  private pb::UnknownFieldSet _unknownFields;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pb::MessageParser<SipDialPlanAppearanceUpsert> Parser { get { return _parser; } }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public static pbr::MessageDescriptor Descriptor {
    // Index 0 is this type because it is the first entry in the type list built by
    // SipDialplanAppearanceIdReflection, so reordering that list would break this lookup.
    get { return global::DrariRia.Dto.SipDialplanAppearanceIdReflection.Descriptor.MessageTypes[0]; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  pbr::MessageDescriptor pb::IMessage.Descriptor {
    get { return Descriptor; }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SipDialPlanAppearanceUpsert() {
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SipDialPlanAppearanceUpsert(SipDialPlanAppearanceUpsert other) : this() {
    messageVersion_ = other.messageVersion_;
    id_ = other.id_;
    targetUserId_ = other.targetUserId_;
    label_ = other.label_;
    IsLatching = other.IsLatching;
    appearanceOwnerUserId_ = other.appearanceOwnerUserId_;
    // The unknown-field set is cloned rather than shared, so later changes to the copy do not
    // reach the source.
    _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public SipDialPlanAppearanceUpsert Clone() {
    return new SipDialPlanAppearanceUpsert(this);
  }

  /// <summary>Field number for the "messageVersion" field.</summary>
  public const int MessageVersionFieldNumber = 1;
  private int messageVersion_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int MessageVersion {
    get { return messageVersion_; }
    set {
      messageVersion_ = value;
    }
  }

  /// <summary>Field number for the "id" field.</summary>
  public const int IdFieldNumber = 2;
  private int id_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int Id {
    get { return id_; }
    set {
      id_ = value;
    }
  }

  /// <summary>Field number for the "targetUserId" field.</summary>
  public const int TargetUserIdFieldNumber = 3;
  private int targetUserId_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int TargetUserId {
    get { return targetUserId_; }
    set {
      targetUserId_ = value;
    }
  }

  /// <summary>Field number for the "label" field.</summary>
  public const int LabelFieldNumber = 4;
  private string label_ = "";
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public string Label {
    get { return label_; }
    set {
      // Null is rejected here and the field starts as a non-null string, so the Length checks in
      // hashing, writing and merging need no null guard.
      label_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
    }
  }

  /// <summary>Field number for the "isLatching" field.</summary>
  public const int IsLatchingFieldNumber = 5;
  /// <summary>
  /// Tag 42 is field 5 with wire type 2 (5 × 8 + 2), because the flag travels as a wrapper message;
  /// the nullable lets an unset flag differ from an explicit false, and an explicit false is still
  /// written.
  /// </summary>
  private static readonly pb::FieldCodec<bool?> _single_isLatching_codec = pb::FieldCodec.ForStructWrapper<bool>(42);
  private bool? isLatching_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool? IsLatching {
    get { return isLatching_; }
    set {
      isLatching_ = value;
    }
  }

  /// <summary>Field number for the "appearanceOwnerUserId" field.</summary>
  public const int AppearanceOwnerUserIdFieldNumber = 6;
  private int appearanceOwnerUserId_;
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int AppearanceOwnerUserId {
    get { return appearanceOwnerUserId_; }
    set {
      appearanceOwnerUserId_ = value;
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override bool Equals(object other) {
    // A value of another type becomes null through the cast, and the typed overload returns false
    // for null.
    return Equals(other as SipDialPlanAppearanceUpsert);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public bool Equals(SipDialPlanAppearanceUpsert other) {
    if (ReferenceEquals(other, null)) {
      return false;
    }
    if (ReferenceEquals(other, this)) {
      return true;
    }
    if (MessageVersion != other.MessageVersion) return false;
    if (Id != other.Id) return false;
    if (TargetUserId != other.TargetUserId) return false;
    if (Label != other.Label) return false;
    // Lifted comparison: null equals only null, so an unset flag differs from a false one.
    if (IsLatching != other.IsLatching) return false;
    if (AppearanceOwnerUserId != other.AppearanceOwnerUserId) return false;
    // Unknown fields take part in equality, so two messages with the same known fields can still
    // differ.
    return Equals(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public override int GetHashCode() {
    // Starts at 1 and XORs in the hash of each field that is not at its default, the same fields
    // WriteTo would emit.
    int hash = 1;
    if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
    if (Id != 0) hash ^= Id.GetHashCode();
    if (TargetUserId != 0) hash ^= TargetUserId.GetHashCode();
    if (Label.Length != 0) hash ^= Label.GetHashCode();
    if (isLatching_ != null) hash ^= IsLatching.GetHashCode();
    if (AppearanceOwnerUserId != 0) hash ^= AppearanceOwnerUserId.GetHashCode();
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
    // Each tag byte is field number × 8 plus wire type: 8, 16, 24 and 48 are fields 1, 2, 3 and 6
    // as varints, and 34 is field 4 length-delimited (4 × 8 + 2).
    if (MessageVersion != 0) {
      output.WriteRawTag(8);
      output.WriteInt32(MessageVersion);
    }
    if (Id != 0) {
      output.WriteRawTag(16);
      output.WriteInt32(Id);
    }
    if (TargetUserId != 0) {
      output.WriteRawTag(24);
      output.WriteInt32(TargetUserId);
    }
    if (Label.Length != 0) {
      output.WriteRawTag(34);
      output.WriteString(Label);
    }
    if (isLatching_ != null) {
      _single_isLatching_codec.WriteTagAndValue(output, IsLatching);
    }
    if (AppearanceOwnerUserId != 0) {
      output.WriteRawTag(48);
      output.WriteInt32(AppearanceOwnerUserId);
    }
    if (_unknownFields != null) {
      _unknownFields.WriteTo(output);
    }
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public int CalculateSize() {
    // Each field costs one tag byte, since every tag here is below 128, plus its body; for example
    // Id = 300 adds 1 + 2 = 3 bytes. These conditions have to stay identical to WriteTo.
    int size = 0;
    if (MessageVersion != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
    }
    if (Id != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(Id);
    }
    if (TargetUserId != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(TargetUserId);
    }
    if (Label.Length != 0) {
      size += 1 + pb::CodedOutputStream.ComputeStringSize(Label);
    }
    if (isLatching_ != null) {
      size += _single_isLatching_codec.CalculateSizeWithTag(IsLatching);
    }
    if (AppearanceOwnerUserId != 0) {
      size += 1 + pb::CodedOutputStream.ComputeInt32Size(AppearanceOwnerUserId);
    }
    if (_unknownFields != null) {
      size += _unknownFields.CalculateSize();
    }
    return size;
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(SipDialPlanAppearanceUpsert other) {
    // A null source leaves this message unchanged.
    if (other == null) {
      return;
    }
    // Zero and empty source values are skipped, so a merge cannot reset a field back to its
    // default.
    if (other.MessageVersion != 0) {
      MessageVersion = other.MessageVersion;
    }
    if (other.Id != 0) {
      Id = other.Id;
    }
    if (other.TargetUserId != 0) {
      TargetUserId = other.TargetUserId;
    }
    if (other.Label.Length != 0) {
      Label = other.Label;
    }
    if (other.isLatching_ != null) {
      // A set flag is copied unless this message already has one and the incoming value is false.
      // If this is true and the other is false, it stays true; if this is unset and the other is
      // false, it becomes false.
      if (isLatching_ == null || other.IsLatching != false) {
        IsLatching = other.IsLatching;
      }
    }
    if (other.AppearanceOwnerUserId != 0) {
      AppearanceOwnerUserId = other.AppearanceOwnerUserId;
    }
    // The source's unknown fields are added to this message's set, creating the set if it was
    // null.
    _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
  }

  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public void MergeFrom(pb::CodedInputStream input) {
    uint tag;
    // ReadTag returns 0 at the end of input, which ends the loop; a plain field that appears twice
    // keeps its last value.
    while ((tag = input.ReadTag()) != 0) {
    switch(tag) {
        default:
          // Unrecognised tags are stored, not dropped, so WriteTo can emit them again.
          _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
          break;
        case 8: {
          MessageVersion = input.ReadInt32();
          break;
        }
        case 16: {
          Id = input.ReadInt32();
          break;
        }
        case 24: {
          TargetUserId = input.ReadInt32();
          break;
        }
        case 34: {
          Label = input.ReadString();
          break;
        }
        case 42: {
          bool? value = _single_isLatching_codec.Read(input);
          // Applies the same rule as the object merge: a false read from the stream does not
          // replace a flag that is already set.
          if (isLatching_ == null || value != false) {
            IsLatching = value;
          }
          break;
        }
        case 48: {
          AppearanceOwnerUserId = input.ReadInt32();
          break;
        }
      }
    }
  }

}

#endregion

}

#endregion Designer generated code

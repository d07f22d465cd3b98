/*
 * Decodes an embedded base64 schema into a protobuf FileDescriptor and binds eight CLR message
 * types to it, then implements two of them, DialTone and ActiveUser, as proto3 messages. Each
 * message's static Descriptor picks its entry from the shared FileDescriptor by position, so the
 * holder's static constructor must succeed before descriptors, reflection or JSON formatting can
 * work. Data comes in through the static Parser into MergeFrom(CodedInputStream), which switches
 * on wire tags and keeps unrecognized ones in an UnknownFieldSet. Data goes out through
 * CalculateSize and WriteTo, which skip default-valued fields and append the kept unknown fields.
 * Clone, Equals, GetHashCode and MergeFrom(other) follow the same rule that a default value means
 * "not set".
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace DrariRia.Dto
{

    /// <summary>Holder for reflection information generated from ctiapi/cti_components.proto</summary>
    public static class CtiComponentsReflection
    {
        #region File Descriptor

        /// <summary>
        /// Assigned once by the static constructor; if decoding or linking there throws, the type
        /// initializer fails and every later access to this class rethrows.
        /// </summary>
        private static pbr::FileDescriptor descriptor;

        public static pbr::FileDescriptor Descriptor
        {
            get { return descriptor; }
        }

        /// <summary>
        /// Runs on first access to Descriptor. Reading MetaDataReflection.Descriptor in the
        /// dependency array triggers that class's own initializer, so the imported schema is built
        /// before this one links. The GeneratedClrTypeInfo list must follow the same order as the
        /// messages in the encoded bytes, because MessageTypes[0] and MessageTypes[1] below rely on
        /// that position.
        /// </summary>
        static CtiComponentsReflection()
        {
            byte[] base64 = global::System.Convert.FromBase64String(
                "ChtjdGlhcGkvY3RpX2NvbXBvbmVudHMucHJvdG8SJ2NvbS5jOXRlYy5wcm90" +
                "b3NjaGVtYS5jdGlhcGkuY29tcG9uZW50cxoXb3B0aW9ucy9tZXRhX2RhdGEu" +
                "cHJvdG8ibQoIRGlhbFRvbmUSFgoObWVzc2FnZVZlcnNpb24YASABKAUSFAoM" +
                "ZmFyRW5kTnVtYmVyGAIgASgJEhUKDW5lYXJFbmROdW1iZXIYAyABKAkSFwoP" +
                "ZXh0ZW5zaW9uTnVtYmVyGAQgASgJOgPIPgEibwoKQWN0aXZlVXNlchIWCg5t" +
                "ZXNzYWdlVmVyc2lvbhgBIAEoBRIRCglpc1RhbGtpbmcYAiABKAgSEAoIaXNG" +
                "YXJFbmQYAyABKAgSDgoGdXNlcklkGAQgASgFEg8KB2dyb3VwSWQYBSABKAM6" +
                "A8g+ASKWAQoMRGlhbFRvbmVJbmZvEhYKDm1lc3NhZ2VWZXJzaW9uGAEgASgF" +
                "EhUKDW5lYXJFbmROdW1iZXIYAiABKAkSFAoMZGlhbGVkTnVtYmVyGAMgASgJ" +
                "EhIKCmFwcGVhcmFuY2UYBCABKAkSFAoMZmFyRW5kTnVtYmVyGAUgASgJEhIK" +
                "CmZhckVuZE5hbWUYBiABKAk6A8g+ASKBAQoLU0lQRGlhbFBsYW4SFgoObWVz" +
                "c2FnZVZlcnNpb24YASABKAUSHgoUZmFyRW5kRGlhbFBsYW5OdW1iZXIYAiAB" +
                "KAlIABIWCgxmYXJFbmRVc2VySWQYAyABKAVIADoDyD4BQh0KG2ludGVyRmly" +
                "bV9TaXBEaWFsUGxhbl9vbmVPZiKQAgoMQ29ubmVjdGlvbklkEhYKDm1lc3Nh" +
                "Z2VWZXJzaW9uGAEgASgFEhUKC2M5UmVmTnVtYmVyGAIgASgJSAASRQoIZGlh" +
                "bFRvbmUYAyABKAsyMS5jb20uYzl0ZWMucHJvdG9zY2hlbWEuY3RpYXBpLmNv" +
                "bXBvbmVudHMuRGlhbFRvbmVIABJICghkaWFsUGxhbhgEIAEoCzI0LmNvbS5j" +
                "OXRlYy5wcm90b3NjaGVtYS5jdGlhcGkuY29tcG9uZW50cy5TSVBEaWFsUGxh" +
                "bkgAEiUKG2R5bmFtaWNJbnRlcmNvbUZhckVuZFVzZXJJZBgFIAEoBUgAOgPI" +
                "PgFCFAoSY29ubmVjdGlvbklkX29uZU9mIloKC1VzZXJzT25DYWxsEhYKDm1l" +
                "c3NhZ2VWZXJzaW9uGAEgASgFEhUKDXRhbGtlclVzZXJJZHMYAiADKAUSFwoP" +
                "bGlzdGVuZXJVc2VySWRzGAMgAygFOgPIPgEiSQoMVHJpU3RhdGVCb29sEhAK" +
                "BmlzTnVsbBgBIAEoCEgAEhEKB2Jvb2xWYWwYAiABKAhIAEIUChJ0cmlTdGF0" +
                "ZUJvb2xfb25lT2YiswIKFUNUSVJlcXVlc3RDb3JyZWxhdGlvbhIWCg5tZXNz" +
                "YWdlVmVyc2lvbhgBIAEoBRIRCglzZXNzaW9uSWQYAiABKAkSGQoRY2xvdWQ5" +
                "Q29ycmVsYXRpb24YAyABKAkSiAEKHWNsaWVudFNwZWNpZmllZENvcnJlbGF0" +
                "aW9uSWRzGAQgAygLMmEuY29tLmM5dGVjLnByb3Rvc2NoZW1hLmN0aWFwaS5j" +
                "b21wb25lbnRzLkNUSVJlcXVlc3RDb3JyZWxhdGlvbi5DbGllbnRTcGVjaWZp" +
                "ZWRDb3JyZWxhdGlvbklkc0VudHJ5GkQKIkNsaWVudFNwZWNpZmllZENvcnJl" +
                "bGF0aW9uSWRzRW50cnkSCwoDa2V5GAEgASgJEg0KBXZhbHVlGAIgASgJOgI4" +
                "AToDyD4BQhGqAg5DOVByb3RvYnVmLkR0b2IGcHJvdG8z");
            // Each entry pairs a CLR type and its parser with the property names of its fields in
            // declaration order; the second array names oneof groups (given for SIPDialPlan,
            // ConnectionId and TriStateBool), and the last entry holds a single null nested-type
            // slot, meaning no separate CLR type is registered for that nested message.
            descriptor = pbr::FileDescriptor.FromGeneratedCode(base64, new pbr::FileDescriptor[] { global::DrariRia.Dto.MetaDataReflection.Descriptor, }, new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
                        new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.DialTone), global::DrariRia.Dto.DialTone.Parser, new[]{ "MessageVersion", "FarEndNumber", "NearEndNumber", "ExtensionNumber" }, null, null, null, null),
                        new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.ActiveUser), global::DrariRia.Dto.ActiveUser.Parser, new[]{ "MessageVersion", "IsTalking", "IsFarEnd", "UserId", "GroupId" }, null, null, null, null),
                        new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.DialToneInfo), global::DrariRia.Dto.DialToneInfo.Parser, new[]{ "MessageVersion", "NearEndNumber", "DialedNumber", "Appearance", "FarEndNumber", "FarEndName" }, null, null, null, null),
                        new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.SIPDialPlan), global::DrariRia.Dto.SIPDialPlan.Parser, new[]{ "MessageVersion", "FarEndDialPlanNumber", "FarEndUserId" }, new[]{ "InterFirmSipDialPlanOneOf" }, null, null, null),
                        new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.ConnectionId), global::DrariRia.Dto.ConnectionId.Parser, new[]{ "MessageVersion", "C9RefNumber", "DialTone", "DialPlan", "DynamicIntercomFarEndUserId" }, new[]{ "ConnectionIdOneOf" }, null, null, null),
                        new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.UsersOnCall), global::DrariRia.Dto.UsersOnCall.Parser, new[]{ "MessageVersion", "TalkerUserIds", "ListenerUserIds" }, null, null, null, null),
                        new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.TriStateBool), global::DrariRia.Dto.TriStateBool.Parser, new[]{ "IsNull", "BoolVal" }, new[]{ "TriStateBoolOneOf" }, null, null, null),
                        new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CTIRequestCorrelation), global::DrariRia.Dto.CTIRequestCorrelation.Parser, new[]{ "MessageVersion", "SessionId", "Cloud9Correlation", "ClientSpecifiedCorrelationIds" }, null, null, null, new pbr::GeneratedClrTypeInfo[] { null, })
                    }));
        }
        #endregion
    }

#region Messages
/// <summary>
/// Message with an int32 version and three strings; strings default to "" and never hold null, so
/// callers and the methods below test Length without a null check.
/// </summary>
public sealed class DialTone : pb::IMessage<DialTone>
{
    /// <summary>
    /// Collects fields whose tags this class does not recognize; stays null until the first such
    /// field is read, and is written back after the known fields so unrecognized data survives a
    /// parse-and-write round trip.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<DialTone> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
        // Index 0 ties this class to the first message in the decoded file; reordering the
        // reflection type list would attach the wrong descriptor.
        get { return global::DrariRia.Dto.CtiComponentsReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DialTone() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DialTone(DialTone other) : this() {
        messageVersion_ = other.messageVersion_;
        farEndNumber_ = other.farEndNumber_;
        nearEndNumber_ = other.nearEndNumber_;
        extensionNumber_ = other.extensionNumber_;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public DialTone Clone() {
        // Later changes to either instance, including merges into its unknown fields, do not show
        // up in the other.
        return new DialTone(this);
    }

    /// <summary>Field number for the "messageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    /// <summary>
    /// In proto3, 0 serves both as the default and as "absent", so a version of 0 is never written
    /// and reads back as 0.
    /// </summary>
    private int messageVersion_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
        get { return messageVersion_; }
        set {
            messageVersion_ = value;
        }
    }

    /// <summary>Field number for the "farEndNumber" field.</summary>
    public const int FarEndNumberFieldNumber = 2;
    private string farEndNumber_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string FarEndNumber {
        get { return farEndNumber_; }
        set {
            // Null throws ArgumentNullException; assign "" to clear the field, which also removes
            // it from the serialized output.
            farEndNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "nearEndNumber" field.</summary>
    public const int NearEndNumberFieldNumber = 3;
    private string nearEndNumber_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string NearEndNumber {
        get { return nearEndNumber_; }
        set {
            nearEndNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    /// <summary>Field number for the "extensionNumber" field.</summary>
    public const int ExtensionNumberFieldNumber = 4;
    private string extensionNumber_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string ExtensionNumber {
        get { return extensionNumber_; }
        set {
            extensionNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
        return Equals(other as DialTone);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(DialTone other) {
        if (ReferenceEquals(other, null)) {
            return false;
        }
        if (ReferenceEquals(other, this)) {
            return true;
        }
        // Compares every known field, with ordinal string comparison, and then the unknown fields,
        // so two messages whose known fields match but whose unknown content differs are unequal.
        if (MessageVersion != other.MessageVersion) return false;
        if (FarEndNumber != other.FarEndNumber) return false;
        if (NearEndNumber != other.NearEndNumber) return false;
        if (ExtensionNumber != other.ExtensionNumber) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
        // Default-valued fields add nothing to the hash, so a fresh DialTone hashes to 1; fields
        // that Equals treats as equal always give the same contribution.
        int hash = 1;
        if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
        if (FarEndNumber.Length != 0) hash ^= FarEndNumber.GetHashCode();
        if (NearEndNumber.Length != 0) hash ^= NearEndNumber.GetHashCode();
        if (ExtensionNumber.Length != 0) hash ^= ExtensionNumber.GetHashCode();
        if (_unknownFields != null) {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
        // Produces the JSON diagnostic form, which walks the Descriptor and therefore depends on
        // the reflection class having initialized.
        return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
        // A MessageVersion of 0 writes nothing; the reader falls back to the same default.
        if (MessageVersion != 0) {
            // Tag 8 is field 1 with varint wire type, (1 << 3) | 0; tags 18, 26 and 34 below are
            // fields 2, 3 and 4 with length-delimited type 2, e.g. (2 << 3) | 2 = 18.
            output.WriteRawTag(8);
            output.WriteInt32(MessageVersion);
        }
        if (FarEndNumber.Length != 0) {
            output.WriteRawTag(18);
            output.WriteString(FarEndNumber);
        }
        if (NearEndNumber.Length != 0) {
            output.WriteRawTag(26);
            output.WriteString(NearEndNumber);
        }
        if (ExtensionNumber.Length != 0) {
            output.WriteRawTag(34);
            output.WriteString(ExtensionNumber);
        }
        if (_unknownFields != null) {
            // Unknown fields go after the known ones in the order they were read, so WriteTo and
            // CalculateSize must both include them to agree.
            _unknownFields.WriteTo(output);
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
        // Must count exactly the bytes WriteTo emits, field by field under the same conditions,
        // since callers size buffers from it.
        int size = 0;
        if (MessageVersion != 0) {
            // Every tag here fits in one byte because field numbers are below 16, hence the 1 per
            // field. Example: version 300 costs 1 + 2 = 3 bytes; a negative version costs 1 + 10,
            // because negative int32 values are sign-extended to ten-byte varints.
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
        }
        if (FarEndNumber.Length != 0) {
            // ComputeStringSize counts the UTF-8 bytes plus their length prefix, so FarEndNumber
            // "12345" adds 1 + 1 + 5 = 7 bytes.
            size += 1 + pb::CodedOutputStream.ComputeStringSize(FarEndNumber);
        }
        if (NearEndNumber.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(NearEndNumber);
        }
        if (ExtensionNumber.Length != 0) {
            size += 1 + pb::CodedOutputStream.ComputeStringSize(ExtensionNumber);
        }
        if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(DialTone other) {
        // A null source leaves this message unchanged.
        if (other == null) {
            return;
        }
        // Only non-default values overwrite, so merging can never reset a field to 0 or "";
        // MergeFrom(a) then MergeFrom(b) keeps a's FarEndNumber whenever b's is empty.
        if (other.MessageVersion != 0) {
            MessageVersion = other.MessageVersion;
        }
        if (other.FarEndNumber.Length != 0) {
            FarEndNumber = other.FarEndNumber;
        }
        if (other.NearEndNumber.Length != 0) {
            NearEndNumber = other.NearEndNumber;
        }
        if (other.ExtensionNumber.Length != 0) {
            ExtensionNumber = other.ExtensionNumber;
        }
        // Unknown fields from both sides are combined rather than replaced.
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
        uint tag;
        // ReadTag returns 0 at the end of the input, which ends the loop; a repeated tag
        // overwrites the earlier value, so the last occurrence wins.
        while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
                default:
                    // Any tag not matched below, including a known field number sent with an
                    // unexpected wire type (it produces a different tag value), is kept as an
                    // unknown field rather than raising an error.
                    _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                    break;
                case 8: {
                        MessageVersion = input.ReadInt32();
                        break;
                    }
                case 18: {
                        FarEndNumber = input.ReadString();
                        break;
                    }
                case 26: {
                        NearEndNumber = input.ReadString();
                        break;
                    }
                case 34: {
                        ExtensionNumber = input.ReadString();
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// The factory gives each parse a fresh DialTone to merge into, so parsed messages never share
    /// state.
    /// </summary>
    private static readonly pb::MessageParser<DialTone> _parser = new pb::MessageParser<DialTone>(() => new DialTone());
}

/// <summary>
/// Message with an int32 version, two flags, an int32 user id and an int64 group id; all default to
/// 0 or false.
/// </summary>
public sealed class ActiveUser : pb::IMessage<ActiveUser>
{
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<ActiveUser> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
        // Index 1 matches ActiveUser's second place in the reflection type list.
        get { return global::DrariRia.Dto.CtiComponentsReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
        get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ActiveUser() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ActiveUser(ActiveUser other) : this() {
        messageVersion_ = other.messageVersion_;
        isTalking_ = other.isTalking_;
        isFarEnd_ = other.isFarEnd_;
        userId_ = other.userId_;
        groupId_ = other.groupId_;
        _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public ActiveUser Clone() {
        return new ActiveUser(this);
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

    /// <summary>Field number for the "isTalking" field.</summary>
    public const int IsTalkingFieldNumber = 2;
    private bool isTalking_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool IsTalking {
        get { return isTalking_; }
        set {
            isTalking_ = value;
        }
    }

    /// <summary>Field number for the "isFarEnd" field.</summary>
    public const int IsFarEndFieldNumber = 3;
    private bool isFarEnd_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool IsFarEnd {
        get { return isFarEnd_; }
        set {
            isFarEnd_ = value;
        }
    }

    /// <summary>Field number for the "userId" field.</summary>
    public const int UserIdFieldNumber = 4;
    private int userId_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int UserId {
        get { return userId_; }
        set {
            userId_ = value;
        }
    }

    /// <summary>Field number for the "groupId" field.</summary>
    public const int GroupIdFieldNumber = 5;
    /// <summary>
    /// The only 64-bit field; it is encoded as an int64 varint, so large or negative values take up
    /// to ten bytes after the tag.
    /// </summary>
    private long groupId_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long GroupId {
        get { return groupId_; }
        set {
            groupId_ = value;
        }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
        return Equals(other as ActiveUser);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(ActiveUser other) {
        if (ReferenceEquals(other, null)) {
            return false;
        }
        if (ReferenceEquals(other, this)) {
            return true;
        }
        if (MessageVersion != other.MessageVersion) return false;
        // Field order here does not affect the result; the method stops at the first mismatch and
        // checks unknown fields last.
        if (IsTalking != other.IsTalking) return false;
        if (IsFarEnd != other.IsFarEnd) return false;
        if (UserId != other.UserId) return false;
        if (GroupId != other.GroupId) return false;
        return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
        int hash = 1;
        if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
        // true.GetHashCode() is 1, so if IsTalking and IsFarEnd are both true their contributions
        // cancel and the hash matches the case where both are false; Equals still tells the two
        // apart.
        if (IsTalking != false) hash ^= IsTalking.GetHashCode();
        if (IsFarEnd != false) hash ^= IsFarEnd.GetHashCode();
        if (UserId != 0) hash ^= UserId.GetHashCode();
        if (GroupId != 0L) hash ^= GroupId.GetHashCode();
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
        // False is the default and is never written, so only a true flag appears on the wire.
        if (IsTalking != false) {
            // Tag 16 is (2 << 3) | 0; booleans use the varint wire type, as do tags 24, 32 and 40
            // for fields 3 to 5.
            output.WriteRawTag(16);
            output.WriteBool(IsTalking);
        }
        if (IsFarEnd != false) {
            output.WriteRawTag(24);
            output.WriteBool(IsFarEnd);
        }
        if (UserId != 0) {
            output.WriteRawTag(32);
            output.WriteInt32(UserId);
        }
        if (GroupId != 0L) {
            output.WriteRawTag(40);
            output.WriteInt64(GroupId);
        }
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
        if (IsTalking != false) {
            // A true bool always takes one tag byte plus one value byte.
            size += 1 + 1;
        }
        if (IsFarEnd != false) {
            size += 1 + 1;
        }
        if (UserId != 0) {
            size += 1 + pb::CodedOutputStream.ComputeInt32Size(UserId);
        }
        if (GroupId != 0L) {
            // Example: GroupId 1 costs 1 + 1 = 2 bytes; any negative GroupId costs 1 + 10.
            size += 1 + pb::CodedOutputStream.ComputeInt64Size(GroupId);
        }
        if (_unknownFields != null) {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(ActiveUser other) {
        // A null source is ignored, matching DialTone's merge.
        if (other == null) {
            return;
        }
        if (other.MessageVersion != 0) {
            MessageVersion = other.MessageVersion;
        }
        // Merging can set a flag to true but never clear it, because false counts as "not set" and
        // is skipped.
        if (other.IsTalking != false) {
            IsTalking = other.IsTalking;
        }
        if (other.IsFarEnd != false) {
            IsFarEnd = other.IsFarEnd;
        }
        if (other.UserId != 0) {
            UserId = other.UserId;
        }
        if (other.GroupId != 0L) {
            GroupId = other.GroupId;
        }
        _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
        uint tag;
        // Same loop as DialTone's: it runs until ReadTag returns 0, and the last occurrence of a
        // field wins.
        while ((tag = input.ReadTag()) != 0) {
            switch(tag) {
                default:
                    // Unrecognized tags are kept, not dropped, so WriteTo re-emits them.
                    _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                    break;
                case 8: {
                        MessageVersion = input.ReadInt32();
                        break;
                    }
                case 16: {
                        // ReadBool treats any nonzero varint as true.
                        IsTalking = input.ReadBool();
                        break;
                    }
                case 24: {
                        IsFarEnd = input.ReadBool();
                        break;
                    }
                case 32: {
                        UserId = input.ReadInt32();
                        break;
                    }
                case 40: {
                        // Reads the full 64-bit varint that WriteInt64 produced for tag 40.
                        GroupId = input.ReadInt64();
                        break;
                    }
            }
        }
    }

    /// <summary>
    /// Each parse gets a new ActiveUser from this factory to fill.
    /// </summary>
    private static readonly pb::MessageParser<ActiveUser> _parser = new pb::MessageParser<ActiveUser>(() => new ActiveUser());
}

#endregion

}

#endregion Designer generated code

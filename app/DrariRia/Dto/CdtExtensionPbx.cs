/*
 * Holds generated Protocol Buffers classes for extension records. A static reflection holder
 * builds the file descriptor from embedded bytes. CdtExtensionPbx carries one extension's settings
 * as sixteen scalar and string fields. CdtExtensionPbxs wraps a version number and a repeated list
 * of CdtExtensionPbx. Each message reads from and writes to Google.Protobuf coded streams and
 * skips fields holding their default value. Unrecognised tags are kept in an unknown-field set, so
 * a read-then-write round trip carries them through unchanged.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;

namespace DrariRia.Dto {

  /// <summary>Holder for reflection information generated from cdt/cdt_extension_pbx.proto</summary>
  public static partial class CdtExtensionPbxReflection {
    #region Descriptor

    /// <summary>
    /// Set once by the static constructor and never reassigned, so every caller of Descriptor
    /// shares the same instance.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// Message classes read their own MessageDescriptor from this by index, so the order of message
    /// types in the descriptor fixes which index each class uses.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      get { return descriptor; }
    }

    /// <summary>
    /// Runs once, before the first use of any static member, so the descriptor is ready before
    /// Parser or Descriptor is read on any of the messages below.
    /// </summary>
    static CdtExtensionPbxReflection() {
      // The embedded text is the serialized descriptor of the .proto file, turned back into bytes
      // for the protobuf runtime to parse.
      byte[] descriptorData = global::System.Convert.FromBase64String(
          string.Concat(
            "ChtjZHQvY2R0X2V4dGVuc2lvbl9wYngucHJvdG8SGWNvbS5jOXRlYy5wcm90",
            "b3NjaGVtYS5jZHQaF29wdGlvbnMvbWV0YV9kYXRhLnByb3RvGh5nb29nbGUv",
            "cHJvdG9idWYvd3JhcHBlcnMucHJvdG8i1gIKD0NkdEV4dGVuc2lvblBieBIW",
            "Cg5tZXNzYWdlVmVyc2lvbhgBIAEoBRISCgplYXJseU1lZGlhGAIgASgIEhQK",
            "DHNlc3Npb25UaW1lchgDIAEoCBIQCghlbmFibGVDaBgEIAEoCBIRCgl0cnVu",
            "a05hbWUYBSABKAkSDwoHbW9uaXRvchgGIAEoCBIOCgZyZWdpb24YByABKAkS",
            "EAoIcHJvdG9jb2wYCCABKAkSFAoMbG9jYWxVcmlVc2VyGAkgASgJEhAKCHJl",
            "Z2lzdGVyGAogASgIEhQKDGF1dGhQYXNzd29yZBgLIAEoCRIOCgZkb21haW4Y",
            "DCABKAkSFQoNcmVtb3RlVXJpVXNlchgNIAEoCRIXCg9yZW1vdGVQcm94eUhv",
            "c3QYDiABKAkSFwoPcmVtb3RlUHJveHlQb3J0GA8gASgFEg0KBW5vdGVzGBAg",
            "ASgJOgPIPgEidQoQQ2R0RXh0ZW5zaW9uUGJ4cxIWCg5tZXNzYWdlVmVyc2lv",
            "bhgBIAEoBRJEChBjZHRFeHRlbnNpb25QYnhzGAIgAygLMiouY29tLmM5dGVj",
            "LnByb3Rvc2NoZW1hLmNkdC5DZHRFeHRlbnNpb25QYng6A8g+ASKbAQoSQ2R0",
            "RXh0ZW5zaW9uVXBkYXRlEhYKDm1lc3NhZ2VWZXJzaW9uGAEgASgFEhAKCGVu",
            "YWJsZUNoGAIgASgIEg8KB21vbml0b3IYAyABKAgSDQoFbm90ZXMYBCABKAkS",
            "NgoRcmVjb3JkaW5nT3B0aW9uSWQYBSABKAsyGy5nb29nbGUucHJvdG9idWYu",
            "SW50MzJWYWx1ZToDyD4BQhGqAg5DOVByb3RvYnVmLkR0b2IGcHJvdG8z"));
      // The dependency array must list the descriptors that the embedded file imports, here the
      // MetaData file and the well-known wrapper types. Each GeneratedClrTypeInfo binds a CLR type
      // and its parser to a message by position, and its name array must match that message's
      // properties in field order.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
          new pbr::FileDescriptor[] { global::DrariRia.Dto.MetaDataReflection.Descriptor, global::Google.Protobuf.WellKnownTypes.WrappersReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtExtensionPbx), global::DrariRia.Dto.CdtExtensionPbx.Parser, new[]{ "MessageVersion", "EarlyMedia", "SessionTimer", "EnableCh", "TrunkName", "Monitor", "Region", "Protocol", "LocalUriUser", "Register", "AuthPassword", "Domain", "RemoteUriUser", "RemoteProxyHost", "RemoteProxyPort", "Notes" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtExtensionPbxs), global::DrariRia.Dto.CdtExtensionPbxs.Parser, new[]{ "MessageVersion", "CdtExtensionPbxs_" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CdtExtensionUpdate), global::DrariRia.Dto.CdtExtensionUpdate.Parser, new[]{ "MessageVersion", "EnableCh", "Monitor", "Notes", "RecordingOptionId" }, null, null, null, null)
          }));
    }
    #endregion

  }
  #region Messages
  /// <summary>
  ///* 
  /// Contains information about an 3CX phone extension.
  /// </summary>
  public sealed partial class CdtExtensionPbx : pb::IMessage<CdtExtensionPbx>
  {
    /// <summary>
    /// Stays null until parsing meets a tag with no case of its own; every use below checks for
    /// null or passes it to UnknownFieldSet helpers.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>Field number for the "messageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    /// <summary>
    /// Backing fields hold proto3 defaults (0, false) until set, and those defaults are what
    /// WriteTo, CalculateSize, GetHashCode and MergeFrom treat as "not present".
    /// </summary>
    private int messageVersion_;
    /// <summary>Field number for the "earlyMedia" field.</summary>
    public const int EarlyMediaFieldNumber = 2;
    private bool earlyMedia_;
    /// <summary>Field number for the "sessionTimer" field.</summary>
    public const int SessionTimerFieldNumber = 3;
    private bool sessionTimer_;
    /// <summary>Field number for the "enableCh" field.</summary>
    public const int EnableChFieldNumber = 4;
    private bool enableCh_;
    /// <summary>Field number for the "trunkName" field.</summary>
    public const int TrunkNameFieldNumber = 5;
    /// <summary>Field number for the "monitor" field.</summary>
    public const int MonitorFieldNumber = 6;
    private bool monitor_;
    /// <summary>Field number for the "region" field.</summary>
    public const int RegionFieldNumber = 7;
    /// <summary>Field number for the "protocol" field.</summary>
    public const int ProtocolFieldNumber = 8;
    /// <summary>Field number for the "localUriUser" field.</summary>
    public const int LocalUriUserFieldNumber = 9;
    /// <summary>Field number for the "register" field.</summary>
    public const int RegisterFieldNumber = 10;
    private bool register_;
    /// <summary>Field number for the "authPassword" field.</summary>
    public const int AuthPasswordFieldNumber = 11;
    /// <summary>Field number for the "domain" field.</summary>
    public const int DomainFieldNumber = 12;
    /// <summary>Field number for the "remoteUriUser" field.</summary>
    public const int RemoteUriUserFieldNumber = 13;
    /// <summary>Field number for the "remoteProxyHost" field.</summary>
    public const int RemoteProxyHostFieldNumber = 14;
    /// <summary>Field number for the "remoteProxyPort" field.</summary>
    public const int RemoteProxyPortFieldNumber = 15;
    /// <summary>
    /// Encoded as a protobuf int32; the setter stores any int without checking a range.
    /// </summary>
    private int remoteProxyPort_;
    /// <summary>Field number for the "notes" field.</summary>
    public const int NotesFieldNumber = 16;

    /// <summary>
    /// Shared parser whose factory makes an empty message, which the parser then fills through
    /// MergeFrom.
    /// </summary>
    private static readonly pb::MessageParser<CdtExtensionPbx> _parser = new pb::MessageParser<CdtExtensionPbx>(() => new CdtExtensionPbx());
    /// <summary>
    /// String fields start as empty strings rather than null, and the setters reject null, so the
    /// Length checks in the methods below never see null.
    /// </summary>
    private string trunkName_ = "";
    private string region_ = "";
    private string protocol_ = "";
    private string localUriUser_ = "";
    private string authPassword_ = "";
    private string domain_ = "";
    private string remoteUriUser_ = "";
    private string remoteProxyHost_ = "";
    private string notes_ = "";

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<CdtExtensionPbx> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::DrariRia.Dto.CdtExtensionPbxReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtExtensionPbx() {
    }

    /// <summary>
    /// Copies every field from other. Strings are immutable, so sharing the references is enough,
    /// while the unknown-field set gets its own copy so that later changes to one message do not
    /// reach the other.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtExtensionPbx(CdtExtensionPbx other) : this() {
      messageVersion_ = other.messageVersion_;
      earlyMedia_ = other.earlyMedia_;
      sessionTimer_ = other.sessionTimer_;
      enableCh_ = other.enableCh_;
      trunkName_ = other.trunkName_;
      monitor_ = other.monitor_;
      region_ = other.region_;
      protocol_ = other.protocol_;
      localUriUser_ = other.localUriUser_;
      register_ = other.register_;
      authPassword_ = other.authPassword_;
      domain_ = other.domain_;
      remoteUriUser_ = other.remoteUriUser_;
      remoteProxyHost_ = other.remoteProxyHost_;
      remoteProxyPort_ = other.remoteProxyPort_;
      notes_ = other.notes_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtExtensionPbx Clone() {
      // Goes through the copy constructor, so a clone equals its source under Equals until one of
      // them is changed.
      return new CdtExtensionPbx(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      // Plain numeric setter: any value is accepted, including 0, which then counts as unset on
      // the wire.
      set {
        messageVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool EarlyMedia {
      get { return earlyMedia_; }
      set {
        earlyMedia_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool SessionTimer {
      get { return sessionTimer_; }
      set {
        sessionTimer_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool EnableCh {
      get { return enableCh_; }
      set {
        enableCh_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string TrunkName {
      get { return trunkName_; }
      set {
        // Assigning null throws ArgumentNullException, which keeps the empty-string invariant; set
        // an empty string to clear the field.
        trunkName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Monitor {
      get { return monitor_; }
      set {
        monitor_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Region {
      get { return region_; }
      set {
        region_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Protocol {
      get { return protocol_; }
      set {
        protocol_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string LocalUriUser {
      get { return localUriUser_; }
      set {
        localUriUser_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Register {
      get { return register_; }
      set {
        register_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string AuthPassword {
      get { return authPassword_; }
      set {
        authPassword_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Domain {
      get { return domain_; }
      set {
        domain_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string RemoteUriUser {
      get { return remoteUriUser_; }
      set {
        remoteUriUser_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string RemoteProxyHost {
      get { return remoteProxyHost_; }
      set {
        remoteProxyHost_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int RemoteProxyPort {
      get { return remoteProxyPort_; }
      set {
        remoteProxyPort_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Notes {
      get { return notes_; }
      set {
        notes_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // A non-CdtExtensionPbx argument becomes null through the as cast, and the typed overload
      // then returns false.
      return Equals(other as CdtExtensionPbx);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(CdtExtensionPbx other) {
      // A null argument is unequal; the same reference is equal without comparing fields.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Fields are compared one by one in field order, and strings compare by value, so two
      // separately parsed copies of the same bytes are equal.
      if (MessageVersion != other.MessageVersion) return false;
      if (EarlyMedia != other.EarlyMedia) return false;
      if (SessionTimer != other.SessionTimer) return false;
      if (EnableCh != other.EnableCh) return false;
      if (TrunkName != other.TrunkName) return false;
      if (Monitor != other.Monitor) return false;
      if (Region != other.Region) return false;
      if (Protocol != other.Protocol) return false;
      if (LocalUriUser != other.LocalUriUser) return false;
      if (Register != other.Register) return false;
      if (AuthPassword != other.AuthPassword) return false;
      if (Domain != other.Domain) return false;
      if (RemoteUriUser != other.RemoteUriUser) return false;
      if (RemoteProxyHost != other.RemoteProxyHost) return false;
      if (RemoteProxyPort != other.RemoteProxyPort) return false;
      if (Notes != other.Notes) return false;
      // Unknown fields take part in equality too, so two messages that differ only in unrecognised
      // data are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each non-default field. Fields at their default add
      // nothing, which keeps the hash in step with Equals for messages that differ only in what
      // they leave unset.
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (EarlyMedia != false) hash ^= EarlyMedia.GetHashCode();
      if (SessionTimer != false) hash ^= SessionTimer.GetHashCode();
      if (EnableCh != false) hash ^= EnableCh.GetHashCode();
      if (TrunkName.Length != 0) hash ^= TrunkName.GetHashCode();
      if (Monitor != false) hash ^= Monitor.GetHashCode();
      if (Region.Length != 0) hash ^= Region.GetHashCode();
      if (Protocol.Length != 0) hash ^= Protocol.GetHashCode();
      if (LocalUriUser.Length != 0) hash ^= LocalUriUser.GetHashCode();
      if (Register != false) hash ^= Register.GetHashCode();
      if (AuthPassword.Length != 0) hash ^= AuthPassword.GetHashCode();
      if (Domain.Length != 0) hash ^= Domain.GetHashCode();
      if (RemoteUriUser.Length != 0) hash ^= RemoteUriUser.GetHashCode();
      if (RemoteProxyHost.Length != 0) hash ^= RemoteProxyHost.GetHashCode();
      if (RemoteProxyPort != 0) hash ^= RemoteProxyPort.GetHashCode();
      if (Notes.Length != 0) hash ^= Notes.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Gives the JSON diagnostic form from the protobuf library, meant for logs and debugging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Fields are written in ascending field number. A field holding 0, false or an empty string
      // is left out entirely, which is proto3's way of saying "default".
      if (MessageVersion != 0) {
        // Tag bytes are (field number << 3) | wire type. For example, field 1 as a varint gives (1
        // << 3) | 0 = 8.
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      if (EarlyMedia != false) {
        output.WriteRawTag(16);
        output.WriteBool(EarlyMedia);
      }
      if (SessionTimer != false) {
        output.WriteRawTag(24);
        output.WriteBool(SessionTimer);
      }
      if (EnableCh != false) {
        output.WriteRawTag(32);
        output.WriteBool(EnableCh);
      }
      if (TrunkName.Length != 0) {
        // Field 5 with length-delimited wire type 2 gives (5 << 3) | 2 = 42; the string follows as
        // a length and then its UTF-8 bytes.
        output.WriteRawTag(42);
        output.WriteString(TrunkName);
      }
      if (Monitor != false) {
        output.WriteRawTag(48);
        output.WriteBool(Monitor);
      }
      if (Region.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(Region);
      }
      if (Protocol.Length != 0) {
        output.WriteRawTag(66);
        output.WriteString(Protocol);
      }
      if (LocalUriUser.Length != 0) {
        output.WriteRawTag(74);
        output.WriteString(LocalUriUser);
      }
      if (Register != false) {
        output.WriteRawTag(80);
        output.WriteBool(Register);
      }
      if (AuthPassword.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(AuthPassword);
      }
      if (Domain.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(Domain);
      }
      if (RemoteUriUser.Length != 0) {
        output.WriteRawTag(106);
        output.WriteString(RemoteUriUser);
      }
      if (RemoteProxyHost.Length != 0) {
        output.WriteRawTag(114);
        output.WriteString(RemoteProxyHost);
      }
      if (RemoteProxyPort != 0) {
        // Field 15 as a varint gives (15 << 3) | 0 = 120, the largest tag that still fits in one
        // byte.
        output.WriteRawTag(120);
        output.WriteInt32(RemoteProxyPort);
      }
      if (Notes.Length != 0) {
        // Field 16 gives (16 << 3) | 2 = 130, which does not fit in a single varint byte. It is
        // written as the two bytes 130 and 1: the low seven bits with the continuation bit set,
        // followed by the high bits.
        output.WriteRawTag(130, 1);
        output.WriteString(Notes);
      }
      // Unrecognised fields read earlier are written back after the known ones, so passing a
      // message through this class keeps them.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Must mirror WriteTo exactly, field for field, since callers use it to size buffers before
      // writing.
      int size = 0;
      if (MessageVersion != 0) {
        // One tag byte plus the varint length of the value. For example, MessageVersion 1 adds 1 +
        // 1 = 2 bytes and MessageVersion 300 adds 1 + 2 = 3.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (EarlyMedia != false) {
        // One tag byte plus one byte, because a true bool is encoded as the single varint byte 1.
        size += 1 + 1;
      }
      if (SessionTimer != false) {
        size += 1 + 1;
      }
      if (EnableCh != false) {
        size += 1 + 1;
      }
      if (TrunkName.Length != 0) {
        // ComputeStringSize counts the length prefix plus the UTF-8 bytes, so TrunkName "abc" adds
        // 1 + (1 + 3) = 5 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(TrunkName);
      }
      if (Monitor != false) {
        size += 1 + 1;
      }
      if (Region.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Region);
      }
      if (Protocol.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Protocol);
      }
      if (LocalUriUser.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LocalUriUser);
      }
      if (Register != false) {
        size += 1 + 1;
      }
      if (AuthPassword.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(AuthPassword);
      }
      if (Domain.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Domain);
      }
      if (RemoteUriUser.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RemoteUriUser);
      }
      if (RemoteProxyHost.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RemoteProxyHost);
      }
      if (RemoteProxyPort != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(RemoteProxyPort);
      }
      if (Notes.Length != 0) {
        // Two bytes for the tag here, matching the two-byte tag that WriteTo emits for field 16.
        size += 2 + pb::CodedOutputStream.ComputeStringSize(Notes);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CdtExtensionPbx other) {
      // Merging from null is a no-op.
      if (other == null) {
        return;
      }
      // Each field is copied only when other holds a non-default value. A merge can therefore
      // overwrite fields but never reset one back to 0, false or an empty string.
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      if (other.EarlyMedia != false) {
        EarlyMedia = other.EarlyMedia;
      }
      if (other.SessionTimer != false) {
        SessionTimer = other.SessionTimer;
      }
      if (other.EnableCh != false) {
        EnableCh = other.EnableCh;
      }
      if (other.TrunkName.Length != 0) {
        TrunkName = other.TrunkName;
      }
      if (other.Monitor != false) {
        Monitor = other.Monitor;
      }
      if (other.Region.Length != 0) {
        Region = other.Region;
      }
      if (other.Protocol.Length != 0) {
        Protocol = other.Protocol;
      }
      if (other.LocalUriUser.Length != 0) {
        LocalUriUser = other.LocalUriUser;
      }
      if (other.Register != false) {
        Register = other.Register;
      }
      if (other.AuthPassword.Length != 0) {
        AuthPassword = other.AuthPassword;
      }
      if (other.Domain.Length != 0) {
        Domain = other.Domain;
      }
      if (other.RemoteUriUser.Length != 0) {
        RemoteUriUser = other.RemoteUriUser;
      }
      if (other.RemoteProxyHost.Length != 0) {
        RemoteProxyHost = other.RemoteProxyHost;
      }
      if (other.RemoteProxyPort != 0) {
        RemoteProxyPort = other.RemoteProxyPort;
      }
      if (other.Notes.Length != 0) {
        Notes = other.Notes;
      }
      // Unknown fields from both messages are combined rather than replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Reads tags until ReadTag returns 0, which marks the end of the input or of the current
      // message limit.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag without its own case, including a known field number sent with an unexpected
            // wire type, is stored in _unknownFields instead of being dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // A field seen more than once keeps its last value, since each case simply assigns.
          case 8: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 16: {
            EarlyMedia = input.ReadBool();
            break;
          }
          case 24: {
            SessionTimer = input.ReadBool();
            break;
          }
          case 32: {
            EnableCh = input.ReadBool();
            break;
          }
          case 42: {
            TrunkName = input.ReadString();
            break;
          }
          case 48: {
            Monitor = input.ReadBool();
            break;
          }
          case 58: {
            Region = input.ReadString();
            break;
          }
          case 66: {
            Protocol = input.ReadString();
            break;
          }
          case 74: {
            LocalUriUser = input.ReadString();
            break;
          }
          case 80: {
            Register = input.ReadBool();
            break;
          }
          case 90: {
            AuthPassword = input.ReadString();
            break;
          }
          case 98: {
            Domain = input.ReadString();
            break;
          }
          case 106: {
            RemoteUriUser = input.ReadString();
            break;
          }
          case 114: {
            RemoteProxyHost = input.ReadString();
            break;
          }
          case 120: {
            RemoteProxyPort = input.ReadInt32();
            break;
          }
          // The whole two-byte tag is read back as the single value 130, the same value WriteTo
          // emitted as bytes 130 and 1.
          case 130: {
            Notes = input.ReadString();
            break;
          }
        }
      }
    }
  }

  public sealed partial class CdtExtensionPbxs : pb::IMessage<CdtExtensionPbxs>
  {
    /// <summary>
    /// Same null-until-needed unknown-field storage as in CdtExtensionPbx.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    /// <summary>Field number for the "messageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;
    /// <summary>Field number for the "cdtExtensionPbxs" field.</summary>
    public const int CdtExtensionPbxs_FieldNumber = 2;
    private static readonly pb::MessageParser<CdtExtensionPbxs> _parser = new pb::MessageParser<CdtExtensionPbxs>(() => new CdtExtensionPbxs());
    /// <summary>
    /// Codec for the repeated entries: tag 18 is field 2 with wire type 2 ((2 &lt;&lt; 3) | 2), and
    /// each element is a length-delimited CdtExtensionPbx read through that type's parser.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.CdtExtensionPbx> _repeated_cdtExtensionPbxsField_codec
        = pb::FieldCodec.ForMessage(18, global::DrariRia.Dto.CdtExtensionPbx.Parser);
    /// <summary>
    /// Readonly and never null, so callers change the list in place through CdtExtensionPbxs_
    /// rather than replacing it.
    /// </summary>
    private readonly pbc::RepeatedField<global::DrariRia.Dto.CdtExtensionPbx> cdtExtensionPbxsField_ = new pbc::RepeatedField<global::DrariRia.Dto.CdtExtensionPbx>();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<CdtExtensionPbxs> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::DrariRia.Dto.CdtExtensionPbxReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtExtensionPbxs() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtExtensionPbxs(CdtExtensionPbxs other) : this() {
      messageVersion_ = other.messageVersion_;
      // The clone gets its own RepeatedField, so adding or removing entries on the copy leaves the
      // original list unchanged.
      cdtExtensionPbxsField_ = other.cdtExtensionPbxsField_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtExtensionPbxs Clone() {
      return new CdtExtensionPbxs(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::DrariRia.Dto.CdtExtensionPbx> CdtExtensionPbxs_ {
      // Getter only; the returned list is the live backing field, and changes made through it go
      // straight into this message.
      get { return cdtExtensionPbxsField_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as CdtExtensionPbxs);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(CdtExtensionPbxs other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      // RepeatedField equality compares element by element in order, so the same entries in a
      // different order make the messages unequal.
      if(!cdtExtensionPbxsField_.Equals(other.cdtExtensionPbxsField_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      // The list's hash is always mixed in, even when the list is empty.
      hash ^= cdtExtensionPbxsField_.GetHashCode();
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
      // The codec writes each element with tag 18 followed by its length and bytes; an empty list
      // writes nothing.
      cdtExtensionPbxsField_.WriteTo(output, _repeated_cdtExtensionPbxsField_codec);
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
      // Adds, for each element, its tag, its length prefix and its encoded size, so the total
      // matches what the WriteTo call above produces.
      size += cdtExtensionPbxsField_.CalculateSize(_repeated_cdtExtensionPbxsField_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CdtExtensionPbxs other) {
      if (other == null) {
        return;
      }
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      // Entries from other are appended after the existing ones, not put in their place, so
      // merging a message into itself doubles its list.
      cdtExtensionPbxsField_.Add(other.cdtExtensionPbxsField_);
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
          case 8: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 18: {
            // Reads one CdtExtensionPbx for each tag-18 entry and appends it, so repeated
            // occurrences build up the list in the order they appear in the input.
            cdtExtensionPbxsField_.AddEntriesFrom(input, _repeated_cdtExtensionPbxsField_codec);
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code

/*
 * Defines a serializable data row whose fields are converted to and from the Protocol Buffers
 * binary wire format through the Google.Protobuf library. Each field is stored in a private
 * backing variable and exposed through a property, and a field with a zero, false or empty value
 * counts as unset. Equals, GetHashCode, WriteTo, CalculateSize and both MergeFrom overloads all
 * walk the same fields in field-number order and skip those defaults, so they must be changed
 * together. Tags the class does not recognize are kept in an unknown-field set, so they survive a
 * parse-and-write round trip. The four Timestamp fields and the nullable RecordingOptionId are the
 * only fields that can be absent rather than defaulted, and they are null-checked throughout.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace DrariRia.Dto {
  /// <summary>
  /// Implements the message, equality and deep-clone interfaces that the Protobuf runtime and other
  /// callers use to treat this row as a message.
  /// </summary>
  public sealed class CdtTableViewRow : pb::IMessage<CdtTableViewRow>
      , pb::IMessage
      , global::System.IEquatable<CdtTableViewRow>
      , pb::IDeepCloneable<CdtTableViewRow>
  {
    /// <summary>
    /// One shared parser whose factory hands out a fresh empty row for each parse, which
    /// MergeFrom(CodedInputStream) then fills.
    /// </summary>
    private static readonly pb::MessageParser<CdtTableViewRow> _parser = new pb::MessageParser<CdtTableViewRow>(() => new CdtTableViewRow());
    /// <summary>
    /// Holds fields read from input whose tags match no case in MergeFrom, so WriteTo can emit them
    /// again; stays null until such a field appears.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<CdtTableViewRow> Parser { get { return _parser; } }
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Takes the first message type from the file-level descriptor, so it relies on this row
      // being the first message declared in that descriptor.
      get { return global::DrariRia.Dto.CdtTableViewRowReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    /// <summary>
    /// Each FieldNumber constant is the number that WriteTo and MergeFrom combine into a wire tag
    /// as (number &lt;&lt; 3) | wireType, for example field 1 as a varint gives 8.
    /// </summary>
    public const int VoiceStatusFieldNumber = 1;
    private int voiceStatus_;

    public const int SipConfServerStatusFieldNumber = 2;
    private int sipConfServerStatus_;

    public const int PbxServerStatusFieldNumber = 3;
    private int pbxServerStatus_;

    public const int ExtensionIdFieldNumber = 4;
    private long extensionId_;

    public const int SipConfServerNameFieldNumber = 5;
    /// <summary>
    /// String fields start as "" rather than null, and their setters reject null, so the Length
    /// checks in the other methods can never see a null string.
    /// </summary>
    private string sipConfServerName_ = "";

    public const int PbxServerNameFieldNumber = 6;
    private string pbxServerName_ = "";

    public const int RegionFieldNumber = 7;
    private string region_ = "";

    public const int EnabledFieldNumber = 8;
    private bool enabled_;

    public const int MonitoredFieldNumber = 9;
    private bool monitored_;

    public const int NoDisconnectFieldNumber = 10;
    private bool noDisconnect_;

    public const int TrunkNameFieldNumber = 11;
    private string trunkName_ = "";

    public const int LocalUriUserFieldNumber = 12;
    private string localUriUser_ = "";

    public const int DomainFieldNumber = 13;
    private string domain_ = "";

    public const int RemoteUriUserFieldNumber = 14;
    private string remoteUriUser_ = "";

    public const int RemoteUriProxyHostFieldNumber = 15;
    private string remoteUriProxyHost_ = "";

    public const int RemoteUriProxyPortFieldNumber = 16;
    private int remoteUriProxyPort_;

    public const int NotesFieldNumber = 17;
    private string notes_ = "";

    public const int FirmIdFieldNumber = 18;
    private int firmId_;

    public const int DirectInwardDialFieldNumber = 19;
    private string directInwardDial_ = "";

    public const int SipConfServerLastUpdatedFieldNumber = 20;
    /// <summary>
    /// Timestamp fields default to null, which means absent; they are the message-typed fields and
    /// are written only when non-null.
    /// </summary>
    private global::Google.Protobuf.WellKnownTypes.Timestamp sipConfServerLastUpdated_;

    public const int PbxServerLastUpdatedFieldNumber = 21;
    private global::Google.Protobuf.WellKnownTypes.Timestamp pbxServerLastUpdated_;

    public const int DataLastUpdatedFieldNumber = 22;
    private global::Google.Protobuf.WellKnownTypes.Timestamp dataLastUpdated_;

    public const int DataCreatedFieldNumber = 23;
    private global::Google.Protobuf.WellKnownTypes.Timestamp dataCreated_;

    public const int AppearanceConnectionIdFieldNumber = 24;
    private string appearanceConnectionId_ = "";

    public const int SbcServerNameFieldNumber = 25;
    private string sbcServerName_ = "";

    public const int SbcServerStatusFieldNumber = 26;
    private int sbcServerStatus_;

    public const int SpeeddialTargetNumberFieldNumber = 27;
    private string speeddialTargetNumber_ = "";

    public const int VipFieldNumber = 28;
    private string vip_ = "";

    public const int RecordingOptionIdFieldNumber = 29;
    /// <summary>
    /// Codec for field 29 as a wrapped int32, a length-delimited sub-message; 234 is (29 &lt;&lt;
    /// 3) | 2. It lets a present value of 0 be told apart from no value.
    /// </summary>
    private static readonly pb::FieldCodec<int?> _single_recordingOptionId_codec = pb::FieldCodec.ForStructWrapper<int>(234);
    /// <summary>
    /// Null means the field is absent; any non-null value, including 0, is written by WriteTo.
    /// </summary>
    private int? recordingOptionId_;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtTableViewRow() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtTableViewRow(CdtTableViewRow other) : this() {
      voiceStatus_ = other.voiceStatus_;
      sipConfServerStatus_ = other.sipConfServerStatus_;
      pbxServerStatus_ = other.pbxServerStatus_;
      extensionId_ = other.extensionId_;
      sipConfServerName_ = other.sipConfServerName_;
      pbxServerName_ = other.pbxServerName_;
      region_ = other.region_;
      enabled_ = other.enabled_;
      monitored_ = other.monitored_;
      noDisconnect_ = other.noDisconnect_;
      trunkName_ = other.trunkName_;
      localUriUser_ = other.localUriUser_;
      domain_ = other.domain_;
      remoteUriUser_ = other.remoteUriUser_;
      remoteUriProxyHost_ = other.remoteUriProxyHost_;
      remoteUriProxyPort_ = other.remoteUriProxyPort_;
      notes_ = other.notes_;
      firmId_ = other.firmId_;
      directInwardDial_ = other.directInwardDial_;
      // A null source timestamp stays null in the copy instead of becoming an empty Timestamp,
      // which keeps the field absent.
      sipConfServerLastUpdated_ = other.sipConfServerLastUpdated_ != null ? other.sipConfServerLastUpdated_.Clone() : null;
      pbxServerLastUpdated_ = other.pbxServerLastUpdated_ != null ? other.pbxServerLastUpdated_.Clone() : null;
      dataLastUpdated_ = other.dataLastUpdated_ != null ? other.dataLastUpdated_.Clone() : null;
      dataCreated_ = other.dataCreated_ != null ? other.dataCreated_.Clone() : null;
      appearanceConnectionId_ = other.appearanceConnectionId_;
      sbcServerName_ = other.sbcServerName_;
      sbcServerStatus_ = other.sbcServerStatus_;
      speeddialTargetNumber_ = other.speeddialTargetNumber_;
      vip_ = other.vip_;
      // The nullable int is a value type, so this assignment already makes an independent copy.
      RecordingOptionId = other.RecordingOptionId;
      // Unknown fields are cloned as well, so a copy writes out the same extra bytes as its
      // source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CdtTableViewRow Clone() {
      // Returns a deep copy via the copy constructor; the two rows then share no mutable state.
      return new CdtTableViewRow(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int VoiceStatus {
      get { return voiceStatus_; }
      set {
        voiceStatus_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int SipConfServerStatus {
      get { return sipConfServerStatus_; }
      set {
        sipConfServerStatus_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int PbxServerStatus {
      get { return pbxServerStatus_; }
      set {
        pbxServerStatus_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public long ExtensionId {
      get { return extensionId_; }
      set {
        extensionId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string SipConfServerName {
      get { return sipConfServerName_; }
      set {
        // Throws on null instead of storing it; to clear a string field, assign "", which WriteTo
        // then omits.
        sipConfServerName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string PbxServerName {
      get { return pbxServerName_; }
      set {
        pbxServerName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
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
    public bool Enabled {
      get { return enabled_; }
      set {
        enabled_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Monitored {
      get { return monitored_; }
      set {
        monitored_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool NoDisconnect {
      get { return noDisconnect_; }
      set {
        noDisconnect_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string TrunkName {
      get { return trunkName_; }
      set {
        trunkName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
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
    public string RemoteUriProxyHost {
      get { return remoteUriProxyHost_; }
      set {
        remoteUriProxyHost_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int RemoteUriProxyPort {
      get { return remoteUriProxyPort_; }
      set {
        // No range check is made; any int is stored, and 0 is treated as unset and left out of the
        // output.
        remoteUriProxyPort_ = value;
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
    public int FirmId {
      get { return firmId_; }
      set {
        firmId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string DirectInwardDial {
      get { return directInwardDial_; }
      set {
        directInwardDial_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp SipConfServerLastUpdated {
      get { return sipConfServerLastUpdated_; }
      set {
        // Unlike the string setters, this accepts null, and assigning null removes the field from
        // equality, hashing and output.
        sipConfServerLastUpdated_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp PbxServerLastUpdated {
      get { return pbxServerLastUpdated_; }
      set {
        pbxServerLastUpdated_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp DataLastUpdated {
      get { return dataLastUpdated_; }
      set {
        dataLastUpdated_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::Google.Protobuf.WellKnownTypes.Timestamp DataCreated {
      get { return dataCreated_; }
      set {
        dataCreated_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string AppearanceConnectionId {
      get { return appearanceConnectionId_; }
      set {
        appearanceConnectionId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string SbcServerName {
      get { return sbcServerName_; }
      set {
        sbcServerName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int SbcServerStatus {
      get { return sbcServerStatus_; }
      set {
        sbcServerStatus_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string SpeeddialTargetNumber {
      get { return speeddialTargetNumber_; }
      set {
        speeddialTargetNumber_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Vip {
      get { return vip_; }
      set {
        vip_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int? RecordingOptionId {
      get { return recordingOptionId_; }
      set {
        // Assigning null clears the field, while assigning 0 keeps it present; WriteTo tells these
        // two cases apart.
        recordingOptionId_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // A non-row argument becomes null through the as cast, and the typed overload returns false
      // for it.
      return Equals(other as CdtTableViewRow);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(CdtTableViewRow other) {
      // A null argument is never equal to an existing instance.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      // Same-reference check lets a row compare equal to itself without checking every field.
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares field by field in field-number order and returns at the first difference. Strings
      // use value equality via the != operator.
      if (VoiceStatus != other.VoiceStatus) return false;
      if (SipConfServerStatus != other.SipConfServerStatus) return false;
      if (PbxServerStatus != other.PbxServerStatus) return false;
      if (ExtensionId != other.ExtensionId) return false;
      if (SipConfServerName != other.SipConfServerName) return false;
      if (PbxServerName != other.PbxServerName) return false;
      if (Region != other.Region) return false;
      if (Enabled != other.Enabled) return false;
      if (Monitored != other.Monitored) return false;
      if (NoDisconnect != other.NoDisconnect) return false;
      if (TrunkName != other.TrunkName) return false;
      if (LocalUriUser != other.LocalUriUser) return false;
      if (Domain != other.Domain) return false;
      if (RemoteUriUser != other.RemoteUriUser) return false;
      if (RemoteUriProxyHost != other.RemoteUriProxyHost) return false;
      if (RemoteUriProxyPort != other.RemoteUriProxyPort) return false;
      if (Notes != other.Notes) return false;
      if (FirmId != other.FirmId) return false;
      if (DirectInwardDial != other.DirectInwardDial) return false;
      // object.Equals handles one or both timestamps being null, so two absent timestamps count as
      // equal, and an absent one never equals a present one, even a zero Timestamp.
      if (!object.Equals(SipConfServerLastUpdated, other.SipConfServerLastUpdated)) return false;
      if (!object.Equals(PbxServerLastUpdated, other.PbxServerLastUpdated)) return false;
      if (!object.Equals(DataLastUpdated, other.DataLastUpdated)) return false;
      if (!object.Equals(DataCreated, other.DataCreated)) return false;
      if (AppearanceConnectionId != other.AppearanceConnectionId) return false;
      if (SbcServerName != other.SbcServerName) return false;
      if (SbcServerStatus != other.SbcServerStatus) return false;
      if (SpeeddialTargetNumber != other.SpeeddialTargetNumber) return false;
      if (Vip != other.Vip) return false;
      // Boxed nullable comparison: null equals only null, so a present 0 differs from an absent
      // value.
      if (!object.Equals(RecordingOptionId, other.RecordingOptionId)) return false;
      // Static object.Equals on the unknown-field sets, so two rows that differ only in
      // unrecognized input bytes are still unequal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // Starts at 1 and XORs in each non-default field's hash. Fields at their default add
      // nothing, which matches Equals because equal rows have the same set of non-default values.
      int hash = 1;
      // A zero status adds nothing, so a row with every field at its default hashes to 1.
      if (VoiceStatus != 0) hash ^= VoiceStatus.GetHashCode();
      if (SipConfServerStatus != 0) hash ^= SipConfServerStatus.GetHashCode();
      if (PbxServerStatus != 0) hash ^= PbxServerStatus.GetHashCode();
      if (ExtensionId != 0L) hash ^= ExtensionId.GetHashCode();
      if (SipConfServerName.Length != 0) hash ^= SipConfServerName.GetHashCode();
      if (PbxServerName.Length != 0) hash ^= PbxServerName.GetHashCode();
      if (Region.Length != 0) hash ^= Region.GetHashCode();
      if (Enabled != false) hash ^= Enabled.GetHashCode();
      if (Monitored != false) hash ^= Monitored.GetHashCode();
      if (NoDisconnect != false) hash ^= NoDisconnect.GetHashCode();
      if (TrunkName.Length != 0) hash ^= TrunkName.GetHashCode();
      if (LocalUriUser.Length != 0) hash ^= LocalUriUser.GetHashCode();
      if (Domain.Length != 0) hash ^= Domain.GetHashCode();
      if (RemoteUriUser.Length != 0) hash ^= RemoteUriUser.GetHashCode();
      if (RemoteUriProxyHost.Length != 0) hash ^= RemoteUriProxyHost.GetHashCode();
      if (RemoteUriProxyPort != 0) hash ^= RemoteUriProxyPort.GetHashCode();
      if (Notes.Length != 0) hash ^= Notes.GetHashCode();
      if (FirmId != 0) hash ^= FirmId.GetHashCode();
      if (DirectInwardDial.Length != 0) hash ^= DirectInwardDial.GetHashCode();
      // Tests the backing field for null before calling the property, because a null Timestamp has
      // no hash to take.
      if (sipConfServerLastUpdated_ != null) hash ^= SipConfServerLastUpdated.GetHashCode();
      if (pbxServerLastUpdated_ != null) hash ^= PbxServerLastUpdated.GetHashCode();
      if (dataLastUpdated_ != null) hash ^= DataLastUpdated.GetHashCode();
      if (dataCreated_ != null) hash ^= DataCreated.GetHashCode();
      if (AppearanceConnectionId.Length != 0) hash ^= AppearanceConnectionId.GetHashCode();
      if (SbcServerName.Length != 0) hash ^= SbcServerName.GetHashCode();
      if (SbcServerStatus != 0) hash ^= SbcServerStatus.GetHashCode();
      if (SpeeddialTargetNumber.Length != 0) hash ^= SpeeddialTargetNumber.GetHashCode();
      if (Vip.Length != 0) hash ^= Vip.GetHashCode();
      // An absent RecordingOptionId adds nothing, while a present 0 XORs in the hash of the boxed
      // value 0.
      if (recordingOptionId_ != null) hash ^= RecordingOptionId.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Renders the row as JSON for debugging; it does not produce the binary wire form.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      // Writes present fields in ascending field-number order, each as a tag followed by its
      // value. CalculateSize must return exactly the number of bytes written here.
      if (VoiceStatus != 0) {
        // Tag 8 is (1 << 3) | 0: field 1 with varint wire type.
        output.WriteRawTag(8);
        output.WriteInt32(VoiceStatus);
      }
      if (SipConfServerStatus != 0) {
        output.WriteRawTag(16);
        output.WriteInt32(SipConfServerStatus);
      }
      if (PbxServerStatus != 0) {
        output.WriteRawTag(24);
        output.WriteInt32(PbxServerStatus);
      }
      if (ExtensionId != 0L) {
        output.WriteRawTag(32);
        output.WriteInt64(ExtensionId);
      }
      if (SipConfServerName.Length != 0) {
        // Tag 42 is (5 << 3) | 2: field 5 as a length-delimited string; WriteString emits the
        // UTF-8 length and then the bytes.
        output.WriteRawTag(42);
        output.WriteString(SipConfServerName);
      }
      if (PbxServerName.Length != 0) {
        output.WriteRawTag(50);
        output.WriteString(PbxServerName);
      }
      if (Region.Length != 0) {
        output.WriteRawTag(58);
        output.WriteString(Region);
      }
      if (Enabled != false) {
        // Booleans are varints, so tag 64 is (8 << 3) | 0; only true is ever written here.
        output.WriteRawTag(64);
        output.WriteBool(Enabled);
      }
      if (Monitored != false) {
        output.WriteRawTag(72);
        output.WriteBool(Monitored);
      }
      if (NoDisconnect != false) {
        output.WriteRawTag(80);
        output.WriteBool(NoDisconnect);
      }
      if (TrunkName.Length != 0) {
        output.WriteRawTag(90);
        output.WriteString(TrunkName);
      }
      if (LocalUriUser.Length != 0) {
        output.WriteRawTag(98);
        output.WriteString(LocalUriUser);
      }
      if (Domain.Length != 0) {
        output.WriteRawTag(106);
        output.WriteString(Domain);
      }
      if (RemoteUriUser.Length != 0) {
        output.WriteRawTag(114);
        output.WriteString(RemoteUriUser);
      }
      if (RemoteUriProxyHost.Length != 0) {
        output.WriteRawTag(122);
        output.WriteString(RemoteUriProxyHost);
      }
      if (RemoteUriProxyPort != 0) {
        // Field 16 gives tag 128, which takes two varint bytes: 128 (low seven bits 0 with the
        // continuation bit) then 1. Every field from 16 upward has a two-byte tag.
        output.WriteRawTag(128, 1);
        output.WriteInt32(RemoteUriProxyPort);
      }
      if (Notes.Length != 0) {
        // Tag (17 << 3) | 2 = 138, written as varint bytes 138 and 1.
        output.WriteRawTag(138, 1);
        output.WriteString(Notes);
      }
      if (FirmId != 0) {
        output.WriteRawTag(144, 1);
        output.WriteInt32(FirmId);
      }
      if (DirectInwardDial.Length != 0) {
        output.WriteRawTag(154, 1);
        output.WriteString(DirectInwardDial);
      }
      if (sipConfServerLastUpdated_ != null) {
        // Tag (20 << 3) | 2 = 160 + 2 = 162. WriteMessage writes the Timestamp's length and then
        // its own fields, so a present but zero Timestamp still costs a tag and a length byte.
        output.WriteRawTag(162, 1);
        output.WriteMessage(SipConfServerLastUpdated);
      }
      if (pbxServerLastUpdated_ != null) {
        output.WriteRawTag(170, 1);
        output.WriteMessage(PbxServerLastUpdated);
      }
      if (dataLastUpdated_ != null) {
        output.WriteRawTag(178, 1);
        output.WriteMessage(DataLastUpdated);
      }
      if (dataCreated_ != null) {
        output.WriteRawTag(186, 1);
        output.WriteMessage(DataCreated);
      }
      if (AppearanceConnectionId.Length != 0) {
        output.WriteRawTag(194, 1);
        output.WriteString(AppearanceConnectionId);
      }
      if (SbcServerName.Length != 0) {
        output.WriteRawTag(202, 1);
        output.WriteString(SbcServerName);
      }
      if (SbcServerStatus != 0) {
        // Tag (26 << 3) | 0 = 208, a two-byte varint tag for a plain int32 status.
        output.WriteRawTag(208, 1);
        output.WriteInt32(SbcServerStatus);
      }
      if (SpeeddialTargetNumber.Length != 0) {
        output.WriteRawTag(218, 1);
        output.WriteString(SpeeddialTargetNumber);
      }
      if (Vip.Length != 0) {
        output.WriteRawTag(226, 1);
        output.WriteString(Vip);
      }
      if (recordingOptionId_ != null) {
        // The codec writes tag 234 and the value wrapped as a sub-message, so a present 0 still
        // reaches the output.
        _single_recordingOptionId_codec.WriteTagAndValue(output, RecordingOptionId);
      }
      if (_unknownFields != null) {
        // Unrecognized fields are appended after all known fields, whatever position they had in
        // the input.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      // Adds up the bytes WriteTo would produce, field by field, with the same skip rules; a row
      // with every field at its default and no unknown fields has size 0.
      int size = 0;
      if (VoiceStatus != 0) {
        // 1 is the one-byte tag for fields 1 to 15; the varint value then takes 1 to 5 bytes, and
        // 10 when negative, because int32 is sign-extended to 64 bits.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(VoiceStatus);
      }
      if (SipConfServerStatus != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(SipConfServerStatus);
      }
      if (PbxServerStatus != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(PbxServerStatus);
      }
      if (ExtensionId != 0L) {
        size += 1 + pb::CodedOutputStream.ComputeInt64Size(ExtensionId);
      }
      if (SipConfServerName.Length != 0) {
        // ComputeStringSize includes the length prefix. For "abc" it gives 1 + 3 = 4, so the field
        // costs 5 bytes.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SipConfServerName);
      }
      if (PbxServerName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(PbxServerName);
      }
      if (Region.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Region);
      }
      if (Enabled != false) {
        // One tag byte plus one byte for the value true.
        size += 1 + 1;
      }
      if (Monitored != false) {
        size += 1 + 1;
      }
      if (NoDisconnect != false) {
        size += 1 + 1;
      }
      if (TrunkName.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(TrunkName);
      }
      if (LocalUriUser.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LocalUriUser);
      }
      if (Domain.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Domain);
      }
      if (RemoteUriUser.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RemoteUriUser);
      }
      if (RemoteUriProxyHost.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RemoteUriProxyHost);
      }
      if (RemoteUriProxyPort != 0) {
        // From field 16 on, the tag costs 2 bytes, matching the two-byte WriteRawTag calls in
        // WriteTo.
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(RemoteUriProxyPort);
      }
      if (Notes.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(Notes);
      }
      if (FirmId != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(FirmId);
      }
      if (DirectInwardDial.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(DirectInwardDial);
      }
      if (sipConfServerLastUpdated_ != null) {
        // ComputeMessageSize includes the nested message's length prefix as well as its body.
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(SipConfServerLastUpdated);
      }
      if (pbxServerLastUpdated_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(PbxServerLastUpdated);
      }
      if (dataLastUpdated_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DataLastUpdated);
      }
      if (dataCreated_ != null) {
        size += 2 + pb::CodedOutputStream.ComputeMessageSize(DataCreated);
      }
      if (AppearanceConnectionId.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(AppearanceConnectionId);
      }
      if (SbcServerName.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(SbcServerName);
      }
      if (SbcServerStatus != 0) {
        size += 2 + pb::CodedOutputStream.ComputeInt32Size(SbcServerStatus);
      }
      if (SpeeddialTargetNumber.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(SpeeddialTargetNumber);
      }
      if (Vip.Length != 0) {
        size += 2 + pb::CodedOutputStream.ComputeStringSize(Vip);
      }
      if (recordingOptionId_ != null) {
        // The codec's size includes its own tag and the wrapper's framing, so no separate tag
        // constant is added here.
        size += _single_recordingOptionId_codec.CalculateSizeWithTag(RecordingOptionId);
      }
      if (_unknownFields != null) {
        // Unknown fields count too, because WriteTo appends them.
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CdtTableViewRow other) {
      // Merging from null leaves this row unchanged.
      if (other == null) {
        return;
      }
      // Only non-default source values overwrite, so a source field at 0, false or "" never clears
      // a value already set here. To reset a field, use its setter.
      if (other.VoiceStatus != 0) {
        VoiceStatus = other.VoiceStatus;
      }
      if (other.SipConfServerStatus != 0) {
        SipConfServerStatus = other.SipConfServerStatus;
      }
      if (other.PbxServerStatus != 0) {
        PbxServerStatus = other.PbxServerStatus;
      }
      if (other.ExtensionId != 0L) {
        ExtensionId = other.ExtensionId;
      }
      if (other.SipConfServerName.Length != 0) {
        SipConfServerName = other.SipConfServerName;
      }
      if (other.PbxServerName.Length != 0) {
        PbxServerName = other.PbxServerName;
      }
      if (other.Region.Length != 0) {
        Region = other.Region;
      }
      if (other.Enabled != false) {
        Enabled = other.Enabled;
      }
      if (other.Monitored != false) {
        Monitored = other.Monitored;
      }
      if (other.NoDisconnect != false) {
        NoDisconnect = other.NoDisconnect;
      }
      if (other.TrunkName.Length != 0) {
        TrunkName = other.TrunkName;
      }
      if (other.LocalUriUser.Length != 0) {
        LocalUriUser = other.LocalUriUser;
      }
      if (other.Domain.Length != 0) {
        Domain = other.Domain;
      }
      if (other.RemoteUriUser.Length != 0) {
        RemoteUriUser = other.RemoteUriUser;
      }
      if (other.RemoteUriProxyHost.Length != 0) {
        RemoteUriProxyHost = other.RemoteUriProxyHost;
      }
      if (other.RemoteUriProxyPort != 0) {
        RemoteUriProxyPort = other.RemoteUriProxyPort;
      }
      if (other.Notes.Length != 0) {
        Notes = other.Notes;
      }
      if (other.FirmId != 0) {
        FirmId = other.FirmId;
      }
      if (other.DirectInwardDial.Length != 0) {
        DirectInwardDial = other.DirectInwardDial;
      }
      // A present source timestamp is merged field by field into this row's timestamp, creating an
      // empty one first if needed. The existing instance is updated in place, not replaced.
      if (other.sipConfServerLastUpdated_ != null) {
        if (sipConfServerLastUpdated_ == null) {
          SipConfServerLastUpdated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        // The getter returns the instance just created or the existing one, so it is never null at
        // this point.
        SipConfServerLastUpdated.MergeFrom(other.SipConfServerLastUpdated);
      }
      if (other.pbxServerLastUpdated_ != null) {
        if (pbxServerLastUpdated_ == null) {
          PbxServerLastUpdated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        PbxServerLastUpdated.MergeFrom(other.PbxServerLastUpdated);
      }
      if (other.dataLastUpdated_ != null) {
        if (dataLastUpdated_ == null) {
          DataLastUpdated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        DataLastUpdated.MergeFrom(other.DataLastUpdated);
      }
      if (other.dataCreated_ != null) {
        if (dataCreated_ == null) {
          DataCreated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
        }
        DataCreated.MergeFrom(other.DataCreated);
      }
      if (other.AppearanceConnectionId.Length != 0) {
        AppearanceConnectionId = other.AppearanceConnectionId;
      }
      if (other.SbcServerName.Length != 0) {
        SbcServerName = other.SbcServerName;
      }
      if (other.SbcServerStatus != 0) {
        SbcServerStatus = other.SbcServerStatus;
      }
      if (other.SpeeddialTargetNumber.Length != 0) {
        SpeeddialTargetNumber = other.SpeeddialTargetNumber;
      }
      if (other.Vip.Length != 0) {
        Vip = other.Vip;
      }
      if (other.recordingOptionId_ != null) {
        // The source value replaces this one unless the source holds 0 and this side already has a
        // value. Example: this = 5 and other = 0 keeps 5; this = null and other = 0 gives 0; this
        // = 5 and other = 7 gives 7.
        if (recordingOptionId_ == null || other.RecordingOptionId != 0) {
          RecordingOptionId = other.RecordingOptionId;
        }
      }
      // Unknown fields from both rows are combined, and this row's set is created if it was null.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Reads tags until ReadTag returns 0 at the end of the input, handling each field as it
      // comes. A field seen twice is handled twice.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag without a case, including a known field number sent with a wire type other
            // than the expected one, is stored in the unknown-field set instead of being dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            // Scalar and string cases simply assign, so when a field repeats in the input the last
            // occurrence wins.
            VoiceStatus = input.ReadInt32();
            break;
          }
          case 16: {
            SipConfServerStatus = input.ReadInt32();
            break;
          }
          case 24: {
            PbxServerStatus = input.ReadInt32();
            break;
          }
          case 32: {
            ExtensionId = input.ReadInt64();
            break;
          }
          case 42: {
            // Goes through the property setter; ReadString returns an empty string rather than
            // null for a zero-length value, so CheckNotNull accepts it.
            SipConfServerName = input.ReadString();
            break;
          }
          case 50: {
            PbxServerName = input.ReadString();
            break;
          }
          case 58: {
            Region = input.ReadString();
            break;
          }
          case 64: {
            Enabled = input.ReadBool();
            break;
          }
          case 72: {
            Monitored = input.ReadBool();
            break;
          }
          case 80: {
            NoDisconnect = input.ReadBool();
            break;
          }
          case 90: {
            TrunkName = input.ReadString();
            break;
          }
          case 98: {
            LocalUriUser = input.ReadString();
            break;
          }
          case 106: {
            Domain = input.ReadString();
            break;
          }
          case 114: {
            RemoteUriUser = input.ReadString();
            break;
          }
          case 122: {
            RemoteUriProxyHost = input.ReadString();
            break;
          }
          case 128: {
            // Case 128 handles the two-byte tag for field 16; ReadTag has already decoded the
            // varint bytes 128, 1 into 128.
            RemoteUriProxyPort = input.ReadInt32();
            break;
          }
          case 138: {
            Notes = input.ReadString();
            break;
          }
          case 144: {
            FirmId = input.ReadInt32();
            break;
          }
          case 154: {
            DirectInwardDial = input.ReadString();
            break;
          }
          case 162: {
            // Repeated occurrences of a timestamp field are merged into the same instance rather
            // than replacing it, in line with MergeFrom(CdtTableViewRow).
            if (sipConfServerLastUpdated_ == null) {
              SipConfServerLastUpdated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(SipConfServerLastUpdated);
            break;
          }
          case 170: {
            if (pbxServerLastUpdated_ == null) {
              PbxServerLastUpdated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(PbxServerLastUpdated);
            break;
          }
          case 178: {
            if (dataLastUpdated_ == null) {
              DataLastUpdated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(DataLastUpdated);
            break;
          }
          case 186: {
            if (dataCreated_ == null) {
              DataCreated = new global::Google.Protobuf.WellKnownTypes.Timestamp();
            }
            input.ReadMessage(DataCreated);
            break;
          }
          case 194: {
            AppearanceConnectionId = input.ReadString();
            break;
          }
          case 202: {
            SbcServerName = input.ReadString();
            break;
          }
          case 208: {
            SbcServerStatus = input.ReadInt32();
            break;
          }
          case 218: {
            SpeeddialTargetNumber = input.ReadString();
            break;
          }
          case 226: {
            Vip = input.ReadString();
            break;
          }
          case 234: {
            // The codec reads the wrapper sub-message and returns its int value.
            int? value = _single_recordingOptionId_codec.Read(input);
            // Same rule as the other MergeFrom: a wire value of 0 does not overwrite a value
            // already present from earlier input, but it does set a field that was null.
            if (recordingOptionId_ == null || value != 0) {
              RecordingOptionId = value;
            }
            break;
          }
        }
      }
    }

  }

}

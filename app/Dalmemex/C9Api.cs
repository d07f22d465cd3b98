/*
 * Defines five Google.Protobuf message classes: a byte token, a named recording payload, a log
 * payload, a connection request and a destination request, each able to write itself to and parse
 * itself from the protobuf wire format. Each class follows the same path: its static Parser builds
 * an empty instance and calls MergeFrom(CodedInputStream), which matches each wire tag to a
 * property setter and keeps unrecognized fields in _unknownFields. CalculateSize and WriteTo test
 * the same fields in the same order and skip any field holding its default (empty or zero), so the
 * computed size matches the bytes written. Descriptors are read from the shared WelvoBexReflection
 * descriptor by fixed index, so indices 13 to 17 must match its message order. The directive here
 * turns off warnings for missing XML docs, obsolete use, CLS attributes and lowercase type names.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Dalmemex {
  /// <summary>
  /// Token request message 
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class Token : pb::IMessage<Token>
      , pb::IDeepCloneable<Token>
  {
    /// <summary>
    /// The shared parser makes a fresh Token through this factory and then fills it with
    /// MergeFrom(CodedInputStream); one parser instance serves every parse.
    /// </summary>
    private static readonly pb::MessageParser<Token> _parser = new pb::MessageParser<Token>(() => new Token());
    /// <summary>
    /// Holds wire fields this class does not recognize, so they survive a parse-then-write round
    /// trip; it stays null until such a field is read or merged in, and every method below checks
    /// for null before using it.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<Token> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 13 selects this message from the WelvoBexReflection descriptor's message list; if
      // that list's order changes, this returns another type's descriptor.
      get { return global::Dalmemex.WelvoBexReflection.Descriptor.MessageTypes[13]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      // Explicit interface implementation so code holding only an IMessage reaches the same static
      // descriptor.
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public Token() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public Token(Token other) : this() {
      // ByteString is immutable, so the copy shares the instance instead of copying bytes; the
      // unknown field set is cloned so later merges into the copy leave the original's set alone.
      token_ = other.token_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public Token Clone() {
      // Clone goes through the copy constructor, so any field added to the class must also be
      // copied there.
      return new Token(this);
    }

    /// <summary>Field number for the "Token" field.</summary>
    public const int Token_FieldNumber = 1;
    private pb::ByteString token_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public pb::ByteString Token_ {
      get { return token_; }
      set {
        // CheckNotNull throws ArgumentNullException on null, so token_ is never null and the
        // Length checks below need no null guard; assign ByteString.Empty to clear it.
        token_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      // A null or non-Token argument becomes null through as, and the typed overload then returns
      // false.
      return Equals(other as Token);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(Token other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // ByteString's != compares contents, so two tokens with the same bytes count as equal even
      // as different instances.
      if (Token_ != other.Token_) return false;
      // The static object.Equals treats two null unknown sets as equal, so messages that never saw
      // unknown fields compare on their known field alone.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      // Starting at 1 and XORing in only non-default fields gives an empty Token the hash 1, and
      // equal messages, having equal contents, hash alike.
      int hash = 1;
      if (Token_.Length != 0) hash ^= Token_.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      // Tag 10 is (1 << 3) | 2, field 1 with the length-delimited wire type; an empty token is
      // left off the wire entirely, which a reader sees as empty.
      if (Token_.Length != 0) {
        output.WriteRawTag(10);
        output.WriteBytes(Token_);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (Token_.Length != 0) {
        // One tag byte plus the length prefix and the bytes: a 3-byte token costs 1 + 1 + 3 = 5.
        // The condition must stay the same as in WriteTo or the size and the written bytes
        // disagree.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(Token_);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(Token other) {
      // Merging null does nothing rather than throwing.
      if (other == null) {
        return;
      }
      // Only a non-empty token overwrites, so merging a Token whose value is empty keeps the
      // current one; a merge cannot clear this field.
      if (other.Token_.Length != 0) {
        Token_ = other.Token_;
      }
      // Unknown fields of both messages are combined, not replaced.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input or of the current length limit, ending the loop;
      // if field 1 appears more than once, the last value read wins.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            // Any tag not listed, including field 1 sent with a different wire type (such as tag
            // 8), is kept as an unknown field rather than dropped.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            Token_ = input.ReadBytes();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Recorder Request message
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class RecordingData : pb::IMessage<RecordingData>
      , pb::IDeepCloneable<RecordingData>
  {
    /// <summary>
    /// Same parse path as Token: the factory supplies an empty RecordingData that
    /// MergeFrom(CodedInputStream) fills.
    /// </summary>
    private static readonly pb::MessageParser<RecordingData> _parser = new pb::MessageParser<RecordingData>(() => new RecordingData());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<RecordingData> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 14, the entry after Token's 13, in the WelvoBexReflection descriptor's message list.
      get { return global::Dalmemex.WelvoBexReflection.Descriptor.MessageTypes[14]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public RecordingData() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public RecordingData(RecordingData other) : this() {
      // Both the string and the ByteString are immutable, so sharing them means neither copy can
      // change the other through these fields.
      fileName_ = other.fileName_;
      recData_ = other.recData_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public RecordingData Clone() {
      return new RecordingData(this);
    }

    /// <summary>Field number for the "FileName" field.</summary>
    public const int FileNameFieldNumber = 1;
    private string fileName_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string FileName {
      get { return fileName_; }
      set {
        // Null throws ArgumentNullException; the empty string is the unset value and is not
        // written.
        fileName_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "RecData" field.</summary>
    public const int RecDataFieldNumber = 2;
    private pb::ByteString recData_ = pb::ByteString.Empty;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public pb::ByteString RecData {
      get { return recData_; }
      set {
        recData_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as RecordingData);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(RecordingData other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // String != compares values ordinally and ByteString != compares bytes; the check order only
      // decides how early a mismatch returns.
      if (FileName != other.FileName) return false;
      if (RecData != other.RecData) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // Each non-default field XORs in its hash; with both fields empty and no unknown fields the
      // result stays 1.
      if (FileName.Length != 0) hash ^= FileName.GetHashCode();
      if (RecData.Length != 0) hash ^= RecData.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (FileName.Length != 0) {
        output.WriteRawTag(10);
        // Tag 10 is field 1 length-delimited; the string goes out as UTF-8 preceded by its byte
        // length.
        output.WriteString(FileName);
      }
      if (RecData.Length != 0) {
        // Tag 18 is (2 << 3) | 2, field 2 length-delimited; fields are written in field-number
        // order, FileName before RecData.
        output.WriteRawTag(18);
        output.WriteBytes(RecData);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (FileName.Length != 0) {
        // ComputeStringSize counts UTF-8 bytes plus the length prefix, not characters; a 5-byte
        // name costs 1 + 1 + 5 = 7.
        size += 1 + pb::CodedOutputStream.ComputeStringSize(FileName);
      }
      if (RecData.Length != 0) {
        // A 200-byte recording needs a 2-byte length varint because 200 exceeds 127, so it costs 1
        // + 2 + 200 = 203 bytes.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(RecData);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(RecordingData other) {
      if (other == null) {
        return;
      }
      // As in Token, only non-empty values overwrite; merging a RecordingData that carries only
      // RecData keeps the current FileName.
      if (other.FileName.Length != 0) {
        FileName = other.FileName;
      }
      if (other.RecData.Length != 0) {
        RecData = other.RecData;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Loops until ReadTag returns 0; tag 10 is decoded as UTF-8 text and tag 18 taken as raw
      // bytes.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            FileName = input.ReadString();
            break;
          }
          case 18: {
            RecData = input.ReadBytes();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  ///Enqueue SIP messages
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class LogMessages : pb::IMessage<LogMessages>
      , pb::IDeepCloneable<LogMessages>
  {
    /// <summary>
    /// Same parser pattern; this message carries a single byte payload in field 1.
    /// </summary>
    private static readonly pb::MessageParser<LogMessages> _parser = new pb::MessageParser<LogMessages>(() => new LogMessages());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<LogMessages> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 15 in the WelvoBexReflection descriptor's message list.
      get { return global::Dalmemex.WelvoBexReflection.Descriptor.MessageTypes[15]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public LogMessages() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public LogMessages(LogMessages other) : this() {
      // The immutable ByteString is shared with the source; only the unknown field set is cloned.
      logMessage_ = other.logMessage_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public LogMessages Clone() {
      return new LogMessages(this);
    }

    /// <summary>Field number for the "LogMessage" field.</summary>
    public const int LogMessageFieldNumber = 1;
    private pb::ByteString logMessage_ = pb::ByteString.Empty;
    /// <summary>
    /// Represents all SIP  messages
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public pb::ByteString LogMessage {
      get { return logMessage_; }
      set {
        // Null throws ArgumentNullException; assign ByteString.Empty to leave the payload unset
        // and off the wire.
        logMessage_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as LogMessages);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(LogMessages other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Compares payload bytes, so two separately built messages with identical bytes and no
      // unknown fields are equal.
      if (LogMessage != other.LogMessage) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // An empty payload adds nothing, so an empty LogMessages hashes to 1.
      if (LogMessage.Length != 0) hash ^= LogMessage.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (LogMessage.Length != 0) {
        output.WriteRawTag(10);
        // Tag 10, field 1 length-delimited; the payload is written as a length prefix and the raw
        // bytes, with no look at their content.
        output.WriteBytes(LogMessage);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (LogMessage.Length != 0) {
        // A 1000-byte payload needs a 2-byte length varint, so it costs 1 + 2 + 1000 = 1003 bytes.
        size += 1 + pb::CodedOutputStream.ComputeBytesSize(LogMessage);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(LogMessages other) {
      if (other == null) {
        return;
      }
      // An empty payload in other never replaces a non-empty one here.
      if (other.LogMessage.Length != 0) {
        LogMessage = other.LogMessage;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // Reads until ReadTag returns 0; repeated field 1 entries leave only the last payload.
      while ((tag = input.ReadTag()) != 0) {
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            LogMessage = input.ReadBytes();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Client device connect request
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class ConnectionReq : pb::IMessage<ConnectionReq>
      , pb::IDeepCloneable<ConnectionReq>
  {
    /// <summary>
    /// The parser fills four fields, an int32, an int32, a string and an int32, matched by tag in
    /// MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::MessageParser<ConnectionReq> _parser = new pb::MessageParser<ConnectionReq>(() => new ConnectionReq());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<ConnectionReq> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 16 in the WelvoBexReflection descriptor's message list.
      get { return global::Dalmemex.WelvoBexReflection.Descriptor.MessageTypes[16]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ConnectionReq() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ConnectionReq(ConnectionReq other) : this() {
      // Three fields are ints and one an immutable string, so field-by-field assignment gives an
      // independent copy.
      id_ = other.id_;
      device_ = other.device_;
      lIp_ = other.lIp_;
      lPort_ = other.lPort_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public ConnectionReq Clone() {
      return new ConnectionReq(this);
    }

    /// <summary>Field number for the "Id" field.</summary>
    public const int IdFieldNumber = 1;
    private int id_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int Id {
      get { return id_; }
      set {
        // Any int is accepted, negative included; zero is the unset value and is not written.
        id_ = value;
      }
    }

    /// <summary>Field number for the "Device" field.</summary>
    public const int DeviceFieldNumber = 2;
    private int device_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int Device {
      get { return device_; }
      set {
        device_ = value;
      }
    }

    /// <summary>Field number for the "L_Ip" field.</summary>
    public const int LIpFieldNumber = 3;
    private string lIp_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string LIp {
      get { return lIp_; }
      set {
        // Null throws ArgumentNullException; the empty string is the unset value.
        lIp_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "L_Port" field.</summary>
    public const int LPortFieldNumber = 4;
    private int lPort_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int LPort {
      get { return lPort_; }
      set {
        // No range check: any int is stored and sent as given, and zero is treated as unset.
        lPort_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as ConnectionReq);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(ConnectionReq other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // Every field is compared by value, then the unknown sets; the first mismatch returns false.
      if (Id != other.Id) return false;
      if (Device != other.Device) return false;
      if (LIp != other.LIp) return false;
      if (LPort != other.LPort) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // Zero or empty fields are skipped, so a message with all defaults and no unknown fields
      // hashes to 1.
      if (Id != 0) hash ^= Id.GetHashCode();
      if (Device != 0) hash ^= Device.GetHashCode();
      if (LIp.Length != 0) hash ^= LIp.GetHashCode();
      if (LPort != 0) hash ^= LPort.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (Id != 0) {
        // Tag 8 is (1 << 3) | 0, field 1 with the varint wire type.
        output.WriteRawTag(8);
        output.WriteInt32(Id);
      }
      if (Device != 0) {
        // Tag 16 is (2 << 3) | 0, field 2 varint.
        output.WriteRawTag(16);
        output.WriteInt32(Device);
      }
      if (LIp.Length != 0) {
        // Tag 26 is (3 << 3) | 2, field 3 length-delimited, written as a UTF-8 length prefix and
        // bytes.
        output.WriteRawTag(26);
        output.WriteString(LIp);
      }
      if (LPort != 0) {
        // Tag 32 is (4 << 3) | 0, field 4 varint.
        output.WriteRawTag(32);
        output.WriteInt32(LPort);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (Id != 0) {
        // A non-negative int32 takes 1 to 5 bytes, but a negative one is sign-extended to 10; Id
        // 300 costs 1 + 2 = 3 bytes and Id -1 costs 1 + 10 = 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Id);
      }
      if (Device != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Device);
      }
      if (LIp.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(LIp);
      }
      if (LPort != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(LPort);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(ConnectionReq other) {
      if (other == null) {
        return;
      }
      // Zero in other never overwrites: merging a ConnectionReq with Id 0 into one with Id 5
      // leaves Id at 5, so a merge cannot reset a field to zero.
      if (other.Id != 0) {
        Id = other.Id;
      }
      if (other.Device != 0) {
        Device = other.Device;
      }
      if (other.LIp.Length != 0) {
        LIp = other.LIp;
      }
      if (other.LPort != 0) {
        LPort = other.LPort;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        // Only tags 8, 16, 26 and 32 are recognized; a field sent with another wire type has a
        // different tag, for example field 2 as length-delimited arrives as 18, and goes to the
        // unknown fields.
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Id = input.ReadInt32();
            break;
          }
          case 16: {
            Device = input.ReadInt32();
            break;
          }
          case 26: {
            LIp = input.ReadString();
            break;
          }
          case 32: {
            LPort = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

  /// <summary>
  /// Destination AOR request
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class DestinationReq : pb::IMessage<DestinationReq>
      , pb::IDeepCloneable<DestinationReq>
  {
    /// <summary>
    /// Same parser pattern; this message carries an int32, a string and two more int32 fields.
    /// </summary>
    private static readonly pb::MessageParser<DestinationReq> _parser = new pb::MessageParser<DestinationReq>(() => new DestinationReq());
    private pb::UnknownFieldSet _unknownFields;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pb::MessageParser<DestinationReq> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public static pbr::MessageDescriptor Descriptor {
      // Index 17 in the WelvoBexReflection descriptor's message list.
      get { return global::Dalmemex.WelvoBexReflection.Descriptor.MessageTypes[17]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public DestinationReq() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public DestinationReq(DestinationReq other) : this() {
      // Ints and an immutable string, so plain assignment gives an independent copy; the unknown
      // set is cloned.
      id_ = other.id_;
      rIp_ = other.rIp_;
      rPort_ = other.rPort_;
      rRtcpPort_ = other.rRtcpPort_;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public DestinationReq Clone() {
      return new DestinationReq(this);
    }

    /// <summary>Field number for the "Id" field.</summary>
    public const int IdFieldNumber = 1;
    private int id_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int Id {
      get { return id_; }
      set {
        // Any int is accepted; zero is the unset value and is not written.
        id_ = value;
      }
    }

    /// <summary>Field number for the "R_Ip" field.</summary>
    public const int RIpFieldNumber = 2;
    private string rIp_ = "";
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public string RIp {
      get { return rIp_; }
      set {
        // Null throws ArgumentNullException; the empty string is the unset value.
        rIp_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "R_Port" field.</summary>
    public const int RPortFieldNumber = 3;
    private int rPort_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int RPort {
      get { return rPort_; }
      set {
        rPort_ = value;
      }
    }

    /// <summary>Field number for the "R_RtcpPort" field.</summary>
    public const int RRtcpPortFieldNumber = 4;
    private int rRtcpPort_;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int RRtcpPort {
      get { return rRtcpPort_; }
      set {
        // No range check: any int is stored and sent as given.
        rRtcpPort_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override bool Equals(object other) {
      return Equals(other as DestinationReq);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public bool Equals(DestinationReq other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (Id != other.Id) return false;
      // String comparison here is ordinal, so differing case counts as a different value.
      if (RIp != other.RIp) return false;
      if (RPort != other.RPort) return false;
      if (RRtcpPort != other.RRtcpPort) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override int GetHashCode() {
      int hash = 1;
      // Only non-default fields feed the hash; all defaults and no unknown fields yield 1.
      if (Id != 0) hash ^= Id.GetHashCode();
      if (RIp.Length != 0) hash ^= RIp.GetHashCode();
      if (RPort != 0) hash ^= RPort.GetHashCode();
      if (RRtcpPort != 0) hash ^= RRtcpPort.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public override string ToString() {
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void WriteTo(pb::CodedOutputStream output) {
      if (Id != 0) {
        // Tag 8 is field 1 varint.
        output.WriteRawTag(8);
        output.WriteInt32(Id);
      }
      if (RIp.Length != 0) {
        // Tag 18 is (2 << 3) | 2: in this message field 2 is a string, while in ConnectionReq
        // field 2 is a varint int32 with tag 16.
        output.WriteRawTag(18);
        output.WriteString(RIp);
      }
      if (RPort != 0) {
        // Tag 24 is (3 << 3) | 0, field 3 varint.
        output.WriteRawTag(24);
        output.WriteInt32(RPort);
      }
      if (RRtcpPort != 0) {
        // Tag 32 is field 4 varint, the same tag ConnectionReq uses for LPort, so the bytes alone
        // do not tell which of the two messages they belong to.
        output.WriteRawTag(32);
        output.WriteInt32(RRtcpPort);
      }
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public int CalculateSize() {
      int size = 0;
      if (Id != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(Id);
      }
      if (RIp.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(RIp);
      }
      if (RPort != 0) {
        // A value of 5060 needs a 2-byte varint, so this field costs 1 + 2 = 3 bytes; a negative
        // value costs 1 + 10 = 11.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(RPort);
      }
      if (RRtcpPort != 0) {
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(RRtcpPort);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(DestinationReq other) {
      if (other == null) {
        return;
      }
      // Zero or empty values in other leave the current ones in place, so merge only sets, never
      // clears.
      if (other.Id != 0) {
        Id = other.Id;
      }
      if (other.RIp.Length != 0) {
        RIp = other.RIp;
      }
      if (other.RPort != 0) {
        RPort = other.RPort;
      }
      if (other.RRtcpPort != 0) {
        RRtcpPort = other.RRtcpPort;
      }
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
        // Recognized tags are 8, 18, 24 and 32; anything else, including a field with an
        // unexpected wire type, is kept in the unknown fields and written back by WriteTo.
        switch(tag) {
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            Id = input.ReadInt32();
            break;
          }
          case 18: {
            RIp = input.ReadString();
            break;
          }
          case 24: {
            RPort = input.ReadInt32();
            break;
          }
          case 32: {
            RRtcpPort = input.ReadInt32();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code

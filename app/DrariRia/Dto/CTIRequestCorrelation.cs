#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  /// <summary>
  ///voice-specific data that is necessary for the backend to identify "who the caller came from".
  /// </summary>
  public sealed class CTIRequestCorrelation : pb::IMessage<CTIRequestCorrelation>
      , pb::IMessage
  {
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<CTIRequestCorrelation> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Index 7 is this message's position among the message types declared in the cti_components
      // proto file; it shifts if messages are added or reordered above it there.
      get { return global::DrariRia.Dto.CtiComponentsReflection.Descriptor.MessageTypes[7]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    private static readonly pb::MessageParser<CTIRequestCorrelation> _parser = new pb::MessageParser<CTIRequestCorrelation>(() => new CTIRequestCorrelation());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CTIRequestCorrelation() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CTIRequestCorrelation(CTIRequestCorrelation other) : this() {
      messageVersion_ = other.messageVersion_;
      sessionId_ = other.sessionId_;
      cloud9Correlation_ = other.cloud9Correlation_;
      // The map is cloned so the copy and the source never share one dictionary; the string fields
      // need no copy because strings are immutable.
      clientSpecifiedCorrelationIds_ = other.clientSpecifiedCorrelationIds_.Clone();
      // Unknown fields are kept so a message carrying fields from a newer schema passes through a
      // clone without losing them.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public CTIRequestCorrelation Clone() {
      return new CTIRequestCorrelation(this);
    }

    /// <summary>Field number for the "messageVersion" field.</summary>
    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;
    /// <summary>
    ///For system information (insight) purposes.
    ///Also tells the client what to expect in the CorrelationOut message.
    ///It partially indicates whether the client will need to send a new message when all call legs have been routed.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    /// <summary>Field number for the "sessionId" field.</summary>
    public const int SessionIdFieldNumber = 2;
    private string sessionId_ = "";
    /// <summary>
    ///A native identifier for the call used by upstream systems, if available.
    ///It should not be used for any customer-facing work.
    ///Only for system insight/tracing.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string SessionId {
      get { return sessionId_; }
      set {
        // Null is rejected here, so SessionId is never null and the Length checks in WriteTo,
        // CalculateSize and MergeFrom can rely on that.
        sessionId_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "cloud9Correlation" field.</summary>
    public const int Cloud9CorrelationFieldNumber = 3;
    private string cloud9Correlation_ = "";
    /// <summary>
    ///A native identifier (UUID) used by upstream systems for the call, if assigned at the time.
    ///It should not be used for any customer-facing work.
    ///Only for system insight/tracing.
    ///Some call flows might assign the correlation UUID after receiving this request.
    ///Once assigned, it should be included in call details events.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public string Cloud9Correlation {
      get { return cloud9Correlation_; }
      set {
        cloud9Correlation_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
      }
    }

    /// <summary>Field number for the "clientSpecifiedCorrelationIds" field.</summary>
    public const int ClientSpecifiedCorrelationIdsFieldNumber = 4;
    /// <summary>
    /// Map entries travel as tag 34 (field 4, length-delimited); inside each entry the key uses tag
    /// 10 (field 1) and the value tag 18 (field 2), as the protobuf map encoding requires.
    /// </summary>
    private static readonly pbc::MapField<string, string>.Codec _map_clientSpecifiedCorrelationIds_codec
        = new pbc::MapField<string, string>.Codec(pb::FieldCodec.ForString(10), pb::FieldCodec.ForString(18), 34);
    private readonly pbc::MapField<string, string> clientSpecifiedCorrelationIds_ = new pbc::MapField<string, string>();
    /// <summary>
    ///It may be provided by some telephony carriers.
    ///The first one is assumed to be the most important.
    ///For system insight/tracing.
    ///Possibly useful to an enterprise user to search for calls.
    ///For example: "sip_x_verstat" = "TN-Validation-Passed";
    ///              "invite_hash" = "7691291d8e3745b752ee8eb995bf4546"
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::MapField<string, string> ClientSpecifiedCorrelationIds {
      get { return clientSpecifiedCorrelationIds_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as CTIRequestCorrelation);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(CTIRequestCorrelation other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      if (SessionId != other.SessionId) return false;
      if (Cloud9Correlation != other.Cloud9Correlation) return false;
      if (!ClientSpecifiedCorrelationIds.Equals(other.ClientSpecifiedCorrelationIds)) return false;
      // Unknown fields take part in equality, so two messages with equal known fields still differ
      // if one carries extra wire data.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      // Fields at their default (0 or empty) are skipped, matching proto3 where a default value is
      // never written and so cannot be told apart from an absent one.
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      if (SessionId.Length != 0) hash ^= SessionId.GetHashCode();
      if (Cloud9Correlation.Length != 0) hash ^= Cloud9Correlation.GetHashCode();
      hash ^= ClientSpecifiedCorrelationIds.GetHashCode();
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
      // Tag 8 is field 1 with varint wire type, 18 is field 2 and 26 is field 3 with
      // length-delimited wire type; each tag is computed as field number times 8 plus wire type.
      if (MessageVersion != 0) {
        output.WriteRawTag(8);
        output.WriteInt32(MessageVersion);
      }
      if (SessionId.Length != 0) {
        output.WriteRawTag(18);
        output.WriteString(SessionId);
      }
      if (Cloud9Correlation.Length != 0) {
        output.WriteRawTag(26);
        output.WriteString(Cloud9Correlation);
      }
      // The map writes its own per-entry tags and writes nothing when empty.
      clientSpecifiedCorrelationIds_.WriteTo(output, _map_clientSpecifiedCorrelationIds_codec);
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (MessageVersion != 0) {
        // The 1 counts the one-byte tag; a negative MessageVersion is written as a 10-byte varint,
        // so ComputeInt32Size returns 10 for it.
        size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
      }
      if (SessionId.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(SessionId);
      }
      if (Cloud9Correlation.Length != 0) {
        size += 1 + pb::CodedOutputStream.ComputeStringSize(Cloud9Correlation);
      }
      size += clientSpecifiedCorrelationIds_.CalculateSize(_map_clientSpecifiedCorrelationIds_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(CTIRequestCorrelation other) {
      // Merging from null does nothing rather than throwing.
      if (other == null) {
        return;
      }
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      if (other.SessionId.Length != 0) {
        SessionId = other.SessionId;
      }
      if (other.Cloud9Correlation.Length != 0) {
        Cloud9Correlation = other.Cloud9Correlation;
      }
      clientSpecifiedCorrelationIds_.MergeFrom(other.clientSpecifiedCorrelationIds_);
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 at the end of the input, which ends the loop.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // Tags this version does not know are kept in _unknownFields rather than dropped, so
          // WriteTo emits them again.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 8: {
            MessageVersion = input.ReadInt32();
            break;
          }
          case 18: {
            SessionId = input.ReadString();
            break;
          }
          case 26: {
            Cloud9Correlation = input.ReadString();
            break;
          }
          case 34: {
            // Each tag-34 record adds one entry; a key repeated on the wire keeps the last value
            // read.
            clientSpecifiedCorrelationIds_.AddEntriesFrom(input, _map_clientSpecifiedCorrelationIds_codec);
            break;
          }
        }
      }
    }

  }

}
#pragma warning restore 1591, 0612, 3021, 8981
#endregion

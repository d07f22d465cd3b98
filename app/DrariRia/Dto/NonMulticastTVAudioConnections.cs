/*
 * Wraps a list of NonMulticastTVAudioConnection messages and a version number in one protobuf
 * message, so many connections can be sent or parsed together. The list lives in a RepeatedField
 * that uses one shared codec for writing, sizing and reading its elements. Each element is handled
 * by the single-connection type's own parser and serializer. Merging appends to the list, and
 * unknown tags are kept for a round trip.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  public sealed partial class NonMulticastTVAudioConnections : pb::IMessage<NonMulticastTVAudioConnections>
      , global::System.IEquatable<NonMulticastTVAudioConnections>
      , pb::IDeepCloneable<NonMulticastTVAudioConnections>
  {
    private pb::UnknownFieldSet _unknownFields;
    public const int MessageVersionFieldNumber = 1;
    private int messageVersion_;
    public const int NonMulticastTVAudioConnectionFieldNumber = 2;
    /// <summary>
    /// The codec fixes the element tag at 18, which is field 2 with wire type 2 (2*8+2), and it
    /// parses elements with the single-connection Parser. WriteTo, CalculateSize and MergeFrom all
    /// pass this same codec, which keeps them consistent.
    /// </summary>
    private static readonly pb::FieldCodec<global::DrariRia.Dto.NonMulticastTVAudioConnection> _repeated_nonMulticastTVAudioConnection_codec
        = pb::FieldCodec.ForMessage(18, global::DrariRia.Dto.NonMulticastTVAudioConnection.Parser);
    /// <summary>
    /// The list is readonly and created once, so it is never null. The property has no setter, so
    /// callers change its contents in place.
    /// </summary>
    private readonly pbc::RepeatedField<global::DrariRia.Dto.NonMulticastTVAudioConnection> nonMulticastTVAudioConnection_ = new pbc::RepeatedField<global::DrariRia.Dto.NonMulticastTVAudioConnection>();

    private static readonly pb::MessageParser<NonMulticastTVAudioConnections> _parser = new pb::MessageParser<NonMulticastTVAudioConnections>(() => new NonMulticastTVAudioConnections());

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<NonMulticastTVAudioConnections> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      get { return global::DrariRia.Dto.NonMulticastTvAudioConnectionResponseReflection.Descriptor.MessageTypes[1]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NonMulticastTVAudioConnections() {
      OnConstruction();
    }

    partial void OnConstruction();

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NonMulticastTVAudioConnections(NonMulticastTVAudioConnections other) : this() {
      messageVersion_ = other.messageVersion_;
      // Cloning the list gives the copy its own RepeatedField, so adding or removing entries on
      // one message leaves the other's list unchanged.
      nonMulticastTVAudioConnection_ = other.nonMulticastTVAudioConnection_.Clone();
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public NonMulticastTVAudioConnections Clone() {
      return new NonMulticastTVAudioConnections(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int MessageVersion {
      get { return messageVersion_; }
      set {
        messageVersion_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public pbc::RepeatedField<global::DrariRia.Dto.NonMulticastTVAudioConnection> NonMulticastTVAudioConnection {
      get { return nonMulticastTVAudioConnection_; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      return Equals(other as NonMulticastTVAudioConnections);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(NonMulticastTVAudioConnections other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      if (MessageVersion != other.MessageVersion) return false;
      // RepeatedField equality compares count and then each element in order, so the same
      // connections in a different order make the messages unequal.
      if(!nonMulticastTVAudioConnection_.Equals(other.nonMulticastTVAudioConnection_)) return false;
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      int hash = 1;
      if (MessageVersion != 0) hash ^= MessageVersion.GetHashCode();
      // The list hash is always mixed in, even when the list is empty, unlike MessageVersion,
      // which is skipped at zero.
      hash ^= nonMulticastTVAudioConnection_.GetHashCode();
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
      // Each element is written as tag 18, a length prefix and the element's bytes; an empty list
      // writes nothing.
      nonMulticastTVAudioConnection_.WriteTo(output, _repeated_nonMulticastTVAudioConnection_codec);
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
      size += nonMulticastTVAudioConnection_.CalculateSize(_repeated_nonMulticastTVAudioConnection_codec);
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(NonMulticastTVAudioConnections other) {
      if (other == null) {
        return;
      }
      if (other.MessageVersion != 0) {
        MessageVersion = other.MessageVersion;
      }
      // Appends the source entries after the existing ones, so merging the same source twice
      // leaves each of its connections in the list twice.
      nonMulticastTVAudioConnection_.Add(other.nonMulticastTVAudioConnection_);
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
            // Each tag 18 reads one length-prefixed element and appends it, so elements keep their
            // wire order.
            nonMulticastTVAudioConnection_.AddEntriesFrom(input, _repeated_nonMulticastTVAudioConnection_codec);
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code

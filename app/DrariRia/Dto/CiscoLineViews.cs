/*
 * Holds a list of CiscoLineView messages plus an integer message version, and converts them to and
 * from the protocol buffer wire format. MergeFrom(CodedInputStream) reads tags until the stream
 * ends. It sends field 1 to the repeated list through a shared message codec, field 2 to
 * MessageVersion, and anything else into _unknownFields. WriteTo and CalculateSize walk the same
 * fields in the same order, so the computed size matches the bytes written. Unknown fields are
 * kept in equality, hashing, cloning and merging, so they survive a parse-and-write round trip.
 */
using pb = global::Google.Protobuf;
using pbr = global::Google.Protobuf.Reflection;

namespace DrariRia.Dto
{
    #region Messages
    public sealed class CiscoLineViews : global::Google.Protobuf.IMessage<CiscoLineViews>
    {
        private pb::UnknownFieldSet _unknownFields;
        /// <summary>
        /// The list is exposed only through a getter, so callers add or remove views in place; the
        /// copy constructor may still replace it because readonly fields can be assigned in a
        /// constructor.
        /// </summary>
        private readonly global::Google.Protobuf.Collections.RepeatedField<global::DrariRia.Dto.CiscoLineView> ciscoLineViews_ = new global::Google.Protobuf.Collections.RepeatedField<global::DrariRia.Dto.CiscoLineView>();
        public const int CiscoLineViews_FieldNumber = 1;
        public const int MessageVersionFieldNumber = 2;
        /// <summary>
        /// Zero is treated as unset: it is not written, not merged over another value and not mixed
        /// into the hash.
        /// </summary>
        private int messageVersion_;

        [global::System.Diagnostics.DebuggerNonUserCode]
        public static pb::MessageParser<CiscoLineViews> Parser
        {
            get { return _parser; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public static pbr::MessageDescriptor Descriptor
        {
            get { return global::DrariRia.Dto.CiscoLineViewReflection.Descriptor.MessageTypes[1]; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        pbr::MessageDescriptor pb::IMessage.Descriptor
        {
            get { return Descriptor; }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public CiscoLineViews()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public CiscoLineViews(CiscoLineViews other) : this()
        {
            // The copy gets its own list, so adding to one message's views does not change the
            // other's list.
            ciscoLineViews_ = other.ciscoLineViews_.Clone();
            messageVersion_ = other.messageVersion_;
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public CiscoLineViews Clone()
        {
            return new CiscoLineViews(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(CiscoLineViews other)
        {
            if (other == null)
            {
                return;
            }
            // Lists are concatenated, not replaced: merging a message with two views into one
            // holding three leaves five.
            ciscoLineViews_.Add(other.ciscoLineViews_);
            // Only a non-zero version overrides, so merging a message whose version is 0 cannot
            // clear a version already set here.
            if (other.MessageVersion != 0)
            {
                MessageVersion = other.MessageVersion;
            }
            _unknownFields = global::Google.Protobuf.UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(pb::CodedInputStream input)
        {
            uint tag;
            while ((tag = input.ReadTag()) != 0)
            {
                switch (tag)
                {
                    default:
                        _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                        break;
                    // Tag 10 is field 1 with wire type 2 (1 << 3 | 2), a length-delimited embedded
                    // message; each occurrence appends one entry.
                    case 10:
                        {
                            ciscoLineViews_.AddEntriesFrom(input, _repeated_ciscoLineViews_codec);
                            break;
                        }
                    // Tag 16 is field 2 as a varint (2 << 3 | 0).
                    case 16:
                        {
                            MessageVersion = input.ReadInt32();
                            break;
                        }
                }
            }
        }

        private static readonly pb::MessageParser<CiscoLineViews> _parser = new pb::MessageParser<CiscoLineViews>(() => new CiscoLineViews());
        /// <summary>
        /// The codec carries tag 10, so writing and sizing the list use the same tag that the
        /// reader switches on.
        /// </summary>
        private static readonly pb::FieldCodec<global::DrariRia.Dto.CiscoLineView> _repeated_ciscoLineViews_codec
            = pb::FieldCodec.ForMessage(10, global::DrariRia.Dto.CiscoLineView.Parser);
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override bool Equals(object other)
        {
            return Equals(other as CiscoLineViews);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool Equals(CiscoLineViews other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            // Lists compare element by element and in order, so the same views in a different
            // order are unequal.
            if(!ciscoLineViews_.Equals(other.ciscoLineViews_)) return false;
            if (MessageVersion != other.MessageVersion) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override int GetHashCode()
        {
            int hash = 1;
            // The hash starts at 1 and XORs in each part; the list's hash is always included, even
            // when the list is empty.
            hash ^= ciscoLineViews_.GetHashCode();
            if (MessageVersion != 0)
            {
                hash ^= MessageVersion.GetHashCode();
            }
            if (_unknownFields != null)
            {
                hash ^= _unknownFields.GetHashCode();
            }
            return hash;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override string ToString()
        {
            return Google.Protobuf.JsonFormatter.ToDiagnosticString(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public void WriteTo(pb::CodedOutputStream output)
        {
            ciscoLineViews_.WriteTo(output, _repeated_ciscoLineViews_codec);
            if (MessageVersion != 0)
            {
                // The tag byte 16 is followed by the varint value; for example, version 3 takes 1
                // + 1 = 2 bytes, as CalculateSize counts.
                output.WriteRawTag(16);
                output.WriteInt32(MessageVersion);
            }
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public int CalculateSize()
        {
            int size = 0;
            size += ciscoLineViews_.CalculateSize(_repeated_ciscoLineViews_codec);
            if (MessageVersion != 0)
            {
                // The 1 counts the single tag byte, which is enough for any field number below 16.
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        #region Properties
        [global::System.Diagnostics.DebuggerNonUserCode]
        public global::Google.Protobuf.Collections.RepeatedField<global::DrariRia.Dto.CiscoLineView> CiscoLineViews_
        {
            get { return ciscoLineViews_; }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public int MessageVersion
        {
            get { return messageVersion_; }
            set { messageVersion_ = value; }
        }
        #endregion
    }

    #endregion Designer generated code
}

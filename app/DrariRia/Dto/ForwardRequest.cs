/*
 * Protocol Buffers message that bundles an event-source metadata context, an incoming message, a
 * string naming that message's type and a list of users. A singular field counts as unset while it
 * is null. The Has properties report that state, and it decides whether WriteTo, CalculateSize and
 * GetHashCode include the field. Parsing goes through MergeFrom(CodedInputStream), which creates a
 * missing sub-message before reading into it and keeps unrecognized fields so that WriteTo can
 * emit them again. Clone and the copy constructor deep-copy the sub-messages and the user list.
 */
using Google.Protobuf;
using Google.Protobuf.Collections;
using Google.Protobuf.Reflection;
using System;
using System.Diagnostics;
using DrariRia.Dto.Invitation;

namespace DrariRia.Dto;

public sealed class ForwardRequest : IMessage<ForwardRequest>, IEquatable<ForwardRequest>, IDeepCloneable<ForwardRequest>
{
    /// <summary>
    /// Field numbers from the schema. Each wire tag used below is the field number shifted left
    /// three bits plus wire type 2 (length-delimited), so field 2 gives 18, field 3 gives 26, field
    /// 4 gives 34 and field 5 gives 42.
    /// </summary>
    public const int ServiceRequestContextFieldNumber = 2;
    public const int IncomingMessageFieldNumber = 3;
    public const int IncomingMessageTypeFieldNumber = 4;
    public const int UsersFieldNumber = 5;

    private static readonly MessageParser<ForwardRequest> _parser = new MessageParser<ForwardRequest>(() => new ForwardRequest());
    /// <summary>
    /// Value the IncomingMessageType getter returns while the backing field is null.
    /// </summary>
    private static readonly string IncomingMessageTypeDefaultValue = "";
    /// <summary>
    /// Codec for the repeated users field; 42u is the tag of field 5 as a length-delimited message.
    /// </summary>
    private static readonly FieldCodec<User> _repeated_users_codec = FieldCodec.ForMessage(42u, User.Parser);

    /// <summary>
    /// Holds fields read with tags this class does not handle. It stays null until such a field is
    /// met, and WriteTo writes it back out.
    /// </summary>
    private UnknownFieldSet _unknownFields;
    private EventSourceMetaData serviceRequestContext_;
    private IncomingMessage incomingMessage_;
    private string incomingMessageType_;
    /// <summary>
    /// Created here and replaced only by the copy constructor, so Users never returns null.
    /// </summary>
    private readonly RepeatedField<User> users_ = new RepeatedField<User>();

    [DebuggerNonUserCode]
    public static MessageParser<ForwardRequest> Parser => _parser;

    [DebuggerNonUserCode]
    public static MessageDescriptor Descriptor => SqsForwardRequestReflection.Descriptor.MessageTypes[0];

    [DebuggerNonUserCode]
    MessageDescriptor IMessage.Descriptor => Descriptor;

    [DebuggerNonUserCode]
    public ForwardRequest()
    {
    }

    [DebuggerNonUserCode]
    public ForwardRequest(ForwardRequest other) : this()
    {
        // Sub-messages are cloned so that later changes to the copy never reach the source. The
        // string can be shared because strings are immutable.
        serviceRequestContext_ = other.HasServiceRequestContext ? other.serviceRequestContext_.Clone() : null;
        incomingMessage_ = other.HasIncomingMessage ? other.incomingMessage_.Clone() : null;
        incomingMessageType_ = other.incomingMessageType_;
        users_ = other.users_.Clone();
        _unknownFields = UnknownFieldSet.Clone(other._unknownFields);
    }

    [DebuggerNonUserCode]
    public ForwardRequest Clone()
    {
        return new ForwardRequest(this);
    }

    [DebuggerNonUserCode]
    public EventSourceMetaData ServiceRequestContext
    {
        get => serviceRequestContext_;
        // There is no null check, so assigning null has the same effect as
        // ClearServiceRequestContext.
        set => serviceRequestContext_ = value;
    }

    [DebuggerNonUserCode]
    public bool HasServiceRequestContext => serviceRequestContext_ != null;

    [DebuggerNonUserCode]
    public void ClearServiceRequestContext()
    {
        serviceRequestContext_ = null;
    }

    [DebuggerNonUserCode]
    public IncomingMessage IncomingMessage
    {
        get => incomingMessage_;
        set => incomingMessage_ = value;
    }

    [DebuggerNonUserCode]
    public bool HasIncomingMessage => incomingMessage_ != null;

    [DebuggerNonUserCode]
    public void ClearIncomingMessage()
    {
        incomingMessage_ = null;
    }

    [DebuggerNonUserCode]
    public string IncomingMessageType
    {
        // An unset value reads as empty, yet HasIncomingMessageType still reports false, so only
        // the Has property tells unset apart from an explicit empty string.
        get => incomingMessageType_ ?? IncomingMessageTypeDefaultValue;
        // Null is rejected here; ClearIncomingMessageType is the way to return to the unset state.
        set => incomingMessageType_ = ProtoPreconditions.CheckNotNull(value, "value");
    }

    [DebuggerNonUserCode]
    public bool HasIncomingMessageType => incomingMessageType_ != null;

    [DebuggerNonUserCode]
    public void ClearIncomingMessageType()
    {
        incomingMessageType_ = null;
    }

    [DebuggerNonUserCode]
    public RepeatedField<User> Users => users_;

    [DebuggerNonUserCode]
    public override bool Equals(object other)
    {
        return Equals(other as ForwardRequest);
    }

    [DebuggerNonUserCode]
    public bool Equals(ForwardRequest other)
    {
        if (ReferenceEquals(other, null))
        {
            return false;
        }
        if (ReferenceEquals(other, this))
        {
            return true;
        }
        if (!object.Equals(ServiceRequestContext, other.ServiceRequestContext))
        {
            return false;
        }
        if (!object.Equals(IncomingMessage, other.IncomingMessage))
        {
            return false;
        }
        // Compared through the getter, so an unset value and an explicit empty string count as
        // equal here.
        if (IncomingMessageType != other.IncomingMessageType)
        {
            return false;
        }
        if (!users_.Equals(other.users_))
        {
            return false;
        }
        return object.Equals(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    public override int GetHashCode()
    {
        // Fields are combined with XOR. The user list always contributes, even when it is empty,
        // while unset singular fields add nothing.
        int hash = 1;
        if (HasServiceRequestContext)
        {
            hash ^= ServiceRequestContext.GetHashCode();
        }
        if (HasIncomingMessage)
        {
            hash ^= IncomingMessage.GetHashCode();
        }
        if (HasIncomingMessageType)
        {
            hash ^= IncomingMessageType.GetHashCode();
        }
        hash ^= users_.GetHashCode();
        if (_unknownFields != null)
        {
            hash ^= _unknownFields.GetHashCode();
        }
        return hash;
    }

    [DebuggerNonUserCode]
    public override string ToString()
    {
        return JsonFormatter.ToDiagnosticString(this);
    }

    [DebuggerNonUserCode]
    public void WriteTo(CodedOutputStream output)
    {
        if (HasServiceRequestContext)
        {
            // Fields are written in field-number order, each as its tag followed by a
            // length-prefixed body. Unset fields produce no bytes.
            output.WriteRawTag(18);
            output.WriteMessage(ServiceRequestContext);
        }
        if (HasIncomingMessage)
        {
            output.WriteRawTag(26);
            output.WriteMessage(IncomingMessage);
        }
        if (HasIncomingMessageType)
        {
            output.WriteRawTag(34);
            output.WriteString(IncomingMessageType);
        }
        users_.WriteTo(output, _repeated_users_codec);
        if (_unknownFields != null)
        {
            _unknownFields.WriteTo(output);
        }
    }

    [DebuggerNonUserCode]
    public int CalculateSize()
    {
        int size = 0;
        if (HasServiceRequestContext)
        {
            // The 1 is the tag byte, since every tag here is below 128 and fits in one varint
            // byte. For example, a context whose body is 10 bytes adds 1 + 1 + 10 = 12, where the
            // middle byte is the length prefix.
            size += 1 + CodedOutputStream.ComputeMessageSize(ServiceRequestContext);
        }
        if (HasIncomingMessage)
        {
            size += 1 + CodedOutputStream.ComputeMessageSize(IncomingMessage);
        }
        if (HasIncomingMessageType)
        {
            size += 1 + CodedOutputStream.ComputeStringSize(IncomingMessageType);
        }
        size += users_.CalculateSize(_repeated_users_codec);
        if (_unknownFields != null)
        {
            size += _unknownFields.CalculateSize();
        }
        return size;
    }

    [DebuggerNonUserCode]
    public void MergeFrom(ForwardRequest other)
    {
        // A null source leaves this message unchanged.
        if (other == null)
        {
            return;
        }
        if (other.HasServiceRequestContext)
        {
            // The other message's context is merged field by field into the existing instance
            // rather than replacing it. An empty instance is created first if this side has none.
            if (!HasServiceRequestContext)
            {
                ServiceRequestContext = new EventSourceMetaData();
            }
            ServiceRequestContext.MergeFrom(other.ServiceRequestContext);
        }
        if (other.HasIncomingMessage)
        {
            if (!HasIncomingMessage)
            {
                IncomingMessage = new IncomingMessage();
            }
            IncomingMessage.MergeFrom(other.IncomingMessage);
        }
        if (other.HasIncomingMessageType)
        {
            IncomingMessageType = other.IncomingMessageType;
        }
        // Users are appended, not replaced: two existing users merged with three from other give
        // five.
        users_.Add(other.users_);
        _unknownFields = UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [DebuggerNonUserCode]
    public void MergeFrom(CodedInputStream input)
    {
        uint tag;
        // ReadTag returns 0 at the end of input, which ends the loop.
        while ((tag = input.ReadTag()) != 0)
        {
            switch (tag)
            {
                case 18:
                    // A repeated occurrence of a singular message field merges into the instance
                    // already read instead of replacing it.
                    if (!HasServiceRequestContext)
                    {
                        ServiceRequestContext = new EventSourceMetaData();
                    }
                    input.ReadMessage(ServiceRequestContext);
                    break;
                case 26:
                    if (!HasIncomingMessage)
                    {
                        IncomingMessage = new IncomingMessage();
                    }
                    input.ReadMessage(IncomingMessage);
                    break;
                case 34:
                    // For the string field, the last occurrence in the stream wins.
                    IncomingMessageType = input.ReadString();
                    break;
                case 42:
                    // Each occurrence of tag 42 adds entries from the stream to the list.
                    users_.AddEntriesFrom(input, _repeated_users_codec);
                    break;
                default:
                    // Unrecognized tags are kept rather than dropped, so a message that is
                    // serialized again still carries them.
                    _unknownFields = UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
                    break;
            }
        }
    }
}

/*
 * Builds the descriptor for the cloud_hub schema and implements two messages over it.
 * CloudHubSetting is a name/value pair with an optional Active flag. CloudHub carries a message
 * version, a firmware version string and a repeated list of settings. CloudHubReflection builds
 * its file descriptor once, from embedded descriptor bytes and the timestamp, wrappers and
 * MetaData descriptors it depends on. Each message's Descriptor indexes into that file's message
 * types: 0 for the setting and 1 for the hub. Reading, writing, sizing, merging and equality each
 * follow field numbers 1 to 3, and any unrecognized field is kept in _unknownFields and written
 * back out.
 */
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
using wkt = global::Google.Protobuf.WellKnownTypes;

namespace DrariRia.Dto
{
    /// <summary>Holder for reflection information generated from cloudhub/cloud_hub.proto</summary>
    public static class CloudHubReflection
    {
        #region Descriptor
        /// <summary>File descriptor for cloudhub/cloud_hub.proto</summary>
        public static pbr::FileDescriptor Descriptor
        {
            get { return descriptor; }
        }
        private static pbr::FileDescriptor descriptor;

        /// <summary>
        /// Runs once, before the first access to Descriptor, so the first Descriptor lookup on
        /// either message type below triggers the descriptor build.
        /// </summary>
        static CloudHubReflection()
        {
            byte[] descriptorData = global::System.Convert.FromBase64String(
                string.Concat(
                  "ChhjbG91ZGh1Yi9jbG91ZF9odWIucHJvdG8SHmNvbS5jOXRlYy5wcm90b3Nj",
                  "aGVtYS5jbG91ZGh1YhofZ29vZ2xlL3Byb3RvYnVmL3RpbWVzdGFtcC5wcm90",
                  "bxoeZ29vZ2xlL3Byb3RvYnVmL3dyYXBwZXJzLnByb3RvGhdvcHRpb25zL21l",
                  "dGFfZGF0YS5wcm90byJaCg9DbG91ZEh1YlNldHRpbmcSDAoEbmFtZRgBIAEo",
                  "CRINCgV2YWx1ZRgCIAEoCRIqCgZhY3RpdmUYAyABKAsyGi5nb29nbGUucHJv",
                  "dG9idWYuQm9vbFZhbHVlIoMBCghDbG91ZEh1YhIWCg5tZXNzYWdlVmVyc2lv",
                  "bhgBIAEoBRIXCg9maXJtd2FyZVZlcnNpb24YAiABKAkSQQoIc2V0dGluZ3MY",
                  "AyADKAsyLy5jb20uYzl0ZWMucHJvdG9zY2hlbWEuY2xvdWRodWIuQ2xvdWRI",
                  "dWJTZXR0aW5nOgPIPgFCEaoCDkM5UHJvdG9idWYuRHRvYgZwcm90bzM="));
            // The order of the GeneratedClrTypeInfo entries gives the positions that the
            // Descriptor properties index: CloudHubSetting at 0 and CloudHub at 1. Each name array
            // lists the properties in field-number order.
            descriptor = pbr::FileDescriptor.FromGeneratedCode(descriptorData,
                new pbr::FileDescriptor[] { wkt::TimestampReflection.Descriptor, wkt::WrappersReflection.Descriptor, global::DrariRia.Dto.MetaDataReflection.Descriptor },
                new pbr::GeneratedClrTypeInfo(null, null, new pbr::GeneratedClrTypeInfo[] {
                  new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CloudHubSetting), global::DrariRia.Dto.CloudHubSetting.Parser, new[]{ "Name", "Value", "Active" }, null, null, null),
                  new pbr::GeneratedClrTypeInfo(typeof(global::DrariRia.Dto.CloudHub), global::DrariRia.Dto.CloudHub.Parser, new[]{ "MessageVersion", "FirmwareVersion", "Settings" }, null, null, null)
                }));
        }
        #endregion
    }
    #region Messages
    public sealed class CloudHubSetting : pb::IMessage<CloudHubSetting>
    {
        private pb::UnknownFieldSet _unknownFields;
        #region Properties
        public const int NameFieldNumber = 1;
        public const int ValueFieldNumber = 2;
        public const int ActiveFieldNumber = 3;
        private string name_ = "";
        private string value_ = "";
        /// <summary>
        /// Active is read and written as a wrapped bool on field 3, with tag 26 (3 &lt;&lt; 3 | 2).
        /// It travels as an embedded message, so an absent value (null) stays distinct from an
        /// explicit false.
        /// </summary>
        private static readonly pb::FieldCodec<bool?> _single_active_codec
            = pb::FieldCodec.ForStructWrapper<bool>(26);
        /// <summary>
        /// Null means "not set"; unlike the two strings, this field can tell absence apart from its
        /// default value.
        /// </summary>
        private bool? active_;
        [global::System.Diagnostics.DebuggerNonUserCode]
        public static pb::MessageParser<CloudHubSetting> Parser
        {
            get { return _parser; }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public static pbr::MessageDescriptor Descriptor
        {
            get { return global::DrariRia.Dto.CloudHubReflection.Descriptor.MessageTypes[0]; }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        pbr::MessageDescriptor pb::IMessage.Descriptor
        {
            get { return Descriptor; }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string Name
        {
            get { return name_; }
            set
            {
                // Null is rejected, so Name is never null; the empty string plays the role of
                // "unset" in merging, hashing and writing.
                name_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string Value
        {
            get { return value_; }
            set
            {
                value_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool? Active
        {
            get { return active_; }
            set
            {
                active_ = value;
            }
        }
        #endregion
        [global::System.Diagnostics.DebuggerNonUserCode]
        public CloudHubSetting()
        {
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public CloudHubSetting(CloudHubSetting other) : this()
        {
            name_ = other.name_;
            value_ = other.value_;
            // Active is a nullable value type, so the copy holds its own value, including null.
            Active = other.Active;
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public CloudHubSetting Clone()
        {
            return new CloudHubSetting(this);
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(CloudHubSetting other)
        {
            if (other == null)
            {
                return;
            }
            // An empty name or value in other leaves this message's strings as they are.
            if (other.Name.Length != 0)
            {
                Name = other.Name;
            }
            if (other.Value.Length != 0)
            {
                Value = other.Value;
            }
            // The merge rule for Active works as follows. Nothing happens when other has no value.
            // Other's value is taken when this side has none. When both are set, only a true from
            // other replaces the value, so an existing true is kept when other holds false, while
            // an existing false becomes true.
            if (other.active_ != null)
            {
                if (active_ == null || other.Active != false)
                {
                    Active = other.Active;
                }
            }
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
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
                    case 10:
                        {
                            Name = input.ReadString();
                            break;
                        }
                    case 18:
                        {
                            Value = input.ReadString();
                            break;
                        }
                    case 26:
                        {
                            // The same rule applies when the field appears more than once in a
                            // stream: a true read first followed by a false leaves Active true.
                            bool? value = _single_active_codec.Read(input);
                            if (active_ == null || value != false)
                            {
                                Active = value;
                            }
                        }
                        break;
                }
            }
        }

        private static readonly pb::MessageParser<CloudHubSetting> _parser = new pb::MessageParser<CloudHubSetting>(() => new CloudHubSetting());
        [global::System.Diagnostics.DebuggerNonUserCode]
        public override bool Equals(object other)
        {
            return Equals(other as CloudHubSetting);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool Equals(CloudHubSetting other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (Name != other.Name) return false;
            if (Value != other.Value) return false;
            // Comparison uses nullable semantics, so null and false are unequal.
            if (Active != other.Active) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override int GetHashCode()
        {
            int hash = 1;
            if (Name.Length != 0)
            {
                hash ^= Name.GetHashCode();
            }
            if (Value.Length != 0)
            {
                hash ^= Value.GetHashCode();
            }
            // The hash includes Active only when it is set, matching WriteTo, which omits null but
            // writes an explicit false.
            if (active_ != null)
            {
                hash ^= Active.GetHashCode();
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
            if (Name.Length != 0)
            {
                output.WriteRawTag(10);
                output.WriteString(Name);
            }
            if (Value.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(Value);
            }
            if (active_ != null)
            {
                // Writes tag 26 followed by the length-prefixed wrapper holding the bool.
                _single_active_codec.WriteTagAndValue(output, Active);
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
            if (Name.Length != 0)
            {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(Name);
            }
            if (Value.Length != 0)
            {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(Value);
            }
            if (active_ != null)
            {
                // This size includes the tag, the length prefix and the wrapper body.
                size += _single_active_codec.CalculateSizeWithTag(Active);
            }
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }
    }
    public sealed class CloudHub : pb::IMessage<CloudHub>
    {
        private pb::UnknownFieldSet _unknownFields;
        #region Properties
        public const int MessageVersionFieldNumber = 1;
        private int messageVersion_;
        public const int FirmwareVersionFieldNumber = 2;
        public const int SettingsFieldNumber = 3;
        private string firmwareVersion_ = "";
        /// <summary>
        /// Readonly list reached only through the Settings getter; callers change its contents in
        /// place.
        /// </summary>
        private readonly pbc::RepeatedField<global::DrariRia.Dto.CloudHubSetting> settings_ = new pbc::RepeatedField<global::DrariRia.Dto.CloudHubSetting>();
        [global::System.Diagnostics.DebuggerNonUserCode]
        public static pb::MessageParser<CloudHub> Parser
        {
            get { return _parser; }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public static pbr::MessageDescriptor Descriptor
        {
            get { return global::DrariRia.Dto.CloudHubReflection.Descriptor.MessageTypes[1]; }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        pbr::MessageDescriptor pb::IMessage.Descriptor
        {
            get { return Descriptor; }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public int MessageVersion
        {
            get { return messageVersion_; }
            set
            {
                messageVersion_ = value;
            }
        }
        [global::System.Diagnostics.DebuggerNonUserCode]
        public string FirmwareVersion
        {
            get { return firmwareVersion_; }
            set
            {
                // Null is rejected; an empty string means "unset" and is neither written nor
                // merged.
                firmwareVersion_ = pb::ProtoPreconditions.CheckNotNull(value, "value");
            }
        }
        /// <summary>
        /// 各種設定
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        public pbc::RepeatedField<global::DrariRia.Dto.CloudHubSetting> Settings
        {
            get { return settings_; }
        }
        #endregion
        #region Methods
        [global::System.Diagnostics.DebuggerNonUserCode]
        public CloudHub()
        {
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public CloudHub(CloudHub other) : this()
        {
            messageVersion_ = other.messageVersion_;
            firmwareVersion_ = other.firmwareVersion_;
            // The clone gets its own settings list, so adding to or removing from one list does
            // not affect the other.
            settings_ = other.settings_.Clone();
            _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public CloudHub Clone()
        {
            return new CloudHub(this);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override bool Equals(object other)
        {
            return Equals(other as CloudHub);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public bool Equals(CloudHub other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(other, this))
            {
                return true;
            }
            if (MessageVersion != other.MessageVersion) return false;
            if (FirmwareVersion != other.FirmwareVersion) return false;
            // Settings compare in order, one element at a time, using each setting's own Equals.
            if (!settings_.Equals(other.settings_)) return false;
            return Equals(_unknownFields, other._unknownFields);
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public override int GetHashCode()
        {
            int hash = 1;
            if (MessageVersion != 0)
            {
                hash ^= MessageVersion.GetHashCode();
            }
            if (FirmwareVersion.Length != 0)
            {
                hash ^= FirmwareVersion.GetHashCode();
            }
            // The settings hash is always mixed in, even for an empty list.
            hash ^= settings_.GetHashCode();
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
            // Fields are written in field-number order: tag 8 (field 1, varint), tag 18 (field 2,
            // string), then tag 26 for each setting, with unknown fields last.
            if (MessageVersion != 0)
            {
                output.WriteRawTag(8);
                output.WriteInt32(MessageVersion);
            }
            if (FirmwareVersion.Length != 0)
            {
                output.WriteRawTag(18);
                output.WriteString(FirmwareVersion);
            }
            settings_.WriteTo(output, _repeated_settings_codec);
            if (_unknownFields != null)
            {
                _unknownFields.WriteTo(output);
            }
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public int CalculateSize()
        {
            int size = 0;
            if (MessageVersion != 0)
            {
                // For example, version 1 costs 1 + 1 = 2 bytes, and version 300 costs 1 + 2 = 3,
                // because 300 needs two varint bytes.
                size += 1 + pb::CodedOutputStream.ComputeInt32Size(MessageVersion);
            }
            if (FirmwareVersion.Length != 0)
            {
                size += 1 + pb::CodedOutputStream.ComputeStringSize(FirmwareVersion);
            }
            // Counts each setting's tag byte, length prefix and body; an empty list adds 0.
            size += settings_.CalculateSize(_repeated_settings_codec);
            if (_unknownFields != null)
            {
                size += _unknownFields.CalculateSize();
            }
            return size;
        }

        [global::System.Diagnostics.DebuggerNonUserCode]
        public void MergeFrom(CloudHub other)
        {
            if (other == null)
            {
                return;
            }
            if (other.MessageVersion != 0)
            {
                MessageVersion = other.MessageVersion;
            }
            if (other.FirmwareVersion.Length != 0)
            {
                FirmwareVersion = other.FirmwareVersion;
            }
            // Settings are appended, not replaced, so merging two hubs keeps the settings of both,
            // even when names repeat.
            settings_.Add(other.settings_);
            _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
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
                    case 8:
                        {
                            // Tag 8 is field 1 as a varint (1 << 3 | 0).
                            MessageVersion = input.ReadInt32();
                            break;
                        }
                    case 18:
                        {
                            FirmwareVersion = input.ReadString();
                            break;
                        }
                    case 26:
                        {
                            // Tag 26 is field 3, length-delimited; each occurrence appends one
                            // parsed CloudHubSetting.
                            settings_.AddEntriesFrom(input, _repeated_settings_codec);
                            break;
                        }
                }
            }
        }

        private static readonly pb::MessageParser<CloudHub> _parser = new pb::MessageParser<CloudHub>(() => new CloudHub());
        /// <summary>
        /// The codec's tag 26 matches the case 26 branch in MergeFrom, so written settings are read
        /// back into the same list.
        /// </summary>
        private static readonly pb::FieldCodec<global::DrariRia.Dto.CloudHubSetting> _repeated_settings_codec
            = pb::FieldCodec.ForMessage(26, global::DrariRia.Dto.CloudHubSetting.Parser);
        #endregion
    }
    #endregion Designer generated code
}

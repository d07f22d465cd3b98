/*
 * Holds one audio-device change event as a protobuf message: three optional nested AudioItem
 * values (microphone, left and right handset) and six AudioDeviceTarget values for different call
 * kinds. Data enters either through MergeFrom(CodedInputStream), which walks wire tags, or through
 * MergeFrom(AudioDeviceChangedInfo), and leaves through WriteTo, whose byte count CalculateSize
 * must match exactly. A field left null or at Unspecified is treated as absent, so it is skipped
 * on write, ignored by hashing and never copied by the message merge. Tags the reader does not
 * recognize are kept in _unknownFields and written back out.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace C9LocalController.Protocol {

  /// <summary>
  /// * Audio Device Events
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
  public sealed partial class AudioDeviceChangedInfo : pb::IMessage<AudioDeviceChangedInfo>
  {
    /// <summary>
    /// The single shared parser builds a fresh empty instance for every parse through the factory
    /// lambda, then fills it from the input, so parsed messages never share state.
    /// </summary>
    private static readonly pb::MessageParser<AudioDeviceChangedInfo> _parser = new pb::MessageParser<AudioDeviceChangedInfo>(() => new AudioDeviceChangedInfo());
    /// <summary>
    /// Stays null until the reader meets a tag it has no case for. After that it travels with the
    /// message through cloning, merging, equality, hashing and writing.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pb::MessageParser<AudioDeviceChangedInfo> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public static pbr::MessageDescriptor Descriptor {
      // Returns the entry at position 34 of the reflection descriptor's message list, so this
      // index has to stay aligned with the order of that list.
      get { return global::C9LocalController.Protocol.MessagesReflection.Descriptor.MessageTypes[34]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AudioDeviceChangedInfo() {
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AudioDeviceChangedInfo(AudioDeviceChangedInfo other) : this() {
      // Nested items are cloned rather than shared, so a later change to the copy's Microphone
      // cannot reach the original; a null item stays null.
      microphone_ = other.microphone_ != null ? other.microphone_.Clone() : null;
      leftHandset_ = other.leftHandset_ != null ? other.leftHandset_.Clone() : null;
      rightHandset_ = other.rightHandset_ != null ? other.rightHandset_.Clone() : null;
      // The enum targets are value types, so plain assignment already gives an independent copy.
      pbxDefaultDevice_ = other.pbxDefaultDevice_;
      shoutDownDefaultDevice_ = other.shoutDownDefaultDevice_;
      ringDownDefaultDevice_ = other.ringDownDefaultDevice_;
      intercomDefaultDevice_ = other.intercomDefaultDevice_;
      largeHootDefaultDevice_ = other.largeHootDefaultDevice_;
      cloudDialToneDefaultDevice_ = other.cloudDialToneDefaultDevice_;
      // Unknown fields are cloned too, so a copied message writes out the same unrecognized data
      // as its source.
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public AudioDeviceChangedInfo Clone() {
      // Clone is a deep copy because it runs the copy constructor, which clones each nested
      // AudioItem.
      return new AudioDeviceChangedInfo(this);
    }

    /// <summary>Field number for the "microphone" field.</summary>
    public const int MicrophoneFieldNumber = 1;
    /// <summary>
    /// Null means the microphone item is absent: WriteTo skips it, and both merge paths create a
    /// new AudioItem only when data for it arrives.
    /// </summary>
    private global::C9LocalController.Protocol.AudioItem microphone_;
    /// <summary>
    /// Microphone
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.AudioItem Microphone {
      get { return microphone_; }
      // The setter accepts null, and assigning null clears the item so it is left off the wire.
      set {
        microphone_ = value;
      }
    }

    /// <summary>Field number for the "left_handset" field.</summary>
    public const int LeftHandsetFieldNumber = 2;
    private global::C9LocalController.Protocol.AudioItem leftHandset_;
    /// <summary>
    /// Left hand set
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.AudioItem LeftHandset {
      get { return leftHandset_; }
      set {
        leftHandset_ = value;
      }
    }

    /// <summary>Field number for the "right_handset" field.</summary>
    public const int RightHandsetFieldNumber = 3;
    private global::C9LocalController.Protocol.AudioItem rightHandset_;
    /// <summary>
    /// Right hand set
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.AudioItem RightHandset {
      get { return rightHandset_; }
      set {
        rightHandset_ = value;
      }
    }

    /// <summary>Field number for the "pbx_default_device" field.</summary>
    public const int PbxDefaultDeviceFieldNumber = 4;
    /// <summary>
    /// Unspecified is the enum value zero, which proto3 treats as "not set", so a target left at Unspecified
    /// is never written to the wire.
    /// </summary>
    private global::C9LocalController.Protocol.AudioDeviceTarget pbxDefaultDevice_ = global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified;
    /// <summary>
    /// Any value can be stored, including Unspecified; storing Unspecified drops the field from the
    /// next write.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.AudioDeviceTarget PbxDefaultDevice {
      get { return pbxDefaultDevice_; }
      set {
        pbxDefaultDevice_ = value;
      }
    }

    /// <summary>Field number for the "shout_down_default_device" field.</summary>
    public const int ShoutDownDefaultDeviceFieldNumber = 5;
    private global::C9LocalController.Protocol.AudioDeviceTarget shoutDownDefaultDevice_ = global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.AudioDeviceTarget ShoutDownDefaultDevice {
      get { return shoutDownDefaultDevice_; }
      set {
        shoutDownDefaultDevice_ = value;
      }
    }

    /// <summary>Field number for the "ring_down_default_device" field.</summary>
    public const int RingDownDefaultDeviceFieldNumber = 6;
    private global::C9LocalController.Protocol.AudioDeviceTarget ringDownDefaultDevice_ = global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.AudioDeviceTarget RingDownDefaultDevice {
      get { return ringDownDefaultDevice_; }
      set {
        ringDownDefaultDevice_ = value;
      }
    }

    /// <summary>Field number for the "intercom_default_device" field.</summary>
    public const int IntercomDefaultDeviceFieldNumber = 7;
    private global::C9LocalController.Protocol.AudioDeviceTarget intercomDefaultDevice_ = global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.AudioDeviceTarget IntercomDefaultDevice {
      get { return intercomDefaultDevice_; }
      set {
        intercomDefaultDevice_ = value;
      }
    }

    /// <summary>Field number for the "large_hoot_default_device" field.</summary>
    public const int LargeHootDefaultDeviceFieldNumber = 8;
    private global::C9LocalController.Protocol.AudioDeviceTarget largeHootDefaultDevice_ = global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.AudioDeviceTarget LargeHootDefaultDevice {
      get { return largeHootDefaultDevice_; }
      set {
        largeHootDefaultDevice_ = value;
      }
    }

    /// <summary>Field number for the "cloud_dial_tone_default_device" field.</summary>
    public const int CloudDialToneDefaultDeviceFieldNumber = 9;
    private global::C9LocalController.Protocol.AudioDeviceTarget cloudDialToneDefaultDevice_ = global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified;
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public global::C9LocalController.Protocol.AudioDeviceTarget CloudDialToneDefaultDevice {
      get { return cloudDialToneDefaultDevice_; }
      set {
        cloudDialToneDefaultDevice_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override bool Equals(object other) {
      // The 'as' cast turns any object of another type into null, and the typed overload returns
      // false for null.
      return Equals(other as AudioDeviceChangedInfo);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public bool Equals(AudioDeviceChangedInfo other) {
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals treats two null items as equal and null against non-null as unequal before
      // it reaches AudioItem's own Equals.
      if (!object.Equals(Microphone, other.Microphone)) return false;
      if (!object.Equals(LeftHandset, other.LeftHandset)) return false;
      if (!object.Equals(RightHandset, other.RightHandset)) return false;
      // The enum targets compare by value, so a target explicitly set to Unspecified equals one
      // never set.
      if (PbxDefaultDevice != other.PbxDefaultDevice) return false;
      if (ShoutDownDefaultDevice != other.ShoutDownDefaultDevice) return false;
      if (RingDownDefaultDevice != other.RingDownDefaultDevice) return false;
      if (IntercomDefaultDevice != other.IntercomDefaultDevice) return false;
      if (LargeHootDefaultDevice != other.LargeHootDefaultDevice) return false;
      if (CloudDialToneDefaultDevice != other.CloudDialToneDefaultDevice) return false;
      // Unknown fields are compared as well, so two messages that differ only in data this reader
      // does not recognize are not equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override int GetHashCode() {
      // The hash starts at 1 and XORs in only fields that are set, which keeps it consistent with
      // Equals; a message with every field at its default and no unknown fields hashes to 1.
      int hash = 1;
      if (microphone_ != null) hash ^= Microphone.GetHashCode();
      if (leftHandset_ != null) hash ^= LeftHandset.GetHashCode();
      if (rightHandset_ != null) hash ^= RightHandset.GetHashCode();
      if (PbxDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) hash ^= PbxDefaultDevice.GetHashCode();
      if (ShoutDownDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) hash ^= ShoutDownDefaultDevice.GetHashCode();
      if (RingDownDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) hash ^= RingDownDefaultDevice.GetHashCode();
      if (IntercomDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) hash ^= IntercomDefaultDevice.GetHashCode();
      if (LargeHootDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) hash ^= LargeHootDefaultDevice.GetHashCode();
      if (CloudDialToneDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) hash ^= CloudDialToneDefaultDevice.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public override string ToString() {
      // Produces JSON text through the library's diagnostic formatter; the output is for logs and
      // debugging, not for the wire.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void WriteTo(pb::CodedOutputStream output) {
      if (microphone_ != null) {
        // Tag 10 is (1 << 3) | 2: field 1 with the length-delimited wire type. WriteMessage then
        // writes the nested item's length followed by its bytes.
        output.WriteRawTag(10);
        output.WriteMessage(Microphone);
      }
      if (leftHandset_ != null) {
        output.WriteRawTag(18);
        output.WriteMessage(LeftHandset);
      }
      if (rightHandset_ != null) {
        output.WriteRawTag(26);
        output.WriteMessage(RightHandset);
      }
      if (PbxDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        // Tag 32 is (4 << 3) | 0: field 4 as a varint, and the enum goes out as its integer value.
        output.WriteRawTag(32);
        output.WriteEnum((int) PbxDefaultDevice);
      }
      if (ShoutDownDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        output.WriteRawTag(40);
        output.WriteEnum((int) ShoutDownDefaultDevice);
      }
      if (RingDownDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        output.WriteRawTag(48);
        output.WriteEnum((int) RingDownDefaultDevice);
      }
      if (IntercomDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        output.WriteRawTag(56);
        output.WriteEnum((int) IntercomDefaultDevice);
      }
      if (LargeHootDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        output.WriteRawTag(64);
        output.WriteEnum((int) LargeHootDefaultDevice);
      }
      if (CloudDialToneDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        output.WriteRawTag(72);
        // Tag 72 is (9 << 3) | 0, the varint tag for field 9; the tags 40 through 64 above follow
        // the same rule for fields 5 to 8.
        output.WriteEnum((int) CloudDialToneDefaultDevice);
      }
      if (_unknownFields != null) {
        // Unrecognized data is written back after the known fields, so a message read and then
        // written again keeps fields this reader has no case for.
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public int CalculateSize() {
      int size = 0;
      if (microphone_ != null) {
        // Each tag here is below 128 and so takes one varint byte. ComputeMessageSize already
        // includes the nested item's own length prefix.
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(Microphone);
      }
      if (leftHandset_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(LeftHandset);
      }
      if (rightHandset_ != null) {
        size += 1 + pb::CodedOutputStream.ComputeMessageSize(RightHandset);
      }
      if (PbxDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        // The total is one tag byte plus the varint length of the enum's number, so a target whose
        // number is below 128 costs 1 + 1 = 2 bytes.
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) PbxDefaultDevice);
      }
      if (ShoutDownDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) ShoutDownDefaultDevice);
      }
      if (RingDownDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) RingDownDefaultDevice);
      }
      if (IntercomDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) IntercomDefaultDevice);
      }
      if (LargeHootDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) LargeHootDefaultDevice);
      }
      if (CloudDialToneDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        size += 1 + pb::CodedOutputStream.ComputeEnumSize((int) CloudDialToneDefaultDevice);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    /// <summary>
    /// The merge is a proto3 merge: nested items merge recursively, and an enum field in the other
    /// message overwrites this one only when it is not Unspecified. This means a merge can never reset a
    /// target back to Unspecified.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(AudioDeviceChangedInfo other) {
      // A null source leaves this message unchanged.
      if (other == null) {
        return;
      }
      if (other.microphone_ != null) {
        if (microphone_ == null) {
          // An empty item is created first and then merged into, so this message never holds a
          // reference to the source's item, and fields already set on an existing item survive
          // when the source leaves them unset.
          Microphone = new global::C9LocalController.Protocol.AudioItem();
        }
        Microphone.MergeFrom(other.Microphone);
      }
      if (other.leftHandset_ != null) {
        if (leftHandset_ == null) {
          LeftHandset = new global::C9LocalController.Protocol.AudioItem();
        }
        LeftHandset.MergeFrom(other.LeftHandset);
      }
      if (other.rightHandset_ != null) {
        if (rightHandset_ == null) {
          RightHandset = new global::C9LocalController.Protocol.AudioItem();
        }
        RightHandset.MergeFrom(other.RightHandset);
      }
      if (other.PbxDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        PbxDefaultDevice = other.PbxDefaultDevice;
      }
      if (other.ShoutDownDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        ShoutDownDefaultDevice = other.ShoutDownDefaultDevice;
      }
      if (other.RingDownDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        RingDownDefaultDevice = other.RingDownDefaultDevice;
      }
      if (other.IntercomDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        IntercomDefaultDevice = other.IntercomDefaultDevice;
      }
      if (other.LargeHootDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        LargeHootDefaultDevice = other.LargeHootDefaultDevice;
      }
      if (other.CloudDialToneDefaultDevice != global::C9LocalController.Protocol.AudioDeviceTarget.Unspecified) {
        CloudDialToneDefaultDevice = other.CloudDialToneDefaultDevice;
      }
      // Unknown fields from the source are added to this message's set, not put in its place.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          default:
            // Any tag with no case lands here, including a known field number that arrives with an
            // unexpected wire type, because the tag value carries the wire type too.
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          case 10: {
            if (microphone_ == null) {
              Microphone = new global::C9LocalController.Protocol.AudioItem();
            }
            // ReadMessage merges into the existing item, so a second occurrence of field 1 on the
            // wire combines with the first instead of replacing it.
            input.ReadMessage(Microphone);
            break;
          }
          case 18: {
            if (leftHandset_ == null) {
              LeftHandset = new global::C9LocalController.Protocol.AudioItem();
            }
            input.ReadMessage(LeftHandset);
            break;
          }
          case 26: {
            if (rightHandset_ == null) {
              RightHandset = new global::C9LocalController.Protocol.AudioItem();
            }
            input.ReadMessage(RightHandset);
            break;
          }
          case 32: {
            // The last occurrence wins. Unlike the message merge, an explicit 0 on the wire does
            // set Unspecified, and the cast stores any integer even when AudioDeviceTarget has no
            // member for it.
            PbxDefaultDevice = (global::C9LocalController.Protocol.AudioDeviceTarget) input.ReadEnum();
            break;
          }
          case 40: {
            ShoutDownDefaultDevice = (global::C9LocalController.Protocol.AudioDeviceTarget) input.ReadEnum();
            break;
          }
          case 48: {
            RingDownDefaultDevice = (global::C9LocalController.Protocol.AudioDeviceTarget) input.ReadEnum();
            break;
          }
          case 56: {
            IntercomDefaultDevice = (global::C9LocalController.Protocol.AudioDeviceTarget) input.ReadEnum();
            break;
          }
          case 64: {
            LargeHootDefaultDevice = (global::C9LocalController.Protocol.AudioDeviceTarget) input.ReadEnum();
            break;
          }
          case 72: {
            // Tag 72 is field 9 as a varint; the cases for tags 40 to 64 follow the same layout
            // for fields 5 to 8.
            CloudDialToneDefaultDevice = (global::C9LocalController.Protocol.AudioDeviceTarget) input.ReadEnum();
            break;
          }
        }
      }
    }

  }

}

#endregion Designer generated code

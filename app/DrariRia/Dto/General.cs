/*
 * Holds a set of optional user preference values (a recording option, warning-tone and
 * intercom-tone settings, privacy, mute and a few on/off flags) as a protobuf message whose twelve
 * fields are nullable, so null means "never set" rather than zero or false. Each field goes on the
 * wire as a length-delimited wrapper value through its own static codec. WriteTo and CalculateSize
 * walk the fields in the same field-number order and skip nulls, so the reported size matches the
 * bytes written. Reading goes through Parser or MergeFrom(CodedInputStream), which dispatches on
 * each tag and keeps tags it does not recognise in _unknownFields so they survive a later write.
 * Both MergeFrom overloads share one rule: an incoming zero or false only lands when the target
 * field is still null.
 */
#pragma warning disable 1591, 0612, 3021, 8981
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace DrariRia.Dto {

  #region Messages
  /// <summary>
  /// Mutable and sealed. Every setter stores whatever it is given without range or validity checks,
  /// so callers own the meaning of each number.
  /// </summary>
  public sealed class General : pb::IMessage<General>
  {
    /// <summary>
    /// One shared parser for the type. Its factory builds a fresh General for every parse, so
    /// parsed instances never share state.
    /// </summary>
    private static readonly pb::MessageParser<General> _parser = new pb::MessageParser<General>(() => new General());
    /// <summary>
    /// Stays null until an unrecognised tag is read or merged in. Once filled, it is written back
    /// out and counted in the size, so unknown data round-trips.
    /// </summary>
    private pb::UnknownFieldSet _unknownFields;

    /// <summary>Field number for the "recordingOption" field.</summary>
    public const int RecordingOptionFieldNumber = 1;
    /// <summary>
    /// Tag 10 is field 1 with wire type 2: 1 × 8 + 2 = 10. The same formula gives 18 for field 2 up
    /// to 98 for field 12, and each codec's tag must match its case label in
    /// MergeFrom(CodedInputStream).
    /// </summary>
    private static readonly pb::FieldCodec<int?> _single_recordingOption_codec = pb::FieldCodec.ForStructWrapper<int>(10);
    /// <summary>
    /// Null marks the value as absent. WriteTo and CalculateSize leave an absent field out
    /// entirely.
    /// </summary>
    private int? recordingOption_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public int? RecordingOption {
      get { return recordingOption_; }
      // Assigning null clears the field, so it drops out of output, equality and hashing.
      set {
        recordingOption_ = value;
      }
    }

    /// <summary>Field number for the "enableLocalRecording" field.</summary>
    public const int EnableLocalRecordingFieldNumber = 2;
    /// <summary>
    /// Field 2 gives 2 × 8 + 2 = 18.
    /// </summary>
    private static readonly pb::FieldCodec<int?> _single_enableLocalRecording_codec = pb::FieldCodec.ForStructWrapper<int>(18);
    private int? enableLocalRecording_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public int? EnableLocalRecording {
      get { return enableLocalRecording_; }
      set {
        enableLocalRecording_ = value;
      }
    }

    /// <summary>Field number for the "warningToneEnabled" field.</summary>
    public const int WarningToneEnabledFieldNumber = 3;
    /// <summary>
    /// Presence is tracked by the nullable, so a WarningToneEnabled explicitly set to false is
    /// still written with its own tag 26 (3 × 8 + 2).
    /// </summary>
    private static readonly pb::FieldCodec<bool?> _single_warningToneEnabled_codec = pb::FieldCodec.ForStructWrapper<bool>(26);
    private bool? warningToneEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool? WarningToneEnabled {
      get { return warningToneEnabled_; }
      set {
        warningToneEnabled_ = value;
      }
    }

    /// <summary>Field number for the "warningToneLocalNotificationEnabled" field.</summary>
    public const int WarningToneLocalNotificationEnabledFieldNumber = 4;
    private static readonly pb::FieldCodec<bool?> _single_warningToneLocalNotificationEnabled_codec = pb::FieldCodec.ForStructWrapper<bool>(34);
    private bool? warningToneLocalNotificationEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool? WarningToneLocalNotificationEnabled {
      get { return warningToneLocalNotificationEnabled_; }
      set {
        warningToneLocalNotificationEnabled_ = value;
      }
    }

    /// <summary>Field number for the "warningToneVolume" field.</summary>
    public const int WarningToneVolumeFieldNumber = 5;
    /// <summary>
    /// Any int is accepted here. Negative or very large volumes are encoded as given, since no
    /// range is enforced in this class.
    /// </summary>
    private static readonly pb::FieldCodec<int?> _single_warningToneVolume_codec = pb::FieldCodec.ForStructWrapper<int>(42);
    private int? warningToneVolume_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public int? WarningToneVolume {
      get { return warningToneVolume_; }
      set {
        warningToneVolume_ = value;
      }
    }

    /// <summary>Field number for the "icmBeepToneNotificationEnabled" field.</summary>
    public const int IcmBeepToneNotificationEnabledFieldNumber = 6;
    private static readonly pb::FieldCodec<bool?> _single_icmBeepToneNotificationEnabled_codec = pb::FieldCodec.ForStructWrapper<bool>(50);
    private bool? icmBeepToneNotificationEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool? IcmBeepToneNotificationEnabled {
      get { return icmBeepToneNotificationEnabled_; }
      set {
        icmBeepToneNotificationEnabled_ = value;
      }
    }

    /// <summary>Field number for the "icmTonesVolume" field.</summary>
    public const int IcmTonesVolumeFieldNumber = 7;
    private static readonly pb::FieldCodec<int?> _single_icmTonesVolume_codec = pb::FieldCodec.ForStructWrapper<int>(58);
    private int? icmTonesVolume_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public int? IcmTonesVolume {
      get { return icmTonesVolume_; }
      set {
        icmTonesVolume_ = value;
      }
    }

    /// <summary>Field number for the "privacy" field.</summary>
    public const int PrivacyFieldNumber = 8;
    /// <summary>
    /// Field 8 gives tag 8 × 8 + 2 = 66, matching case 66 in the stream reader.
    /// </summary>
    private static readonly pb::FieldCodec<int?> _single_privacy_codec = pb::FieldCodec.ForStructWrapper<int>(66);
    private int? privacy_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public int? Privacy {
      get { return privacy_; }
      set {
        privacy_ = value;
      }
    }

    /// <summary>Field number for the "globalMute" field.</summary>
    public const int GlobalMuteFieldNumber = 9;
    private static readonly pb::FieldCodec<bool?> _single_globalMute_codec = pb::FieldCodec.ForStructWrapper<bool>(74);
    private bool? globalMute_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool? GlobalMute {
      get { return globalMute_; }
      set {
        globalMute_ = value;
      }
    }

    /// <summary>Field number for the "rememberDeviceOnHeldCalls" field.</summary>
    public const int RememberDeviceOnHeldCallsFieldNumber = 10;
    private static readonly pb::FieldCodec<bool?> _single_rememberDeviceOnHeldCalls_codec = pb::FieldCodec.ForStructWrapper<bool>(82);
    private bool? rememberDeviceOnHeldCalls_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool? RememberDeviceOnHeldCalls {
      get { return rememberDeviceOnHeldCalls_; }
      set {
        rememberDeviceOnHeldCalls_ = value;
      }
    }

    /// <summary>Field number for the "dynamicIntercomEnabled" field.</summary>
    public const int DynamicIntercomEnabledFieldNumber = 11;
    private static readonly pb::FieldCodec<bool?> _single_dynamicIntercomEnabled_codec = pb::FieldCodec.ForStructWrapper<bool>(90);
    private bool? dynamicIntercomEnabled_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool? DynamicIntercomEnabled {
      get { return dynamicIntercomEnabled_; }
      set {
        dynamicIntercomEnabled_ = value;
      }
    }

    /// <summary>Field number for the "audioHistoryEnable" field.</summary>
    public const int AudioHistoryEnableFieldNumber = 12;
    private static readonly pb::FieldCodec<bool?> _single_audioHistoryEnable_codec = pb::FieldCodec.ForStructWrapper<bool>(98);
    private bool? audioHistoryEnable_;
    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool? AudioHistoryEnable {
      get { return audioHistoryEnable_; }
      set {
        audioHistoryEnable_ = value;
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pb::MessageParser<General> Parser { get { return _parser; } }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public static pbr::MessageDescriptor Descriptor {
      // Returns the first message type in UserpreferenceReflection's descriptor. The fixed index 0
      // ties this class to that position, so a different message order there would make this
      // return another type's descriptor.
      get { return global::DrariRia.Dto.UserpreferenceReflection.Descriptor.MessageTypes[0]; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    pbr::MessageDescriptor pb::IMessage.Descriptor {
      get { return Descriptor; }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public General() {
    }

    /// <summary>
    /// Passing null for other throws on the first property read. Nullable struct values are copied
    /// by value, so later edits to either instance do not show in the other's known fields.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCode]
    public General(General other) : this() {
      RecordingOption = other.RecordingOption;
      EnableLocalRecording = other.EnableLocalRecording;
      WarningToneEnabled = other.WarningToneEnabled;
      WarningToneLocalNotificationEnabled = other.WarningToneLocalNotificationEnabled;
      WarningToneVolume = other.WarningToneVolume;
      IcmBeepToneNotificationEnabled = other.IcmBeepToneNotificationEnabled;
      IcmTonesVolume = other.IcmTonesVolume;
      Privacy = other.Privacy;
      GlobalMute = other.GlobalMute;
      RememberDeviceOnHeldCalls = other.RememberDeviceOnHeldCalls;
      DynamicIntercomEnabled = other.DynamicIntercomEnabled;
      AudioHistoryEnable = other.AudioHistoryEnable;
      _unknownFields = pb::UnknownFieldSet.Clone(other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public General Clone() {
      return new General(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override bool Equals(object other) {
      // The `as` cast yields null for any object that is not a General, and the typed overload
      // then returns false.
      return Equals(other as General);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public bool Equals(General other) {
      // A null argument is never equal. The same reference short-circuits to true without
      // comparing fields.
      if (ReferenceEquals(other, null)) {
        return false;
      }
      if (ReferenceEquals(other, this)) {
        return true;
      }
      // object.Equals on boxed nullables treats null as equal only to null. An unset field and one
      // set to 0 or false therefore compare as different.
      if (!object.Equals(RecordingOption, other.RecordingOption)) return false;
      if (!object.Equals(EnableLocalRecording, other.EnableLocalRecording)) return false;
      if (!object.Equals(WarningToneEnabled, other.WarningToneEnabled)) return false;
      if (!object.Equals(WarningToneLocalNotificationEnabled, other.WarningToneLocalNotificationEnabled)) return false;
      if (!object.Equals(WarningToneVolume, other.WarningToneVolume)) return false;
      if (!object.Equals(IcmBeepToneNotificationEnabled, other.IcmBeepToneNotificationEnabled)) return false;
      if (!object.Equals(IcmTonesVolume, other.IcmTonesVolume)) return false;
      if (!object.Equals(Privacy, other.Privacy)) return false;
      if (!object.Equals(GlobalMute, other.GlobalMute)) return false;
      if (!object.Equals(RememberDeviceOnHeldCalls, other.RememberDeviceOnHeldCalls)) return false;
      if (!object.Equals(DynamicIntercomEnabled, other.DynamicIntercomEnabled)) return false;
      if (!object.Equals(AudioHistoryEnable, other.AudioHistoryEnable)) return false;
      // Unknown fields take part, so two messages with identical known values but different
      // unrecognised tags are not equal. Both sets being null counts as equal.
      return Equals(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override int GetHashCode() {
      // Starts at 1 and XORs in the hash of each set field. An int 0 or a false hashes to 0, so
      // RecordingOption = 0 gives the same hash as leaving it unset, and Equals still tells them
      // apart. Equal hashes also cancel: GlobalMute = true and AudioHistoryEnable = true give 1 ^
      // 1 ^ 1 = 1, the same as no fields set.
      int hash = 1;
      if (recordingOption_ != null) hash ^= RecordingOption.GetHashCode();
      if (enableLocalRecording_ != null) hash ^= EnableLocalRecording.GetHashCode();
      if (warningToneEnabled_ != null) hash ^= WarningToneEnabled.GetHashCode();
      if (warningToneLocalNotificationEnabled_ != null) hash ^= WarningToneLocalNotificationEnabled.GetHashCode();
      if (warningToneVolume_ != null) hash ^= WarningToneVolume.GetHashCode();
      if (icmBeepToneNotificationEnabled_ != null) hash ^= IcmBeepToneNotificationEnabled.GetHashCode();
      if (icmTonesVolume_ != null) hash ^= IcmTonesVolume.GetHashCode();
      if (privacy_ != null) hash ^= Privacy.GetHashCode();
      if (globalMute_ != null) hash ^= GlobalMute.GetHashCode();
      if (rememberDeviceOnHeldCalls_ != null) hash ^= RememberDeviceOnHeldCalls.GetHashCode();
      if (dynamicIntercomEnabled_ != null) hash ^= DynamicIntercomEnabled.GetHashCode();
      if (audioHistoryEnable_ != null) hash ^= AudioHistoryEnable.GetHashCode();
      if (_unknownFields != null) {
        hash ^= _unknownFields.GetHashCode();
      }
      return hash;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public override string ToString() {
      // Produces JSON diagnostic text rather than wire bytes, and only for display or logging.
      return pb::JsonFormatter.ToDiagnosticString(this);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void WriteTo(pb::CodedOutputStream output) {
      // Fields are written in ascending field-number order. Each non-null one becomes a tag plus a
      // wrapped value.
      if (recordingOption_ != null) {
        _single_recordingOption_codec.WriteTagAndValue(output, RecordingOption);
      }
      if (enableLocalRecording_ != null) {
        _single_enableLocalRecording_codec.WriteTagAndValue(output, EnableLocalRecording);
      }
      if (warningToneEnabled_ != null) {
        _single_warningToneEnabled_codec.WriteTagAndValue(output, WarningToneEnabled);
      }
      if (warningToneLocalNotificationEnabled_ != null) {
        _single_warningToneLocalNotificationEnabled_codec.WriteTagAndValue(output, WarningToneLocalNotificationEnabled);
      }
      if (warningToneVolume_ != null) {
        _single_warningToneVolume_codec.WriteTagAndValue(output, WarningToneVolume);
      }
      if (icmBeepToneNotificationEnabled_ != null) {
        _single_icmBeepToneNotificationEnabled_codec.WriteTagAndValue(output, IcmBeepToneNotificationEnabled);
      }
      if (icmTonesVolume_ != null) {
        _single_icmTonesVolume_codec.WriteTagAndValue(output, IcmTonesVolume);
      }
      if (privacy_ != null) {
        _single_privacy_codec.WriteTagAndValue(output, Privacy);
      }
      if (globalMute_ != null) {
        _single_globalMute_codec.WriteTagAndValue(output, GlobalMute);
      }
      if (rememberDeviceOnHeldCalls_ != null) {
        _single_rememberDeviceOnHeldCalls_codec.WriteTagAndValue(output, RememberDeviceOnHeldCalls);
      }
      if (dynamicIntercomEnabled_ != null) {
        _single_dynamicIntercomEnabled_codec.WriteTagAndValue(output, DynamicIntercomEnabled);
      }
      if (audioHistoryEnable_ != null) {
        _single_audioHistoryEnable_codec.WriteTagAndValue(output, AudioHistoryEnable);
      }
      // Unrecognised fields go last, after every known field, so data from a reader with a wider
      // schema is kept.
      if (_unknownFields != null) {
        _unknownFields.WriteTo(output);
      }
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public int CalculateSize() {
      // Must test exactly the same conditions as WriteTo. A field written but not counted here
      // would make a buffer sized from this result too short.
      int size = 0;
      if (recordingOption_ != null) {
        size += _single_recordingOption_codec.CalculateSizeWithTag(RecordingOption);
      }
      if (enableLocalRecording_ != null) {
        size += _single_enableLocalRecording_codec.CalculateSizeWithTag(EnableLocalRecording);
      }
      if (warningToneEnabled_ != null) {
        size += _single_warningToneEnabled_codec.CalculateSizeWithTag(WarningToneEnabled);
      }
      if (warningToneLocalNotificationEnabled_ != null) {
        size += _single_warningToneLocalNotificationEnabled_codec.CalculateSizeWithTag(WarningToneLocalNotificationEnabled);
      }
      if (warningToneVolume_ != null) {
        size += _single_warningToneVolume_codec.CalculateSizeWithTag(WarningToneVolume);
      }
      if (icmBeepToneNotificationEnabled_ != null) {
        size += _single_icmBeepToneNotificationEnabled_codec.CalculateSizeWithTag(IcmBeepToneNotificationEnabled);
      }
      if (icmTonesVolume_ != null) {
        size += _single_icmTonesVolume_codec.CalculateSizeWithTag(IcmTonesVolume);
      }
      if (privacy_ != null) {
        size += _single_privacy_codec.CalculateSizeWithTag(Privacy);
      }
      if (globalMute_ != null) {
        size += _single_globalMute_codec.CalculateSizeWithTag(GlobalMute);
      }
      if (rememberDeviceOnHeldCalls_ != null) {
        size += _single_rememberDeviceOnHeldCalls_codec.CalculateSizeWithTag(RememberDeviceOnHeldCalls);
      }
      if (dynamicIntercomEnabled_ != null) {
        size += _single_dynamicIntercomEnabled_codec.CalculateSizeWithTag(DynamicIntercomEnabled);
      }
      if (audioHistoryEnable_ != null) {
        size += _single_audioHistoryEnable_codec.CalculateSizeWithTag(AudioHistoryEnable);
      }
      if (_unknownFields != null) {
        size += _unknownFields.CalculateSize();
      }
      return size;
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(General other) {
      // A null source is a no-op rather than an error.
      if (other == null) {
        return;
      }
      if (other.recordingOption_ != null) {
        // A null source field is skipped. A set source value is copied unless this field is
        // already set and the source is zero. Example: with this = 3, a source of 0 leaves 3 and a
        // source of 7 gives 7; with this unset, a source of 0 gives 0.
        if (recordingOption_ == null || other.RecordingOption != 0) {
          RecordingOption = other.RecordingOption;
        }
      }
      if (other.enableLocalRecording_ != null) {
        if (enableLocalRecording_ == null || other.EnableLocalRecording != 0) {
          EnableLocalRecording = other.EnableLocalRecording;
        }
      }
      if (other.warningToneEnabled_ != null) {
        // Same rule for flags: a true already held here is not turned off by a source false, but
        // an unset flag takes the false.
        if (warningToneEnabled_ == null || other.WarningToneEnabled != false) {
          WarningToneEnabled = other.WarningToneEnabled;
        }
      }
      if (other.warningToneLocalNotificationEnabled_ != null) {
        if (warningToneLocalNotificationEnabled_ == null || other.WarningToneLocalNotificationEnabled != false) {
          WarningToneLocalNotificationEnabled = other.WarningToneLocalNotificationEnabled;
        }
      }
      if (other.warningToneVolume_ != null) {
        // A set volume of 0 in the source cannot lower an existing volume through a merge. The
        // property has to be assigned directly.
        if (warningToneVolume_ == null || other.WarningToneVolume != 0) {
          WarningToneVolume = other.WarningToneVolume;
        }
      }
      if (other.icmBeepToneNotificationEnabled_ != null) {
        if (icmBeepToneNotificationEnabled_ == null || other.IcmBeepToneNotificationEnabled != false) {
          IcmBeepToneNotificationEnabled = other.IcmBeepToneNotificationEnabled;
        }
      }
      if (other.icmTonesVolume_ != null) {
        if (icmTonesVolume_ == null || other.IcmTonesVolume != 0) {
          IcmTonesVolume = other.IcmTonesVolume;
        }
      }
      if (other.privacy_ != null) {
        if (privacy_ == null || other.Privacy != 0) {
          Privacy = other.Privacy;
        }
      }
      if (other.globalMute_ != null) {
        if (globalMute_ == null || other.GlobalMute != false) {
          GlobalMute = other.GlobalMute;
        }
      }
      if (other.rememberDeviceOnHeldCalls_ != null) {
        if (rememberDeviceOnHeldCalls_ == null || other.RememberDeviceOnHeldCalls != false) {
          RememberDeviceOnHeldCalls = other.RememberDeviceOnHeldCalls;
        }
      }
      if (other.dynamicIntercomEnabled_ != null) {
        if (dynamicIntercomEnabled_ == null || other.DynamicIntercomEnabled != false) {
          DynamicIntercomEnabled = other.DynamicIntercomEnabled;
        }
      }
      if (other.audioHistoryEnable_ != null) {
        if (audioHistoryEnable_ == null || other.AudioHistoryEnable != false) {
          AudioHistoryEnable = other.AudioHistoryEnable;
        }
      }
      // Combines both unknown-field sets so unrecognised data from each side is carried forward.
      _unknownFields = pb::UnknownFieldSet.MergeFrom(_unknownFields, other._unknownFields);
    }

    [global::System.Diagnostics.DebuggerNonUserCode]
    public void MergeFrom(pb::CodedInputStream input) {
      uint tag;
      // ReadTag returns 0 once the input is exhausted, which ends the loop. All remaining bytes of
      // the stream are consumed as this message.
      while ((tag = input.ReadTag()) != 0) {
      switch(tag) {
          // An unrecognised tag has its value read and stored rather than skipped, so WriteTo can
          // emit it again.
          default:
            _unknownFields = pb::UnknownFieldSet.MergeFieldFrom(_unknownFields, input);
            break;
          // Tag 10 is field 1, RecordingOption.
          case 10: {
            int? value = _single_recordingOption_codec.Read(input);
            // Same zero rule as the object merge. If the tag repeats in the input, a later
            // non-zero value replaces an earlier one, but a later 0 does not. Example: 4 then 0
            // leaves 4, and 0 then 4 gives 4.
            if (recordingOption_ == null || value != 0) {
              RecordingOption = value;
            }
            break;
          }
          case 18: {
            int? value = _single_enableLocalRecording_codec.Read(input);
            if (enableLocalRecording_ == null || value != 0) {
              EnableLocalRecording = value;
            }
            break;
          }
          case 26: {
            bool? value = _single_warningToneEnabled_codec.Read(input);
            // A decoded false only lands when the flag is still unset, so a repeated tag reading
            // true then false keeps true.
            if (warningToneEnabled_ == null || value != false) {
              WarningToneEnabled = value;
            }
            break;
          }
          case 34: {
            bool? value = _single_warningToneLocalNotificationEnabled_codec.Read(input);
            if (warningToneLocalNotificationEnabled_ == null || value != false) {
              WarningToneLocalNotificationEnabled = value;
            }
            break;
          }
          case 42: {
            // Volume is decoded as a plain int with no bounds check. Whatever the sender wrote is
            // stored.
            int? value = _single_warningToneVolume_codec.Read(input);
            if (warningToneVolume_ == null || value != 0) {
              WarningToneVolume = value;
            }
            break;
          }
          case 50: {
            bool? value = _single_icmBeepToneNotificationEnabled_codec.Read(input);
            if (icmBeepToneNotificationEnabled_ == null || value != false) {
              IcmBeepToneNotificationEnabled = value;
            }
            break;
          }
          case 58: {
            int? value = _single_icmTonesVolume_codec.Read(input);
            if (icmTonesVolume_ == null || value != 0) {
              IcmTonesVolume = value;
            }
            break;
          }
          case 66: {
            // Privacy is kept as a raw int. No mapping to named values happens here.
            int? value = _single_privacy_codec.Read(input);
            if (privacy_ == null || value != 0) {
              Privacy = value;
            }
            break;
          }
          case 74: {
            bool? value = _single_globalMute_codec.Read(input);
            if (globalMute_ == null || value != false) {
              GlobalMute = value;
            }
            break;
          }
          case 82: {
            bool? value = _single_rememberDeviceOnHeldCalls_codec.Read(input);
            if (rememberDeviceOnHeldCalls_ == null || value != false) {
              RememberDeviceOnHeldCalls = value;
            }
            break;
          }
          case 90: {
            bool? value = _single_dynamicIntercomEnabled_codec.Read(input);
            if (dynamicIntercomEnabled_ == null || value != false) {
              DynamicIntercomEnabled = value;
            }
            break;
          }
          // Tag 98 is field 12, the last known field. Any higher tag falls to the default case.
          case 98: {
            bool? value = _single_audioHistoryEnable_codec.Read(input);
            if (audioHistoryEnable_ == null || value != false) {
              AudioHistoryEnable = value;
            }
            break;
          }
        }
      }
    }
  }

  #endregion

}

#endregion Designer generated code

/*
 * Converts a user's audio device choices, audio processing levels and proxy settings into a flat
 * string-to-string dictionary and back again. ToDictionary reads the two holder objects and turns
 * each field into text, encrypting the proxy password. Fill passes each incoming entry to
 * SetObject, which lower-cases the key, picks the matching field and converts the text back to a
 * bool, int, string or SecureString. Both directions share the holders created in the constructor.
 * After Fill, ToDictionary writes the loaded values for the keys it covers and the current values
 * of any field the input did not mention.
 */
using System;
using System.Collections.Generic;

using MineTra.Contracts;

using DrameNix.Common.Crypto;
using DrameNix.Common.Extensions;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    /// <summary>
    /// Round-trips per-user audio and proxy settings through a flat string dictionary: ToDictionary
    /// writes every field and Fill reads them back, with keys matched case-insensitively.
    /// </summary>
    public class OverriddenApplicationSettings : IOverriddenApplicationSettings, IDictionarySettings
    {
        /// <summary>
        /// Both holders start non-null so SetObject can assign into them without checks, even when
        /// Fill sees only some of the keys.
        /// </summary>
        public OverriddenApplicationSettings()
        {
            ProxyInfo = new ProxyInfo();
            AudioSettings = new AudioSettings();
        }

        /// <summary>
        /// This must not be set to null. SetObject and ToDictionary both dereference it without a
        /// check, so with null every proxy entry fails silently in Fill and ToDictionary throws
        /// NullReferenceException.
        /// </summary>
        public ProxyInfo ProxyInfo { get; set; }

        /// <summary>
        /// The same non-null rule applies here. Most keys write into this object.
        /// </summary>
        public AudioSettings AudioSettings { get; set; }

        /// <summary>
        /// Applies one persisted key to its field. Boolean values must parse with Convert.ToBoolean
        /// and integers with Convert.ToInt32; a bad or null value throws here and Fill swallows it,
        /// so the field keeps its earlier value.
        /// </summary>
        private void SetObject(KeyValuePair<string,string> kvp)
        {
            // Keys are lower-cased before matching, so "hsInGuid" written by ToDictionary arrives
            // here as "hsinguid". Every case label must be all lower-case or it can never match.
            switch (kvp.Key.ToLower()) {
                // The switch runs on the lower-cased key. A null key would throw before any case
                // is tested, and Fill would drop that entry.
                case "dualhandsetenabled":
                    // Convert.ToBoolean accepts "true" or "false" in any letter case, with
                    // surrounding white space. So "True" from ToDictionary reads back as true,
                    // while "yes" or "1" throws FormatException and the entry is dropped. A null
                    // string gives false instead of throwing, so a null value clears the flag.
                    AudioSettings.DualHandsetEnabled = Convert.ToBoolean(kvp.Value);
                    break;
                case "exadevice":
                    AudioSettings.ExtraDeviceEnabled = Convert.ToBoolean(kvp.Value);
                    break;
                case "hsin":
                    // String fields are assigned exactly as given. ToDictionary writes null for an
                    // unset device name, and that null lands back here unchanged.
                    AudioSettings.HandsetInputDevice = kvp.Value;
                    break;
                case "hsinguid":
                    AudioSettings.HandsetInputDeviceGuid = kvp.Value;
                    break;
                case "hsout":
                    AudioSettings.HandsetOutputDevice = kvp.Value;
                    break;
                case "hsoutguid":
                    AudioSettings.HandsetOutputDeviceGuid = kvp.Value;
                    break;
                case "hsinr":
                    AudioSettings.HandsetRightInputDevice = kvp.Value;
                    break;
                case "hsinguidr":
                    AudioSettings.HandsetRightInputDeviceGuid = kvp.Value;
                    break;
                case "hsoutr":
                    AudioSettings.HandsetRightOutputDevice = kvp.Value;
                    break;
                case "hsoutguidr":
                    AudioSettings.HandsetRightOutputDeviceGuid = kvp.Value;
                    break;
                case "hsdefault":
                    AudioSettings.DefaultToHandset = Convert.ToBoolean(kvp.Value);
                    break;
                // The triple "r" spelling must stay the same in both methods, because the saved
                // key is read back by this exact text.
                case "chhsoverrridein":
                    AudioSettings.CloudHubRightInputOverridden = Convert.ToBoolean(kvp.Value);
                    break;
                case "chhsoverrrideout":
                    AudioSettings.CloudHubRightOutputOverridden = Convert.ToBoolean(kvp.Value);
                    break;
                // The left-side keys spell "override" with two r's, unlike the right-side pair
                // above. Each label must stay identical to its key in ToDictionary after
                // lower-casing.
                case "chlhsoverridein":
                    AudioSettings.CloudHubLeftInputOverridden = Convert.ToBoolean(kvp.Value);
                    break;
                case "chlhsoverrideout":
                    AudioSettings.CloudHubLeftOutputOverridden = Convert.ToBoolean(kvp.Value);
                    break;
                case "chmicoverridein":
                    AudioSettings.CloudHubMicInputOverridden = Convert.ToBoolean(kvp.Value);
                    break;
                case "chmicoverrideout":
                    AudioSettings.CloudHubMicOutputOverridden = Convert.ToBoolean(kvp.Value);
                    break;
                case "chnotificationoverride":
                    AudioSettings.CloudHubNotificationOverridden = Convert.ToBoolean(kvp.Value);
                    break;

                // Logical device numbers are kept as ints. A blank or non-numeric value throws,
                // and the default stays in place.
                case "dshoutdowndevice":
                    // Convert.ToInt32 parses with the current culture. "2" gives 2 and "-1" gives
                    // -1, while "" or "2.0" throws FormatException and "3000000000" throws
                    // OverflowException, leaving the old value. A null string returns 0 instead of
                    // throwing, so it resets the device number.
                    AudioSettings.DefaultShoutDownDevice = Convert.ToInt32(kvp.Value);
                    break;
                case "dringdowndevice":
                    AudioSettings.DefaultRingDownDevice = Convert.ToInt32(kvp.Value);
                    break;
                case "dintercomdevice":
                    AudioSettings.DefaultIntercomDevice = Convert.ToInt32(kvp.Value);
                    break;
                case "dpbxdevice":
                    AudioSettings.DefaultPbxDevice = Convert.ToInt32(kvp.Value);
                    break;
                case "dclouddialtonedevice":
                    AudioSettings.DefaultCloudDialToneDevice = Convert.ToInt32(kvp.Value);
                    break;
                // ToDictionary writes this key as "dTvaudioDevice" with a lower-case a. It still
                // lower-cases to this label.
                case "dtvaudiodevice":
                    AudioSettings.DefaultTvAudioDevice = Convert.ToInt32(kvp.Value);
                    break;
                case "dhootdevice":
                    AudioSettings.DefaultHootDevice = Convert.ToInt32(kvp.Value);
                    break;

                case "hsagc":
                    // No range is enforced on processing or volume levels. Any value that fits in
                    // an int is stored as it is.
                    AudioSettings.HandsetAutoGainControl = Convert.ToInt32(kvp.Value);
                    break;
                case "hsaec":
                    AudioSettings.HandsetAcousticEchoCancellation = Convert.ToInt32(kvp.Value);
                    break;
                case "hsns":
                    AudioSettings.HandsetNoiseSuppression = Convert.ToInt32(kvp.Value);
                    break;
                // These two keys have cases here but no entries in ToDictionary, so any value they
                // hold is not written back out.
                case "hsinwasapi":
                    AudioSettings.HandsetInputWasapi = Convert.ToInt32(kvp.Value);
                    break;
                case "hsoutwasapi":
                    AudioSettings.HandsetOutputWasapi = Convert.ToInt32(kvp.Value);
                    break;
                case "spkrin":
                    AudioSettings.SpeakerInputDevice = kvp.Value;
                    break;
                case "spkringuid":
                    AudioSettings.SpeakerInputDeviceGuid = kvp.Value;
                    break;
                case "spkrout":
                    AudioSettings.SpeakerOutputDevice = kvp.Value;
                    break;
                case "spkroutguid":
                    AudioSettings.SpeakerOutputDeviceGuid = kvp.Value;
                    break;
                case "spkrdefault":
                    AudioSettings.DefaultToSpeaker = Convert.ToBoolean(kvp.Value);
                    break;
                case "spkraec":
                    AudioSettings.SpeakerAcousticEchoCancellation = Convert.ToInt32(kvp.Value);
                    break;
                case "spkrns":
                    AudioSettings.SpeakerNoiseSuppression = Convert.ToInt32(kvp.Value);
                    break;
                case "spkrinwasapi":
                    AudioSettings.SpeakerInputWasapi = Convert.ToInt32(kvp.Value);
                    break;
                case "spkroutwasapi":
                    AudioSettings.SpeakerOutputWasapi = Convert.ToInt32(kvp.Value);
                    break;
                case "spkrmastervolume":
                    AudioSettings.MasterVolume = Convert.ToInt32(kvp.Value);
                    break;
                // The ringer and incoming-device keys are already lower-case in ToDictionary, so
                // they match whether or not the key is folded.
                case "ringer":
                    AudioSettings.RingerOutputDevice = kvp.Value;
                    break;
                case "ringerguid":
                    AudioSettings.RingerOutputDeviceGuid = kvp.Value;
                    break;
                case "ringerlogicaldevice":
                    AudioSettings.RingerLogicalDevice = Convert.ToInt32(kvp.Value);
                    break;
                case "incomingcalldevice":
                    AudioSettings.IncomingCallDevice = Convert.ToInt32(kvp.Value);
                    break;
                case "incominghootdevice":
                    AudioSettings.IncomingHootDevice = Convert.ToInt32(kvp.Value);
                    break;

                case "micboost":
                    AudioSettings.MicrophoneBoost = Convert.ToInt32(kvp.Value);
                    break;
                case "micboostdevice":
                    AudioSettings.MicrophoneBoostDevice = kvp.Value;
                    break;
                case "micboostdeviceguid":
                    AudioSettings.MicrophoneBoostDeviceGuid = kvp.Value;
                    break;
                case "micnoisereduction":
                    AudioSettings.MicrophoneNoiseReduction = Convert.ToInt32(kvp.Value);
                    break;
                case "hsnoisereduction":
                    AudioSettings.HandsetLeftNoiseReduction = Convert.ToInt32(kvp.Value);
                    break;
                case "hsnoisereductionr":
                    AudioSettings.HandsetRightNoiseReduction = Convert.ToInt32(kvp.Value);
                    break;
                case "enableproxy":
                    ProxyInfo.EnableProxy = Convert.ToBoolean(kvp.Value);
                    break;
                case "enableautoproxydetection":
                    ProxyInfo.EnableAutoProxyDetection = Convert.ToBoolean(kvp.Value);
                    break;
                case "enableproxycreds":
                    ProxyInfo.EnableProxyCredentials = Convert.ToBoolean(kvp.Value);
                    break;
                case "proxyaddress":
                    ProxyInfo.ProxyAddress = kvp.Value;
                    break;
                case "proxyport":
                    // The port is not checked against a port range. "8080" becomes 8080, and
                    // "70000" is stored too, because it fits in an int.
                    ProxyInfo.ProxyPort = Convert.ToInt32(kvp.Value);
                    break;
                case "proxyusername":
                    ProxyInfo.ProxyUserName = kvp.Value;
                    break;
                // A stored password is encrypted text, and an empty stored value becomes an empty
                // SecureString, never null. Decryption runs only when there is something to
                // decrypt.
                case "proxypassword":
                    // Any exception from decryption or from the SecureString conversion is
                    // discarded by Fill. The password then keeps whatever value the ProxyInfo
                    // already held.
                    ProxyInfo.ProxyUserPassword = string.IsNullOrEmpty(kvp.Value)
                        ? string.Empty.ConvertToSecureString()
                        : Encryption.DecryptString(kvp.Value, "At OverrriddenApplicationSettings getting proxy password").ConvertToSecureString();
                    break;
                case "enablec9mediarpcproxy":
                    ProxyInfo.EnableC9MediaRpcProxy = Convert.ToBoolean(kvp.Value);
                    break;
                // ToDictionary writes this key and the port key with a capital C. They match only
                // because the key is lower-cased before the switch.
                case "c9mediarpcproxyaddress":
                    ProxyInfo.C9MediaRpcProxyAddress = kvp.Value;
                    break;
                case "c9mediarpcproxyport":
                    ProxyInfo.C9MediaRpcProxyPort = Convert.ToInt32(kvp.Value);
                    break;
                case "pbxin":
                    AudioSettings.PbxInputDevice = kvp.Value;
                    break;
                case "pbxout":
                    AudioSettings.PbxOutputDevice = kvp.Value;
                    break;
                case "pbxinguid":
                    AudioSettings.PbxInputDeviceGuid = kvp.Value;
                    break;
                case "pbxoutguid":
                    AudioSettings.PbxOutputDeviceGuid = kvp.Value;
                    break;
                case "pbxmicvol":
                    // This volume is stored and restored as raw text, unlike the other numeric
                    // fields.
                    AudioSettings.PbxMicVolume = kvp.Value;
                    break;
                case "defaultfocusvolume":
                    // Like the ringer keys, this key is written already lower-case.
                    AudioSettings.DefaultFocusVolume = Convert.ToInt32(kvp.Value);
                    break;
                // Unknown keys are ignored, so entries left over from other settings do not stop
                // the load.
                default:
                    // do nothing
                    break;
            }
        }

        /// <summary>
        /// Writes each field under its mixed-case key. Keys only need to match SetObject after
        /// lower-casing. String fields may be null values in the dictionary. Booleans are written
        /// as "True" or "False", which Convert.ToBoolean reads back.
        /// </summary>
        public IDictionary<string, string> ToDictionary()
        {
            // The collection initializer calls Add for each pair, so two entries with identical
            // key text would throw ArgumentException here. The default comparer is case-sensitive,
            // so keys that differ only in case would both be added but collide on load, where the
            // one enumerated later wins. Ints become plain digits such as "3", which
            // Convert.ToInt32 reads back. A null or empty password is written as an empty string.
            // A non-empty one is stored as the output of EncryptString, which SetObject passes to
            // DecryptString on load.
            return new Dictionary<string, string>
            {
                {"dualHandsetEnabled", AudioSettings.DualHandsetEnabled.ToString()},
                {"chHsOverrrideIn", AudioSettings.CloudHubRightInputOverridden.ToString()},
                {"chHsOverrrideOut", AudioSettings.CloudHubRightOutputOverridden.ToString()},
                {"chLHsOverrideIn", AudioSettings.CloudHubLeftInputOverridden.ToString()},
                {"chLHsOverrideOut", AudioSettings.CloudHubLeftOutputOverridden.ToString()},
                {"chMicOverrideIn", AudioSettings.CloudHubMicInputOverridden.ToString()},
                {"chMicOverrideOut", AudioSettings.CloudHubMicOutputOverridden.ToString()},
                {"chNotificationOverride", AudioSettings.CloudHubNotificationOverridden.ToString()},

                {"dShoutDownDevice", AudioSettings.DefaultShoutDownDevice.ToString()},
                {"dRingDownDevice", AudioSettings.DefaultRingDownDevice.ToString()},
                {"dIntercomDevice", AudioSettings.DefaultIntercomDevice.ToString()},
                {"dPbxDevice", AudioSettings.DefaultPbxDevice.ToString()},
                {"dCloudDialToneDevice", AudioSettings.DefaultCloudDialToneDevice.ToString()},
                {"dTvaudioDevice", AudioSettings.DefaultTvAudioDevice.ToString()},
                {"dHootDevice", AudioSettings.DefaultHootDevice.ToString()},

                {"exaDevice", AudioSettings.ExtraDeviceEnabled.ToString()},
                {"hsIn", AudioSettings.HandsetInputDevice},
                {"hsInGuid", AudioSettings.HandsetInputDeviceGuid},
                {"hsOut", AudioSettings.HandsetOutputDevice},
                {"hsOutGuid", AudioSettings.HandsetOutputDeviceGuid},
                {"hsDefault", AudioSettings.DefaultToHandset.ToString()},

                {"hsInR", AudioSettings.HandsetRightInputDevice},
                {"hsInGuidR", AudioSettings.HandsetRightInputDeviceGuid},
                {"hsOutR", AudioSettings.HandsetRightOutputDevice},
                {"hsOutGuidR", AudioSettings.HandsetRightOutputDeviceGuid},

                {"hsAGC", AudioSettings.HandsetAutoGainControl.ToString()},
                {"hsAEC", AudioSettings.HandsetAcousticEchoCancellation.ToString()},
                {"hsNs", AudioSettings.HandsetNoiseSuppression.ToString()},

                {"spkrIn", AudioSettings.SpeakerInputDevice},
                {"spkrInGuid", AudioSettings.SpeakerInputDeviceGuid},
                {"spkrOut", AudioSettings.SpeakerOutputDevice},
                {"spkrOutGuid", AudioSettings.SpeakerOutputDeviceGuid},
                {"spkrDefault", AudioSettings.DefaultToSpeaker.ToString()},
                {"spkrAEC", AudioSettings.SpeakerAcousticEchoCancellation.ToString()},
                {"spkrNs", AudioSettings.SpeakerNoiseSuppression.ToString()},
                {"spkrMasterVolume", AudioSettings.MasterVolume.ToString()},
                {"spkrInWASAPI", AudioSettings.SpeakerInputWasapi.ToString()},
                {"spkrOutWASAPI", AudioSettings.SpeakerOutputWasapi.ToString()},

                {"ringer", AudioSettings.RingerOutputDevice},
                {"ringerguid", AudioSettings.RingerOutputDeviceGuid},
                {"ringerlogicaldevice", AudioSettings.RingerLogicalDevice.ToString()},
                {"incomingcalldevice", AudioSettings.IncomingCallDevice.ToString()},
                {"incominghootdevice", AudioSettings.IncomingHootDevice.ToString()},

                {"micBoost", AudioSettings.MicrophoneBoost.ToString()},
                {"micBoostDevice", AudioSettings.MicrophoneBoostDevice},
                {"micBoostDeviceGuid", AudioSettings.MicrophoneBoostDeviceGuid},
                {"micNoiseReduction", AudioSettings.MicrophoneNoiseReduction.ToString()},
                {"hsNoiseReduction", AudioSettings.HandsetLeftNoiseReduction.ToString()},
                {"hsNoiseReductionR", AudioSettings.HandsetRightNoiseReduction.ToString()},

                {"enableProxy", ProxyInfo.EnableProxy.ToString()},
                {"enableAutoProxyDetection", ProxyInfo.EnableAutoProxyDetection.ToString() },
                {"enableProxyCreds", ProxyInfo.EnableProxyCredentials.ToString()},
                {"proxyAddress", ProxyInfo.ProxyAddress},
                {"proxyPort", ProxyInfo.ProxyPort.ToString()},
                {"proxyUsername", ProxyInfo.ProxyUserName},
                {"proxyPassword", string.IsNullOrEmpty(ProxyInfo.ProxyUserPassword?.ConvertToUnsecureString()) ? string.Empty : Encryption.EncryptString(ProxyInfo.ProxyUserPassword.ConvertToUnsecureString(), "At OverriddenApplicationSettings setting proxy password")},
                {"enableC9MediaRpcProxy", ProxyInfo.EnableC9MediaRpcProxy.ToString()},
                {"C9MediaRpcProxyAddress", ProxyInfo.C9MediaRpcProxyAddress},
                {"C9MediaRpcProxyPort", ProxyInfo.C9MediaRpcProxyPort.ToString()},

                {"pbxIn", AudioSettings.PbxInputDevice},
                {"pbxOut", AudioSettings.PbxOutputDevice},
                {"pbxInGuid", AudioSettings.PbxInputDeviceGuid},
                {"pbxOutGuid", AudioSettings.PbxOutputDeviceGuid},

                {"pbxMicVol", AudioSettings.PbxMicVolume},
                {"defaultfocusvolume", AudioSettings.DefaultFocusVolume.ToString()}
            };
        }

        /// <summary>
        /// Best-effort load: each entry is applied on its own, and any exception for one entry is
        /// discarded so the rest still apply. Entries are applied in the dictionary's enumeration
        /// order.
        /// </summary>
        public void Fill(IDictionary<string, string> data)
        {
            // The data argument must not be null. The foreach sits outside the try, so a null
            // argument throws NullReferenceException to the caller. An empty dictionary changes
            // nothing.
            foreach (var kvp in data) {
                try {
                    // The try wraps a single entry, so a bad value stops only its own key. For
                    // example, {"proxyPort":"abc","proxyAddress":"host"} still sets the address.
                    // With a caller-built dictionary holding "hsIn"="A" and then "HSIN"="B", the
                    // field ends as "B". Fields with no entry keep their current values.
                    SetObject(kvp);
                } catch {}
            }
        }
    }
}

/*
 * Holds the client's stored user settings and converts them to and from a flat string-to-string
 * dictionary. The constructor creates every nested settings object with defaults. Fill then walks
 * a stored dictionary and passes each entry to SetObject, which lowercases the key, matches it in
 * a large switch, and writes the parsed value into a top-level or nested property. After that
 * pass, Fill rebuilds the list- and map-shaped settings from key patterns over the same data:
 * button volumes, categories, ringdown attributes and incoming intercoms. ToDictionary does the
 * reverse, writing bools as True/False, doubles in invariant culture, passwords encrypted and
 * complex values as JSON, so its output is read back through the matching switch cases.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security;
using Newtonsoft.Json;
using DrameNix.Common.Components.Pagination;
using DrameNix.Common.Crypto;
using DrameNix.Common.Extensions;
using MineTra.Contracts;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class ApplicationSettings : IDefaultApplicationSettings, IApplicationSettings, IDictionarySettings
    {
        /// <summary>
        /// Prefix for ringdown attribute entries. ToDictionary writes each map key after this
        /// prefix, and Fill strips the prefix again, so an entry "ringdownAtt_42" becomes map key
        /// "42".
        /// </summary>
        private const string RingdownAttributeKey = "ringdownAtt_";

        /// <summary>
        /// Key under which the whole IncomingDynamicIntercoms list is stored as a single JSON
        /// array. Fill looks it up with an exact, case-sensitive match rather than through
        /// SetObject.
        /// </summary>
        private const string IncomingIntercomKey = "incomingIntercoms";
        /// <summary>
        /// The three dynamic intercom keys are written in this mixed case. SetObject still finds
        /// them because it lowercases keys before matching, for example "micdynamicintercomkey".
        /// </summary>
        private const string MicDynamicIntercomKey = "micDynamicIntercomKey";
        private const string LhsDynamicIntercomKey = "lhsDynamicIntercomKey";
        private const string RhsDynamicIntercomKey = "rhsDynamicIntercomKey";
		/// <summary>
		/// Window ratios accepted when loading the "ratio" key. A stored value that parses but is
		/// not in this list, such as 1.25, is ignored, and WindowSettings.Ratio keeps its default
		/// of 1.0, which is in the list.
		/// </summary>
		public static List<double> Ratios = new List<double> { 1.3, 1.2, 1.1, 1.0, 0.9, 0.8, 0.7, 0.6, 0.5 };
        /// <summary>
        /// Defaults to true, so a dictionary without TEMP_RPCALLOWPINGSPIKE leaves it enabled.
        /// TempRpcrestart below follows the same pattern, while the other TEMP_ values default to
        /// false, 0 or null.
        /// </summary>
        public bool TempRpcallowpingspike { get; set; }
        =
            true;

		public bool TempRpcrestart { get; set; }
        =
            true;

		public bool TempRpcallowpingalways { get; set; }
        public bool TempRpcdebug { get; set; }
        public int TempRpcpinginterval { get; set; }
        public int TempVdimode { get; set; }
        /// <summary>
        /// Stored as given. When never set, ToDictionary writes a null value under TEMP_RPCIP.
        /// </summary>
        public string TempRpcip { get; set; }
        /// <summary>
        /// Rebuilt by Fill from every entry whose key starts with "cat_". Each category is written
        /// back as JSON under "cat_" plus its Name.
        /// </summary>
        public List<CategoryDTO> Categories { get; set; } = new List<CategoryDTO>();

        /// <summary>
        /// Creates every nested settings object up front. SetObject assigns into LoginSettings,
        /// AudioSettings, WindowSettings and the others without null checks, and ToDictionary reads
        /// them the same way, so these must exist before either is called.
        /// </summary>
        public ApplicationSettings()
        {
            OutlookSearchEnabled = true;
            EnableCloudhubKeepAlive = true;
            LoginSettings = GetDefaultLoginSettings();
            AudioSettings = new AudioSettings();
            WindowSettings = GetDefaultWindowSettings();
            IntercomModeSettings = GetDefaultIntercomModeSettings();
            ThemeSettings = new ThemeSettings();
            FirmwareSettings = new FirmwareSettings();
            PbxSettings = GetDefaultPbxSettings();
            ButtonVolumes = new List<ButtonVolume>();
            IncomingDynamicIntercoms = new List<DynamicGroupIntercomRejoin>();
            MicDynamicIntercom = new DynamicGroupIntercomRejoin();
            LhsDynamicIntercom = new DynamicGroupIntercomRejoin();
            RhsDynamicIntercom = new DynamicGroupIntercomRejoin();
            RingdownAttributeSettings = new Dictionary<string, RingdownAttributeSettings>();
            ProxyInfo = new ProxyInfo();
            ButtonBoardInfo = GetDefaultButtonBoardInfo();
            RingtoneSettings = new RingtoneSettings();
            // IsInstalled starts as null, not false. ToDictionary then writes an empty string, and
            // SetObject turns an empty value back into null, so the unknown state survives a save
            // and load.
            CallRecordServiceInstallation = new CallRecordServiceInstallation() { IsInstalled = null };
            IntercomRavenSettings = new IntercomRavenSettings();
            // Both report thresholds start at 60. They are replaced only when a stored value for
            // the matching key converts to an int.
            CpuUsageReportPercentageThreshold = 60;
            MemoryUsageReportPercentageThreshold = 60;
            RecentSearches = new List<string>();
        }


        /// <summary>
        /// Stored as a JSON array under "recentsearches" and deserialized back into a new list on
        /// load.
        /// </summary>
        public List<string> RecentSearches { get; set; }

        public bool Dnd { get; set; }

        public bool EnableVdiLogging { get; set; }

        public bool SuppressChangeNeighborSetting { get; set; }

        public bool EnableFileIOLogging { get; set; }

        public bool IgnoreVdiAuthenticationFailure { get; set; }

        /// <summary>
        /// Receives the login-related keys, including the password, which is held in memory as a
        /// SecureString and stored encrypted.
        /// </summary>
        public LoginSettings LoginSettings { get; set; }

        public AudioSettings AudioSettings { get; set; }

        public WindowSettings WindowSettings { get; set; }

        public PbxSettings PbxSettings { get; set; }

        public List<ButtonVolume> ButtonVolumes { get; set; }

        /// <summary>
        /// Written as one JSON list under IncomingIntercomKey. Fill replaces it with an empty list
        /// first and then deserializes the stored value if one is present.
        /// </summary>
        public List<DynamicGroupIntercomRejoin> IncomingDynamicIntercoms { get; set; }
        /// <summary>
        /// Each of the three single intercoms is stored as its own JSON object under its key
        /// constant, and a stored value replaces the constructor's empty instance.
        /// </summary>
        public DynamicGroupIntercomRejoin MicDynamicIntercom { get; set; }
        public DynamicGroupIntercomRejoin LhsDynamicIntercom { get; set; }
        public DynamicGroupIntercomRejoin RhsDynamicIntercom { get; set; }

        /// <summary>
        /// Not set by the constructor, so it stays null until a "defaultcategory" entry is loaded.
        /// Json.NET writes a null value as the text null.
        /// </summary>
        public CategoryDTO DefaultCategory { get; set; }

        public ProxyInfo ProxyInfo { get; set; }

        /// <summary>
        /// Login defaults before any stored value is applied. RememberPassword starts true, and
        /// Password is an empty SecureString, so GetPassword writes an empty string until a
        /// password is set.
        /// </summary>
        private LoginSettings GetDefaultLoginSettings()
        {
            return new LoginSettings
            {
                AutoLogin = false,
                RememberPassword = true,
                Password = new SecureString(),
                UserName = string.Empty,
                SsoToken = string.Empty,
                FirmId = string.Empty,
                IwaEnabled = false,
                AuthServerWhiteList = string.Empty,
                SpInitiatedSsoEnabled = false,
                SpInitiatedWindowsAuto = false,
                CefProxyBypassList = string.Empty
            };
        }

        /// <summary>
        /// Window defaults are 400 by 400, maximized, at ratio 1.0. TouchEnabled is null, meaning
        /// not set, and is written as an empty string.
        /// </summary>
        private WindowSettings GetDefaultWindowSettings()
        {
            return new WindowSettings
            {
                Height = 400,
                Width = 400,
                Maximized = true,
                AlwaysOnTop = false,
                Ratio = 1.0,
                TouchEnabled = null
            };
        }

        /// <summary>
        /// Click-to-call defaults: auto start on, screen closed. The screen position stays at the
        /// double default until loaded.
        /// </summary>
        private PbxSettings GetDefaultPbxSettings()
        {
            return new PbxSettings
            {
                AutoStartC2C = true,
                C2CScreenOpen = false
            };
        }

        /// <summary>
        /// Placeholder board identity of zero ids and empty strings. Stored values overwrite each
        /// field separately.
        /// </summary>
        private ButtonBoardInfo GetDefaultButtonBoardInfo()
        {
            return new ButtonBoardInfo
            {
                VendorId = 0,
                ProductId = 0,
                SerialNumber = string.Empty,
                FirmwareRevision = string.Empty
            };
        }

        /// <summary>
        /// Intercom mode window defaults. Only IsIntercomModeEnabled is written by ToDictionary, so
        /// Height, Width, Maximized and AlwaysOnTop come from here on every load.
        /// </summary>
        private IntercomModeSettings GetDefaultIntercomModeSettings()
        {
            return new IntercomModeSettings
            {
                Height = 720,
                Width = 379,
                Maximized = false,
                AlwaysOnTop = false
            };
        }

        /// <summary>
        /// Product and vendor ids are written with invariant culture and read back with
        /// Convert.ToInt32.
        /// </summary>
        public ButtonBoardInfo ButtonBoardInfo { get; set; }

        public ThemeSettings ThemeSettings { get; set; }

        public FirmwareSettings FirmwareSettings { get; set; }

        public RingtoneSettings RingtoneSettings { get; set; }

        public CallRecordServiceInstallation CallRecordServiceInstallation { get; set; }

        public bool AutoStart { get; set; }

        public bool UseDirectConnection { get; set; }

        public bool DisableLocalCacheLoad { get; set; }

        /// <summary>
        /// Defaults to true in the constructor. The load case also treats a missing or empty value
        /// as true.
        /// </summary>
        public bool OutlookSearchEnabled { get; set; }

        public bool EnableCloudhubKeepAlive { get; set; }

        /// <summary>
        /// Null means not set. ToDictionary omits the key entirely in that case, so a later Fill
        /// leaves the property null.
        /// </summary>
        public bool? CloudHubHighSpeedEnabled { get; set; }

        public IntercomRavenSettings IntercomRavenSettings { get; set; }

        public IntercomModeSettings IntercomModeSettings { get; set; }

        /// <summary>
        /// Keyed by the text after RingdownAttributeKey. Each value is stored as its own JSON entry
        /// and the map is rebuilt from scratch in Fill.
        /// </summary>
        public IDictionary<string, RingdownAttributeSettings> RingdownAttributeSettings { get; set; }

        /// <summary>
        /// Applies one stored entry to the matching property. Keys not listed in the switch fall
        /// through and are ignored, which lets Fill pass every entry, including button volume,
        /// category and ringdown keys. Conversion or JSON errors are thrown to Fill, which swallows
        /// them per entry, so the target keeps its previous value.
        /// </summary>
        private void SetObject(KeyValuePair<string, string> kvp)
        {
            // Shared out target for the double.TryParse cases. A failed parse leaves the
            // destination property untouched rather than writing this variable.
            double doubleValue;
            // Matching on the lowercased key lets mixed-case keys from ToDictionary, such as
            // "TEMP_RPCIP" or "chHsOverrrideIn", hit these lowercase cases.
            switch (kvp.Key.ToLower())
            {
                case "temp_rpcallowpingspike":
                    {
                        // Convert.ToBoolean accepts "True" or "False" in any casing, which is what
                        // bool.ToString writes. A null value yields false, and any other text
                        // throws FormatException, which Fill catches.
                        TempRpcallowpingspike = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "temp_rpcallowpingalways":
                    {
                        TempRpcallowpingalways = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "temp_rpcrestart":
                    {
                        TempRpcrestart = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "temp_rpcdebug":
                    {
                        TempRpcdebug = Convert.ToBoolean(kvp.Value);
                        break;
                    }
            
                case "temp_rpcpinginterval":
                    {
                        // Convert.ToInt32 returns 0 for a null value and throws for non-numeric
                        // text. In the throwing case the whole assignment is skipped and the
                        // property keeps its earlier value.
                        TempRpcpinginterval = Convert.ToInt32(kvp.Value);
                        break;
                    }
            
                case "temp_vdimode":
                    {
                        TempVdimode = Convert.ToInt32(kvp.Value);
                        break;
                    }
            
                case "temp_rpcip":
                    {
                        // String settings are copied as stored, including null or empty values.
                        TempRpcip = kvp.Value;
                        break;
                    }
            
                case "recentsearches":
                    {
                        // A malformed JSON value throws and leaves the previous list in place. The
                        // JSON text null sets the list to null.
                        RecentSearches = JsonConvert.DeserializeObject<List<string>>(kvp.Value);
                        break;
                    }

                case "authserverwhitelist":
                    {
                        // Login string settings go directly into the nested LoginSettings object
                        // created by the constructor.
                        LoginSettings.AuthServerWhiteList = kvp.Value;
                        break;
                    }

                case "cefproxybypasslist":
                    {
                        LoginSettings.CefProxyBypassList = kvp.Value;
                        break;
                    }

                case "iwaenabled":
                    {
                        LoginSettings.IwaEnabled = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "firmid":
                    {
                        LoginSettings.FirmId = kvp.Value;
                        break;
                    }

                case "spinitiatedssoenabled":
                    {
                        LoginSettings.SpInitiatedSsoEnabled = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "spinitiatedwindowsauto":
                    {
                        LoginSettings.SpInitiatedWindowsAuto = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "rememberpassword":
                    {
                        LoginSettings.RememberPassword = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "voicedurationdetect":
                    {
                        LoginSettings.VoiceDurationDetect = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "password":
                    {
                        // The stored value is the encrypted form written by GetPassword. It is
                        // decrypted and wrapped back into a SecureString.
                        LoginSettings.Password = Encryption.DecryptString(kvp.Value, "At ApplicationSettings getting user password").ConvertToSecureString();
                        break;
                    }
                case "lastusername":
                    {
                        LoginSettings.UserName = kvp.Value;
                        break;
                    }

                case "dualhandsetenabled":
                    {
                        // Audio device settings. Names and GUIDs are copied as strings; flags and
                        // numeric modes go through Convert.ToBoolean or Convert.ToInt32.
                        AudioSettings.DualHandsetEnabled = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "exadevice":
                    {
                        AudioSettings.ExtraDeviceEnabled = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "hsin":
                    {
                        AudioSettings.HandsetInputDevice = kvp.Value;
                        break;
                    }
                case "hsinguid":
                    {
                        AudioSettings.HandsetInputDeviceGuid = kvp.Value;
                        break;
                    }
                case "hsout":
                    {
                        AudioSettings.HandsetOutputDevice = kvp.Value;
                        break;
                    }
                case "hsoutguid":
                    {
                        AudioSettings.HandsetOutputDeviceGuid = kvp.Value;
                        break;
                    }
                case "hsinr":
                    {
                        AudioSettings.HandsetRightInputDevice = kvp.Value;
                        break;
                    }
                case "hsinguidr":
                    {
                        AudioSettings.HandsetRightInputDeviceGuid = kvp.Value;
                        break;
                    }
                case "hsoutr":
                    {
                        AudioSettings.HandsetRightOutputDevice = kvp.Value;
                        break;
                    }
                case "hsoutguidr":
                    {
                        AudioSettings.HandsetRightOutputDeviceGuid = kvp.Value;
                        break;
                    }
                case "hsdefault":
                    {
                        AudioSettings.DefaultToHandset = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                // Key spellings such as "chhsoverrridein" must stay identical to what ToDictionary
                // writes ("chHsOverrrideIn"), or the value will not round-trip.
                case "chhsoverrridein":
                    {
                        AudioSettings.CloudHubRightInputOverridden = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "chhsoverrrideout":
                    {
                        AudioSettings.CloudHubRightOutputOverridden = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "chlhsoverridein":
                    {
                        AudioSettings.CloudHubLeftInputOverridden = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "chlhsoverrideout":
                    {
                        AudioSettings.CloudHubLeftOutputOverridden = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "chmicoverridein":
                    {
                        AudioSettings.CloudHubMicInputOverridden = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "chmicoverrideout":
                    {
                        AudioSettings.CloudHubMicOutputOverridden = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "chnotificationoverride":
                    {
                        AudioSettings.CloudHubNotificationOverridden = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "dshoutdowndevice":
                    {
                        AudioSettings.DefaultShoutDownDevice = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "dringdowndevice":
                    {
                        AudioSettings.DefaultRingDownDevice = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "dintercomdevice":
                    {
                        AudioSettings.DefaultIntercomDevice = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "dpbxdevice":
                    {
                        AudioSettings.DefaultPbxDevice = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "dclouddialtonedevice":
                    {
                        AudioSettings.DefaultCloudDialToneDevice = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "dtvaudiodevice":
                    {
                        AudioSettings.DefaultTvAudioDevice = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "dhootdevice":
                    {
                        AudioSettings.DefaultHootDevice = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "hsagc":
                    {
                        AudioSettings.HandsetAutoGainControl = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "hsaec":
                    {
                        AudioSettings.HandsetAcousticEchoCancellation = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "hsns":
                    {
                        AudioSettings.HandsetNoiseSuppression = Convert.ToInt32(kvp.Value);
                        break;
                    }

                case "hsinwasapi":
                    {
                        AudioSettings.HandsetInputWasapi = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "hsoutwasapi":
                    {
                        AudioSettings.HandsetOutputWasapi = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "spkrin":
                    {
                        AudioSettings.SpeakerInputDevice = kvp.Value;
                        break;
                    }
                case "spkringuid":
                    {
                        AudioSettings.SpeakerInputDeviceGuid = kvp.Value;
                        break;
                    }
                case "spkrout":
                    {
                        AudioSettings.SpeakerOutputDevice = kvp.Value;
                        break;
                    }
                case "spkroutguid":
                    {
                        AudioSettings.SpeakerOutputDeviceGuid = kvp.Value;
                        break;
                    }
                case "spkrdefault":
                    {
                        AudioSettings.DefaultToSpeaker = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "spkraec":
                    {
                        AudioSettings.SpeakerAcousticEchoCancellation = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "spkrns":
                    {
                        AudioSettings.SpeakerNoiseSuppression = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "spkrinwasapi":
                    {
                        AudioSettings.SpeakerInputWasapi = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "spkroutwasapi":
                    {
                        AudioSettings.SpeakerOutputWasapi = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "spkrmastervolume":
                    {
                        AudioSettings.MasterVolume = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "ringer":
                    {
                        AudioSettings.RingerOutputDevice = kvp.Value;
                        break;
                    }
                case "ringerguid":
                    {
                        AudioSettings.RingerOutputDeviceGuid = kvp.Value;
                        break;
                    }
                case "ringerlogicaldevice":
                    {
                        AudioSettings.RingerLogicalDevice = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "incomingcalldevice":
                    {
                        AudioSettings.IncomingCallDevice = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "incominghootdevice":
                    {
                        AudioSettings.IncomingHootDevice = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "defaultfocusvolume":
                    {
                        AudioSettings.DefaultFocusVolume = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "top":
                    {
                        // Positions and sizes are parsed with invariant culture to match
                        // ToDictionary. "1280.5" loads the same on any system locale, and an
                        // unparsable value leaves the current value unchanged.
                        if (double.TryParse(kvp.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                            WindowSettings.Top = doubleValue;
                        break;
                    }
                case "left":
                    {
                        if (double.TryParse(kvp.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                            WindowSettings.Left = doubleValue;
                        break;
                    }
                case "height":
                    {
                        if (double.TryParse(kvp.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                            WindowSettings.Height = doubleValue;
                        break;
                    }
                case "width":
                    {
                        if (double.TryParse(kvp.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                            WindowSettings.Width = doubleValue;
                        break;
                    }
                case "maximized":
                    {
                        WindowSettings.Maximized = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "ratio":
                    {
                        if (double.TryParse(kvp.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                            if (Ratios.Contains(doubleValue))
                                WindowSettings.Ratio = doubleValue;
                        break;
                    }
                case "flexmode":
                    {
                        WindowSettings.FlexMode = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "showcallwell":
                    {
                        WindowSettings.ShowCallWell = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "touchenabled":
                    {
                        // Empty or missing text maps back to null, preserving the not-set state
                        // that ToDictionary writes as an empty string.
                        WindowSettings.TouchEnabled = string.IsNullOrEmpty(kvp.Value)
                        ? default(bool?)
                        : Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "micboost":
                    {
                        AudioSettings.MicrophoneBoost = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "micboostdevice":
                    {
                        AudioSettings.MicrophoneBoostDevice = kvp.Value;
                        break;
                    }
                case "micboostdeviceguid":
                    {
                        AudioSettings.MicrophoneBoostDeviceGuid = kvp.Value;
                        break;
                    }
                case "micnoisereduction":
                    {
                        // The microphone and both handset channels share one rule: a value that is
                        // not a defined NoiseReductionLevel is replaced with Standard, and Maximum
                        // is accepted only if neither other channel is already at Maximum. The
                        // check looks at values loaded earlier in the same Fill, so the result
                        // depends on dictionary order. If micNoiseReduction loads Maximum first, a
                        // later hsNoiseReduction of Maximum becomes Standard.
                        var micNoiseValue = Convert.ToInt32(kvp.Value);

                        if (!Enum.IsDefined(typeof(NoiseReductionLevel), micNoiseValue) ||
                            micNoiseValue == (int)NoiseReductionLevel.Maximum &&
                            (AudioSettings.HandsetLeftNoiseReduction == (int)NoiseReductionLevel.Maximum ||
                             AudioSettings.HandsetRightNoiseReduction == (int)NoiseReductionLevel.Maximum))
                        {
                            // Fallback for undefined values and for a second Maximum. This keeps
                            // at most one of the three channels at Maximum after loading.
                            AudioSettings.MicrophoneNoiseReduction = (int)NoiseReductionLevel.Standard;
                        }
                        else
                        {
                            AudioSettings.MicrophoneNoiseReduction = micNoiseValue;
                        }

                        break;
                    }
                case "hsnoisereduction":
                    {
                        var handsetLeftNoiseValue = Convert.ToInt32(kvp.Value);

                        // Same rule for the left handset, checked against the microphone and right
                        // handset values already applied.
                        if (!Enum.IsDefined(typeof(NoiseReductionLevel), handsetLeftNoiseValue) ||
                            handsetLeftNoiseValue == (int)NoiseReductionLevel.Maximum &&
                            (AudioSettings.MicrophoneNoiseReduction == (int)NoiseReductionLevel.Maximum ||
                             AudioSettings.HandsetRightNoiseReduction == (int)NoiseReductionLevel.Maximum))
                        {
                            AudioSettings.HandsetLeftNoiseReduction = (int)NoiseReductionLevel.Standard;
                        }
                        else
                        {
                            AudioSettings.HandsetLeftNoiseReduction = handsetLeftNoiseValue;
                        }

                        break;
                    }
                case "hsnoisereductionr":
                    {
                        var handsetRightNoiseValue = Convert.ToInt32(kvp.Value);

                        // Same rule for the right handset, checked against the microphone and left
                        // handset.
                        if (!Enum.IsDefined(typeof(NoiseReductionLevel), handsetRightNoiseValue) ||
                            handsetRightNoiseValue == (int)NoiseReductionLevel.Maximum &&
                            (AudioSettings.MicrophoneNoiseReduction == (int)NoiseReductionLevel.Maximum ||
                             AudioSettings.HandsetLeftNoiseReduction == (int)NoiseReductionLevel.Maximum))
                        {
                            AudioSettings.HandsetRightNoiseReduction = (int)NoiseReductionLevel.Standard;
                        }
                        else
                        {
                            AudioSettings.HandsetRightNoiseReduction = handsetRightNoiseValue;
                        }

                        break;
                    }
                case "autostart":
                    {
                        AutoStart = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "autologin":
                    {
                        LoginSettings.AutoLogin = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "alwaysontop":
                    {
                        WindowSettings.AlwaysOnTop = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "c2cautostart":
                    {
                        PbxSettings.AutoStartC2C = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "c2cscreenopen":
                    {
                        PbxSettings.C2CScreenOpen = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "c2cscreenleft":
                    {
                        if (double.TryParse(kvp.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                            PbxSettings.C2CScreenLeft = doubleValue;
                        break;
                    }
                case "c2cscreentop":
                    {
                        if (double.TryParse(kvp.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                            PbxSettings.C2CScreenTop = doubleValue;
                        break;
                    }
                case "c2cscreenhasbeenopenedbefore":
                    {
                        PbxSettings.C2CScreenHasBeenOpenedBefore = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "c2cmaximised":
                    {
                        // A null value gives false either way, since Convert.ToBoolean(null) is
                        // false. Text other than True or False still throws.
                        PbxSettings.C2CScreenMaximised = Convert.ToBoolean(kvp.Value ?? "False");
                        break;
                    }
                case "enableproxy":
                    {
                        ProxyInfo.EnableProxy = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "enableautoproxydetection":
                    {
                        ProxyInfo.EnableAutoProxyDetection = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "enableproxycreds":
                    {
                        ProxyInfo.EnableProxyCredentials = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "proxyaddress":
                    {
                        ProxyInfo.ProxyAddress = kvp.Value;
                        break;
                    }
                case "proxyport":
                    {
                        ProxyInfo.ProxyPort = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "proxyusername":
                    {
                        ProxyInfo.ProxyUserName = kvp.Value;
                        break;
                    }
                case "proxypassword":
                    {
                        // An empty stored value gives an empty SecureString without calling
                        // decryption. Otherwise the value is treated as the encrypted text from
                        // ToDictionary's proxyPassword entry.
                        ProxyInfo.ProxyUserPassword = String.IsNullOrEmpty(kvp.Value)
                            ? string.Empty.ConvertToSecureString()
                            : Encryption
                                .DecryptString(kvp.Value, "At ApplicationSettings getting proxy password")
                                .ConvertToSecureString();
                        break;
                    }
                case "enablec9mediarpcproxy":
                    {
                        ProxyInfo.EnableC9MediaRpcProxy = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "c9mediarpcproxyaddress":
                    {
                        ProxyInfo.C9MediaRpcProxyAddress = kvp.Value;
                        break;
                    }
                case "c9mediarpcproxyport":
                    {
                        ProxyInfo.C9MediaRpcProxyPort = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "pbxin":
                    {
                        AudioSettings.PbxInputDevice = kvp.Value;
                        break;
                    }
                case "pbxout":
                    {
                        AudioSettings.PbxOutputDevice = kvp.Value;
                        break;
                    }
                case "pbxinguid":
                    {
                        AudioSettings.PbxInputDeviceGuid = kvp.Value;
                        break;
                    }
                case "pbxoutguid":
                    {
                        AudioSettings.PbxOutputDeviceGuid = kvp.Value;
                        break;
                    }
                case "pbxmicvol":
                    {
                        AudioSettings.PbxMicVolume = kvp.Value;
                        break;
                    }
                case "btnboardproductid":
                    {
                        ButtonBoardInfo.ProductId = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "btnboardvendorid":
                    {
                        ButtonBoardInfo.VendorId = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "btnboardserialnumber":
                    {
                        ButtonBoardInfo.SerialNumber = kvp.Value;
                        break;
                    }
                case "btnboardfirmwarerevision":
                    {
                        ButtonBoardInfo.FirmwareRevision = kvp.Value;
                        break;
                    }
                case "theme":
                    {
                        ThemeSettings.Theme = kvp.Value;
                        break;
                    }
                case "accent":
                    {
                        ThemeSettings.Accent = kvp.Value;
                        break;
                    }
                case "iscategoryversion":
                    {
                        ThemeSettings.IsCateogryVersion = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "usedirectconnection":
                    {
                        UseDirectConnection = Convert.ToBoolean(kvp.Value);
                        break;
                    }

                case "disablelocalcacheload":
                    {
                        DisableLocalCacheLoad = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "dnd":
                    {
                        Dnd = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "chosenringtone":
                    {
                        RingtoneSettings.ChosenRingtone = kvp.Value;
                        break;
                    }
                case "defaultcategory":
                    {
                        DefaultCategory = JsonConvert.DeserializeObject<CategoryDTO>(kvp.Value);
                        break;
                    }
                case "iscallrecordserviceinstalled":
                    {
                        // Empty maps to null, not false, so an unknown install state survives.
                        // Nullable ToString writes an empty string for null.
                        CallRecordServiceInstallation.IsInstalled = !string.IsNullOrEmpty(kvp.Value)
                            ? Convert.ToBoolean(kvp.Value)
                            : default(bool?);
                        break;
                    }
                case "lineattributesenabled":
                    {
                        PbxSettings.LineAttributesEnabled = Convert.ToBoolean(kvp.Value ?? "False");
                        break;
                    }
                case "isravenactive":
                    {
                        // Empty or missing text becomes false here, unlike the nullable cases
                        // above.
                        IntercomRavenSettings.IsRavenActive = !string.IsNullOrEmpty(kvp.Value)
                            ? Convert.ToBoolean(kvp.Value)
                            : default(bool);
                        break;
                    }
                case "raventop":
                    {
                        // RavenTop and RavenLeft are written as an empty string when unset. That
                        // fails TryParse, so they stay at their default.
                        if (double.TryParse(kvp.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                            IntercomRavenSettings.RavenTop = doubleValue;
                        break;
                    }
                case "ravenleft":
                    {
                        if (double.TryParse(kvp.Value, NumberStyles.Any, CultureInfo.InvariantCulture, out doubleValue))
                            IntercomRavenSettings.RavenLeft = doubleValue;
                        break;
                    }
                case "isintercommodeenabled":
                    {
                        IntercomModeSettings.IsIntercomModeEnabled = Convert.ToBoolean(kvp.Value ?? "False");
                        break;
                    }
                case "overridefirmwareversion":
                    {
                        FirmwareSettings.OverrideFirmwareVersion = kvp.Value;
                        break;
                    }
                case "outlooksearchenabled":
                    {
                        // Missing or empty counts as enabled, matching the constructor default of
                        // true. Only an explicit False disables it.
                        OutlookSearchEnabled = string.IsNullOrEmpty(kvp.Value) || Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "enablevdilogging":
                    {
                        EnableVdiLogging = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "enablefileiologging":
                    {
                        EnableFileIOLogging = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "ignorevdiauthenticationfailure":
                    {
                        IgnoreVdiAuthenticationFailure = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "useusbredirect":
                    {
                        UseUsbRedirect = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "cloudhubhighspeedenabled":
                    {
                        // Tri-state: empty gives null, otherwise a parsed bool. ToDictionary
                        // writes this key only when a value exists.
                        CloudHubHighSpeedEnabled = string.IsNullOrEmpty(kvp.Value)
                            ? default(bool?)
                            : Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "rpckeepalivetimems":
                    {
                        RpcKeepAliveTimeMs = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "rpckeepalivetimeoutms":
                    {
                        RpcKeepAliveTimeoutMs = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "cpuusagereportpercentagethreshold":
                    {
                        CpuUsageReportPercentageThreshold = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "memoryusagereportpercentagethreshold":
                    {
                        MemoryUsageReportPercentageThreshold = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "micdynamicintercomkey":
                    {
                        // Each dynamic intercom replaces its whole object from JSON. The JSON text
                        // null sets it to null, which ToDictionary would then serialize back as
                        // null.
                        MicDynamicIntercom = JsonConvert.DeserializeObject<DynamicGroupIntercomRejoin>(kvp.Value);
                        break;
                    }
                case "lhsdynamicintercomkey":
                    {
                        LhsDynamicIntercom = JsonConvert.DeserializeObject<DynamicGroupIntercomRejoin>(kvp.Value);
                        break;
                    }
                case "rhsdynamicintercomkey":
                    {
                        RhsDynamicIntercom = JsonConvert.DeserializeObject<DynamicGroupIntercomRejoin>(kvp.Value);
                        break;
                    }
                case "wfhclientblacklist":
                    {
                        WfhClientBlackList = kvp.Value;
                        break;
                    }

                case "lastfeatureversionapp":
                    {
                        LastFeatureVersionApp = kvp.Value;
                        break;
                    }
                case "lastfeatureversionjson":
                    {
                        // Unlike LastFeatureVersionApp, which is kept as text, this one must
                        // convert to an int or the stored value is skipped.
                        LastFeatureVersionJson = Convert.ToInt32(kvp.Value);
                        break;
                    }
                case "suppresschangeneighborsetting":
                    {
                        SuppressChangeNeighborSetting = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                case "enableneighborrec":
                    {
                        EnableNeighborRec = Convert.ToBoolean(kvp.Value);
                        break;
                    }
                     
            }
        }

        /// <summary>
        /// Builds the flat form that Fill reads back. Each fixed key is added once through the
        /// collection initializer, then conditional and variable-length entries are appended. Bools
        /// use bool.ToString (True/False), doubles use invariant culture, passwords are encrypted,
        /// and objects and lists are JSON. Dictionary.Add throws ArgumentException if any later key
        /// repeats an earlier one.
        /// </summary>
        public IDictionary<string, string> ToDictionary()
        {
            // The collection initializer calls Add for each pair, so every key here must be
            // unique. Values may be null, such as unset string settings.
            var settings = new Dictionary<string, string>
            {
                { "TEMP_VDIMODE", TempVdimode.ToString() },
                { "TEMP_RPCIP", TempRpcip },
                { "TEMP_RPCRESTART", TempRpcrestart.ToString() },
                { "TEMP_RPCDEBUG", TempRpcdebug.ToString() },
                { "TEMP_RPCALLOWPINGSPIKE", TempRpcallowpingspike.ToString() },
                { "TEMP_RPCALLOWPINGALWAYS", TempRpcallowpingalways.ToString() },
                { "TEMP_RPCPINGINTERVAL", TempRpcpinginterval.ToString() },
                {"AuthServerWhiteList", LoginSettings.AuthServerWhiteList },
                {"CefProxyBypassList", LoginSettings.CefProxyBypassList },
                {"IwaEnabled", LoginSettings.IwaEnabled.ToString()},
                {"SpInitiatedWindowsAuto", LoginSettings.SpInitiatedWindowsAuto.ToString()},
                { "FirmId", LoginSettings.FirmId },
                {"SpInitiatedSsoEnabled", LoginSettings.SpInitiatedSsoEnabled.ToString()},
                {"RememberPassword", LoginSettings.RememberPassword.ToString()},
                {"VoiceDurationDetect", LoginSettings.VoiceDurationDetect.ToString()},
                {"Password", GetPassword()},
                {"LastUsername", LoginSettings.UserName},
                {"AutoStart", AutoStart.ToString()},
                {"AutoLogin", LoginSettings.AutoLogin.ToString()},
                {"dualHandsetEnabled", AudioSettings.DualHandsetEnabled.ToString()},
                { "chHsOverrrideIn", AudioSettings.CloudHubRightInputOverridden.ToString() },
                { "chHsOverrrideOut", AudioSettings.CloudHubRightOutputOverridden.ToString() },
                { "chLHsOverrideIn", AudioSettings.CloudHubLeftInputOverridden.ToString() },
                { "chLHsOverrideOut", AudioSettings.CloudHubLeftOutputOverridden.ToString() },
                { "chMicOverrideIn", AudioSettings.CloudHubMicInputOverridden.ToString() },
                { "chMicOverrideOut", AudioSettings.CloudHubMicOutputOverridden.ToString() },
                { "chNotificationOverride", AudioSettings.CloudHubNotificationOverridden.ToString() },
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
                { "hsOut", AudioSettings.HandsetOutputDevice },
                { "hsOutGuid", AudioSettings.HandsetOutputDeviceGuid },
                { "hsDefault", AudioSettings.DefaultToHandset.ToString() },
                { "hsInR", AudioSettings.HandsetRightInputDevice },
                { "hsInGuidR", AudioSettings.HandsetRightInputDeviceGuid },
                { "hsOutR", AudioSettings.HandsetRightOutputDevice },
                { "hsOutGuidR", AudioSettings.HandsetRightOutputDeviceGuid },
                { "hsAGC", AudioSettings.HandsetAutoGainControl.ToString() },
                { "hsAEC", AudioSettings.HandsetAcousticEchoCancellation.ToString() },
                { "hsNs", AudioSettings.HandsetNoiseSuppression.ToString() },
                { "spkrIn", AudioSettings.SpeakerInputDevice },
                { "spkrInGuid", AudioSettings.SpeakerInputDeviceGuid },
                { "spkrOut", AudioSettings.SpeakerOutputDevice },
                { "spkrOutGuid", AudioSettings.SpeakerOutputDeviceGuid },
                { "spkrDefault", AudioSettings.DefaultToSpeaker.ToString() },
                { "spkrAEC", AudioSettings.SpeakerAcousticEchoCancellation.ToString() },
                { "spkrNs", AudioSettings.SpeakerNoiseSuppression.ToString() },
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
                {"Top", WindowSettings.Top.ToString(CultureInfo.InvariantCulture)},
                {"Left", WindowSettings.Left.ToString(CultureInfo.InvariantCulture)},
                {"Height", WindowSettings.Height.ToString(CultureInfo.InvariantCulture)},
                {"Width", WindowSettings.Width.ToString(CultureInfo.InvariantCulture)},
                {"Maximized", WindowSettings.Maximized.ToString()},
                {"AlwaysOnTop", WindowSettings.AlwaysOnTop.ToString()},
                {"c2cautostart", PbxSettings.AutoStartC2C.ToString()},
                {"c2cscreenopen", PbxSettings.C2CScreenOpen.ToString()},
                {"c2cscreenleft", PbxSettings.C2CScreenLeft.ToString(CultureInfo.InvariantCulture)},
                {"c2cscreentop", PbxSettings.C2CScreenTop.ToString(CultureInfo.InvariantCulture)},
                {"c2cscreenhasbeenopenedbefore", PbxSettings.C2CScreenHasBeenOpenedBefore.ToString()},
                {"c2cmaximised", PbxSettings.C2CScreenMaximised.ToString()},
                {"enableProxy", ProxyInfo.EnableProxy.ToString()},
                {"enableAutoProxyDetection", ProxyInfo.EnableAutoProxyDetection.ToString()},
                {"enableProxyCreds", ProxyInfo.EnableProxyCredentials.ToString()},
                {"proxyAddress", ProxyInfo.ProxyAddress},
                {"proxyPort", ProxyInfo.ProxyPort.ToString()},
                {"proxyUsername", ProxyInfo.ProxyUserName},
                {
                    "proxyPassword",
                    string.IsNullOrEmpty(ProxyInfo.ProxyUserPassword?.ConvertToUnsecureString())
                        ? string.Empty
                        : Encryption.EncryptString(ProxyInfo.ProxyUserPassword?.ConvertToUnsecureString(),
                            "At ApplicationSettings setting proxy password")
                },
                {"enableC9MediaRpcProxy", ProxyInfo.EnableC9MediaRpcProxy.ToString()},
                {"C9MediaRpcProxyAddress", ProxyInfo.C9MediaRpcProxyAddress},
                {"C9MediaRpcProxyPort", ProxyInfo.C9MediaRpcProxyPort.ToString()},
                { "pbxIn", AudioSettings.PbxInputDevice },
                { "pbxOut", AudioSettings.PbxOutputDevice },
                { "pbxInGuid", AudioSettings.PbxInputDeviceGuid },
                { "pbxOutGuid", AudioSettings.PbxOutputDeviceGuid },
                { "pbxMicVol", AudioSettings.PbxMicVolume },
                {"btnBoardProductId", ButtonBoardInfo.ProductId.ToString(CultureInfo.InvariantCulture)},
                {"btnBoardVendorId", ButtonBoardInfo.VendorId.ToString(CultureInfo.InvariantCulture)},
                { "btnBoardSerialNumber", ButtonBoardInfo.SerialNumber },
                { "btnBoardFirmwareRevision", ButtonBoardInfo.FirmwareRevision },
                {"Theme", ThemeSettings.Theme},
                {"Accent", ThemeSettings.Accent},
                {"IsCategoryVersion", ThemeSettings.IsCateogryVersion.ToString()},
                {"useDirectConnection", UseDirectConnection.ToString()},
                {"disableLocalCacheLoad", DisableLocalCacheLoad.ToString()},
                {"Dnd", Dnd.ToString()},
                {"chosenringtone", RingtoneSettings.ChosenRingtone},
                {"defaultcategory", JsonConvert.SerializeObject(DefaultCategory)},
                {"IsCallRecordServiceInstalled", CallRecordServiceInstallation.IsInstalled.ToString()},
                {"lineAttributesEnabled", PbxSettings.LineAttributesEnabled.ToString()},
                {"ravenTop", IntercomRavenSettings.RavenTop?.ToString(CultureInfo.InvariantCulture) ?? string.Empty},
                {"ravenLeft", IntercomRavenSettings.RavenLeft?.ToString(CultureInfo.InvariantCulture) ?? string.Empty},
                {"isRavenActive", IntercomRavenSettings.IsRavenActive.ToString()},
                {"isIntercomModeEnabled", IntercomModeSettings.IsIntercomModeEnabled.ToString()},
                {"outlooksearchenabled", OutlookSearchEnabled.ToString()},
                {"ratio", WindowSettings.Ratio.ToString(CultureInfo.InvariantCulture)},
                {"touchenabled", !WindowSettings.TouchEnabled.HasValue ? string.Empty : WindowSettings.TouchEnabled.ToString()},
                {"flexMode", WindowSettings.FlexMode.ToString()},
                {"showCallWell", WindowSettings.ShowCallWell.ToString()},
                {"enableVdiLogging", EnableVdiLogging.ToString()},
                {"enableFileIOLogging", EnableFileIOLogging.ToString()},
                {"ignoreVdiAuthenticationFailure", IgnoreVdiAuthenticationFailure.ToString()},
                {"useusbredirect", UseUsbRedirect.ToString()},
                {"rpckeepalivetimems", RpcKeepAliveTimeMs.ToString()},
                {"rpckeepalivetimeoutms", RpcKeepAliveTimeoutMs.ToString()},
                {"CpuUsageReportPercentageThreshold", CpuUsageReportPercentageThreshold.ToString()},
                {"MemoryUsageReportPercentageThreshold", MemoryUsageReportPercentageThreshold.ToString()},
                {MicDynamicIntercomKey, JsonConvert.SerializeObject(MicDynamicIntercom)},
                {LhsDynamicIntercomKey, JsonConvert.SerializeObject(LhsDynamicIntercom)},
                {RhsDynamicIntercomKey, JsonConvert.SerializeObject(RhsDynamicIntercom)},
                {"defaultfocusvolume", AudioSettings.DefaultFocusVolume.ToString()},
                {"wfhclientblacklist", WfhClientBlackList},
                {"LastFeatureVersionApp", LastFeatureVersionApp},
                {"LastFeatureVersionJson", LastFeatureVersionJson.ToString()},
                { "recentsearches", JsonConvert.SerializeObject(RecentSearches) },
                {"suppresschangeneighborsetting", SuppressChangeNeighborSetting.ToString() },
                {"enableNeighborRec", EnableNeighborRec.ToString()}
            };
            
            // Written only when an override is set, so an absent key on load leaves
            // OverrideFirmwareVersion at whatever FirmwareSettings defaults it to.
            if (!string.IsNullOrEmpty(FirmwareSettings?.OverrideFirmwareVersion))
            {
                settings.Add("overrideFirmwareVersion", FirmwareSettings.OverrideFirmwareVersion);
            }

            // Omitting the key when the value is null keeps it null after a later Fill.
            if (CloudHubHighSpeedEnabled != null)
            {
                settings.Add("cloudHubHighSpeedEnabled", CloudHubHighSpeedEnabled.Value.ToString());
            }

            // Each button volume is stored under its bare Name. On load, Fill picks these up only
            // for keys that CallButtonTypes.IsValidCallType accepts, and a Name equal to any key
            // already added makes Add throw.
            foreach (var r in ButtonVolumes)
            {
                settings.Add(r.Name, r.Volume.ToString());
            }

            // The stored key only needs the "cat_" prefix for Fill to find it. The category is
            // rebuilt from the JSON value, so two categories with the same Name would collide on
            // Add.
            foreach (var r in Categories)
            {
                settings.Add($"cat_{r.Name}", JsonConvert.SerializeObject(r));
            }

            // Prefixing each map key keeps ringdown entries apart from the fixed keys. For
            // example, map key "42" is stored as "ringdownAtt_42".
            foreach (var item in RingdownAttributeSettings)
            {
                settings.Add($"{RingdownAttributeKey}{item.Key}", JsonConvert.SerializeObject(item.Value));
            }

            // Added last, as a single JSON array. An empty list is stored as "[]".
            settings.Add(IncomingIntercomKey, JsonConvert.SerializeObject(IncomingDynamicIntercoms));

            return settings;
        }

        /// <summary>
        /// Loads settings from a stored dictionary in two passes. First each entry goes through
        /// SetObject on its own, with errors swallowed so one bad value does not block the rest.
        /// Then the collection-valued settings are rebuilt by scanning keys: button volumes,
        /// categories, ringdown attributes and incoming intercoms. The second pass is not guarded,
        /// so a bad volume or JSON value there escapes to the caller after the first pass has
        /// already been applied.
        /// </summary>
        public void Fill(IDictionary<string, string> data)
        {
            foreach (var kvp in data)
            {
                // Per-entry guard. A FormatException or JSON error affects only that key, whose
                // property keeps its constructor default or earlier value.
                try
                {
                    SetObject(kvp);
                }
                catch
                {
                    // ignored
                }
            }

            // The same entries were already offered to SetObject, where keys outside the switch
            // were ignored. Here they are picked up by whether CallButtonTypes.IsValidCallType
            // accepts the key.
            var volumes = data.Where(a => CallButtonTypes.IsValidCallType(a.Key));
            // The existing list is replaced, so volumes not present in data are dropped rather
            // than kept.
            ButtonVolumes = new List<ButtonVolume>();

            foreach (var v in volumes)
            {
                // Convert.ToInt32 runs outside any try here. A non-numeric volume throws out of
                // Fill, leaving ButtonVolumes partly built and the later collections unchanged.
                ButtonVolumes.Add(new ButtonVolume
                {
                    Name = v.Key,
                    Volume = Convert.ToInt32(v.Value)
                });
            }

            // Only the value is used to rebuild each category. The text after "cat_" in the key is
            // not read back.
            var categoryStrings = data.Where(a => a.Key.StartsWith("cat_"));
            Categories = new List<CategoryDTO>();

            foreach (var c in categoryStrings)
            {
                Categories.Add(JsonConvert.DeserializeObject<CategoryDTO>(c.Value));
            }

            var ringdownAttSettings = data.Where(a => a.Key.StartsWith(RingdownAttributeKey));
            RingdownAttributeSettings = new Dictionary<string, RingdownAttributeSettings>();

            foreach (var item in ringdownAttSettings)
            {
                // Strips the prefix to recover the original map key. Because the source keys are
                // unique, the stripped keys are unique too and Add cannot collide.
                var key = item.Key.Substring(RingdownAttributeKey.Length);
                var ringdownAttSetting = JsonConvert.DeserializeObject<RingdownAttributeSettings>(item.Value);
                RingdownAttributeSettings.Add(key, ringdownAttSetting);
            }

            // Reset first so a missing or empty stored value yields an empty list rather than
            // keeping the previous one.
            IncomingDynamicIntercoms = new List<DynamicGroupIntercomRejoin>();
            // FirstOrDefault returns a default pair with a null Value when the key is absent,
            // which the check below treats as empty.
            var incomingIntercoms = data.FirstOrDefault(a => a.Key.Equals(IncomingIntercomKey));

            if (!string.IsNullOrEmpty(incomingIntercoms.Value))
            {
                IncomingDynamicIntercoms = JsonConvert.DeserializeObject<List<DynamicGroupIntercomRejoin>>(incomingIntercoms.Value);
            }
        }

        /// <summary>
        /// Produces the stored form of the login password. Null or zero-length passwords become an
        /// empty string; otherwise the SecureString is turned back into plain text and encrypted,
        /// and SetObject's "password" case reverses this on load.
        /// </summary>
        private string GetPassword()
        {
            // With a null Password, the ?. gives a null length, the > 0 test is false, and the
            // negation returns the empty string without touching the SecureString.
            if (!(LoginSettings.Password?.Length > 0))
                return string.Empty;

            return Encryption.EncryptString(
                LoginSettings.Password.ConvertToUnsecureString(),
                "At ApplicationSettings setting user password");
        }

        /// <summary>
        /// Stored under "LastFeatureVersionJson" and read back as an int. It stays 0 when absent or
        /// non-numeric.
        /// </summary>
        public int LastFeatureVersionJson { get; set; }
        public bool UseUsbRedirect { get; set; }

        /// <summary>
        /// Both keep-alive values stay 0 unless a stored entry converts to an int.
        /// </summary>
        public int RpcKeepAliveTimeMs { get; set; }
        public int RpcKeepAliveTimeoutMs { get; set; }

        /// <summary>
        /// Stored as text and reloaded with Convert.ToInt32. The constructor default of 60 applies
        /// only when the key is absent or unparsable.
        /// </summary>
        public int CpuUsageReportPercentageThreshold { get; set; }

        public int MemoryUsageReportPercentageThreshold { get; set; }

        // WFH Client Blacklisting
        public string WfhClientBlackList { get; set; }

        /// <summary>
        /// Kept as text, so any stored string, including null, is written back unchanged.
        /// </summary>
        public string LastFeatureVersionApp { get; set; }
        public bool EnableNeighborRec { get; set; }
    }
}

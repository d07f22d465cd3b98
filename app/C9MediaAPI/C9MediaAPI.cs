/*
 * Defines the shared vocabulary for requests to a media layer: string operation names, 64-bit
 * option masks, shutdown command strings, and nested parameter classes. No logic runs here. A
 * caller picks an operation name from a C9Api field and fills the nested Args class whose name
 * matches it, for example C9ApiLogin with C9LoginArgs. Option masks are combined with bitwise OR
 * into a UInt64 such as C9SetPreConfigurationFlagArgs.Flags. Every field is static and every Args
 * class is a plain holder of public get/set properties, so nothing here enforces a call order; the
 * static fields are the only shared state.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace C9MediaAPI
{
    /// <summary>
    /// Acts only as a container: every field is static, and the nested classes are reached through
    /// the type name, e.g. new C9MediaAPI.C9LoginArgs { UserName = "x" }.
    /// </summary>
    public class C9MediaAPI
    {
        /// <summary>
        /// The instance carries no state of its own, so creating one gives access to nothing the
        /// static members don't already expose.
        /// </summary>
        public C9MediaAPI() { }

        // API names
        public static string C9ApiSetEnableNack                 = "SetEnableNack";
        /// <summary>
        /// Each name constant has exactly one nested Args class whose name is the constant's name
        /// with the C9Api prefix removed and Args added, so SetEnableNack pairs with
        /// C9SetEnableNackArgs. These are public static fields, not const or readonly, so an
        /// assignment anywhere in the process changes the value seen by every later reader.
        /// </summary>
        public static string C9ApiConnectToCh                   = "ConnectToCh";
        public static string C9ApiEnableRecordingForChannel     = "EnableRecordingForChannel";
        /// <summary>
        /// The operation name "Close" differs from the three shutdown command strings below. A
        /// check for one of these strings does not match the other.
        /// </summary>
        public static string C9ApiClose                         = "Close";
        public static string C9ApiSendDtmfDigits                = "SendDtmfDigits";
        public static string C9ApiStartLoopbackTest             = "StartLoopbackTest";
        public static string C9ApiLogin                         = "Login";
        public static string C9ApiSetExtraMicGain               = "SetExtraMicGain";
        public static string C9ApiSetJitterCapacity             = "SetJitterCapacity";
        public static string C9ApiStartChannelToneService       = "StartChannelToneService";
        public static string C9ApiSubscribeToCh                 = "SubscribeToCh";
        public static string C9ApiUnSubscribeFromCh             = "UnSubscribeFromCh";
        public static string C9ApiSubscribeToMultipleCh         = "SubscribeToMultipleCh";
        public static string C9ApiSetMinimumPlayoutDelay        = "SetMinimumPlayoutDelay";
        public static string C9ApiPlayWizardAudioClip           = "PlayWizardAudioClip";
        public static string C9ApiSetPreConfigurationFlag       = "SetPreConfigurationFlag";
        public static string C9ApiConnectToMultipleCh           = "ConnectToMultipleCh";
        public static string C9ApiDisconnectFromCh              = "DisconnectFromCh";
        public static string C9ApiUnSetSharedObject             = "UnSetSharedObject";
        public static string C9ApiSetPrivacy                    = "SetPrivacy";
        public static string C9ApiSetGlobalFirmMute             = "SetGlobalFirmMute";
        public static string C9ApiSetCheckDistortion            = "SetCheckDistortion";
        public static string C9ApiSendToPeer                    = "SendToPeer";
        public static string C9ApiSetMicVolume                  = "SetMicVolume";
        public static string C9ApiSetUICallID                   = "SetUICallID";
        public static string C9ApiSetAudioDeviceOptions         = "SetAudioDeviceOptions";
        public static string C9ApiSetChannelOutputVolume        = "SetChannelOutputVolume";
        /// <summary>
        /// The plural counterpart of C9ApiSetChannelOutputVolume: its Args class carries a map of
        /// channel names to volumes instead of one name and one volume.
        /// </summary>
        public static string C9ApiSetMultipleChannelOutputVolume = "SetMultipleChannelOutputVolume";
        public static string C9ApiSetBitrateControl             = "SetBitrateControl";
        public static string C9ApiSetOutputVolumePan            = "SetOutputVolumePan";
        public static string C9ApiSetSpeakerVolume              = "SetSpeakerVolume";
        public static string C9ApiAddStunServer                 = "AddStunServer";
        public static string C9ApiAddSecureStunServer           = "AddSecureStunServer";
        public static string C9ApiStartStopReportDeviceLevel    = "StartStopReportDeviceLevel";
        public static string C9ApiAddLocalUserName              = "AddLocalUserName";
        public static string C9ApiReadCallStatistics            = "ReadCallStatistics";
        public static string C9ApiSetDialNumberOnly             = "SetDialNumberOnly";
        public static string C9ApiConnectMulticastCh            = "ConnectMulticastCh";
        public static string C9ApiSetRecordingFileRotation      = "SetRecordingFileRotation";
        public static string C9ApiEnableBeepTone                = "EnableBeepTone";
        public static string C9ApiMoveToHandset                 = "MoveToHandset";
        public static string C9ApiSetGlobalStunServers          = "SetGlobalStunServers";
        /// <summary>
        /// Pairs with C9PushToSignalArgs, which carries a channel name and a bool, in the same
        /// shape as C9SetEnableNackArgs and C9EnableRecordingForChannelArgs.
        /// </summary>
        public static string C9ApiPushToSignal                  = "PushToSignal";
        public static string C9ApiDisconnectMulticastCh         = "DisconnectMulticastCh";
        public static string C9ApiConfigSharedPortAlloc         = "ConfigSharedPortAlloc";
        public static string C9ApiStartBeepToneService          = "StartBeepToneService";
        public static string C9ApiStopBeepToneService           = "StopBeepToneService";
        public static string C9ApiStopPlaybackTones             = "StopPlaybackTones";
        public static string C9ApiPlaybackTones                 = "PlaybackTones";
        public static string C9ApiStopChToneService             = "StopChToneService";
        public static string C9ApiUpdateBeepToneSysTime         = "UpdateBeepToneSysTime";
        public static string C9ApiUpdateSfuVcSet                = "UpdateSfuVcSet";
        public static string C9ApiConfigRecording               = "ConfigRecording";
        public static string C9ApiStartStopReportAudioLevel     = "StartStopReportAudioLevel";
        public static string C9ApiMediaReportAck                = "MediaReportAck";
        public static string C9ApiSetOutputEqFilterGain         = "SetOutputEqFilterGain";
        /// <summary>
        /// Unlike every other value here, this one begins with a lower-case letter. An ordinal,
        /// case-sensitive string comparison against "SetIceDebug" would therefore not match it;
        /// match it exactly as written.
        /// </summary>
        public static string C9ApisetIceDebug                   = "setIceDebug";
        public static string C9ApiAddLocalUserId                = "AddLocalUserId";
        public static string C9ApiUpdateSfuSocketId             = "UpdateSfuSocketId";
        public static string C9ApiSetUDPPortRange               = "SetUDPPortRange";
        public static string C9ApiSetChannelMicMute             = "SetChannelMicMute";
        public static string C9ApiSetDialNumber                 = "SetDialNumber";
        public static string C9ApiSetAudioDevicePolicy          = "SetAudioDevicePolicy";
        public static string C9ApiSetTrasmitFilter              = "SetTrasmitFilter";
        public static string C9ApiStartReadingHidDevice         = "StartReadingHidDevice";
        public static string C9ApiSetTalkersForSfuHoot          = "SetTalkersForSfuHoot";
        public static string C9ApiPlayFileAsMicrophone          = "PlayFileAsMicrophone";
        public static string C9ApiSetLocalMonitor               = "SetLocalMonitor";
        public static string C9ApiConfigureQosService           = "ConfigureQosService";
        public static string C9ApiPlayTone                      = "PlayTone";
        public static string C9ApiPlayDtmfTone                  = "PlayDtmfTone";
        public static string C9ApiSetWebsocketHeartbeatSec      = "SetWebsocketHeartbeatSec";
        public static string C9ApiSetNetworkIgnorePrefixs       = "SetNetworkIgnorePrefixs";
        public static string C9ApiSetAudioRecordingSampleRate   = "SetAudioRecordingSampleRate";
        public static string C9ApiGetUsersStatus                = "GetUsersStatus";
        public static string C9ApiSetUserStatus                 = "SetUserStatus";
        public static string C9ApiSetFirmLineDefaultAudioDevice = "SetFirmLineDefaultAudioDevice";
        public static string C9ApiUpdateLocalUsers              = "UpdateLocalUsers";
        public static string C9ApiEnableActiveClientToggling    = "EnableActiveClientToggling";
        /// <summary>
        /// The two active-client names pair with Args classes that each carry an int state:
        /// InitialState when toggling is enabled, and State when it is set directly.
        /// </summary>
        public static string C9ApiSetActiveClientState          = "SetActiveClientState";

        // Flags
        public static UInt64 kEnableRtpExtensionMask                    = ((UInt64)1);
        /// <summary>
        /// Each mask is a single distinct bit. Across the block, bits 0 and 2 through 31 are each
        /// used exactly once, bit 1 is not used, and none of the masks reaches bits 32 to 63 of the
        /// UInt64. Masks combine by OR and are tested with AND. For example, kEnableDTLSMask |
        /// kEnable256GCMMask = 131072 + 65536 = 196608; (196608 &amp; kEnableDTLSMask) != 0 is
        /// true, while (196608 &amp; kEnableSfuMask), where kEnableSfuMask is 8388608, gives 0.
        /// </summary>
        public static UInt64 kEnableLowLatancyLocalAudioMask            = ((UInt64)1 << 5);
        public static UInt64 kEnableSSLLoadSystemCAMask                 = ((UInt64)1 << 2);
        public static UInt64 kEnableSSLIgnoreBadHostNameMask            = ((UInt64)1 << 3);
        public static UInt64 kEnablePrivateIpFilterMask                 = ((UInt64)1 << 4);
        public static UInt64 kDisableChannelAgcForCloseFieldMask        = ((UInt64)1 << 6);
        public static UInt64 kEnableRecordingForHootListenerMask        = ((UInt64)1 << 8);
        /// <summary>
        /// Declaration order does not follow bit order: this mask is bit 29 (536870912) although it
        /// sits among the low bits. Before reusing a bit, check the whole block rather than only
        /// the neighbouring lines.
        /// </summary>
        public static UInt64 kEnableAudioLevelExtForSfu                 = ((UInt64)1 << 29);
        public static UInt64 kEnableChannelizedRecordingMask            = ((UInt64)1 << 7);
        public static UInt64 kEnableCrashDumpMask                       = ((UInt64)1 << 9);
        public static UInt64 kEnableCrashDumpGuiMask                    = ((UInt64)1 << 10);
        public static UInt64 kIgnoreSoftwareNetworkAdapterMask          = ((UInt64)1 << 11);
        public static UInt64 kEnableSoReconnectMask                     = ((UInt64)1 << 12);
        public static UInt64 kEnableRingdownSoOptimzeMask               = ((UInt64)1 << 13);
        /// <summary>
        /// Bit 18 (262144) sits out of order between bits 13 and 14. It is distinct from
        /// kEnableDTLSMask (bit 17) and kEnableAggressiveJitterBufferMask (bit 19).
        /// </summary>
        public static UInt64 kEnableRelayOptimizeMask                   = ((UInt64)1 << 18);
        public static UInt64 kHideNeighborActivityMask                  = ((UInt64)1 << 14);
        public static UInt64 kEnableFirmLineMask                        = ((UInt64)1 << 15);
        public static UInt64 kEnable256GCMMask                          = ((UInt64)1 << 16);
        public static UInt64 kEnableDTLSMask                            = ((UInt64)1 << 17);
        public static UInt64 kEnableAggressiveJitterBufferMask          = ((UInt64)1 << 19);
        /// <summary>
        /// The cast binds before the shift, so the shift is done on a 64-bit unsigned value and
        /// yields 2147483648. Shifting an int 1 by 31 would instead produce the negative
        /// int.MinValue, which is why the cast appears on every mask.
        /// </summary>
        public static UInt64 kDisableNeighborOnHandset                  = ((UInt64)1 << 31);
        public static UInt64 kEnableGlobalMuteByGroupIDMask             = ((UInt64)1 << 20);
        public static UInt64 kEnableForceWebsocketMask                  = ((UInt64)1 << 21);
        public static UInt64 kEnableVADForConferenceMask                = ((UInt64)1 << 22);
        public static UInt64 kEnableSfuMask                             = ((UInt64)1 << 23);
        public static UInt64 kRequireRtcpMuxMask                        = ((UInt64)1 << 24);
        public static UInt64 kDisableDiffFirmLocalTransMask             = ((UInt64)1 << 25);
        public static UInt64 kEnableShoutdownSoOptimzeMask              = ((UInt64)1 << 26);
        public static UInt64 kEnableAutoConnectMask                     = ((UInt64)1 << 27);
        public static UInt64 kEnableSecureTurnInCitrixMask              = ((UInt64)1 << 28);
        /// <summary>
        /// Bit 30 is 1073741824. With bit 31 above, the block's highest mask is 2147483648. OR-ing
        /// every mask in the block sets all of bits 0 and 2 to 31.
        /// </summary>
        public static UInt64 kEnableFastDeviceFailureReportMask         = ((UInt64)1 << 30);

        // Service shutdown commands
        public static string kMediaServiceShutdown    = "Shutdown";
        /// <summary>
        /// All three shutdown commands hold the same text, "Shutdown". Comparing a received string
        /// with one of them therefore cannot show which service it was meant for; the recipient or
        /// channel it travels on must carry that distinction.
        /// </summary>
        public static string kLoggingServiceShutdown  = "Shutdown";
        public static string kRecordingServiceShutdown = "Shutdown";

        /// <summary>
        /// The Args classes are plain property holders with no constructors or validation. An unset
        /// property keeps its language default: 0 for int, double, float and UInt64, false for
        /// bool, and null for string, array, list and dictionary. A caller that omits a field sends
        /// that default, not an absent value.
        /// </summary>
        public class C9SetEnableNackArgs
        {
            public string VcName { get; set; }
            public bool   Enable { get; set; }
        }

        /// <summary>
        /// Ptt, Privacy, MuteMic and BoxOn are bools, while OnHold and Device are ints, so leaving
        /// Device unset selects device 0 rather than no device.
        /// </summary>
        public class C9ConnectToChArgs
        {
            public string Vcname  { get; set; }
            public bool   Ptt     { get; set; }
            public bool   Privacy { get; set; }
            /// <summary>
            /// OnHold is an int, not a bool like its neighbours, so it can carry values other than
            /// 0 and 1; nothing here restricts the range.
            /// </summary>
            public int    OnHold  { get; set; }
            public int    Device  { get; set; }
            public bool   MuteMic { get; set; }
            public bool   BoxOn   { get; set; }
        }

        public class C9EnableRecordingForChannelArgs
        {
            public string VcName  { get; set; }
            public bool   Enable  { get; set; }
        }

        public class C9CloseArgs
        {
            public string Reason { get; set; }
        }

        public class C9SendDtmfDigitsArgs
        {
            public string VcName { get; set; }
            public string Digit  { get; set; }
        }

        /// <summary>
        /// Type and Duration default to 0 if not set. No unit for Duration is fixed by this class.
        /// </summary>
        public class C9StartLoopbackTestArgs
        {
            public int    Type     { get; set; }
            public string StunUrl  { get; set; }
            public string User     { get; set; }
            public string Password { get; set; }
            public int    Duration { get; set; }
        }

        /// <summary>
        /// The Proxy fields are independent properties. Nothing here clears ProxyAddress, ProxyPort
        /// or the proxy credentials when UseProxy is false, so they hold whatever was assigned.
        /// </summary>
        public class C9LoginArgs
        {
            public string Url           { get; set; }
            public string UserName      { get; set; }
            public string GivenName     { get; set; }
            public string AuthToken     { get; set; }
            /// <summary>
            /// Uid and FirmId are ints, so identifiers above 2147483647 cannot be stored here; the
            /// string fields such as SessionId have no such limit.
            /// </summary>
            public int    Uid           { get; set; }
            public string SessionId     { get; set; }
            public string FirmName      { get; set; }
            public int    FirmId        { get; set; }
            public bool   IsRemote      { get; set; }
            public bool   UseProxy      { get; set; }
            public string ProxyAddress  { get; set; }
            public int    ProxyPort     { get; set; }
            public string ProxyUserName { get; set; }
            public string ProxyPassword { get; set; }
            public string UserStatus    { get; set; }
            public string UserVersion   { get; set; }
        }

        public class C9SetExtraMicGainArgs
        {
            public bool   Enable { get; set; }
            /// <summary>
            /// Boost is a double kept separate from Enable. Setting Boost alone leaves Enable
            /// false, and setting Enable alone leaves Boost at 0.
            /// </summary>
            public double Boost  { get; set; }
            public int    Device { get; set; }
        }

        public class C9SetJitterCapacityArgs
        {
            public int Capacity { get; set; }
        }

        public class C9StartChannelToneServiceArgs
        {
            public string Vcname    { get; set; }
            public string File      { get; set; }
            public int    Level     { get; set; }
            public int    Interval  { get; set; }
            /// <summary>
            /// ServerTime here is an int, whereas C9StartBeepToneServiceArgs.ServerTime is a
            /// UInt64. Copying a beep-tone time above 2147483647 into this field needs a narrowing
            /// conversion, which throws OverflowException in a checked context and wraps in an
            /// unchecked one.
            /// </summary>
            public int    ServerTime{ get; set; }
        }

        /// <summary>
        /// The single-channel form of a subscription. Its first three properties (string, string,
        /// double) have the same types as the first three tuple items in
        /// C9SubscribeToMultipleChArgs.VirtualChannels.
        /// </summary>
        public class C9SubscribeToChArgs
        {
            public string Vcname        { get; set; }
            public string Gid           { get; set; }
            public double Volume        { get; set; }
            public int    GlobalMute    { get; set; }
            public bool   Privacy       { get; set; }
            public bool   History       { get; set; }
            public bool   Recording     { get; set; }
            public bool   IsSfuTalker   { get; set; }
        }

        public class C9UnSubscribeFromChArgs
        {
            public string Vcname { get; set; }
        }

        public class C9SubscribeToMultipleChArgs
        {
            /// <summary>
            /// Each tuple is positional: Item1 to Item5 have no names, so the meaning of each slot
            /// rests on order alone. Json.NET writes a Tuple as an object with Item1 to Item5 keys.
            /// GlobalMute, Recording and Device are set once for the whole list, not per tuple.
            /// </summary>
            public IList<Tuple<string, string, double, bool, string>> VirtualChannels { get; set; }
            public int  GlobalMute  { get; set; }
            public int  Type        { get; set; }
            public bool Active      { get; set; }
            public bool Mic         { get; set; }
            public bool Recording   { get; set; }
            public int  Device      { get; set; }
        }

        public class C9SetMinimumPlayoutDelayArgs
        {
            public string VcName  { get; set; }
            public string Pid     { get; set; }
            public int    DelayMs { get; set; }
        }

        public class C9PlayWizardAudioClipArgs
        {
            public bool Enable { get; set; }
            public int  Device { get; set; }
        }

        public class C9SetPreConfigurationFlagArgs
        {
            /// <summary>
            /// Takes the OR of the k masks above; the field is a UInt64 like the masks, so the
            /// combined value is stored without conversion.
            /// </summary>
            public UInt64 Flags { get; set; }
        }

        public class C9ConnectToMultipleChArgs
        {
            /// <summary>
            /// This holds several names in one array, whereas C9ConnectToChArgs holds one Vcname.
            /// Ptt and Device apply to every name in the array. An empty array and a null array are
            /// different values that this class does not reconcile.
            /// </summary>
            public string[] Vcnames { get; set; }
            public bool     Ptt     { get; set; }
            public int      Device  { get; set; }
        }

        public class C9DisconnectFromChArgs
        {
            public string Vcname    { get; set; }
            /// <summary>
            /// ClearHold is the only option besides the name. Left unset, it is false.
            /// </summary>
            public bool   ClearHold { get; set; }
        }

        public class C9UnSetSharedObjectArgs
        {
            public string Vcname { get; set; }
        }

        public class C9SetPrivacyArgs
        {
            public string Vcname   { get; set; }
            /// <summary>
            /// C9SetPrivacyArgs carries no privacy on/off value, only the channel and a logging
            /// flag. The privacy state itself is part of C9ConnectToChArgs and C9SubscribeToChArgs.
            /// </summary>
            public bool   PrintLog { get; set; }
        }

        public class C9SetGlobalFirmMuteArgs
        {
            public string Vcname { get; set; }
            public bool   Mute   { get; set; }
        }

        public class C9SetCheckDistortionArgs
        {
            public bool   Enable     { get; set; }
            public int    FilterType { get; set; }
            /// <summary>
            /// Fc, Gain and Q are doubles with no range checks here. FilterType selects among
            /// values this class does not define.
            /// </summary>
            public double Fc         { get; set; }
            public double Gain       { get; set; }
            public double Q          { get; set; }
            public int    Device     { get; set; }
        }

        public class C9SendToPeerArgs
        {
            public string Vcname     { get; set; }
            public string RmtPid     { get; set; }
            /// <summary>
            /// RmtPid and RmtSocketId are separate strings, so a peer may be addressed by either or
            /// both. Data is an opaque string.
            /// </summary>
            public string RmtSocketId{ get; set; }
            public string Data       { get; set; }
        }

        public class C9SetMicVolumeArgs
        {
            public int Volume { get; set; }
            public int Device { get; set; }
        }

        public class C9SetUICallIDArgs
        {
            public string Vcname { get; set; }
            /// <summary>
            /// Ucid and UcTs are both strings. Any timestamp in UcTs keeps whatever text format the
            /// caller uses, with no parsing here.
            /// </summary>
            public string Ucid   { get; set; }
            public string UcTs   { get; set; }
        }

        public class C9SetAudioDeviceOptionsArgs
        {
            public int      Dev         { get; set; }
            /// <summary>
            /// The device is an int, and the options are an array of free-form strings, one entry
            /// per option, with no key/value structure imposed.
            /// </summary>
            public string[] AudioParams { get; set; }
        }

        public class C9SetChannelOutputVolumeArgs
        {
            public string Vcname  { get; set; }
            public double Volume  { get; set; }
        }

        public class C9SetMultipleChannelOutputVolumeArgs
        {
            /// <summary>
            /// Volumes here are float, while C9SetChannelOutputVolumeArgs.Volume is double. A
            /// double copied in is narrowed, for example 0.1 becomes about 0.100000001. Dictionary
            /// keys are unique: the indexer replaces an existing channel's volume, and Add throws
            /// ArgumentException on a duplicate name.
            /// </summary>
            public Dictionary<string, float> ChannelVolumeMap { get; set; }
        }

        public class C9SetBitrateControlArgs
        {
            public string VcName  { get; set; }
            public int    Mode    { get; set; }
            public int    Bitrate { get; set; }
        }

        public class C9SetOutputVolumePanArgs
        {
            public string Vcname { get; set; }
            /// <summary>
            /// Left and Right are separate doubles. Nothing here ties them together or limits them
            /// to any range.
            /// </summary>
            public double Left   { get; set; }
            public double Right  { get; set; }
        }

        public class C9SetSpeakerVolumeArgs
        {
            public int  Volume            { get; set; }
            public int  Device            { get; set; }
            /// <summary>
            /// Volume and Device are ints. UseHardwareVolume defaults to false when not set.
            /// </summary>
            public bool UseHardwareVolume { get; set; }
        }

        public class C9AddStunServerArgs
        {
            public string Url      { get; set; }
            public string Uname    { get; set; }
            public string Password { get; set; }
        }

        /// <summary>
        /// This has the same three string properties as C9AddStunServerArgs. Only the paired
        /// operation name distinguishes the two requests.
        /// </summary>
        public class C9AddSecureStunServerArgs
        {
            public string Url      { get; set; }
            public string Uname    { get; set; }
            public string Password { get; set; }
        }

        public class C9StartStopReportDeviceLevelArgs
        {
            public bool Start { get; set; }
            public int  Dev   { get; set; }
        }

        public class C9AddLocalUserNameArgs
        {
            public string Uname   { get; set; }
            /// <summary>
            /// AttenDB is an int, so attenuation is carried in whole decibels; C9AddLocalUserIdArgs
            /// uses the same field with an int Id instead of a name.
            /// </summary>
            public int    AttenDB { get; set; }
        }

        public class C9ReadCallStatisticsArgs
        {
            public string Vcname     { get; set; }
            public int    ReportType { get; set; }
            public bool   PrintLog   { get; set; }
        }

        public class C9SetDialNumberOnlyArgs
        {
            public string VcName { get; set; }
            public string Digit  { get; set; }
        }

        public class C9ConnectMulticastChArgs
        {
            public string              Vcname      { get; set; }
            public string              RemoteIP    { get; set; }
            public int                 RemotePort  { get; set; }
            public double              Volume      { get; set; }
            public string              Codec       { get; set; }
            public bool                IsTalker    { get; set; }
            public bool                Recording   { get; set; }
            /// <summary>
            /// Talkers maps int keys to strings, with at most one string per key. The same shape is
            /// used by C9SetTalkersForSfuHootArgs.Talkers.
            /// </summary>
            public Dictionary<int,string> Talkers  { get; set; }
            public int                 Device      { get; set; }
        }

        public class C9SetRecordingFileRotationArgs
        {
            public bool Enable   { get; set; }
            /// <summary>
            /// Interval stays at 0 if only Enable is set. This class does not fix its unit.
            /// </summary>
            public int  Interval { get; set; }
        }

        public class C9EnableBeepToneArgs
        {
            public int  Level         { get; set; }
            public bool LocalBeep     { get; set; }
            /// <summary>
            /// ButtonTypeMask is an int, so it can carry up to 32 bit flags; the masks for it are
            /// not the UInt64 k masks above.
            /// </summary>
            public int  ButtonTypeMask{ get; set; }
        }

        public class C9MoveToHandsetArgs
        {
            public string VcName { get; set; }
            public int    Device { get; set; }
        }

        public class C9SetGlobalStunServersArgs
        {
            /// <summary>
            /// Each server is a positional five-item tuple of four strings and a bool.
            /// ProbingIntervalSec applies to the whole list. Json.NET serializes each tuple with
            /// Item1 to Item5 keys.
            /// </summary>
            public IList<Tuple<string,string,string,string,bool>> Servers { get; set; }
            public int ProbingIntervalSec { get; set; }
        }

        public class C9PushToSignalArgs
        {
            public string VcName  { get; set; }
            public bool   Enable  { get; set; }
        }

        public class C9DisconnectMulticastChArgs
        {
            public string Vcname { get; set; }
        }

        public class C9ConfigSharedPortAllocArgs
        {
            public string Url      { get; set; }
            public int    Port     { get; set; }
            public string User     { get; set; }
            public string Password { get; set; }
        }

        public class C9StartBeepToneServiceArgs
        {
            public int    Duration    { get; set; }
            public int    Frequency   { get; set; }
            public int    Level       { get; set; }
            public int    Interval    { get; set; }
            /// <summary>
            /// ServerTime is a UInt64 here, unlike the int ServerTime in
            /// C9StartChannelToneServiceArgs, so it can hold values beyond 2147483647.
            /// </summary>
            public UInt64 ServerTime  { get; set; }
            public int    Device      { get; set; }
            /// <summary>
            /// RecOnly defaults to false when unset.
            /// </summary>
            public bool   RecOnly     { get; set; }
        }

        public class C9StopBeepToneServiceArgs
        {
            public int Device { get; set; }
        }

        /// <summary>
        /// The stop requests for beep tones and playback tones each carry only a device number.
        /// Leaving Device unset targets device 0.
        /// </summary>
        public class C9StopPlaybackTonesArgs
        {
            public int Device { get; set; }
        }

        public class C9PlaybackTonesArgs
        {
            public int Tone   { get; set; }
            public int Repeat { get; set; }
            public int Device { get; set; }
        }

        public class C9StopChToneServiceArgs
        {
            public string Vcname { get; set; }
        }

        public class C9UpdateBeepToneSysTimeArgs
        {
            /// <summary>
            /// Time is a UInt64 like C9StartBeepToneServiceArgs.ServerTime, so one can be assigned
            /// to the other without conversion.
            /// </summary>
            public UInt64 Time { get; set; }
        }

        public class C9UpdateSfuVcSetArgs
        {
            /// <summary>
            /// Carries the whole set of names at once as an array. Duplicates in the array are not
            /// removed by this class.
            /// </summary>
            public string[] Vcnames { get; set; }
        }

        public class C9ConfigRecordingArgs
        {
            public bool Enable { get; set; }
            public bool Stereo { get; set; }
            /// <summary>
            /// C9W is a bool flag used as it stands; Stereo and Enable are independent bools.
            /// </summary>
            public bool C9W    { get; set; }
        }

        public class C9StartStopReportAudioLevelArgs
        {
            public bool Start { get; set; }
            public int  Dev   { get; set; }
        }

        public class C9MediaReportAckArgs
        {
            /// <summary>
            /// Timestamp is a UInt64. This class does not fix its unit or epoch.
            /// </summary>
            public UInt64 Timestamp { get; set; }
        }

        public class C9SetOutputEqFilterGainArgs
        {
            public int EqPresent { get; set; }
            public int Device    { get; set; }
        }

        public class C9setIceDebugArgs
        {
            public string VcName { get; set; }
            public string Ctrl   { get; set; }
        }

        public class C9AddLocalUserIdArgs
        {
            public int Id      { get; set; }
            public int AttenDB { get; set; }
        }

        public class C9UpdateSfuSocketIdArgs
        {
            public string VcName { get; set; }
            public string Sid    { get; set; }
        }

        public class C9SetUDPPortRangeArgs
        {
            /// <summary>
            /// Min and Max accept any int values. Nothing in this class requires Min &lt;= Max or
            /// limits either to the UDP range of 0 to 65535, so the caller has to supply a
            /// consistent pair.
            /// </summary>
            public int Min { get; set; }
            public int Max { get; set; }
        }

        public class C9SetChannelMicMuteArgs
        {
            public string VcName { get; set; }
            public bool   Mute   { get; set; }
        }

        public class C9SetDialNumberArgs
        {
            public string VcName { get; set; }
            public string Digit  { get; set; }
        }

        public class C9SetAudioDevicePolicyArgs
        {
            /// <summary>
            /// This property starts with a lower-case letter, while Policy does not. A serializer
            /// that keeps member names as written, such as Json.NET by default, emits "device" and
            /// "Policy" as keys.
            /// </summary>
            public int device  { get; set; }
            public int Policy  { get; set; }
        }

        public class C9SetTrasmitFilterArgs
        {
            public bool   Enable     { get; set; }
            public int    FilterType { get; set; }
            /// <summary>
            /// TxType sits beside FilterType, and the filter's quality value is named QValue here,
            /// not Q as in C9SetCheckDistortionArgs. Code that copies between the two classes must
            /// map that name.
            /// </summary>
            public int    TxType     { get; set; }
            public double Fc         { get; set; }
            public double Gain       { get; set; }
            public double QValue     { get; set; }
        }

        public class C9StartReadingHidDeviceArgs
        {
            public int Device { get; set; }
        }

        public class C9SetTalkersForSfuHootArgs
        {
            public string                 Vcname    { get; set; }
            public Dictionary<int,string> Talkers   { get; set; }
        }

        public class C9PlayFileAsMicrophoneArgs
        {
            public bool   Start    { get; set; }
            public int    Device   { get; set; }
            public string FileName { get; set; }
            public bool   Loop     { get; set; }
            public bool   Mix      { get; set; }
            /// <summary>
            /// Vol is a double. Start, Loop and Mix are independent bools, so Loop and Mix keep
            /// their values even when Start is false.
            /// </summary>
            public double Vol      { get; set; }
        }

        public class C9SetLocalMonitorArgs
        {
            public bool Enable { get; set; }
            public int  Device { get; set; }
        }

        public class C9ConfigureQosServiceArgs
        {
            public int  Interval               { get; set; }
            public int  MaxReconnect           { get; set; }
            /// <summary>
            /// Interval and MaxReconnect are ints that default to 0. EnableDiscardDetection
            /// defaults to false.
            /// </summary>
            public bool EnableDiscardDetection { get; set; }
        }

        public class C9PlayToneArgs
        {
            public int Freq      { get; set; }
            public int Level     { get; set; }
            public int Duration  { get; set; }
            public int Direction { get; set; }
            public int Device    { get; set; }
        }

        public class C9PlayDtmfToneArgs
        {
            /// <summary>
            /// Digit is an int here, whereas C9SendDtmfDigitsArgs, C9SetDialNumberArgs and
            /// C9SetDialNumberOnlyArgs carry Digit as a string. Values passed between them need
            /// converting, and a string holding several characters has no int equivalent.
            /// </summary>
            public int Digit     { get; set; }
            public int Freq      { get; set; }
            public int Level     { get; set; }
            public int Duration  { get; set; }
            public int Direction { get; set; }
            public int Device    { get; set; }
        }

        public class C9SetWebsocketHeartbeatSecArgs
        {
            /// <summary>
            /// Interval is an int; the operation name C9ApiSetWebsocketHeartbeatSec is the only
            /// place a seconds unit appears.
            /// </summary>
            public int Interval { get; set; }
        }

        public class C9SetNetworkIgnorePrefixsArgs
        {
            /// <summary>
            /// Prefixs is a plain string array. This class does no validation or deduplication of
            /// its entries.
            /// </summary>
            public string[] Prefixs { get; set; }
        }

        public class C9SetAudioRecordingSampleRateArgs
        {
            /// <summary>
            /// SampleRate is an int with no set of allowed values enforced here.
            /// </summary>
            public int SampleRate { get; set; }
        }

        public class C9GetUsersStatusArgs
        {
            /// <summary>
            /// Both properties are lower-case, so a name-preserving serializer such as Json.NET by
            /// default emits "responseRef" and "userIds" as keys. This differs from the Pascal-case
            /// keys of most other Args classes.
            /// </summary>
            public string   responseRef { get; set; }
            public string[] userIds     { get; set; }
        }

        public class C9SetUserStatusArgs
        {
            /// <summary>
            /// The status is a free string, like C9LoginArgs.UserStatus; nothing here limits it to
            /// a fixed set.
            /// </summary>
            public string status { get; set; }
        }

        public class C9SetFirmLineDefaultAudioDeviceArgs
        {
            /// <summary>
            /// The lower-case property name is emitted as written by a name-preserving serializer,
            /// matching "device" in C9SetAudioDevicePolicyArgs.
            /// </summary>
            public int device { get; set; }
        }

        public class C9UpdateLocalUsersArgs
        {
            /// <summary>
            /// The map holds each user name once, with an int value per name. Adding a duplicate
            /// key with Add throws ArgumentException, while the indexer overwrites the existing
            /// value.
            /// </summary>
            public Dictionary<string, int> users { get; set; }
        }

        public class C9EnableActiveClientTogglingArgs
        {
            public bool Enable        { get; set; }
            /// <summary>
            /// InitialState and State in C9SetActiveClientStateArgs are both ints, so a value valid
            /// for one can be passed to the other without conversion.
            /// </summary>
            public int  InitialState  { get; set; }
        }

        public class C9SetActiveClientStateArgs
        {
            /// <summary>
            /// State defaults to 0 if not set, which is indistinguishable from an explicit 0.
            /// </summary>
            public int State { get; set; }
        }
    }
}

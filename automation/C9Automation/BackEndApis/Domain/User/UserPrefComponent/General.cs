/*
 * Maps the general user preference block to and from JSON with Newtonsoft, one property per key
 * named in its JsonProperty attribute. Primitive settings are nullable, so after deserialization
 * null marks a key that was absent or null, and null stays distinct from false or 0. Nested types
 * such as the voice recording option and the custom field list arrive as whole objects. No value
 * is checked or defaulted here; every number, string and flag is stored as the JSON carries it.
 */
namespace C9Automation.BackEndApis.Domain.User.UserPrefComponent
{
	using global::C9Automation.BackEndApis.Domain.CloudHub;
	using Newtonsoft.Json;
	using System;
	using System.Collections.Generic;

	public class General
	{
		#region Public Properties

		[JsonProperty("annotation")]
		public bool? Annotation { get; set; }

		[JsonProperty("appType")]
		public string AppType { get; set; }

		/// <summary>
		/// The name says seconds, but nothing here enforces a unit or range; a JSON number outside
		/// the int range fails deserialization.
		/// </summary>
		[JsonProperty("audioHistoryCallRecordShowTimeSec")]
		public int? AudioHistoryCallRecordShowTimeSec { get; set; }

		[JsonProperty("audioHistoryEnable")]
		public bool? AudioHistoryEnable { get; set; }

		[JsonProperty("audioHistoryMaxRecordTimeSec")]
		public int? AudioHistoryMaxRecordTimeSec { get; set; }

		/// <summary>
		/// Held as one string rather than a list; nothing here splits or parses it.
		/// </summary>
		[JsonProperty("autoSignalItems")]
		public string AutoSignalItems { get; set; }

		[JsonProperty("broadcastOpt")]
		public bool? BroadcastOpt { get; set; }

		[JsonProperty("clickToDial")]
		public int? ClickToDial { get; set; }

		[JsonProperty("colorScheme")]
		public string ColorScheme { get; set; }

		[JsonProperty("defaultIntercomDevice")]
		public int? DefaultIntercomDevice { get; set; }

		[JsonProperty("defaultPbxDevice")]
		public int? DefaultPbxDevice { get; set; }

		[JsonProperty("defaultRingDownDevice")]
		public int? DefaultRingDownDevice { get; set; }

		[JsonProperty("defaultShoutDownDevice")]
		public int? DefaultShoutDownDevice { get; set; }

		/// <summary>
		/// Typed int? like the other default device keys above, so it is written as a JSON number.
		/// </summary>
		[JsonProperty("defaultCloudDialToneDevice")]
		public int? DefaultCloudDialToneDevice { get; set; }
		[JsonProperty("defaultToHandset")]
		public bool? DefaultToHandset { get; set; }

		[JsonProperty("enableBroadcastStream")]
		public bool? EnableBroadcastStream { get; set; }

		[JsonProperty("enableButtonThrottle")]
		public bool? EnableButtonThrottle { get; set; }

		[JsonProperty("enableFastRecUploader")]
		public bool? EnableFastRecUploader { get; set; }

		[JsonProperty("enableFirmLine")]
		public bool? EnableFirmLine { get; set; }

		[JsonProperty("enableIM")]
		public bool? EnableIm { get; set; }

		[JsonProperty("enableSoftRelogin")]
		public bool? EnableSoftRelogin { get; set; }

		[JsonProperty("enableSoReconnect")]
		public bool? EnableSoReconnect { get; set; }

		[JsonProperty("enableSubscribeOpt")]
		public bool? EnableSubscribeOpt { get; set; }

		[JsonProperty("enableUserAudioBroadcast")]
		public bool? EnableUserAudioBroadcast { get; set; }

		[JsonProperty("entranceToneVolume")]
		public int? EntranceToneVolume { get; set; }

		[JsonProperty("globalMute")]
		public bool? GlobalMute { get; set; }

		[JsonProperty("hideNeighborActivity")]
		public bool? HideNeighborActivity { get; set; }

		[JsonProperty("hootPopUp")]
		public bool? HootPopUp { get; set; }

		[JsonProperty("icmDoNotDisturb")]
		public bool? IcmDoNotDisturb { get; set; }

		/// <summary>
		/// icmTonesVolume and the icmToneVolume key below are two distinct keys on two properties;
		/// setting one leaves the other untouched.
		/// </summary>
		[JsonProperty("icmTonesVolume")]
		public int? IcmTonesVolume { get; set; }

		[JsonProperty("icmToneVolume")]
		public int? IcmToneVolume { get; set; }

		[JsonProperty("icPopUp")]
		public bool? IcPopUp { get; set; }

		[JsonProperty("isCategoryEnabled")]
		public bool? IsCategoryEnabled { get; set; }

		[JsonProperty("isClickToCallEnabled")]
		public bool? IsClickToCallEnabled { get; set; }

		[JsonProperty("isHootTalker")]
		public bool? IsHootTalker { get; set; }

		[JsonProperty("isMultiPressEnabled")]
		public bool? IsMultiPressEnabled { get; set; }

		[JsonProperty("isRemote")]
		public bool? IsRemote { get; set; }

		[JsonProperty("limitInvitation")]
		public int? LimitInvitation { get; set; }

		[JsonProperty("maxButtonProfessionalLimit")]
		public int? MaxButtonProfessionalLimit { get; set; }

		[JsonProperty("maxButtons")]
		public int? MaxButtons { get; set; }

		[JsonProperty("maxButtonsPerBbPage")]
		public int? MaxButtonsPerBbPage { get; set; }

		[JsonProperty("maxShoutDownButtons")]
		public int? MaxShoutDownButtons { get; set; }

		[JsonProperty("maxShoutdownCount")]
		public int? MaxShoutdownCount { get; set; }

		[JsonProperty("newConnectionPeriod")]
		public int? NewConnectionPeriod { get; set; }

		/// <summary>
		/// The ring settings are plain strings, so any tone name is accepted without checking.
		/// </summary>
		[JsonProperty("offHookRing")]
		public string OffHookRing { get; set; }

		[JsonProperty("offHookRingTone")]
		public string OffHookRingTone { get; set; }

		[JsonProperty("onHookRing")]
		public string OnHookRing { get; set; }

		[JsonProperty("onHookRingTone")]
		public string OnHookRingTone { get; set; }

		[JsonProperty("privacy")]
		public string Privacy { get; set; }

		[JsonProperty("rdPopUp")]
		public bool? RdPopUp { get; set; }

		/// <summary>
		/// As an int, the largest value is 2,147,483,647 seconds, about 68 years; a larger JSON
		/// number fails deserialization.
		/// </summary>
		[JsonProperty("recordingFileExpiryInSeconds")]
		public int? RecordingFileExpiryInSeconds { get; set; }

		/// <summary>
		/// The C# name uses Uri while the key keeps URI; only the attribute string sets the key.
		/// </summary>
		[JsonProperty("recordingServerURI")]
		public string RecordingServerUri { get; set; }

		[JsonProperty("region")]
		public string Region { get; set; }

		[JsonProperty("sdPopUp")]
		public bool? SdPopUp { get; set; }

		[JsonProperty("sfuEnabled")]
		public bool? SfuEnabled { get; set; }

		[JsonProperty("spkrAutoConnectVc")]
		public string SpkrAutoConnectVc { get; set; }

		[JsonProperty("transcription")]
		public bool? Transcription { get; set; }

		[JsonProperty("transmitFilterEnable")]
		public bool? TransmitFilterEnable { get; set; }

		[JsonProperty("turnPortMultiplex")]
		public bool? TurnPortMultiplex { get; set; }

		[JsonProperty("uiVer")]
		public int? UiVer { get; set; }

		[JsonProperty("voiceRecordingAGC")]
		public bool? VoiceRecordingAgc { get; set; }

		[JsonProperty("voiceRecordingEncryption")]
		public bool? VoiceRecordingEncryption { get; set; }

		[JsonProperty("voiceRecordingScanSec")]
		public int? VoiceRecordingScanSec { get; set; }

		[JsonProperty("voiceRecordingStereo")]
		public bool? VoiceRecordingStereo { get; set; }

		[JsonProperty("channelizedRecording")]
		public bool? ChannelizedRecording { get; set; }

		[JsonProperty("warningToneEnabled")]
		public bool? WarningToneEnabled { get; set; }

		[JsonProperty("warningToneLocalNotificationEnabled")]
		public bool? WarningToneLocalNotificationEnabled { get; set; }

		[JsonProperty("icmBeepToneNotificationEnabled")]
		public bool? IcmBeepToneNotificationEnabled { get; set; }

		[JsonProperty("warningToneVolume")]
		public int? WarningToneVolume { get; set; }

		[JsonProperty("voiceRecording")]
		public bool? VoiceRecording { get; set; }

		/// <summary>
		/// Not marked with ?, unlike the neighbouring settings; a missing key leaves the property
		/// at its type's default.
		/// </summary>
		[JsonProperty("voiceRecordingOption")]
		public VoiceRecordingOption VoiceRecordingOption { get; set; }

		[JsonProperty("rememberDeviceOnHeldCalls")]
		public bool? RememberDeviceOnHeldCalls { get; set; }

		[JsonProperty("disableOnLockedScreen")]
		public bool? DisableOnLockedScreen { get; set; }

		[JsonProperty("autoStart")]
		public bool? AutoStart { get; set; }

		[JsonProperty("autoLogin")]
		public bool? AutoLogin { get; set; }

		[JsonProperty("alwaysOnTop")]
		public bool? AlwaysOnTop { get; set; }

		[JsonProperty("c2CScreenOpen")]
		public bool? C2CScreenOpen { get; set; }

		[JsonProperty("singleSoShout")]
		public bool? SingleSoShout { get; set; }

		[JsonProperty("singleSoRing")]
		public bool? SingleSoRing { get; set; }

		[JsonProperty("isCloudDialToneEnabled")]
		public bool? IsCloudDialToneEnabled { get; set; }

		[JsonProperty("dynamicIcmAutoAnswer")]
		public bool? DynamicIcmAutoAnswer { get; set; }

		[JsonProperty("dynamicIntercomReceiveCall")]
		public string DynamicIntercomReceiveCall { get; set; }

		[JsonProperty("certificatePinningValidationEnabled")]
		public bool? CertificatePinningValidationEnabled { get; set; }
		/// <summary>
		/// Read from the JSON date text by the serializer; how the time zone is kept depends on the
		/// serializer's date settings.
		/// </summary>
		[JsonProperty("lastViewedCallHistory")]
		public DateTime? LastViewedCallHistory { get; set; }

		/// <summary>
		/// Declared nullable, so an absent or null key leaves null.
		/// </summary>
		[JsonProperty("dialToneProducts")]
		public DialToneProducts? DialToneProducts { get; set; }

		[JsonProperty("maxPendingRecordingCount")]
		public int? MaxPendingRecordingCount { get; set; }

		[JsonProperty("ringDownRingToneMigrated")]
		public bool? RingDownRingToneMigrated { get; set; }

		[JsonProperty("expectedCloudHub")]
		public bool? ExpectedCloudHub { get; set; }

		[JsonProperty("enableVdiReconnect")]
		public bool? EnableVdiReconnect { get; set; }

		/// <summary>
		/// At the int limit of 2,147,483,647 ms this reaches about 24.8 days; nothing here relates
		/// it to keepAliveTimeoutMs below.
		/// </summary>
		[JsonProperty("keepAliveTimeMs")]
		public int? KeepAliveTimeMs { get; set; }

		[JsonProperty("keepAliveTimeoutMs")]
		public int? KeepAliveTimeoutMs { get; set; }

		/// <summary>
		/// Typed int? while most flags in this class are bool?, so it is written as a JSON number
		/// and not true/false.
		/// </summary>
		[JsonProperty("useModerateAec")]
		public int? UseModerateAec { get; set; }

		[JsonProperty("enableAudioLvlExtForSfu")]
		public bool? EnableAudioLvlExtForSfu { get; set; }

		[JsonProperty("enableEntranceTone")]
		public bool? EnableEntranceTone { get; set; }

		/// <summary>
		/// Declared nullable with the LatchingStatus type rather than bool?; an absent key leaves
		/// null.
		/// </summary>
		[JsonProperty("boxOnBehavior")]
		public LatchingStatus? BoxOnBehavior { get; set; }

		[JsonProperty("intercomMute")]
		public bool? IntercomMute { get; set; }

		[JsonProperty("enableRemoteActiveButtonFlashing")]
		public bool? EnableRemoteActiveButtonFlashing { get; set; }

		/// <summary>
		/// The p2p and p2g notification settings are plain strings on separate keys; the C# names
		/// capitalise P2P and P2G while the keys do not.
		/// </summary>
		[JsonProperty("p2pIntercomCallNotification")]
		public string P2PIntercomCallNotification { get; set; }

		[JsonProperty("p2gIntercomCallNotification")]
		public string P2GIntercomCallNotification { get; set; }

		/// <summary>
		/// An absent or null key leaves the list null rather than empty, so callers must check for
		/// null before iterating; an empty JSON array gives an empty list.
		/// </summary>
		[JsonProperty("customFields")]
		public List<CustomField> CustomFields { get; set; }

		/// <summary>
		/// Under default serializer settings, any JSON key in this block with no matching property
		/// is skipped on deserialization.
		/// </summary>
		[JsonProperty("enableAssignAllExtensions")]
		public bool? EnableAssignAllExtensions { get; set; }

		#endregion Public Properties
	}
}

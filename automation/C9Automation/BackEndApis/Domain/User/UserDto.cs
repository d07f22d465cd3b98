/*
 * Models a user record exchanged as JSON through Newtonsoft.Json and offers Duplicate to build a
 * second instance field by field. Each property maps to its wire name through JsonProperty.
 * Properties marked Required.AllowNull must appear in incoming JSON, though their value may be
 * null; otherwise deserialization fails. Many flag properties go through IusBooleanJsonConverter,
 * which writes them as 1 or 0 and reads back text forms such as "yes" or "n" as well as true,
 * false, 1 and 0. Most properties are nullable so an absent field stays null, while four plain
 * bool properties default to false.
 */
using System;
using System.Collections.Generic;
using C9Automation.Tools;
using Newtonsoft.Json;

namespace C9Automation.BackEndApis.Domain.User;

/// <summary>
/// Setters accept any value, including null and empty strings, without checks, so instances can be
/// built freely, set in any order, and then serialized.
/// </summary>
public class UserDto
{
	/// <summary>
	/// Absent or null id simply leaves this null; unlike the AllowNull properties, a missing key
	/// here is not an error.
	/// </summary>
	[JsonProperty("id")]
	public int? Id { get; set; }

	/// <summary>
	/// Required.AllowNull means the firstName key must be present in JSON being read, though its
	/// value may be null; a payload that omits the key makes Newtonsoft throw a
	/// JsonSerializationException. The same rule holds for every property below that carries
	/// AllowNull.
	/// </summary>
	[JsonProperty("firstName", Required = Required.AllowNull)]
	public string? FirstName { get; set; }

	[JsonProperty("lastName", Required = Required.AllowNull)]
	public string? LastName { get; set; }

	[JsonProperty("email", Required = Required.AllowNull)]
	public string? Email { get; set; }

	[JsonProperty("work")]
	public string? Work { get; set; }

	[JsonProperty("mobile")]
	public string? Mobile { get; set; }

	/// <summary>
	/// Held as long, unlike the int Id, so firm identifiers above 2,147,483,647 still deserialize
	/// without overflow.
	/// </summary>
	[JsonProperty("firmId")]
	public long? FirmId { get; set; }

	[JsonProperty("userName", Required = Required.AllowNull)]
	public string? UserName { get; set; }

	[JsonProperty("ssoAccess")]
	public SsoAccess? SsoAccess { get; set; }

	[JsonProperty("ssoUserName")]
	public string? SsoUserName { get; set; }

	[JsonProperty("usrStreet1", Required = Required.AllowNull)]
	public string? UsrStreet1 { get; set; }

	[JsonProperty("usrStreet2")]
	public string? UsrStreet2 { get; set; }

	[JsonProperty("usrCity", Required = Required.AllowNull)]
	public string? UsrCity { get; set; }

	[JsonProperty("usrState", Required = Required.AllowNull)]
	public string? UsrState { get; set; }

	[JsonProperty("usrCountry", Required = Required.AllowNull)]
	public string? UsrCountry { get; set; }

	[JsonProperty("usrZip")]
	public string? UsrZip { get; set; }

	/// <summary>
	/// The JSON key spells IP in capitals while the property uses Ip; only the JsonProperty string
	/// decides the key, so renaming the property is harmless but editing the string changes what is
	/// read and written. The value is an int, not a bool, and must be present on read.
	/// </summary>
	[JsonProperty("restrictByIP", Required = Required.AllowNull)]
	public int? RestrictByIp { get; set; }

	[JsonProperty("transcriptionEnabled")]
	public bool? TranscriptionEnabled { get; set; }

	[JsonProperty("skipEmailValidation")]
	public bool? SkipEmailValidation { get; set; }

	[JsonProperty("speechRecognitionEnabled")]
	public bool? SpeechRecognitionEnabled { get; set; }

	[JsonProperty("transcriptionModelContributor")]
	public bool? TranscriptionModelContributor { get; set; }

	/// <summary>
	/// IusBooleanJsonConverter reads the token as text, lowercases and trims it, and matches it: "
	/// Yes " becomes "yes" and gives true, "N" becomes "n" and gives false, and a number token 1
	/// gives "1" and so true. Anything else, such as null, falls back to a new JsonSerializer with
	/// default settings, not the caller's serializer. On write, true goes out as 1 and false as 0
	/// rather than JSON booleans.
	/// </summary>
	[JsonProperty("dynamicIntercomEnabled", Required = Required.AllowNull)]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? DynamicIntercomEnabled { get; set; }

	[JsonProperty("createdBy")]
	public string? CreatedBy { get; set; }

	[JsonProperty("billingTypeId")]
	public int? BillingTypeId { get; set; }

	/// <summary>
	/// The JSON key ends in capital ID, unlike the property name, so keep the string as it is when
	/// refactoring.
	/// </summary>
	[JsonProperty("billingFirmID")]
	public long? BillingFirmId { get; set; }

	/// <summary>
	/// Parsed from the JSON date by Newtonsoft's default date handling; a null or missing value
	/// leaves it null.
	/// </summary>
	[JsonProperty("billStart")]
	public DateTime? BillStart { get; set; }

	[JsonProperty("billStop")]
	public DateTime? BillStop { get; set; }

	[JsonProperty("salesPerson")]
	public string? SalesPerson { get; set; }

	[JsonProperty("salesPerson2")]
	public string? SalesPerson2 { get; set; }

	[JsonProperty("itContact")]
	public int? ItContact { get; set; }

	[JsonProperty("nonTradePos")]
	public int? NonTradePos { get; set; }

	[JsonProperty("userNotes")]
	public string? UserNotes { get; set; }

	[JsonProperty("createdOn")]
	public DateTime? CreatedOn { get; set; }

	[JsonProperty("roleId")]
	public long? RoleId { get; set; }

	[JsonProperty("tfEnable")]
	public bool? TfEnable { get; set; }

	[JsonProperty("allowedIp")]
	public string? AllowedIp { get; set; }

	[JsonProperty("portalOnlyAccess")]
	public bool? PortalOnlyAccess { get; set; }

	/// <summary>
	/// Uses the lenient converter without Required, so the key may be missing entirely and the
	/// value then stays null.
	/// </summary>
	[JsonProperty("enableHoots")]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? EnableHoots { get; set; }

	[JsonProperty("recordHootsOnListenOnlyMode", Required = Required.AllowNull)]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? RecordHootsOnListenOnlyMode { get; set; }

	[JsonProperty("noWelcomeEmails")]
	public bool? NoWelcomeEmails { get; set; }

	[JsonProperty("additionalEmailText")]
	public string? AdditionalEmailText { get; set; }

	[JsonProperty("ccEmail")]
	public string? CcEmail { get; set; }

	[JsonProperty("welcomeEmailAddresses")]
	public string? WelcomeEmailAddresses { get; set; }

	[JsonProperty("appType", Required = Required.AllowNull)]
	public ProductType? AppType { get; set; }

	[JsonProperty("voiceRecording", Required = Required.AllowNull)]
	public bool? VoiceRecording { get; set; }

	[JsonProperty("voiceRecordingOption")]
	public VoiceRecordingOption? VoiceRecordingOption { get; set; }

	[JsonProperty("channelizedRecording")]
	public bool? ChannelizedRecording { get; set; }

	/// <summary>
	/// Plain bool: an absent key leaves it false, and it is always written on serialization because
	/// there is no null state to skip.
	/// </summary>
	[JsonProperty("globalMute")]
	public bool GlobalMute { get; set; }

	[JsonProperty("c2c")]
	public int? C2C { get; set; }

	[JsonProperty("enableUserAudioBroadcast")]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? EnableUserAudioBroadcast { get; set; }

	[JsonProperty("maxButtons")]
	public int? MaxButtons { get; set; }

	[JsonProperty("privacy")]
	public int? Privacy { get; set; }

	/// <summary>
	/// Combines both rules: the key must be present, and its value may be null, a JSON boolean, 0
	/// or 1, or text such as "Y" or "no".
	/// </summary>
	[JsonProperty("warningToneEnabled", Required = Required.AllowNull)]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? WarningToneEnabled { get; set; }

	[JsonProperty("warningToneVolume")]
	public int? WarningToneVolume { get; set; }

	[JsonProperty("warningToneLocalNotificationEnabled")]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? WarningToneLocalNotificationEnabled { get; set; }

	[JsonProperty("icmBeepToneNotificationEnabled")]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? IcmBeepToneNotificationEnabled { get; set; }

	[JsonProperty("icmTonesVolume")]
	public int? IcmTonesVolume { get; set; }

	[JsonProperty("hootPopUp")]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? HootPopUp { get; set; }

	[JsonProperty("rememberDeviceOnHeldCalls", Required = Required.AllowNull)]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? RememberDeviceOnHeldCalls { get; set; }

	[JsonProperty("disableOnLockedScreen")]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? DisableOnLockedScreen { get; set; }

	[JsonProperty("limitInvitation", Required = Required.AllowNull)]
	public int? LimitInvitation { get; set; }

	[JsonProperty("audioHistoryEnable", Required = Required.AllowNull)]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? AudioHistoryEnable { get; set; }

	[JsonProperty("turnPortMultiplex", Required = Required.AllowNull)]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? TurnPortMultiplex { get; set; }

	[JsonProperty("intercomMute")]
	public bool? IntercomMute { get; set; }

	[JsonProperty("enableLocalRecording")]
	public int? EnableLocalRecording { get; set; }

	[JsonProperty("localRecordingUri")]
	public string? LocalRecordingUri { get; set; }

	[JsonProperty("recordingStorage")]
	public string? RecordingStorage { get; set; }

	[JsonProperty("enableEnhancedMetadata")]
	public int? EnableEnhancedMetadata { get; set; }

	[JsonProperty("voiceViaWebProxy", Required = Required.AllowNull)]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? VoiceViaWebProxy { get; set; }

	[JsonProperty("iceDebug")]
	public string? IceDebug { get; set; }

	[JsonProperty("autoHoldPbxEnabled")]
	public bool? AutoHoldPbxEnabled { get; set; }

	[JsonProperty("defaultToPrimary")]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? DefaultToPrimary { get; set; }

	[JsonProperty("outsideCallPrefix")]
	public string? OutsideCallPrefix { get; set; }

	[JsonProperty("positionalAudio")]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool? PositionalAudio { get; set; }

	[JsonProperty("dialToneProducts")]
	public DialToneProducts? DialToneProducts { get; set; }

	[JsonProperty("dynamicIntercomReceiveCall")]
	public string? DynamicIntercomReceiveCall { get; set; }

	[JsonProperty("p2pIntercomCallNotification")]
	public string? P2PIntercomCallNotification { get; set; }

	[JsonProperty("p2gIntercomCallNotification")]
	public string? P2GIntercomCallNotification { get; set; }

	/// <summary>
	/// Unlike the scalar fields, this list is passed through Duplicate in the copy method instead
	/// of being assigned directly.
	/// </summary>
	[JsonProperty("customFields")]
	public List<CustomField>? CustomFields { get; set; }

	[JsonProperty("offNet")]
	public bool? OffNet { get; set; }

	[JsonProperty("cloud9DialPlan")]
	public string? Cloud9DialPlan { get; set; }

	[JsonProperty("offnetDialPlan")]
	public string? OffnetDialPlan { get; set; }

	[JsonProperty("dialPlanRegion")]
	public string? DialPlanRegion { get; set; }

	[JsonProperty("systemId")]
	public int? SystemId { get; set; }

	[JsonProperty("sbcAddress")]
	public string? SbcAddress { get; set; }

	[JsonProperty("enabled")]
	public bool? Enabled { get; set; }

	[JsonProperty("linkedUser")]
	public bool? LinkedUser { get; set; }

	[JsonProperty("expectedCloudHub")]
	public bool? ExpectedCloudHub { get; set; }

	/// <summary>
	/// Nullable independently of RetentionPeriodUnits, so a record can carry a period with no units
	/// or the reverse.
	/// </summary>
	[JsonProperty("retentionPeriod")]
	public int? RetentionPeriod { get; set; }

	[JsonProperty("retentionPeriodUnits")]
	public RetentionPeriodUnits? RetentionPeriodUnits { get; set; }

	[JsonProperty("historicRetentionApply")]
	public bool? HistoricRetentionApply { get; set; }

	[JsonProperty("visibleExternal")]
	public bool? VisibleExternal { get; set; }

	[JsonProperty("leftHandsetAudioAdjustment")]
	public int? LeftHandsetAudioAdjustment { get; set; }

	[JsonProperty("rightHandsetAudioAdjustment")]
	public int? RightHandsetAudioAdjustment { get; set; }

	[JsonProperty("c9MobileEnabled")]
	public bool C9MobileEnabled { get; set; }

	/// <summary>
	/// The JSON key carries an is prefix that the property name drops; match on the string, not the
	/// property, when comparing payloads.
	/// </summary>
	[JsonProperty("isDialTonePlaybackToneEnabled")]
	public bool DialTonePlaybackToneEnabled { get; set; }

	/// <summary>
	/// Non-nullable and converted, so it is always written as 1 or 0 and defaults to false when the
	/// key is absent.
	/// </summary>
	[JsonProperty("shoutDownNotificationEnabled")]
	[JsonConverter(typeof(IusBooleanJsonConverter))]
	public bool ShoutDownNotificationEnabled { get; set; }

	/// <summary>
	/// Builds a new UserDto with one object initializer that names each property once. A property
	/// added to the class but not listed here stays at its default, null or false, in the result,
	/// so the list must grow with the class. Numbers, bools and the other typed values are assigned
	/// directly, while strings, DateTime values and CustomFields go through Duplicate calls.
	/// </summary>
	public UserDto Duplicate()
	{
		// The ?. operator skips Duplicate when the source value is null, so a null FirstName or
		// BillStart yields null in the copy rather than an exception. Nullable value types such as
		// Id and FirmId are copied by value through plain assignment.
		var user = new UserDto
		           {
			           Id = Id,
			           FirstName = FirstName?.Duplicate(),
			           LastName = LastName?.Duplicate(),
			           Email = Email?.Duplicate(),
			           Work = Work?.Duplicate(),
			           Mobile = Mobile?.Duplicate(),
			           FirmId = FirmId,
			           UserName = UserName?.Duplicate(),
			           SsoAccess = SsoAccess,
			           SsoUserName = SsoUserName?.Duplicate(),
			           UsrStreet1 = UsrStreet1?.Duplicate(),
			           UsrStreet2 = UsrStreet2?.Duplicate(),
			           UsrCity = UsrCity?.Duplicate(),
			           UsrState = UsrState?.Duplicate(),
			           UsrCountry = UsrCountry?.Duplicate(),
			           UsrZip = UsrZip?.Duplicate(),
			           RestrictByIp = RestrictByIp,
			           TranscriptionEnabled = TranscriptionEnabled,
			           SkipEmailValidation = SkipEmailValidation,
			           SpeechRecognitionEnabled = SpeechRecognitionEnabled,
			           TranscriptionModelContributor = TranscriptionModelContributor,
			           DynamicIntercomEnabled = DynamicIntercomEnabled,
			           CreatedBy = CreatedBy?.Duplicate(),
			           BillingTypeId = BillingTypeId,
			           BillingFirmId = BillingFirmId,
			           BillStart = BillStart?.Duplicate(),
			           BillStop = BillStop?.Duplicate(),
			           SalesPerson = SalesPerson?.Duplicate(),
			           SalesPerson2 = SalesPerson2?.Duplicate(),
			           ItContact = ItContact,
			           NonTradePos = NonTradePos,
			           UserNotes = UserNotes?.Duplicate(),
			           CreatedOn = CreatedOn?.Duplicate(),
			           RoleId = RoleId,
			           TfEnable = TfEnable,
			           AllowedIp = AllowedIp?.Duplicate(),
			           PortalOnlyAccess = PortalOnlyAccess,
			           EnableHoots = EnableHoots,
			           RecordHootsOnListenOnlyMode = RecordHootsOnListenOnlyMode,
			           NoWelcomeEmails = NoWelcomeEmails,
			           AdditionalEmailText = AdditionalEmailText?.Duplicate(),
			           CcEmail = CcEmail?.Duplicate(),
			           WelcomeEmailAddresses = WelcomeEmailAddresses?.Duplicate(),
			           AppType = AppType,
			           VoiceRecording = VoiceRecording,
			           VoiceRecordingOption = VoiceRecordingOption,
			           ChannelizedRecording = ChannelizedRecording,
			           GlobalMute = GlobalMute,
			           C2C = C2C,
			           EnableUserAudioBroadcast = EnableUserAudioBroadcast,
			           MaxButtons = MaxButtons,
			           Privacy = Privacy,
			           WarningToneEnabled = WarningToneEnabled,
			           WarningToneVolume = WarningToneVolume,
			           WarningToneLocalNotificationEnabled = WarningToneLocalNotificationEnabled,
			           IcmBeepToneNotificationEnabled = IcmBeepToneNotificationEnabled,
			           IcmTonesVolume = IcmTonesVolume,
			           HootPopUp = HootPopUp,
			           RememberDeviceOnHeldCalls = RememberDeviceOnHeldCalls,
			           DisableOnLockedScreen = DisableOnLockedScreen,
			           LimitInvitation = LimitInvitation,
			           AudioHistoryEnable = AudioHistoryEnable,
			           TurnPortMultiplex = TurnPortMultiplex,
			           IntercomMute = IntercomMute,
			           EnableLocalRecording = EnableLocalRecording,
			           LocalRecordingUri = LocalRecordingUri?.Duplicate(),
			           RecordingStorage = RecordingStorage?.Duplicate(),
			           EnableEnhancedMetadata = EnableEnhancedMetadata,
			           VoiceViaWebProxy = VoiceViaWebProxy,
			           IceDebug = IceDebug?.Duplicate(),
			           AutoHoldPbxEnabled = AutoHoldPbxEnabled,
			           DefaultToPrimary = DefaultToPrimary,
			           OutsideCallPrefix = OutsideCallPrefix?.Duplicate(),
			           PositionalAudio = PositionalAudio,
			           DialToneProducts = DialToneProducts,
			           DynamicIntercomReceiveCall = DynamicIntercomReceiveCall,
			           P2PIntercomCallNotification = P2PIntercomCallNotification,
			           P2GIntercomCallNotification = P2GIntercomCallNotification,
			           CustomFields = CustomFields?.Duplicate(),
			           OffNet = OffNet,
			           Cloud9DialPlan = Cloud9DialPlan?.Duplicate(),
			           OffnetDialPlan = OffnetDialPlan?.Duplicate(),
			           DialPlanRegion = DialPlanRegion?.Duplicate(),
			           SystemId = SystemId,
			           SbcAddress = SbcAddress?.Duplicate(),
			           Enabled = Enabled,
			           LinkedUser = LinkedUser,
			           ExpectedCloudHub = ExpectedCloudHub,
			           RetentionPeriod = RetentionPeriod,
			           RetentionPeriodUnits = RetentionPeriodUnits,
			           HistoricRetentionApply = HistoricRetentionApply,
			           VisibleExternal = VisibleExternal,
			           LeftHandsetAudioAdjustment = LeftHandsetAudioAdjustment,
			           RightHandsetAudioAdjustment = RightHandsetAudioAdjustment,
			           C9MobileEnabled = C9MobileEnabled,
			           DialTonePlaybackToneEnabled = DialTonePlaybackToneEnabled,
			           ShoutDownNotificationEnabled = ShoutDownNotificationEnabled
		           };

		// Members assigned without Duplicate, such as SsoAccess or DialToneProducts, get the same
		// value the source holds, which for a reference type means the same instance; changes
		// through one object would then show through the other.
		return user;
	}
}

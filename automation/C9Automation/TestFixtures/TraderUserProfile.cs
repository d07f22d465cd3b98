using System;
using System.Collections.Generic;
using System.Linq;
using C9Automation.BackEndApis.Domain.User;
using C9Automation.BackEndApis.ManagementApi.Domain.User;
using C9Automation.Tools;

namespace C9Automation.TestFixtures
{
    /// <summary>
    /// Each property left null means "not specified". The To*Dto builders then fill it from an
    /// existing user's data, if given, and otherwise from the shared defaults.
    /// </summary>
    public class TraderUserProfile : TestFixtureProfile<TraderUser, TraderUserProfile>
    {
        /// <summary>
        /// Built once per type and shared by every profile. CreatedBy therefore holds the OS user
        /// name read at type initialisation, for all later payloads.
        /// </summary>
        static UserDto _defaultUserDto = GetDefaultUserDto();

        /// <summary>
        /// The firm supplies FirmId in ToUserDto() and is used to resolve group ids in
        /// ToPersonalSettingsDto. ToUserDto(UserView) ignores it and takes the firm from the view.
        /// </summary>
        public TraderFirm Firm { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        
        public ProductType? ProductType { get; set; }
        public bool? RecordingEnabled { get; set; }
        public VoiceRecordingOption? RecordingOnDemandOption { get; set; }
        public PrivacySetting? PrivacySetting { get; set; }
        public RecordingStorage? RecordingStorage { get; set; }
        /// <summary>
        /// Only null counts as unset here, so an empty string is sent as it is rather than replaced
        /// by the default URI.
        /// </summary>
        public string LocalRecordingUri { get; set; }
        public bool? DynamicIntercomEnabled { get; set; }
        public bool? RememberDeviceOnHeldCalls { get; set; }
        public bool? WarningToneEnabled { get; set; }
        /// <summary>
        /// RetentionPeriod and RetentionPeriodUnit have no With* method in this class. The UserDto
        /// builders fill them from the profile or the defaults (4, Day) and never from an existing
        /// user.
        /// </summary>
        public int? RetentionPeriod { get; set; }
        public DialToneProducts? DialToneProduct { get; set; }
        public RetentionPeriodUnits? RetentionPeriodUnit { get; set; }
        public bool? AudioHistoryEnable { get; set; }
        public bool? Offnet { get; set; }
        /// <summary>
        /// A non-null dial plan replaces the default in both UserDto builders.
        /// ApplicationSettingsDto does not carry it.
        /// </summary>
        public string OffnetDialPlan { get; set; }
        /// <summary>
        /// The setter is private, so only Duplicate swaps in a new list. The group methods change
        /// this list in place. An empty list makes ToPersonalSettingsDto keep the existing group
        /// ids.
        /// </summary>
        public List<TraderGroups> GroupRefs { get; private set; } = new List<TraderGroups>();
        /// <summary>
        /// Public fields rather than properties, created empty so builders can read Contact.Email
        /// and Address values without null checks.
        /// </summary>
        public Contact Contact = new Contact();
        public Address Address = new Address();

        /// <summary>
        /// Contact, Address and the group list are copied, so chained changes on the copy leave the
        /// original profile unchanged. Firm is carried over as the same reference.
        /// </summary>
        public override TestFixtureProfile<TraderUser, TraderUserProfile> Duplicate()
        {
            // Nullable values and strings are assigned directly. OffnetDialPlan goes through ?. so
            // a null plan stays null on the copy.
            return new TraderUserProfile()
            {
                Firm = Firm,
                FirstName = FirstName,
                LastName = LastName,
                Contact = Contact.Duplicate(),
                Username = Username,
                Password = Password,
                Address = Address.Duplicate(),
                GroupRefs = GroupRefs.ToList(),
                ProductType = ProductType,
                RecordingEnabled = RecordingEnabled,
                RecordingOnDemandOption = RecordingOnDemandOption,
                PrivacySetting = PrivacySetting,
                RecordingStorage = RecordingStorage,
                LocalRecordingUri = LocalRecordingUri,
                DynamicIntercomEnabled = DynamicIntercomEnabled,
                RememberDeviceOnHeldCalls = RememberDeviceOnHeldCalls,
                WarningToneEnabled = WarningToneEnabled,
                RetentionPeriod = RetentionPeriod,
                DialToneProduct = DialToneProduct,
                RetentionPeriodUnit = RetentionPeriodUnit,
                AudioHistoryEnable = AudioHistoryEnable,
                Offnet = Offnet,
                OffnetDialPlan = OffnetDialPlan?.Duplicate()
            };
        }

        public TraderUserProfile WithUsername(string username)
        {
            return SetParameter((profile) => { profile.Username = username; });
        }

        public TraderUserProfile WithFirstName(string firstName)
        {
            return SetParameter((profile) => { profile.FirstName = firstName; });
        }

        public TraderUserProfile WithLastName(string lastName)
        {
            return SetParameter((profile) => { profile.LastName = lastName; });
        }

        public TraderUserProfile WithEmail(string email)
        {
            // Email is the only Contact value with a setter here. ToUserDto() sends it with no
            // fallback, so a new-user payload has a null email unless this is called.
            return SetParameter((profile) => { profile.Contact.Email = email; });
        }

        public TraderUserProfile WithPassword(string password)
        {
            return SetParameter((profile) => { profile.Password = password; });
        }

        public TraderUserProfile InFirm(TraderFirm firm)
        {
            return SetParameter((profile) => { profile.Firm = firm; });
        }

        /// <summary>
        /// Replaces any groups set so far with this single one.
        /// </summary>
        public TraderUserProfile InGroup(TraderGroups groupRef)
        {
            return SetParameter((profile) => { profile.GroupRefs.Clear(); profile.GroupRefs.Add(groupRef); });
        }

        /// <summary>
        /// Resolves the group to its reference through the fixture service, then replaces existing
        /// groups like the overload above.
        /// </summary>
        public TraderUserProfile InGroup(TraderGroup group)
        {
            // The lookup happens when this method is called, not when a payload is built.
            return InGroup(TestFixtureService.GetGroupRef(@group));
        }

        /// <summary>
        /// Appends without checking for duplicates, so adding the same group twice keeps both
        /// entries.
        /// </summary>
        public TraderUserProfile AlsoInGroup(TraderGroups groupRef)
        {
            return SetParameter((profile) => { profile.GroupRefs.Add(groupRef); });
        }

        /// <summary>
        /// Replaces the whole list. Called with no arguments, it leaves the profile with no groups.
        /// The profile builders then keep the existing user's group ids instead of clearing them.
        /// </summary>
        public TraderUserProfile InGroups(params TraderGroups[] groupRefs)
        {
            // Passing a null array, rather than no arguments, makes AddRange throw
            // ArgumentNullException inside the lambda.
            return SetParameter((profile) => { profile.GroupRefs.Clear(); profile.GroupRefs.AddRange(groupRefs); });
        }

        /// <summary>
        /// Appends all given refs. Duplicates are kept.
        /// </summary>
        public TraderUserProfile AlsoInGroups(params TraderGroups[] groupRefs)
        {
            return SetParameter((profile) => { profile.GroupRefs.AddRange(groupRefs); });
        }

        public TraderUserProfile WithProductType(ProductType productType)
        {
            return SetParameter((profile) => { profile.ProductType = productType; });
        }

        /// <summary>
        /// Passing false is the same as WithRecordingDisabled. Leaving it unset lets the payload
        /// builders fall back to existing or default values.
        /// </summary>
        public TraderUserProfile WithRecordingEnabled(bool enable = true)
        {
            return SetParameter((profile) => { profile.RecordingEnabled = enable; });
        }

        public TraderUserProfile WithRecordingDisabled()
        {
            return WithRecordingEnabled(false);
        }

        public TraderUserProfile WithRememberDeviceHeldCalls(bool enabled = true)
        {
            // When unset, ToUserDto() uses the default false. ToUserDto(UserView) falls back only
            // to the existing user's value, which may be null.
            return SetParameter((profile) => { profile.RememberDeviceOnHeldCalls = enabled; });
        }

        public TraderUserProfile WithRecordingOnDemandOption(VoiceRecordingOption recordingOption)
        {
            // ToUserDto(UserView) takes no recording option from the existing user, so an unset
            // value resets it to AlwaysOn. ToApplicationSettingsDto does the same.
            return SetParameter((profile) => { profile.RecordingOnDemandOption = recordingOption; });
        }

        public TraderUserProfile WithRecordingStorageSetTo(RecordingStorage recordingStorage)
        {
            // The enum is turned into a string with ToString() in every builder, replacing the
            // default string "CLOUD".
            return SetParameter((profile) => { profile.RecordingStorage = recordingStorage; });
        }

        public TraderUserProfile WithLocalRecordingUri(string localRecordingUri)
        {
            return SetParameter((profile) => { profile.LocalRecordingUri = localRecordingUri; });
        }

        public TraderUserProfile WithPrivacySetTo(PrivacySetting privacySetting)
        {
            // The enum's numeric value is sent as the Privacy integer. When unset, a new user gets
            // the default 0.
            return SetParameter((profile) => { profile.PrivacySetting = privacySetting; });
        }

        public TraderUserProfile WithDynamicIntercomEnabled(bool enabled = true)
        {
            return SetParameter((profile) => { profile.DynamicIntercomEnabled = enabled; });
        }

        public TraderUserProfile WithWarningToneEnabled(bool enabled = true)
        {
            // When unset, ToUserDto() writes the literal false and ToUserDto(UserView) writes the
            // default's WarningToneEnabled. Both are currently false.
            return SetParameter((profile) => { profile.WarningToneEnabled = enabled; });
        }

        public TraderUserProfile WithWarningToneDisabled()
        {
            return WithWarningToneEnabled(false);
        }

        public TraderUserProfile WithDialToneProductSetTo(DialToneProducts dialToneProduct)
        {
            // GetDefaultUserDto assigns no DialToneProducts, so the last fallback is whatever a
            // new UserDto holds for that property.
            return SetParameter((profile) => { profile.DialToneProduct = dialToneProduct; });
        }

        public TraderUserProfile WithAudioHistoryEnabled(bool enable = true)
        {
            return SetParameter((profile) => { profile.AudioHistoryEnable = enable; });
        }
        
        /// <summary>
        /// There is no counterpart to reset this. A duplicated profile keeps the flag.
        /// </summary>
        public TraderUserProfile AsOffnetUser()
        {
            return SetParameter((profile) => { profile.Offnet = true; });
        }

        public TraderUserProfile WithOffnetDialPlan(string offnetDialPlan)
        {
            // The string is stored as given. Only null counts as unset.
            return SetParameter((profile) => { profile.OffnetDialPlan = offnetDialPlan; });
        }

        /// <summary>
        /// Shared fallback values used when neither the profile nor an existing user supplies one.
        /// Changing a value here changes every fixture that does not set it.
        /// </summary>
        static UserDto GetDefaultUserDto()
        {
            // Called once by the static field initializer. Work and Mobile share one placeholder
            // number. RestrictByIp 0 becomes false in ToPersonalSettingsDto. UsrStreet2 and
            // OffnetDialPlan are not assigned, so fallbacks to them give the UserDto's initial
            // value.
            return new UserDto()
            {
                SkipEmailValidation = false,
                VisibleExternal = true,
                Work = "5555550100",
                Mobile = "5555550100",
                UsrStreet1 = "123 Example Street",
                UsrZip = "12345",
                UsrCity = "Springfield",
                UsrState = "Illinois",
                UsrCountry = "United States",
                AppType = global::C9Automation.BackEndApis.Domain.User.ProductType.Enterprise,
                RetentionPeriod = 4,
                RetentionPeriodUnits = RetentionPeriodUnits.Day,
                Privacy = 0,
                VoiceViaWebProxy = false,
                TurnPortMultiplex = false,
                RestrictByIp = 0,
                GlobalMute = false,
                LimitInvitation = 0,
                RememberDeviceOnHeldCalls = false,
                IcmTonesVolume = -64,
                IntercomMute = false,
                DynamicIntercomEnabled = true,
                SsoAccess = SsoAccess.DISABLED,
                CreatedBy = Environment.UserName,
                RecordHootsOnListenOnlyMode = false,
                NoWelcomeEmails = true,
                VoiceRecording = true,
                VoiceRecordingOption = VoiceRecordingOption.AlwaysOn,
                WarningToneEnabled = false,
                WarningToneVolume = -64,
                WarningToneLocalNotificationEnabled = false,
                IcmBeepToneNotificationEnabled = false,
                AudioHistoryEnable = false,
                LocalRecordingUri = "http://127.0.0.1:8080/api",
                RecordingStorage = "CLOUD",
                DynamicIntercomReceiveCall = "AutoSpeaker",
                P2PIntercomCallNotification = "AutoAnswer",
                P2GIntercomCallNotification = "AutoSpeaker",
                OffNet = false,
                ExpectedCloudHub = false,
                C9MobileEnabled = false,
                DialTonePlaybackToneEnabled = false,
                ShoutDownNotificationEnabled = false
            };
        }

        /// <summary>
        /// Builds a payload for a new user from this profile and the defaults only. Firm must be
        /// set, or Firm.Id throws NullReferenceException. Work and Mobile always come from the
        /// defaults, even when Contact has them.
        /// </summary>
        public UserDto ToUserDto()
        {
            // GroupRefs are not read here, so group membership cannot be set through this payload.
            // Example: a profile with only Firm and FirstName set gets RetentionPeriod 4 in Day
            // units, Privacy 0, VoiceRecording true with AlwaysOn, storage "CLOUD", and a null
            // UserName and Email.
            var userDto = new UserDto
            {
                FirmId = Firm.Id,
                SkipEmailValidation=_defaultUserDto.SkipEmailValidation,
                VisibleExternal = _defaultUserDto.VisibleExternal,
                FirstName = FirstName,
                LastName = LastName,
                Email = Contact.Email,
                UserName = Username,
                Work = _defaultUserDto.Work,
                Mobile = _defaultUserDto.Mobile,
                UsrStreet1 = Address.Street1 ?? _defaultUserDto.UsrStreet1,
                UsrStreet2 = Address.Street2 ?? _defaultUserDto.UsrStreet2,
                UsrZip = Address.Zip ?? _defaultUserDto.UsrZip,
                UsrCity = Address.City ?? _defaultUserDto.UsrCity,
                UsrState = Address.State ?? _defaultUserDto.UsrState,
                UsrCountry = Address.Country ?? _defaultUserDto.UsrCountry,
                AppType = ProductType ?? _defaultUserDto.AppType,
                RetentionPeriod = RetentionPeriod ?? _defaultUserDto.RetentionPeriod,
                RetentionPeriodUnits = RetentionPeriodUnit ?? _defaultUserDto.RetentionPeriodUnits,
                Privacy = PrivacySetting.HasValue ? (int?)PrivacySetting.Value : _defaultUserDto.Privacy,
                VoiceViaWebProxy = _defaultUserDto.VoiceViaWebProxy,
                TurnPortMultiplex = _defaultUserDto.TurnPortMultiplex,
                RestrictByIp = _defaultUserDto.RestrictByIp,
                GlobalMute = _defaultUserDto.GlobalMute,
                LimitInvitation = _defaultUserDto.LimitInvitation,
                DialToneProducts = DialToneProduct ?? _defaultUserDto.DialToneProducts,
                RememberDeviceOnHeldCalls = RememberDeviceOnHeldCalls ?? _defaultUserDto.RememberDeviceOnHeldCalls,
                IcmTonesVolume = _defaultUserDto.IcmTonesVolume,
                IntercomMute = _defaultUserDto.IntercomMute,
                DynamicIntercomEnabled =  DynamicIntercomEnabled ?? _defaultUserDto.DynamicIntercomEnabled,
                SsoAccess = _defaultUserDto.SsoAccess,
                CreatedBy = _defaultUserDto.CreatedBy,
                RecordHootsOnListenOnlyMode = _defaultUserDto.RecordHootsOnListenOnlyMode,
                NoWelcomeEmails = _defaultUserDto.NoWelcomeEmails,
                VoiceRecording = RecordingEnabled ?? _defaultUserDto.VoiceRecording,
                VoiceRecordingOption = RecordingOnDemandOption ?? _defaultUserDto.VoiceRecordingOption,
                WarningToneEnabled = WarningToneEnabled ?? false,
                WarningToneVolume = _defaultUserDto.WarningToneVolume,
                WarningToneLocalNotificationEnabled = _defaultUserDto.WarningToneLocalNotificationEnabled,
                IcmBeepToneNotificationEnabled = _defaultUserDto.IcmBeepToneNotificationEnabled,
                AudioHistoryEnable = AudioHistoryEnable ?? _defaultUserDto.AudioHistoryEnable,
                LocalRecordingUri = LocalRecordingUri ?? _defaultUserDto.LocalRecordingUri,
                RecordingStorage = RecordingStorage?.ToString() ?? _defaultUserDto.RecordingStorage,
                DynamicIntercomReceiveCall = _defaultUserDto.DynamicIntercomReceiveCall,
                P2PIntercomCallNotification = _defaultUserDto.P2PIntercomCallNotification,
                P2GIntercomCallNotification = _defaultUserDto.P2GIntercomCallNotification,
                OffNet = Offnet ?? _defaultUserDto.OffNet,
                OffnetDialPlan = OffnetDialPlan ?? _defaultUserDto.OffnetDialPlan,
                ExpectedCloudHub = _defaultUserDto.ExpectedCloudHub,
                C9MobileEnabled = _defaultUserDto.C9MobileEnabled,
                DialTonePlaybackToneEnabled = _defaultUserDto.DialTonePlaybackToneEnabled,
                ShoutDownNotificationEnabled = _defaultUserDto.ShoutDownNotificationEnabled,
            };

            return userDto;
        }
        
        /// <summary>
        /// Builds a full user payload on top of an existing user: a value set on this profile wins,
        /// then the value in userView, then the shared default. userView.PersonalSettings is read
        /// without a null check for FirmId, so it must be present even though later lines use ?. on
        /// it.
        /// </summary>
        public UserDto ToUserDto(UserView userView)
        {
            // Example for RestrictByIp: a view flag of true sends 1, false sends 0, and a missing
            // flag sends the default 0. ApplicationType, when present, is converted with
            // ToProductType before the default is tried. VoiceViaWebProxy, TurnPortMultiplex,
            // VoiceRecording and RememberDeviceOnHeldCalls have no default, so they are null when
            // ApplicationSettings is missing. Privacy and DialToneProduct are converted from the
            // view with ToPrivacyInt and ToDialToneProduct.
            var userDto = new UserDto
            {
                FirmId = userView.PersonalSettings.FirmId,
                SkipEmailValidation=_defaultUserDto.SkipEmailValidation,
                VisibleExternal = _defaultUserDto.VisibleExternal,
                FirstName = FirstName ?? userView.PersonalSettings?.FirstName,
                LastName = LastName ?? userView.PersonalSettings?.LastName,
                Email = Contact.Email ?? userView.PersonalSettings?.Contact?.Email,
                UserName = Username ?? userView.Username,
                Work = Contact.Work ?? userView.PersonalSettings?.Contact?.Work ?? _defaultUserDto.Work,
                Mobile = Contact.Mobile ?? userView.PersonalSettings?.Contact?.Mobile ?? _defaultUserDto.Mobile,
                UsrStreet1 = Address.Street1 ?? userView.PersonalSettings?.Address?.Street1 ?? _defaultUserDto.UsrStreet1,
                UsrStreet2 = Address.Street2 ?? userView.PersonalSettings?.Address?.Street2,
                UsrZip = Address.Zip ?? userView.PersonalSettings?.Address?.Zip ?? _defaultUserDto.UsrZip,
                UsrCity = Address.City ?? userView.PersonalSettings?.Address?.City ?? _defaultUserDto.UsrCity,
                UsrState = Address.State ?? userView.PersonalSettings?.Address?.State ?? _defaultUserDto.UsrState,
                UsrCountry = Address.Country ?? userView.PersonalSettings?.Address?.Country ?? _defaultUserDto.UsrCountry,
                AppType = ProductType ?? (userView.ApplicationSettings?.ApplicationType != null ? (ProductType?)userView.ApplicationSettings.ApplicationType.ToProductType() : null) ?? _defaultUserDto.AppType,
                RetentionPeriod = RetentionPeriod ?? _defaultUserDto.RetentionPeriod,
                RetentionPeriodUnits = RetentionPeriodUnit ?? _defaultUserDto.RetentionPeriodUnits,
                Privacy = PrivacySetting.HasValue ? (int?)PrivacySetting.Value : userView.ApplicationSettings?.Privacy?.ToPrivacyInt() ?? _defaultUserDto.Privacy,
                VoiceViaWebProxy = userView.ApplicationSettings?.VoiceViaWebProxy,
                TurnPortMultiplex = userView.ApplicationSettings?.TcpMultiplexing,
                RestrictByIp = userView.PersonalSettings?.RestrictAccessByIp != null ? userView.PersonalSettings?.RestrictAccessByIp == true ? 1 : 0 : _defaultUserDto.RestrictByIp,
                GlobalMute = userView.ApplicationSettings?.GlobalMute ?? _defaultUserDto.GlobalMute,
                LimitInvitation = _defaultUserDto.LimitInvitation,
                DialToneProducts = DialToneProduct ?? userView.ApplicationSettings?.DialToneProduct?.ToDialToneProduct() ?? _defaultUserDto.DialToneProducts, 
                RememberDeviceOnHeldCalls =  RememberDeviceOnHeldCalls ?? userView.ApplicationSettings?.RememberDeviceOnHeldCalls,
                IcmTonesVolume = _defaultUserDto.IcmTonesVolume,
                IntercomMute = _defaultUserDto.IntercomMute,
                DynamicIntercomEnabled =  DynamicIntercomEnabled ?? userView.ApplicationSettings?.DynamicIntercomEnabled ?? _defaultUserDto.DynamicIntercomEnabled,
                SsoAccess = _defaultUserDto.SsoAccess,
                RecordHootsOnListenOnlyMode = _defaultUserDto.RecordHootsOnListenOnlyMode,
                VoiceRecording = RecordingEnabled ?? userView.ApplicationSettings?.VoiceRecording,
                VoiceRecordingOption = RecordingOnDemandOption ?? _defaultUserDto.VoiceRecordingOption,
                WarningToneEnabled = WarningToneEnabled ?? _defaultUserDto.WarningToneEnabled,
                WarningToneVolume = _defaultUserDto.WarningToneVolume,
                WarningToneLocalNotificationEnabled = false,
                IcmBeepToneNotificationEnabled = false,
                AudioHistoryEnable = AudioHistoryEnable ?? _defaultUserDto.AudioHistoryEnable,
                LocalRecordingUri = LocalRecordingUri ?? userView.ApplicationSettings?.RecordingSettings?.LocalRecordingUri ?? _defaultUserDto.LocalRecordingUri,
                RecordingStorage = RecordingStorage?.ToString() ?? userView.ApplicationSettings?.RecordingSettings?.RecordingStorage ?? _defaultUserDto.RecordingStorage,
                DynamicIntercomReceiveCall = _defaultUserDto.DynamicIntercomReceiveCall,
                P2PIntercomCallNotification = _defaultUserDto.P2PIntercomCallNotification,
                P2GIntercomCallNotification = _defaultUserDto.P2GIntercomCallNotification,
                OffNet = Offnet ?? _defaultUserDto.OffNet,
                OffnetDialPlan = OffnetDialPlan ?? _defaultUserDto.OffnetDialPlan,
                ExpectedCloudHub = false,
                C9MobileEnabled = _defaultUserDto.C9MobileEnabled,
                DialTonePlaybackToneEnabled = _defaultUserDto.DialTonePlaybackToneEnabled,
                ShoutDownNotificationEnabled = _defaultUserDto.ShoutDownNotificationEnabled,
            };

            // Unlike ToUserDto(), this payload never assigns CreatedBy or NoWelcomeEmails, so they
            // keep the initial values of a new UserDto. It also writes
            // WarningToneLocalNotificationEnabled, IcmBeepToneNotificationEnabled and
            // ExpectedCloudHub as literal false.
            return userDto;
        }

        /// <summary>
        /// Builds personal settings, optionally over an existing user's. Firm must be set on the
        /// profile or present in personalSettings. If neither holds, the !.Value below throws
        /// InvalidOperationException.
        /// </summary>
        public PersonalSettingsDto ToPersonalSettingsDto(PersonalSettings personalSettings = null)
        {
            // Each group ref is resolved by GetFirm(firmId).GetGroup(ref).Id, and the firm is
            // looked up again for every ref. Example: firm id 7 with InGroups(a, b) gives two
            // lookups on firm 7 and GroupIds of the two group ids, in order. With no refs and
            // existing GroupIds [3, 5], a new list [3, 5] is sent. FirmName is always empty. The
            // Sso fields come only from personalSettings and are null without it.
            return new PersonalSettingsDto
            {
                FirstName = FirstName ?? personalSettings?.FirstName,
                LastName = LastName ?? personalSettings?.LastName,
                FirmName = "",
                FirmId = (Firm?.Id ?? personalSettings?.FirmId)!.Value,
                GroupIds = GroupRefs.Count > 0 ? GroupRefs.Select(gRef => TestFixtureService.GetFirm((Firm?.Id ?? personalSettings?.FirmId)!.Value).GetGroup(gRef).Id).ToList() : (personalSettings?.GroupIds ?? new List<long>()).ToList(),
                Contact = new ContactDto
                {
                    Email = Contact.Email ?? personalSettings?.Contact?.Email,
                    Mobile = Contact.Mobile ?? personalSettings?.Contact?.Mobile ?? _defaultUserDto.Mobile,
                    Work = Contact.Work ?? personalSettings?.Contact?.Work ?? _defaultUserDto.Work
                },
                Address = new AddressDto
                {
                    Street1 = Address.Street1 ?? personalSettings?.Address?.Street1 ?? _defaultUserDto.UsrStreet1,
                    Street2 = Address.Street2 ?? personalSettings?.Address?.Street2 ?? _defaultUserDto.UsrStreet2,
                    Zip = Address.Zip ?? personalSettings?.Address?.Zip ?? _defaultUserDto.UsrZip,
                    City = Address.City ?? personalSettings?.Address?.City ?? _defaultUserDto.UsrCity,
                    State = Address.State ?? personalSettings?.Address?.State ?? _defaultUserDto.UsrState,
                    Country = Address.Country ?? personalSettings?.Address?.Country ?? _defaultUserDto.UsrCountry
                },
                SsoEnabled = personalSettings?.SsoEnabled,
                SsoAccess = personalSettings?.SsoAccess,
                SsoUserName = personalSettings?.SsoUserName,
                RestrictAccessByIp = personalSettings?.RestrictAccessByIp ?? (_defaultUserDto.RestrictByIp != 0)
            }; 
        }
        
        /// <summary>
        /// Builds application settings mostly by copying the existing ones. Only recording URI,
        /// recording option and storage take values from this profile. With no applicationSettings,
        /// most fields are null.
        /// </summary>
        public ApplicationSettingsDto ToApplicationSettingsDto(ApplicationSettings applicationSettings = null)
        {
            // Profile fields other than those three, such as RecordingEnabled, Privacy and
            // DynamicIntercomEnabled, are ignored here. VoiceRecording falls back to the literal
            // true. An existing storage of null or "" is replaced with "CLOUD". BroadCastIds and
            // CustomFields are copied into new lists, so the DTO does not share list instances
            // with applicationSettings.
            return new ApplicationSettingsDto
            {
                VoiceRecording = applicationSettings?.VoiceRecording ?? true,
                RecordingSettings = new RecordingSettingsDto
                {
                    LocalRecordingBeepTone = applicationSettings?.RecordingSettings?.LocalRecordingBeepTone,
                    LocalRecordingUri = LocalRecordingUri ?? applicationSettings?.RecordingSettings?.LocalRecordingUri ?? _defaultUserDto.LocalRecordingUri,
                    RecordHootsOnListenOnlyMode = applicationSettings?.RecordingSettings?.RecordHootsOnListenOnlyMode,
                    RecordingBeepTone = applicationSettings?.RecordingSettings?.RecordingBeepTone,
                    RecordingOptions = (RecordingOnDemandOption ?? _defaultUserDto.VoiceRecordingOption).ToString(),
                    RecordingStorage = RecordingStorage?.ToString() ?? (string.IsNullOrEmpty(applicationSettings?.RecordingSettings?.RecordingStorage) is true ? _defaultUserDto.RecordingStorage : applicationSettings?.RecordingSettings?.RecordingStorage),
                },
                Transcription = applicationSettings?.Transcription,
                ClickToCallEnabled = applicationSettings?.ClickToCallEnabled,
                BroadcastEnabled = applicationSettings?.BroadcastEnabled,
                BroadCastIds = (applicationSettings?.BroadCastIds ?? new List<int>()).ToList(),
                DynamicIntercomEnabled = applicationSettings?.DynamicIntercomEnabled,
                Privacy = applicationSettings?.Privacy,
                GlobalMute = applicationSettings?.GlobalMute,
                RememberDeviceOnHeldCalls = applicationSettings?.RememberDeviceOnHeldCalls,
                IntercomToneVolume = applicationSettings?.IntercomToneVolume,
                VoiceViaWebProxy = applicationSettings?.VoiceViaWebProxy,
                CustomFields = (applicationSettings?.CustomFields ?? new List<CustomField>()).ToList(),
                VisibleExternal = applicationSettings?.VisibleExternal,
                DialplanRegion = applicationSettings?.DialplanRegion,
                C9DialPlan = applicationSettings?.C9DialPlan,
                LimitAcceptingInvitations = applicationSettings?.LimitAcceptingInvitations,
                TwoMinutePlayback = applicationSettings?.TwoMinutePlayback,
                VdiCloudhubWarnings = applicationSettings?.VdiCloudhubWarnings,
                IntercomMute = applicationSettings?.IntercomMute,
                TcpMultiplexing = applicationSettings?.TcpMultiplexing
            };
        }
    }
}

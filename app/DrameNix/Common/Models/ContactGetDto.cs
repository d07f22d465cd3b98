/*
 * Turns a contact JSON payload into a ContactInfo in two stages. Newtonsoft fills the record and
 * calls OnDeserialized, which runs Validate. Validate changes only an unsupported preferred-phone
 * value and otherwise just logs missing fields. AsContactInfo then replaces null strings and lists
 * with empty ones, filters the shared users and broadcasts, and casts the phone int to
 * PhoneNumberType. The static AsContactInfo is the public way into that conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Core;
using DrameNix.Common.Components.Logging;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace DrameNix.Common.Models
{
    /// <summary>
    /// Mutable record whose JSON names are set per property, so renaming a C# property does not
    /// change the wire format.
    /// </summary>
    public record ContactGetDto
    {
        [JsonProperty("lastModified")]
        public DateTime LastModified { get; set; }
        [JsonProperty("createdBy")]
        public string CreatedBy { get; set; }
        [JsonProperty("modifiedBy")]
        public string ModifiedBy { get; set; }
        [JsonProperty("firmShared")]
        public bool FirmShared { get; set; }
        [JsonProperty("dataVersion")]
        public int DataVersion { get; set; }
        [JsonProperty("sharedContactUsers")]
        public List<SharedContactUserDto> SharedContactUsers { get; set; }
        [JsonProperty("sharedContactGroups")]
        public List<SharedContactGroupDto> SharedContactGroups { get; set; }
        [JsonProperty("id")]
        public long Id { get; set; }
        [JsonProperty("firstName")]
        public string FirstName { get; set; }
        [JsonProperty("lastName")]
        public string LastName { get; set; }
        /// <summary>
        /// The payload key is "officePhone", but the value lands in BusinessPhone.
        /// </summary>
        [JsonProperty("officePhone")]
        public string BusinessPhone { get; set; }
        [JsonProperty("mobilePhone")]
        public string MobilePhone { get; set; }
        [JsonProperty("homePhone")]
        public string HomePhone { get; set; }
        [JsonProperty("defaultOutboundExtension")]
        public string DefaultOutboundExtension { get; set; }
        /// <summary>
        /// Kept as the raw int from the payload; Validate checks it and AsContactInfo casts it to
        /// PhoneNumberType.
        /// </summary>
        [JsonProperty("preferredPhone")]
        public int PreferredPhoneAsInt { get; set; }
        [JsonProperty("alwaysBoxOn")]
        public bool AlwaysBoxOn { get; set; }
        [JsonProperty("buttonLabel")]
        public string ButtonLabel { get; set; }
        [JsonProperty("boxOnGroupBroadcasts")]
        public List<string> BoxOnGroupBroadcasts { get; set; }
        [JsonProperty("firmId")]
        public int FirmId { get; set; }
        [JsonProperty("userName")]
        public string UserName { get; set; }
        [JsonProperty("version")]
        public int Version { get; set; }
        [JsonProperty("messageVersion")]
        public int MessageVersion { get; set; }

        /// <summary>
        /// Newtonsoft invokes this after all properties are populated, so Validate sees the final
        /// values.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            Validate();
        }

        /// <summary>
        /// Only the preferred-phone check changes state; every other check just logs. The
        /// empty-string defaults its messages mention are applied later by AsContactInfo.
        /// </summary>
        private void Validate()
        {
            // For example, if the payload holds 99 and no PhoneNumberType member has that value, a
            // warning is logged and the field is reset to None. The later cast then always yields
            // a defined member.
            if (!Enum.IsDefined(typeof(PhoneNumberType), PreferredPhoneAsInt))
            {
                LogService.Instance.Warn(
                    $"Contact for user {UserName} has PreferredPhone int value of {PreferredPhoneAsInt} which is not supported, will default to {PhoneNumberType.None}");
                PreferredPhoneAsInt = (int)PhoneNumberType.None;
            }

            // IsNullOrWhiteSpace also flags whitespace-only values. AsContactInfo's ?? replaces
            // only null, so a whitespace CreatedBy is logged here but passed through unchanged.
            if (string.IsNullOrWhiteSpace(CreatedBy))
            {
                LogService.Instance.Warn(
                    $"Contact for user {UserName} has a null CreatedBy value, will default to an empty string");
            }

            if (string.IsNullOrWhiteSpace(ModifiedBy))
            {
                LogService.Instance.Warn(
                    $"Contact for user {UserName} has a null ModifiedBy value, will default to an empty string");
            }

            if (string.IsNullOrWhiteSpace(FirstName))
            {
                LogService.Instance.Info(
                    $"Contact for user {UserName} has a null FirstName value, will default to an empty string");
            }

            if (string.IsNullOrWhiteSpace(LastName))
            {
                LogService.Instance.Info(
                    $"Contact for user {UserName} has a null LastName value, will default to an empty string");
            }

            // Logs only when all three numbers are blank; a single usable number suppresses the
            // message.
            if (string.IsNullOrWhiteSpace(BusinessPhone) && string.IsNullOrWhiteSpace(MobilePhone) && string.IsNullOrWhiteSpace(HomePhone))
            {
                LogService.Instance.Info(
                    $"Contact for user {UserName} has no valid phone numbers");
            }
        }

        /// <summary>
        /// Every null string becomes string.Empty and every null list becomes an empty list, so
        /// consumers of ContactInfo need no null checks on these members.
        /// </summary>
        private ContactInfo AsContactInfo()
        {
            // Shared users whose Username equals CreatedBy are dropped, so the creator never
            // appears among SharedToUsers. Blank entries are removed from BoxOnGroupBroadcasts.
            return new ContactInfo
            {
                LastModified = LastModified,
                CreatedBy = CreatedBy ?? string.Empty,
                ModifiedBy = ModifiedBy ?? string.Empty,
                FirmShared = FirmShared,
                DataVersion = DataVersion,
                SharedToUsers = SharedContactUsers?.Where(x => x.Username != CreatedBy).Select(SharedContactUserDto.AsSharedContactUser).ToList() ?? [],
                SharedToGroups = SharedContactGroups?.Select(SharedContactGroupDto.AsSharedContactGroup).ToList() ?? [],
                Id = Id,
                FirstName = FirstName ?? string.Empty,
                LastName = LastName ?? string.Empty,
                BusinessPhone = BusinessPhone ?? string.Empty,
                MobilePhone = MobilePhone ?? string.Empty,
                HomePhone = HomePhone ?? string.Empty,
                DefaultOutboundExtension = DefaultOutboundExtension ?? string.Empty,
                PreferredPhoneType = (PhoneNumberType)PreferredPhoneAsInt,
                AlwaysBoxOn = AlwaysBoxOn,
                ButtonLabel = ButtonLabel ?? string.Empty,
                BoxOnGroupBroadcasts = BoxOnGroupBroadcasts?.Where(x => !string.IsNullOrWhiteSpace(x)).ToList() ?? [],
                FirmId = FirmId,
                UserName = UserName ?? string.Empty,
                Version = Version,
                MessageVersion = MessageVersion
            };
        }

        /// <summary>
        /// Static wrapper that exposes the private conversion, for example as a method group. A
        /// null contactGet throws NullReferenceException.
        /// </summary>
        public static ContactInfo AsContactInfo(ContactGetDto contactGet)
        {
            return contactGet.AsContactInfo();
        }
    }
}

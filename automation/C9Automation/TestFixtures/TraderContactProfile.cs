/*
 * Collects the settings for a trader contact fixture through chainable With and Shared methods,
 * and turns them into the two shapes the back end works with: a SharedContactDto for creating the
 * contact, and a DrariRia Contact merged with the details the back end returned. Every setter
 * passes a lambda to the inherited SetParameter and returns the profile it gets back, so calls can
 * be chained. Firm, owner, user and group values are held as enum keys. They are resolved through
 * TestFixtureService only when a DTO is built, so those fixtures must be registered by then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9Automation.TestFixtures;
using C9Automation.Tools;

namespace C9Automation.TestFixtures
{
    public class TraderContactProfile : TestFixtureProfileOnPageWithButton<TraderContact, TraderContactProfile>
    {
        /// <summary>
        /// Owner key. ToContact takes the user name from it and, when FirmRef is unset, the firm
        /// too.
        /// </summary>
        internal TraderUsers? UserRef { get; set; }
        internal TraderFirms? FirmRef { get; set; }

        internal string ButtonLabel { get; set; }
        internal string FirstName { get; set; }
        internal string LastName { get; set; }
        internal string Username { get; set; }
        internal string MobilePhone { get; set; }
        internal string OfficePhone { get; set; }
        internal string HomePhone { get; set; }
        /// <summary>
        /// Left null unless set. ToSharedContactDto then sends the enum's default, whose int value
        /// is 0, and ToContact falls back to the back end's value.
        /// </summary>
        internal PhoneType? PreferredPhone { get; set; }
        /// <summary>
        /// Starts false rather than null. Every Shared and AlsoShared method resets it to false,
        /// while SharedWithFirm sets it either way.
        /// </summary>
        internal bool? FirmShared { get; set; } = false;
        /// <summary>
        /// Starts enabled. WithDefaultOutboundExtension and AlwaysBoxOnEnabled also set it to true.
        /// </summary>
        internal bool SpeedDialEnabled { get; set; } = true;
        internal string DefaultOutboundExtension { get; set; }
        internal bool? AlwaysBoxOn { get; set; }
        /// <summary>
        /// Users and Groups start empty, and empty lists are sent as null by ToSharedContactDto.
        /// </summary>
        internal List<TraderUsers> Users { get; set; } = new List<TraderUsers>();
        internal List<TraderGroups> Groups { get; set; } = new List<TraderGroups>();


        /// <summary>
        /// Enum, enum-key and bool fields are assigned as they are, and strings go through the
        /// Duplicate extension. The Users and Groups entries are added to the copy's lists after
        /// the base class has built it.
        /// </summary>
        public override TestFixtureProfile<TraderContact, TraderContactProfile> Duplicate()
        {
            var profile = (TraderContactProfile)base.Duplicate();
            profile.FirmRef = FirmRef;
            profile.UserRef = UserRef;
            profile.ButtonLabel = ButtonLabel?.Duplicate();
            profile.FirstName = FirstName?.Duplicate();
            profile.LastName = LastName?.Duplicate();
            profile.Username = Username?.Duplicate();
            profile.MobilePhone = MobilePhone?.Duplicate();
            profile.OfficePhone = OfficePhone?.Duplicate();
            profile.HomePhone = HomePhone?.Duplicate();
            profile.PreferredPhone = PreferredPhone;
            profile.FirmShared = FirmShared;
            profile.SpeedDialEnabled = SpeedDialEnabled;
            profile.DefaultOutboundExtension = DefaultOutboundExtension?.Duplicate();
            profile.AlwaysBoxOn = AlwaysBoxOn;
            profile.Users.AddRange(Users);
            profile.Groups.AddRange(Groups);
            return profile;
        }

        public TraderContactProfile InFirm(TraderFirms firmRef)
        {
            return SetParameter(profile => profile.FirmRef = firmRef);
        }

        /// <summary>
        /// Converts the firm object to its registered key, so the firm must already be registered
        /// in TestFixtureService.
        /// </summary>
        public TraderContactProfile InFirm(TraderFirm firm)
        {
            return InFirm(TestFixtureService.GetFirmRef(firm));
        }

        public TraderContactProfile WithOwner(TraderUsers userRef)
        {
            return SetParameter(profile => profile.UserRef = userRef);
        }

        /// <summary>
        /// Converts the user object to its registered key, so the user must already be registered
        /// in TestFixtureService.
        /// </summary>
        public TraderContactProfile WithOwner(TraderUser user)
        {
            return WithOwner(TestFixtureService.GetUserRef(user));
        }

        public TraderContactProfile WithButtonLabel(string buttonLabel)
        {
            return SetParameter(profile => profile.ButtonLabel = buttonLabel);
        }

        public TraderContactProfile WithName(string firstName, string lastName)
        {
            return SetParameter(profile =>
            {
                profile.FirstName = firstName;
                profile.LastName = lastName;
            });
        }

        public TraderContactProfile WithFirstName(string firstName)
        {
            return SetParameter(profile => profile.FirstName = firstName);
        }

        public TraderContactProfile WithLastName(string lastName)
        {
            return SetParameter(profile => profile.LastName = lastName);
        }

        public TraderContactProfile WithOfficePhoneNumber(string officePhoneNumber)
        {
            return SetParameter(profile => profile.OfficePhone = officePhoneNumber);
        }

        public TraderContactProfile WithMobilePhoneNumber(string mobilePhoneNumber)
        {
            return SetParameter(profile => profile.MobilePhone = mobilePhoneNumber);
        }

        public TraderContactProfile WithHomePhoneNumber(string homePhoneNumber)
        {
            return SetParameter(profile => profile.HomePhone = homePhoneNumber);
        }

        public TraderContactProfile WithPreferredPhoneNumber(PhoneType phoneType)
        {
            return SetParameter(profile => profile.PreferredPhone = phoneType);
        }

        public TraderContactProfile WithSpeedDial(bool enable = true)
        {
            return SetParameter(profile => profile.SpeedDialEnabled = enable);
        }

        public TraderContactProfile WithoutSpeedDial()
        {
            return WithSpeedDial(false);
        }

        /// <summary>
        /// Also sets SpeedDialEnabled to true, overriding any earlier WithoutSpeedDial in the
        /// chain.
        /// </summary>
        public TraderContactProfile WithDefaultOutboundExtension(string defaultOutboundExtension)
        {
            return SetParameter(profile =>
            {
                profile.SpeedDialEnabled = true;
                profile.DefaultOutboundExtension = defaultOutboundExtension;
            });
        }

        /// <summary>
        /// Like WithDefaultOutboundExtension, this forces speed dial on. Passing false still
        /// enables speed dial while setting AlwaysBoxOn to false.
        /// </summary>
        public TraderContactProfile AlwaysBoxOnEnabled(bool enabled = true)
        {
            return SetParameter(profile =>
            {
                profile.SpeedDialEnabled = true;
                profile.AlwaysBoxOn = enabled;
            });
        }


        /// <summary>
        /// Replaces the user list rather than appending, and turns firm-wide sharing off. For
        /// example, SharedWithUsers(A) followed by SharedWithUsers(B) leaves only B, whereas
        /// AlsoSharedWithUsers(B) would leave A and B.
        /// </summary>
        public TraderContactProfile SharedWithUsers(params TraderUsers[] userRefs)
        {
            return SetParameter(profile =>
            {
                profile.FirmShared = false;
                profile.Users.Clear();
                profile.Users.AddRange(userRefs);
            });
        }

        /// <summary>
        /// Maps each user object to its registered key through TestFixtureService.GetUserRef before
        /// delegating.
        /// </summary>
        public TraderContactProfile SharedWithUsers(params TraderUser[] users)
        {
            return SharedWithUsers(users.Select(TestFixtureService.GetUserRef).ToArray());
        }

        /// <summary>
        /// Appends without removing earlier entries, so a key given twice is kept twice.
        /// </summary>
        public TraderContactProfile AlsoSharedWithUsers(params TraderUsers[] userRefs)
        {
            return SetParameter(profile =>
            {
                profile.FirmShared = false;
                profile.Users.AddRange(userRefs);
            });
        }

        public TraderContactProfile AlsoSharedWithUsers(params TraderUser[] users)
        {
            return AlsoSharedWithUsers(users.Select(TestFixtureService.GetUserRef).ToArray());
        }

        /// <summary>
        /// Group counterpart of SharedWithUsers: it replaces the group list and clears firm
        /// sharing, leaving Users untouched.
        /// </summary>
        public TraderContactProfile SharedWithGroups(params TraderGroups[] groupRefs)
        {
            return SetParameter(profile =>
            {
                profile.FirmShared = false;
                profile.Groups.Clear();
                profile.Groups.AddRange(groupRefs);
            });
        }

        public TraderContactProfile SharedWithGroups(params TraderGroup[] groups)
        {
            return SharedWithGroups(groups.Select(TestFixtureService.GetGroupRef).ToArray());
        }

        /// <summary>
        /// Appends to Groups and clears firm sharing, keeping the groups set earlier.
        /// </summary>
        public TraderContactProfile AlsoSharedWithGroups(params TraderGroups[] groupRefs)
        {
            return SetParameter(profile =>
            {
                profile.FirmShared = false;
                profile.Groups.AddRange(groupRefs);
            });
        }

        public TraderContactProfile AlsoSharedWithGroups(params TraderGroup[] groups)
        {
            return AlsoSharedWithGroups(groups.Select(TestFixtureService.GetGroupRef).ToArray());
        }

        /// <summary>
        /// Changes only the flag, so the user and group lists built earlier are kept.
        /// </summary>
        public TraderContactProfile SharedWithFirm(bool enabled = true)
        {
            return SetParameter(profile => profile.FirmShared = enabled);
        }

        public TraderContactProfile NotSharedWithFirm()
        {
            return SharedWithFirm(false);
        }


        /// <summary>
        /// Copies the names, phones and sharing settings from the profile. Group and user keys are
        /// resolved to back-end IDs through TestFixtureService, so every key must already be
        /// registered. ButtonLabel, DefaultOutboundExtension, AlwaysBoxOn and SpeedDialEnabled are
        /// not sent here.
        /// </summary>
        internal global::C9Automation.BackEndApis.Domain.SharedContact.SharedContactDto ToSharedContactDto()
        {
            var contactDto = new global::C9Automation.BackEndApis.Domain.SharedContact.SharedContactDto
            {
                FirstName = FirstName,
                LastName = LastName,
                OfficePhone = OfficePhone,
                MobilePhone = MobilePhone,
                HomePhone = HomePhone,
                PreferredPhone = (int)PreferredPhone.GetValueOrDefault(),
                FirmShared = FirmShared,
                SharedGroupIds = Groups.Any() ? Groups.Select(groupRef => (int)TestFixtureService.GetGroup(groupRef).Id).Select(groupId => (long)groupId).ToList() : null,
                SharedUserIds = Users.Any() ? Users.Select(userRef => (int)TestFixtureService.GetUser(userRef).Id).ToList() : null
            };
            return contactDto;
        }


        /// <summary>
        /// Builds the expected contact by preferring each profile value, then the value in the back
        /// end's contact, then an empty string. For example, a null FirstName with
        /// contact.FirstName "Ann" gives "Ann", and both null give "". DefaultOutboundExtension,
        /// AlwaysBoxOn and ButtonLabel come only from the profile, and contact.Id must have a
        /// value.
        /// </summary>
        internal DrariRia.Dto.Contact ToContact(global::C9Automation.BackEndApis.Domain.SharedContact.SharedContactWithDetails contact)
        {
            // The owner is resolved only when UserRef is set.
            var user = UserRef.HasValue ? TestFixtureService.GetUser(UserRef.Value) : null;
            // The firm comes from FirmRef when set, and otherwise from the owner's firm.
            var firm = FirmRef.HasValue ? TestFixtureService.GetFirm(FirmRef.Value) : user?.Firm;

            var contactDto = new DrariRia.Dto.Contact
            {
                Id = contact.Id.Value,
                FirstName = FirstName ?? contact.FirstName ?? String.Empty,
                LastName = LastName ?? contact.LastName ?? String.Empty,
                OfficePhone = OfficePhone ?? contact.OfficePhone ?? String.Empty,
                MobilePhone = MobilePhone ?? contact.MobilePhone ?? String.Empty,
                HomePhone = HomePhone ?? contact.HomePhone ?? String.Empty,
                DefaultOutboundExtension = DefaultOutboundExtension ?? String.Empty,
                PreferredPhone = (int)(PreferredPhone ?? contact.PreferredPhone),
                AlwaysBoxOn = AlwaysBoxOn ?? false,
                ButtonLabel = ButtonLabel ?? String.Empty,
                FirmId = (int)(firm?.Id ?? user.Firm.Id),
                UserName = user?.Username ?? contact.CreatedBy ?? String.Empty
            };
            return contactDto;
        }

        /// <summary>
        /// The itemId is used as given. TraderContactsExtensions.ToItemId produces one from a
        /// contact key.
        /// </summary>
        internal override DrariRia.Dto.Item ToItem(string itemId)
        {
            return new DrariRia.Dto.Item
            {
                Type = DrariRia.Dto.ItemType.Contact,
                ItemId = itemId
            };
        }
    }
}

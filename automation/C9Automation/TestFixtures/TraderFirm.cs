/*
 * Represents a firm fixture and serves as the entry point for creating or registering groups,
 * users, CDT extensions and contacts in that firm. Create methods set the firm on the given
 * profile, call BackEndService, mark the result Dynamic and add it under its key to the shared
 * TestFixtureService registries. Setup methods register an existing object as Static without
 * calling the back end. The Groups, Users and CdtExtensions lists are rebuilt on every read by
 * filtering those registries on Firm equality, which compares only Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DrameNix.Common.Concurrency;
using C9Automation.BackEnd;
using C9Automation.BackEndApis.ManagementApi.Domain.Firm;
using C9Automation.TestFixtures;

namespace C9Automation.TestFixtures
{
    public class TraderFirm : ITestFixture, IEquatable<TraderFirm>
    {
        /// <summary>
        /// The other constructor chains here, so Hoots always starts as a fresh empty list.
        /// </summary>
        public TraderFirm(long id)
        {
            Hoots = new List<TraderHoot>();
            Id = id;
        }

        public FixtureType FixtureType { get; set; }

        /// <summary>
        /// Recomputed on every access from the registry, so it reflects groups registered after
        /// this firm object was created.
        /// </summary>
        public List<TraderGroup> Groups => TestFixtureService.Groups.Values.Where(group => group.Firm.Equals(this)).ToList();
        public List<TraderUser> Users => TestFixtureService.Users.Values.Where(user => user.Firm.Equals(this)).ToList();
        public List<TraderCdtExtension> CdtExtensions => TestFixtureService.CdtExtensions.Values.Where(extension => extension.Firm.Equals(this)).ToList();
        public List<TraderHoot> Hoots { get; }

        public long Id { get; }
        public string Name { get; set; }
        public ConferenceType? ConferenceType { get; set; }
        public bool? CloudDialToneEnabled { get; set; }

        /// <summary>
        /// Builds a firm from a management API response. ConferenceType stays null when the
        /// response's text does not parse as a ConferenceType value.
        /// </summary>
        public TraderFirm(FirmResponse firmResponse) : this(firmResponse.FirmId)
        {
            Name = firmResponse.FirmName;


            if (Enum.TryParse(firmResponse.ConferenceType, out ConferenceType conferenceType))
            {
                ConferenceType = conferenceType;
            }

            CloudDialToneEnabled = firmResponse.EnableCloudDialTone;
        }

        /// <summary>
        /// Copies Id, Name and the two settings, and the copy gets its own empty Hoots list.
        /// </summary>
        internal TraderFirm CloneWithoutDictionaries()
        {
            return new TraderFirm(Id)
            {
                Name = Name,
                ConferenceType = ConferenceType,
                CloudDialToneEnabled = CloudDialToneEnabled
            };
        }

        /// <summary>
        /// Rejects a key that is already registered before calling the back end. Back-end failures
        /// are rethrown with the key and group name, keeping the original exception as the inner
        /// exception.
        /// </summary>
        public TraderFirm CreateGroup(TraderGroups groupRef, TraderGroupProfile profile)
        {
            if (TestFixtureService.TryGetGroup(groupRef, out _))
            {
                throw new Exception($"The group {groupRef} already exists");
            }
            var p = profile.InFirm(this);

            TraderGroup traderGroup;
            try
            {
                traderGroup = BackEndService.CreateGroup(p);

            }
            catch (Exception ex)
            {
                throw new Exception($"There was a problem creating the group {groupRef} with name {p.Name}", ex);
            }
            traderGroup.FixtureType = FixtureType.Dynamic;
            TestFixtureService.Groups.Add(groupRef, traderGroup);
            Groups.Add(traderGroup);

            return this;
        }

        public TraderFirm CreateGroup(TraderGroups groupRef)
        {
            return CreateGroup(groupRef, new TraderGroupProfile());
        }

        /// <summary>
        /// Registers a group built elsewhere as Static, with no back-end call.
        /// </summary>
        public TraderFirm SetupGroup(TraderGroups groupRef, TraderGroup group)
        {
            group.FixtureType = FixtureType.Static;
            TestFixtureService.Groups.Add(groupRef, group);
            return this;
        }

        /// <summary>
        /// Looks the key up in the shared registry and returns the group only if its firm has this
        /// firm's Id. Otherwise it throws.
        /// </summary>
        public TraderGroup GetGroup(TraderGroups groupRef)
        {
            TraderGroup group = TestFixtureService.GetGroup(groupRef);
            if (group.Firm.Equals(this))
            {
                return group;
            }

            throw new Exception($"The group {groupRef} does not belong to this firm");
        }

        /// <summary>
        /// The checks run before any back-end call: the key must be new, and every group key in the
        /// profile must already be registered.
        /// </summary>
        public TraderFirm CreateUser(TraderUsers userRef, TraderUserProfile profile)
        {
            if (TestFixtureService.TryGetUser(userRef, out _))
            {
                throw new Exception($"The user {userRef} already exists");
            }
            // Except yields the profile's group keys that are missing from the registry, so any
            // non-zero count means an unregistered group.
            if (profile.GroupRefs.Except(TestFixtureService.Groups.Keys).Count() != 0)
            {
                throw new Exception($"Group(s) in user profile for user {userRef} has not been setup");
            }
            var p = profile.InFirm(this);
            // An empty first name defaults to the key's enum name, so a key named X gives
            // FirstName "X".
            if (string.IsNullOrEmpty(p.FirstName))
            {
                p.FirstName = $"{userRef}";
            }

            TraderUser traderUser;
            try
            {
                traderUser = BackEndService.CreateUser(p);
            }
            catch (Exception ex)
            {
                throw new Exception("There was an issue creating user", ex);
            }
            traderUser.FixtureType = FixtureType.Dynamic;
            TestFixtureService.Users.Add(userRef, traderUser);

            return this;
        }

        public TraderFirm CreateUser(TraderUsers userRef)
        {
            return CreateUser(userRef, new TraderUserProfile());
        }

        /// <summary>
        /// Registers an existing user as Static after the same duplicate-key check that CreateUser
        /// performs.
        /// </summary>
        public TraderFirm SetupUser(TraderUsers userRef, TraderUser user)
        {

            if (TestFixtureService.TryGetUser(userRef, out _))
            {
                throw new Exception($"The user {userRef} already exists");
            }
            user.FixtureType = FixtureType.Static;
            TestFixtureService.Users.Add(userRef, user);
            return this;
        }

        public TraderUser GetUser(TraderUsers userRef)
        {
            TraderUser user = TestFixtureService.GetUser(userRef);
            if (user.Firm.Equals(this))
            {
                return user;
            }

            throw new Exception($"The user {userRef} does not belong to this firm");
        }

        /// <summary>
        /// A missing display name defaults to the key's enum name. Unlike the group and user paths,
        /// back-end errors here are not wrapped.
        /// </summary>
        public TraderFirm CreateCdtExtension(TraderCdtExtensions cdtExtensionRef, TraderCdtExtensionProfile profile)
        {
            if (TestFixtureService.TryGetCdtExtension(cdtExtensionRef, out _))
            {
                throw new Exception($"The CDT extension {cdtExtensionRef} already exists");
            }

            if (string.IsNullOrEmpty(profile.DisplayName))
            {
                profile = profile.WithDisplayName(cdtExtensionRef.ToString());
            }

            var extension = BackEndService.CreateCdtExtension(profile.InFirm(this));
            extension.FixtureType = FixtureType.Dynamic;
            TestFixtureService.CdtExtensions.Add(cdtExtensionRef, extension);

            return this;
        }

        public TraderFirm SetUpCdtExtension(TraderCdtExtensions extensionRef, TraderCdtExtension extension)
        {
            if (TestFixtureService.TryGetCdtExtension(extensionRef, out _))
            {
                throw new Exception($"The CDT extension {extensionRef} already exists");
            }
            extension.FixtureType = FixtureType.Static;
            TestFixtureService.CdtExtensions.Add(extensionRef, extension);
            return this;
        }

        /// <summary>
        /// Registers the predefined extension that StaticTestFixtures returns for this key.
        /// </summary>
        public TraderFirm SetUpCdtExtension(TraderCdtExtensions extensionRef)
        {
            return SetUpCdtExtension(extensionRef, StaticTestFixtures.GetCdtExtension(extensionRef));
        }

        /// <summary>
        /// Reads from the shared registry and throws when the key has not been registered.
        /// </summary>
        public TraderCdtExtension GetCdtExtension(TraderCdtExtensions extensionRef)
        {
            if (TestFixtureService.TryGetCdtExtension(extensionRef, out var cdtExtension))
            {
                return cdtExtension;
            }

            throw new Exception($"CDT extension {extensionRef} has not been setup.");
        }

        /// <summary>
        /// The profile is forced into this firm and shared with the whole firm, whatever it was set
        /// to before.
        /// </summary>
        public TraderFirm CreateContact(TraderContacts contactRef, TraderContactProfile profile)
        {
            var contact = BackEndService.CreateContact(profile.InFirm(this).SharedWithFirm(true));
            contact.FixtureType = FixtureType.Dynamic;
            TestFixtureService.Contacts.Add(contactRef, contact);
            return this;
        }

        /// <summary>
        /// This method will delete all the contact that matches the predicate.
        /// </summary>
        public TraderFirm DeleteContacts(Func<TraderContact, bool> predicate)
        {
            // Works from the back end's current list of firm contacts rather than the registry, so
            // matching contacts created outside these fixtures are deleted too.
            var firmContacts = BackEndService.GetFirmContacts(this);
            firmContacts.Where(predicate).ForEach(BackEndService.DeleteContact);
            return this;
        }

        /// <summary>
        /// Firms are equal when their Ids match, and all other fields are ignored.
        /// </summary>
        public bool Equals(TraderFirm other)
        {
            if (other is null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Id == other.Id;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Requires exactly the same runtime type, so a subclass instance never equals a plain
            // TraderFirm.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((TraderFirm)obj);
        }

        /// <summary>
        /// Hashes only Id, consistent with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }
}

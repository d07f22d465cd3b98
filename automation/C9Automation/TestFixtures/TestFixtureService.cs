using C9Automation.BackEnd;
using C9Automation.Tools;
using DrariRia.Dto;
using DrameNix.Common.Automation;
using Google.Protobuf.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9Automation.TestFixtures
{
    using Utils = DrameNix.Common.Automation.Utils;

    /// <summary>
    /// Provides access to setup test fixtures. The objects that are setup on the server side to test this application
    /// </summary>
    public static class TestFixtureService
    {
        /// <summary>
        /// Number of tries passed to Utils.Attempt for each back-end call made during teardown.
        /// </summary>
        private const int BackEndAttemps = 3;

        /// <summary>
        /// Each registry is static and shared by every test in the process. An object registered
        /// once stays visible until Dispose or Clear runs. The enum key is the test's name for the
        /// object. FixtureType on each value decides whether Dispose deletes it on the server or
        /// only forgets it.
        /// </summary>
        internal static readonly Dictionary<TraderFirms, TraderFirm> Firms = new Dictionary<TraderFirms, TraderFirm>();
        internal static readonly Dictionary<TraderGroups, TraderGroup> Groups = new Dictionary<TraderGroups, TraderGroup>();
        internal static readonly Dictionary<TraderUsers, TraderUser> Users = new Dictionary<TraderUsers, TraderUser>();
        internal static readonly Dictionary<TraderRingDowns, TraderRingDown> RingDowns = new Dictionary<TraderRingDowns, TraderRingDown>();
        internal static readonly Dictionary<TraderShoutDowns, TraderShoutDown> ShoutDowns = new Dictionary<TraderShoutDowns, TraderShoutDown>();
        internal static readonly Dictionary<TraderIntercoms, TraderIntercom> Intercoms = new Dictionary<TraderIntercoms, TraderIntercom>();
        internal static readonly Dictionary<TraderCdtExtensions, TraderCdtExtension> CdtExtensions = new Dictionary<TraderCdtExtensions, TraderCdtExtension>();
        internal static readonly Dictionary<TraderCdtUserExtensions, TraderCdtUserExtension> CdtUserExtensions = new Dictionary<TraderCdtUserExtensions, TraderCdtUserExtension>();
        internal static readonly Dictionary<TraderHoots, TraderHoot> Hoots = new Dictionary<TraderHoots, TraderHoot>();
        internal static readonly Dictionary<TraderTvAudios, TraderTvAudio> TvAudios = new Dictionary<TraderTvAudios, TraderTvAudio>();
        internal static readonly Dictionary<TraderGroupBroadcasts, TraderGroupBroadcast> GroupBroadcasts = new Dictionary<TraderGroupBroadcasts, TraderGroupBroadcast>();
        internal static readonly Dictionary<TraderContacts, TraderContact> Contacts = new Dictionary<TraderContacts, TraderContact>();

        /// <summary>
        /// Marks a <see cref="TraderFirm"/> as setup, and returns it.
        /// </summary>
        public static TraderFirm SetupFirm(TraderFirms firmRef, TraderFirm firm)
        {
            // Each reference can be registered only once, so setting up the same firm twice in one
            // run throws until Clear or Dispose empties the registry.
            if (Firms.ContainsKey(firmRef))
                throw new Exception($"Firm {firmRef} is already setup");

            // Marking the firm Static changes the object the caller passed in. Static fixtures are
            // never deleted by Dispose.
            firm.FixtureType = FixtureType.Static;
            Firms.Add(firmRef, firm);
            return firm;
        }

        /// <summary>
        /// Marks a <see cref="TraderFirm"/> as setup and returns it.<br />
        /// See <see cref="TraderFirms"/> for possible firms to setup.
        /// </summary>
        public static TraderFirm SetupFirm(TraderFirms firmRef)
        {
            // The firm object is supplied by StaticTestFixtures. Any later change that test code
            // makes to it is seen by every lookup that returns it.
            return SetupFirm(firmRef, StaticTestFixtures.GetFirm(firmRef));
        }

        /// <summary>
        /// Attempts to get a setup <see cref="TraderFirm"/>.
        /// </summary>
        public static bool TryGetFirm(TraderFirms firmRef, out TraderFirm firm)
        {
            return Firms.TryGetValue(firmRef, out firm);
        }

        /// <summary>
        /// Gets a setup <see cref="TraderFirm"/>.
        /// </summary>
        public static TraderFirm GetFirm(TraderFirms firmRef)
        {
            return Firms.GetValue(firmRef, $"Firm {firmRef} has not been setup");
        }

        /// <summary>
        /// Attempts to get the setup firm reference of this <see cref="TraderFirm"/>.<br />
        /// This checks for memory references of the firm, i.e. is it the same memory object.
        /// </summary>
        public static bool TryGetFirmRef(TraderFirm firm, out TraderFirms firmRef)
        {
            return Firms.TryGetKey(firm, out firmRef);
        }

        /// <summary>
        /// Gets the setup firm reference of this <see cref="TraderFirm"/>.<br />
        /// This checks for memory references of the firm, i.e. is it the same memory object.
        /// </summary>
        public static TraderFirms GetFirmRef(TraderFirm firm)
        {
            return Firms.GetKey(firm, $"Firm {firm.Name} was not setup");
        }

        /// <summary>
        /// Gets a setup firm by its ID.
        /// </summary>
        public static TraderFirm GetFirm(long firmId)
        {
            // When no firm matches, FirstOrDefault returns a default pair whose Value is null,
            // which the check below turns into an exception. If several firms share an Id, the
            // first one in dictionary order is returned.
            TraderFirm firm = Firms.FirstOrDefault(f => f.Value.Id == firmId).Value;
            if (firm == null)
                throw new Exception($"Firm {firmId} was not setup");

            return firm;
        }

        /// <summary>
        /// Gets a setup firm by its name.
        /// </summary>
        public static TraderFirm GetFirm(string firmName)
        {
            // Name comparison is ordinal and case-sensitive. A null name only matches a firm whose
            // Name is null.
            TraderFirm firm = Firms.FirstOrDefault(f => f.Value.Name == firmName).Value;
            if (firm == null)
                throw new Exception($"Firm {firmName} was not setup");

            return firm;
        }



        /// <summary>
        /// Attempts to get a setup <see cref="TraderGroup"/>.
        /// </summary>
        public static bool TryGetGroup(TraderGroups groupRef, out TraderGroup group)
        {
            return Groups.TryGetValue(groupRef, out group);
        }

        /// <summary>
        /// Gets a setup <see cref="TraderGroup"/>.
        /// </summary>
        public static TraderGroup GetGroup(TraderGroups groupRef)
        {
            return Groups.GetValue(groupRef, $"Could not find group with reference {groupRef}");
        }

        /// <summary>
        /// Attempts to get the setup group reference of this <see cref="TraderGroup"/>.<br />
        /// This checks for memory references of the group, i.e. is it the same memory object.
        /// </summary>
        public static bool TryGetGroupRef(TraderGroup group, out TraderGroups groupRef)
        {
            return Groups.TryGetKey(group, out groupRef);
        }

        /// <summary>
        /// Gets the setup group reference of this <see cref="TraderGroup"/>.<br />
        /// This checks for memory references of the group, i.e. is it the same memory object.
        /// </summary>
        public static TraderGroups GetGroupRef(TraderGroup group)
        {
            return Groups.GetKey(group, $"Group {group.Name} with ID {group.Id} not found");
        }

        /// <summary>
        /// Attempts to get the setup group according to its ID. 
        /// </summary>
        public static bool TryGetGroup(long groupId, out TraderGroup group)
        {
            // Returns false with a null group when nothing matches. If several groups share an Id,
            // the first one in dictionary order wins.
            group = Groups.Values.FirstOrDefault(g => g.Id == groupId);
            return group != null;
        }

        /// <summary>
        /// Gets the setup group according to its ID. 
        /// </summary>
        public static TraderGroup GetGroup(long groupId)
        {
            if (TryGetGroup(groupId, out TraderGroup group))
                return group;

            throw new Exception($"Group with ID {groupId} not found");
        }

        /// <summary>
        /// Attempts to get the setup group according to its name. 
        /// </summary>
        public static bool TryGetGroup(string groupName, out TraderGroup group)
        {
            // An exact, case-sensitive name match is used, and duplicates resolve to the first
            // registered match.
            group = Groups.Values.FirstOrDefault(g => g.Name == groupName);
            return group != null;
        }

        /// <summary>
        /// Gets the setup group according to its name. 
        /// </summary>
        public static TraderGroup GetGroup(string groupName)
        {
            if (TryGetGroup(groupName, out TraderGroup group))
                return group;

            throw new Exception($"Group with name {groupName} not found");
        }



        /// <summary>
        /// Attempts to get a setup <see cref="TraderUser"/>.
        /// </summary>
        public static bool TryGetUser(TraderUsers userRef, out TraderUser user)
        {
            return Users.TryGetValue(userRef, out user);
        }

        /// <summary>
        /// Gets a setup <see cref="TraderUser"/>.
        /// </summary>
        public static TraderUser GetUser(TraderUsers userRef)
        {
            return Users.GetValue(userRef, $"Could not find user {userRef}");
        }

        /// <summary>
        /// Attempts to get the setup user reference of this <see cref="TraderUser"/>.<br />
        /// This checks for memory references of the user, i.e. is it the same memory object.
        /// </summary>
        public static bool TryGetUserRef(TraderUser user, out TraderUsers userRef)
        {
            return Users.TryGetKey(user, out userRef);
        }


        /// <summary>
        /// Gets the setup user reference of this <see cref="TraderUser"/>.<br />
        /// This checks for memory references of the user, i.e. is it the same memory object.
        /// </summary>
        public static TraderUsers GetUserRef(TraderUser user)
        {
            return Users.GetKey(user, $"User {user.Username} not found");
        }

        /// <summary>
        /// Attempts to get the setup user according to its ID. 
        /// </summary>
        public static bool TryGetUser(long userId, out TraderUser user)
        {
            // Returns false with a null user when no registered user has this Id.
            user = Users.Values.FirstOrDefault(u => u.Id == userId);
            return user != null;
        }

        /// <summary>
        /// Gets the setup user according to its ID. 
        /// </summary>
        public static TraderUser GetUser(long userId)
        {
            if (TryGetUser(userId, out TraderUser user))
                return user;

            throw new Exception($"User with ID {userId} not found");
        }



        /// <summary>
        /// Attempts to get a setup <see cref="TraderRingDown"/>.
        /// </summary>
        public static bool TryGetRingDown(TraderRingDowns ringDownRef, out TraderRingDown ringDown)
        {
            return RingDowns.TryGetValue(ringDownRef, out ringDown);
        }

        /// <summary>
        /// Gets a setup <see cref="TraderRingDown"/>.
        /// </summary>
        public static TraderRingDown GetRingDown(TraderRingDowns ringDownRef)
        {
            return RingDowns.GetValue(ringDownRef, $"Could not find ringdown {ringDownRef}");
        }

        /// <summary>
        /// Attempts to get the setup ringdown reference of this <see cref="TraderRingDown"/>.<br />
        /// This checks for memory references of the ringdown, i.e. is it the same memory object.
        /// </summary>
        public static bool TryGetRingDownRef(TraderRingDown ringDown, out TraderRingDowns ringDownRef)
        {
            return RingDowns.TryGetKey(ringDown, out ringDownRef);
        }

        /// <summary>
        /// Gets the setup ringdown reference of this <see cref="TraderRingDown"/>.<br />
        /// This checks for memory references of the ringdown, i.e. is it the same memory object.
        /// </summary>
        public static TraderRingDowns GetRingDownRef(TraderRingDown ringDown)
        {
            return RingDowns.GetKey(ringDown, $"Ringdown {ringDown.ButtonLabel} not found");
        }



        /// <summary>
        /// Attempts to get a setup <see cref="TraderShoutDown"/>.
        /// </summary>
        public static bool TryGetShoutDown(TraderShoutDowns shoutDownRef, out TraderShoutDown shoutDown)
        {
            return ShoutDowns.TryGetValue(shoutDownRef, out shoutDown);
        }

        /// <summary>
        /// Gets a setup <see cref="TraderShoutDown"/>.
        /// </summary>
        public static TraderShoutDown GetShoutDown(TraderShoutDowns shoutDownRef)
        {
            return ShoutDowns.GetValue(shoutDownRef, $"Could not find shoutdown {shoutDownRef}");
        }

        /// <summary>
        /// Attempts to get the setup shoutdown reference of this <see cref="TraderShoutDown"/>.<br />
        /// This checks for memory references of the shoutdown, i.e. is it the same memory object.
        /// </summary>
        public static bool TryGetShoutDownRef(TraderShoutDown shoutDown, out TraderShoutDowns shoutDownRef)
        {
            return ShoutDowns.TryGetKey(shoutDown, out shoutDownRef);
        }

        /// <summary>
        /// Gets the setup shoutdown reference of this <see cref="TraderShoutDown"/>.<br />
        /// This checks for memory references of the shoutdown, i.e. is it the same memory object.
        /// </summary>
        public static TraderShoutDowns GetShoutDownRef(TraderShoutDown shoutDown)
        {
            return ShoutDowns.GetKey(shoutDown, $"Shoutdown VcId={shoutDown.VcId} not found");
        }


        /// <summary>
        /// Attempts to get a setup <see cref="TraderGroupBroadcast"/>.
        /// </summary>
        public static bool TryGetGroupBroadcast(TraderGroupBroadcasts groupBroadcastRef, out TraderGroupBroadcast groupBroadcast)
        {
            return GroupBroadcasts.TryGetValue(groupBroadcastRef, out groupBroadcast);
        }

        /// <summary>
        /// Gets a setup <see cref="TraderGroupBroadcast"/>.
        /// </summary>
        public static TraderGroupBroadcast GetGroupBroadcast(TraderGroupBroadcasts groupBroadcastRef)
        {
            return GroupBroadcasts.GetValue(groupBroadcastRef, $"Could not find group broadcast {groupBroadcastRef}");
        }

        /// <summary>
        /// Attempts to get the setup group broadcast reference of this <see cref="TraderGroupBroadcast"/>.<br />
        /// This checks for memory references of the group broadcast, i.e. is it the same memory object.
        /// </summary>
        public static bool TryGetGroupBroadcastRef(TraderGroupBroadcast groupBroadcast, out TraderGroupBroadcasts groupBroadcastRef)
        {
            return GroupBroadcasts.TryGetKey(groupBroadcast, out groupBroadcastRef);
        }

        /// <summary>
        /// Gets the setup group broadcast reference of this <see cref="TraderGroupBroadcast"/>.<br />
        /// This checks for memory references of the group broadcast, i.e. is it the same memory object.
        /// </summary>
        public static TraderGroupBroadcasts GetGroupBroadcastRef(TraderGroupBroadcast groupBroadcast)
        {
            return GroupBroadcasts.GetKey(groupBroadcast, $"group broadcast Id={groupBroadcast.ButtonLabel} not found");
        }



        /// <summary>
        /// Attempts to get a setup <see cref="TraderIntercom"/>.
        /// </summary>
        public static bool TryGetIntercom(TraderIntercoms intercomRef, out TraderIntercom intercom)
        {
            return Intercoms.TryGetValue(intercomRef, out intercom);
        }

        /// <summary>
        /// Gets a setup <see cref="TraderIntercom"/>.
        /// </summary>
        public static TraderIntercom GetIntercom(TraderIntercoms intercomRef)
        {
            return Intercoms.GetValue(intercomRef, $"Could not find intercom {intercomRef}");
        }

        /// <summary>
        /// Attempts to get the setup intercom reference of this <see cref="TraderIntercom"/>.<br />
        /// This checks for memory references of the intercom, i.e. is it the same memory object.
        /// </summary>
        public static bool TryGetIntercomRef(TraderIntercom intercom, out TraderIntercoms intercomRef)
        {
            return Intercoms.TryGetKey(intercom, out intercomRef);
        }

        /// <summary>
        /// Gets the setup intercom reference of this <see cref="TraderIntercom"/>.<br />
        /// This checks for memory references of the intercom, i.e. is it the same memory object.
        /// </summary>
        public static TraderIntercoms GetIntercomRef(TraderIntercom intercom)
        {
            return Intercoms.GetKey(intercom, $"Intercom VcInstId={intercom.VcInstId} not found");
        }



        /// <summary>
        /// Attempts to get a setup <see cref="TraderCdtExtension"/>.
        /// </summary>
        public static bool TryGetCdtExtension(TraderCdtExtensions extensionRef, out TraderCdtExtension cdtExtension)
        {
            return CdtExtensions.TryGetValue(extensionRef, out cdtExtension);
        }

        /// <summary>
        /// Gets a setup <see cref="TraderCdtExtension"/>.
        /// </summary>
        public static TraderCdtExtension GetCdtExtension(TraderCdtExtensions extensionRef)
        {
            return CdtExtensions.GetValue(extensionRef, $"Could not find user cdt extension {extensionRef}");
        }

        /// <summary>
        /// Attempts to get the setup Cdt extension according to its ID. 
        /// </summary>
        public static bool TryGetCdtExtension(int extensionId, out TraderCdtExtension cdtExtension)
        {
            // The Id is an int here, while the group and user lookups use long.
            cdtExtension = CdtExtensions.Values.FirstOrDefault(e => e.Id == extensionId);
            return cdtExtension != null;
        }

        /// <summary>
        /// Gets the setup Cdt extension according to its ID. 
        /// </summary>
        public static TraderCdtExtension GetCdtExtension(int extensionId)
        {
            if (TryGetCdtExtension(extensionId, out TraderCdtExtension cdtExtension))
                return cdtExtension;

            throw new Exception($"Cdt extension with ID {extensionId} not found");
        }


        /// <summary>
        /// Attempts to get a setup <see cref="TraderCdtUserExtension"/>.
        /// </summary>
        public static bool TryGetCdtUserExtension(TraderCdtUserExtensions extensionRef, out TraderCdtUserExtension extension)
        {
            return CdtUserExtensions.TryGetValue(extensionRef, out extension);
        }

        /// <summary>
        /// Gets a setup <see cref="TraderCdtUserExtension"/>.
        /// </summary>
        public static TraderCdtUserExtension GetCdtUserExtension(TraderCdtUserExtensions extensionRef)
        {
            return CdtUserExtensions.GetValue(extensionRef, $"Could not find cdt user extension {extensionRef}");
        }

        /// <summary>
        /// Attempts to get the setup Cdt User Extension reference of this <see cref="TraderCdtUserExtension"/>.<br />
        /// This checks for memory references of the extension, i.e. is it the same memory object.
        /// </summary>
        public static bool TryGetCdtUserExtensionRef(TraderCdtUserExtension extension, out TraderCdtUserExtensions extensionRef)
        {
            return CdtUserExtensions.TryGetKey(extension, out extensionRef);
        }

        /// <summary>
        /// Gets the setup CdtUser extension reference of this <see cref="TraderCdtUserExtension"/>.<br />
        /// This checks for memory references of the extension, i.e. is it the same memory object.
        /// </summary>
        public static TraderCdtUserExtensions GetCdtUserExtensionRef(TraderCdtUserExtension extension)
        {
            return CdtUserExtensions.GetKey(extension, $"Cdt user extension {extension.DisplayName} not found");
        }



        /// <summary>
        /// Attempts to get a setup <see cref="TraderHoot"/>.
        /// </summary>
        public static bool TryGetHoot(TraderHoots hootRef, out TraderHoot hoot)
        {
            return Hoots.TryGetValue(hootRef, out hoot);
        }

        /// <summary>
        /// Gets a setup <see cref="TraderHoot"/>.
        /// </summary>
        public static TraderHoot GetHoot(TraderHoots hootRef)
        {
            return Hoots.GetValue(hootRef, $"Could not find hoot {hootRef}");
        }

        /// <summary>
        /// Attempts to get the setup hoot reference of this <see cref="TraderHoot"/>.<br />
        /// This checks for memory references of the hoot, i.e. is it the same memory object.
        /// </summary>
        public static bool TryGetHootRef(TraderHoot hoot, out TraderHoots hootRef)
        {
            return Hoots.TryGetKey(hoot, out hootRef);
        }

        /// <summary>
        /// Gets the setup hoot reference of this <see cref="TraderHoot"/>.<br />
        /// This checks for memory references of the hoot, i.e. is it the same memory object.
        /// </summary>
        public static TraderHoots GetHootRef(TraderHoot hoot)
        {
            return Hoots.GetKey(hoot, $"Hoot VcInstId={hoot.FixtureType} not found");
        }



        /// <summary>
        /// Attempts to get a setup <see cref="TraderTvAudio"/>.
        /// </summary>
        public static bool TryGetTvAudio(TraderTvAudios tvAudioRef, out TraderTvAudio tvAudio)
        {
            return TvAudios.TryGetValue(tvAudioRef, out tvAudio);
        }

        /// <summary>
        /// Gets a setup <see cref="TraderTvAudio"/>.
        /// </summary>
        public static TraderTvAudio GetTvAudio(TraderTvAudios tvAudioRef)
        {
            return TvAudios.GetValue(tvAudioRef, $"Could not find tvAudio {tvAudioRef}");
        }

        /// <summary>
        /// Attempts to get the setup TV Audio reference of this <see cref="TraderTvAudio"/>.<br />
        /// This checks for memory references of the TV Audio, i.e. is it the same memory object.
        /// </summary>
        public static bool TryGetTvAudioRef(TraderTvAudio tvAudio, out TraderTvAudios tvAudioRef)
        {
            return TvAudios.TryGetKey(tvAudio, out tvAudioRef);
        }

        /// <summary>
        /// Gets the setup TV Audio reference of this <see cref="TraderTvAudio"/>.<br />
        /// This checks for memory references of the TV Audio, i.e. is it the same memory object.
        /// </summary>
        public static TraderTvAudios GetTvAudioRef(TraderTvAudio tvAudio)
        {
            return TvAudios.GetKey(tvAudio, $"TvAudio VcInstId={tvAudio.FixtureType} not found");
        }

        /// <summary>
        /// Attempts to get a setup <see cref="TraderContact"/>.
        /// </summary>
        public static bool TryGetContact(TraderContacts contactRef, out TraderContact contact)
        {
            return Contacts.TryGetValue(contactRef, out contact);
        }

        /// <summary>
        /// Gets a setup <see cref="TraderContact"/>.
        /// </summary>
        public static TraderContact GetContact(TraderContacts contactRef)
        {
            return Contacts.GetValue(contactRef, $"Could not find contact {contactRef}");
        }

        /// <summary>
        /// Attempts to get the setup contact reference of this <see cref="TraderContact"/>.<br />
        /// This checks for memory references of the contact, i.e. is it the same memory object.
        /// </summary>
        public static bool TryGetContactRef(TraderContact contact, out TraderContacts contactRef)
        {
            return Contacts.TryGetKey(contact, out contactRef);
        }

        /// <summary>
        /// Gets the setup contact reference of this <see cref="TraderContact"/>.<br />
        /// This checks for memory references of the contact, i.e. is it the same memory object.
        /// </summary>
        public static TraderContacts GetContactRef(TraderContact contact)
        {
            return Contacts.GetKey(contact, $"Contact id={contact.FixtureType} not found");
        }

        /// <summary>
        /// Disposes all dynamic objects that were created.  This should be called at the end of test automations
        /// to do cleanup.
        /// </summary>
        public static void Dispose()
        {
            // Delete contacts
            foreach (KeyValuePair<TraderContacts, TraderContact> contact in Contacts.Where(ct => ct.Value.FixtureType == FixtureType.Dynamic))
                BackEndService.DeleteContact(contact.Value);

            // Contacts are deleted without retries or a try/catch, so one failing delete stops
            // Dispose before this Clear and before any user, group or extension cleanup. Contacts
            // go first, ahead of the users and groups they may point at.
            Contacts.Clear();

            // Remove user buttons
            foreach (TraderUser user in Users.Values)
            {
                // This loop runs for every registered user, static ones included, so button
                // layouts are cleared even on users that are kept on the server. The button list
                // is fetched once and reused both to strip the layout and to choose which buttons
                // to delete. The layout is cleared before the buttons themselves are deleted. Each
                // back-end call here has no try/catch, so a failure after the last attempt ends
                // Dispose and leaves every later collection uncleared.
                RepeatedField<userButtonArr> buttons = Utils.Attempt(() => BackEndService.GetUserButtons(user.Id).UserButtonArrs, maxAttempts: BackEndAttemps);

                // Remove Buttons From User Layout
                Utils.Attempt(() => new TraderLayout(user, 16)
                                                .RemoveItems(item => buttons.Select(btn => btn.C9RefNum).Contains(item.ItemId) ||
                                                                     buttons.Select(btn => btn.VcId.ToString()).Contains(item.ItemId))
                                                .Save(),
                    maxAttempts: BackEndAttemps);

                // Delete User Buttons
                foreach (TraderButton button in user.Buttons)
                {
                    // Only buttons that the server currently reports for the user and that match a
                    // local button by VcInstId are deleted. Local buttons with no server match are
                    // skipped, and so are server buttons the user object does not list.
                    userButtonArr deleteButton = buttons.FirstOrDefault(b => b.VcInstId == button.VcInstId);
                    if (deleteButton != null)
                    {
                        // The matched button is captured by the lambda, so each retry deletes the
                        // same server record.
                        Utils.Attempt(() => BackEndService.DeleteUserButton(user.Id, deleteButton), maxAttempts: BackEndAttemps);
                    }
                }
            }

            // Clear group broadcasts
            GroupBroadcasts.Clear();

            // Delete TvAudios
            foreach (var tvAudio in TvAudios.Where(tv => tv.Value.FixtureType == FixtureType.Dynamic))
            {
                // Each deletion below is wrapped so that one failure, even after all retries, does
                // not stop the rest of the teardown. The collection is cleared afterwards either
                // way, so an object that could not be deleted is no longer tracked.
                try
                {
                    Utils.Attempt(() => BackEndService.DeleteTvAudio(tvAudio.Value), maxAttempts: BackEndAttemps);
                }
                catch (Exception)
                {
                }
            }
            // Cleared whether or not every dynamic TV audio was deleted. Static entries are only
            // forgotten and stay on the server. Group broadcasts above are only forgotten; no
            // server call is made for them.
            TvAudios.Clear();

            // Delete Hoots 
            foreach (var hoot in Hoots.Where(ht => ht.Value.FixtureType == FixtureType.Dynamic))
            {
                try
                {
                    Utils.Attempt(() => BackEndService.DeleteNonMulticastHoot(hoot.Value), maxAttempts: BackEndAttemps);
                }
                catch (Exception)
                {
                }
            }
            Hoots.Clear();

            // Delete RingDowns
            foreach (var ringdown in RingDowns.Where(rd => rd.Value.FixtureType == FixtureType.Dynamic))
            {
                try
                {
                    // Ringdowns and shoutdowns are both removed through DeleteGroupConnection, so
                    // they run before groups are deleted further down.
                    Utils.Attempt(() => BackEndService.DeleteGroupConnection(ringdown.Value), maxAttempts: BackEndAttemps);
                }
                catch (Exception)
                {
                }
            }
            RingDowns.Clear();

            // Delete shoutdowns
            foreach (var shoutdown in ShoutDowns.Where(sd => sd.Value.FixtureType == FixtureType.Dynamic))
            {
                try
                {
                    Utils.Attempt(() => BackEndService.DeleteGroupConnection(shoutdown.Value), maxAttempts: BackEndAttemps);
                }
                catch (Exception)
                {
                }
            }
            ShoutDowns.Clear();

            // Delete Intercoms
            foreach (var intercom in Intercoms.Where(icm => icm.Value.FixtureType == FixtureType.Dynamic))
            {
                try
                {
                    Utils.Attempt(() => BackEndService.DeleteIntercomConnection(intercom.Value), maxAttempts: BackEndAttemps);
                }
                catch (Exception)
                {
                }
            }
            Intercoms.Clear();

            // Delete Cdt Ext's from users buttons
            foreach (var cdtUserExtension in CdtUserExtensions.Where(ext => ext.Value.FixtureType == FixtureType.Dynamic))
            {
                try
                {
                    // Extension slots are cleared from the owning user's pages before users are
                    // deleted. Once the user is deleted, its pages are no longer there to update.
                    UserPages userPages = Utils.Attempt(() => BackEndService.GetUserPages(cdtUserExtension.Value.User), maxAttempts: BackEndAttemps);
                    foreach (Page page in userPages.Pages)
                    {
                        foreach (Item item in page.Items)
                        {
                            // Items are matched by comparing the extension Id, as a string, with
                            // the page ItemId. The same text is used for other item kinds, so Type
                            // is not checked here.
                            if (item.ItemId == cdtUserExtension.Value.Id.ToString())
                            {
                                item.Type = ItemType.Blank;
                                // Type and ItemId are reset together, which leaves the slot empty
                                // rather than pointing at a deleted extension.
                                item.ItemId = string.Empty; // Note - This is done b/c unless the Type and ItemId are set blank, it will not allow the data to be saved. i.e "invalid data"
                            }
                        }
                    }

                    //remove pages that have no buttons
                    foreach (Page page in userPages.Pages.Where(page => page.Items.Count(item => item.Type == ItemType.Blank) >= 16).ToArray())
                        userPages.Pages.Remove(page);

                    // The pages are saved after empty pages were dropped. Those pages were found
                    // first and copied into an array, so removing them does not change the
                    // sequence being looped over. A page counts as empty when at least 16 of its
                    // items have type Blank. This includes items emptied just above, so a page
                    // whose only buttons were this extension is removed.
                    Utils.Attempt(() => BackEndService.UpdateUserPages(cdtUserExtension.Value.User, userPages), maxAttempts: BackEndAttemps);
                }
                catch (Exception)
                {
                }
            }
            CdtUserExtensions.Clear();

            // Delete users
            foreach (var user in Users.Where(usr => usr.Value.FixtureType == FixtureType.Dynamic))
            {
                try
                {
                    // Users are deleted only after their buttons, layouts and extension slots have
                    // been cleared above, and before their groups are deleted below.
                    Utils.Attempt(() => BackEndService.DeleteUser(user.Value), maxAttempts: BackEndAttemps);

                }
                catch (Exception)
                {
                }
            }
            Users.Clear();

            // Delete Groups
            foreach (var group in Groups.Where(grp => grp.Value.FixtureType == FixtureType.Dynamic))
            {
                try
                {
                    // Groups are deleted after the users and connections that use them.
                    Utils.Attempt(() => BackEndService.DeleteGroup(group.Value), maxAttempts: BackEndAttemps);
                }
                catch (Exception)
                {
                }
            }
            Groups.Clear();

            // Delete CDt Extensions
            foreach (var cdtExtension in CdtExtensions.Where(ext => ext.Value.FixtureType == FixtureType.Dynamic))
            {
                try
                {
                    // CDT extensions are deleted last, after every user page that pointed to them
                    // has been cleared.
                    Utils.Attempt(() => BackEndService.DeleteCdtExtension(cdtExtension.Value), maxAttempts: BackEndAttemps);
                }
                catch (Exception)
                {
                }
            }
            CdtExtensions.Clear();
            // Firms are only forgotten, never deleted on the server, whatever their fixture type.
            Firms.Clear();
        }

        /// <summary>
        /// Empties every registry without contacting the server, so any dynamic objects that are
        /// still registered stay on the server. The order matches Dispose, but nothing here depends
        /// on it.
        /// </summary>
        public static void Clear()
        {
            Contacts.Clear();
            GroupBroadcasts.Clear();
            TvAudios.Clear();
            Hoots.Clear();
            RingDowns.Clear();
            ShoutDowns.Clear();
            Intercoms.Clear();
            CdtUserExtensions.Clear();
            Users.Clear();
            Groups.Clear();
            CdtExtensions.Clear();
            Firms.Clear();
        }
    }
}

/*
 * Models one trader user as a test fixture that creates and records the user's connections,
 * buttons and layout items. Constructors copy identity fields from backend user records and link
 * the user into groups already registered in TestFixtureService; the connection properties
 * re-filter that service's registries on each read. Most Create methods reject an already
 * registered reference, fill profile defaults, create the item through BackEndService, mark it
 * Dynamic, register it and, unless layout is off, call the matching Accept or Subscribe method to
 * add a button and place it on a page. The private WithTrader methods create or accept connections
 * through the trader UI instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using C9Automation.BackEnd;
using C9Automation.Sessions;
using DrameNix.Common.Automation;
using C9UIAutomation.PageObjects;
using m = C9Automation.BackEndApis.ManagementApi.Domain.User;
using r = C9Automation.BackEndApis.Domain.Dto.Reference;

namespace C9Automation.TestFixtures
{
    using Utils = DrameNix.Common.Automation.Utils;

    /// <summary>
    /// Equality is by Id, so the Contains checks used throughout this class match any TraderUser
    /// instance carrying the same Id, not only this object.
    /// </summary>
    public class TraderUser : ITestFixture, IEquatable<TraderUser>
    {
        /// <summary>
        /// Every other constructor chains here, so Groups and Buttons always start as empty lists;
        /// Username, the names and Password stay null unless a chained constructor or a caller sets
        /// them.
        /// </summary>
        public TraderUser(TraderFirm firm, long id)
        {
            Id = id;
            Firm = firm;
            Groups = new List<TraderGroup>();
            Buttons = new List<TraderButton>();
        }

        #region Properties

        /// <summary>
        /// No constructor sets this, so it holds the enum's default value until a caller assigns
        /// it.
        /// </summary>
        public FixtureType FixtureType { get; set; }
        public long Id { get; }
        public TraderFirm Firm { get; }
        public string Username { get; }
        /// <summary>
        /// The only credential passed to UiAgent.Login by the UI-driven methods; no constructor
        /// fills it, so it is null until a caller assigns it.
        /// </summary>
        public string Password { get; set; }
        public string FirstName { get; }
        public string LastName { get; }
        public List<TraderGroup> Groups { get; }
        public List<TraderButton> Buttons { get; }

        /// <summary>
        /// Rebuilt on each read from every registered ringdown, keeping those where this user is in
        /// the near-end or far-end group's Users. Because &amp;&amp; binds tighter than ||, each
        /// null check guards only its own end, so a ringdown with no far end can still match on its
        /// near end. The result is a fresh list, so adding to it registers nothing.
        /// </summary>
        public List<TraderRingDown> RingDowns
        {
            get
            {
                return TestFixtureService.RingDowns.Values.Where(ringdown => ringdown.NearEnd != null && ringdown.NearEnd.Group.Users.Contains(this) || ringdown.FarEnd != null && ringdown.FarEnd.Group.Users.Contains(this)).ToList();
            }
        }

        /// <summary>
        /// Same rule as RingDowns, applied to registered shoutdowns; a shoutdown whose FarEnd is
        /// null is matched on its near end only.
        /// </summary>
        public List<TraderShoutDown> ShoutDowns
        {
            get
            {
                return TestFixtureService.ShoutDowns.Values.Where(shoutdown => shoutdown.NearEnd != null && shoutdown.NearEnd.Group.Users.Contains(this) || shoutdown.FarEnd != null && shoutdown.FarEnd.Group.Users.Contains(this)).ToList();
            }
        }

        /// <summary>
        /// An intercom counts when this user is listed directly or when any of its groups is one of
        /// this user's Groups; Groups is only filled by the UserView constructor, so users built
        /// other ways match on direct listing alone.
        /// </summary>
        public List<TraderIntercom> Intercoms
        {
            get
            {
                return
                    TestFixtureService.Intercoms.Values.Where(
                        intercom => intercom.Users.Contains(this) || intercom.Groups.Any(grp => Groups.Contains(grp)))
                        .ToList();
            }
        }

        /// <summary>
        /// Matched with Equals, so the extension's User only needs the same Id as this user.
        /// </summary>
        public List<TraderCdtUserExtension> CdtUserExtensions
        {
            get
            {
                return
                    TestFixtureService.CdtUserExtensions.Values.Where(extension => extension.User.Equals(this)).ToList();
            }
        }

        /// <summary>
        /// A hoot counts whether this user talks or only listens.
        /// </summary>
        public List<TraderHoot> Hoots
        {
            get
            {
                return
                    TestFixtureService.Hoots.Values.Where(hoot => hoot.Talkers.Contains(this) || hoot.Listeners.Contains(this))
                        .ToList();
            }
        }

        /// <summary>
        /// CreateGroupBroadcast reads this list's Count and highest GroupNumber to pick the next
        /// number, so only broadcasts registered with this user as User are counted.
        /// </summary>
        public List<TraderGroupBroadcast> GroupBroadcasts
        {
            get
            {
                return
                    TestFixtureService.GroupBroadcasts.Values.Where(groupBroadcast => groupBroadcast.User.Equals(this))
                        .ToList();
            }
        }

        /// <summary>
        /// Joins both names with one space when both are present; with only a last name it returns
        /// that, otherwise it returns FirstName, which may itself be null or empty. For FirstName
        /// "X" and LastName "Y" the result is "X Y"; for FirstName "X" and no LastName it is "X".
        /// CreateIntercomWithTrader searches the UI by this value.
        /// </summary>
        public string FullName
        {
            get
            {
                if (!string.IsNullOrEmpty(LastName))
                {
                    if (!string.IsNullOrEmpty(FirstName))
                    {
                        return FirstName + " " + LastName;
                    }
                    return LastName;
                }
                return FirstName;
            }
        }

        #endregion

        /// <summary>
        /// Builds from a management-API user view, requiring UserId to have a value; names are read
        /// with null-conditional access, so missing personal settings leave them null.
        /// </summary>
        public TraderUser(TraderFirm firm, m.UserView userView) : this(firm, userView.UserId.Value)
        {
            Username = userView.Username;
            FirstName = userView.PersonalSettings?.FirstName;
            LastName = userView.PersonalSettings?.LastName;

            // A null group-ID list is treated as empty, and IDs with no registered group are
            // skipped silently.
            foreach (long groupId in userView.PersonalSettings.GroupIds ?? new List<long>())
            {
                TraderGroup group;
                if (TestFixtureService.TryGetGroup(groupId, out group))
                {
                    // The link is made both ways: the group's Users gains this user, which
                    // RingDowns and ShoutDowns rely on, and this user's Groups gains the group,
                    // which Intercoms and the WithTrader methods rely on.
                    group.Users.Add(this);
                    Groups.Add(group);
                }
            }


        }

        /// <summary>
        /// Resolves the firm from the view's FirmId, which must have a value, then reuses the
        /// constructor above.
        /// </summary>
        public TraderUser(m.UserView userView) : this(TestFixtureService.GetFirm(userView.PersonalSettings.FirmId.Value), userView)
        {
        }

        /// <summary>
        /// Built from a reference-data user; no group IDs are read here, so Groups stays empty.
        /// </summary>
        public TraderUser(r.UserForUi userForUi) : this(TestFixtureService.GetFirm(userForUi.User.FirmId.Value), userForUi.User.Id.Value)
        {
            Username = userForUi.User.UserName;
            FirstName = userForUi.User.FirstName;
            LastName = userForUi.User.LastName;
        }

        /// <summary>
        /// A deleted-user record supplies only firm, ID and username, so FirstName, LastName and
        /// FullName stay null.
        /// </summary>
        public TraderUser(m.DeletedUserApiView deletedUserApiView) : this(TestFixtureService.GetFirm(deletedUserApiView.FirmId.Value), deletedUserApiView.UserId.Value)
        {
            Username = deletedUserApiView.Username;
        }

        /// <summary>
        /// Creates a ringdown in the backend for this user and, unless the profile turns layout
        /// off, accepts it onto this user's own layout. A reference already present in
        /// TestFixtureService is refused with an exception, so each ringdown reference maps to one
        /// connection.
        /// </summary>
        public TraderUser CreateRingDown(TraderRingDowns ringDownRef, TraderRingDownProfile profile)
        {
            TraderRingDown incoming;
            if (TestFixtureService.TryGetRingDown(ringDownRef, out incoming))
            {
                throw new Exception(string.Format("Ringdown {0} has already been setup", ringDownRef));
            }

            // The default label is the reference name followed by this user's hash as eight
            // upper-case hex digits; with Id 42, whose long hash is 42, a reference named R gives
            // "R0000002A". The far-end label falls back to the same text.
            var buttonLabel = profile.ButtonLabel ?? string.Format("{0}{1:X8}", ringDownRef, GetHashCode());
            var thisProfile = profile
                .WithButtonLabel(buttonLabel)
                .WithFarEndButtonLabel(profile.FarEndButtonLabel ?? buttonLabel);

            // The profile carries the creating user into the backend call.
            thisProfile.User = this;

            TraderRingDown outgoing = BackEndService.CreateRingDown(thisProfile);

            // Marked Dynamic and registered before any layout work, so the connection stays
            // registered even if accepting it later throws.
            outgoing.FixtureType = FixtureType.Dynamic;

            TestFixtureService.RingDowns.Add(ringDownRef, outgoing);

            // A null LayoutEnabled counts as enabled; only an explicit false skips the button and
            // layout steps.
            if (!thisProfile.LayoutEnabled.GetValueOrDefault(true))
            {
                return this;
            }

            // Passing the completed profile keeps its page choice and label for the accept step.
            return AcceptRingDown(ringDownRef, thisProfile);
        }

        /// <summary>
        /// Adds a button for a registered ringdown to this user's pad and optionally moves it to a
        /// requested page. A null profile becomes an empty one, which names no page, so the item is
        /// not moved.
        /// </summary>
        public TraderUser AcceptRingDown(TraderRingDowns ringDownRef, TraderRingDownProfile profile = null)
        {
            if (profile == null)
            {
                profile = new TraderRingDownProfile();
            }

            var testFixture = TestFixtureService.GetRingDown(ringDownRef);

            // The side is chosen by membership in the near-end group only; any user not in it is
            // treated as the far end without further checks.
            bool isNearEnd = testFixture.NearEnd.Group.Users.Contains(this);

            GroupEnd end = isNearEnd ? testFixture.NearEnd : testFixture.FarEnd;
            // The near end uses the ringdown's own ButtonLabel while the far end uses
            // FarEnd.ButtonLabel; when either is null the same hash-based default as
            // CreateRingDown is generated.
            string buttonLabel = isNearEnd ? testFixture.ButtonLabel : testFixture.FarEnd.ButtonLabel;
            buttonLabel = buttonLabel ?? string.Format("{0}{1:X8}", ringDownRef, GetHashCode());

            // The button binds to the ringdown's VcId and the chosen end's VcInstId, so near and
            // far ends get different instances of one connection.
            var thisProfile = profile
                .UsingVirtualConnection((int)testFixture.VcId.Value, end.VcInstId.Value)
                .WithButtonLabel(buttonLabel);

            thisProfile.User = this;

            CreateButton(thisProfile);

            // MoveToLayout acts only when the layout already holds an item of this type keyed by
            // C9RefNum and the profile names a page; otherwise the layout is left as the button
            // call left it.
            MoveToLayout(thisProfile, thisProfile.ToItem(testFixture.C9RefNum));

            return this;
        }

        public TraderUser AcceptRingDown(TraderRingDowns ringDownRef, int pageNumber)
        {
            return AcceptRingDown(ringDownRef, new TraderRingDownProfile().OnPage(pageNumber));
        }

        public TraderUser AcceptRingDown(TraderRingDowns ringDownRef, string pageLabel)
        {
            return AcceptRingDown(ringDownRef, new TraderRingDownProfile().OnPage(pageLabel));
        }

        /// <summary>
        /// Same sequence as CreateRingDown for shoutdowns: duplicate references throw, labels
        /// default to reference name plus hash, the connection is registered as Dynamic, and a null
        /// or true LayoutEnabled continues into AcceptShoutDown.
        /// </summary>
        public TraderUser CreateShoutDown(TraderShoutDowns shoutDownRef, TraderShoutDownProfile profile)
        {
            TraderShoutDown incoming;
            if (TestFixtureService.TryGetShoutDown(shoutDownRef, out incoming))
            {
                throw new Exception(string.Format("Shoutdown {0} has already been setup", shoutDownRef));
            }

            var buttonLabel = profile.ButtonLabel ?? string.Format("{0}{1:X8}", shoutDownRef, GetHashCode());
            var thisProfile = profile
                .WithButtonLabel(buttonLabel)
                .WithFarEndButtonLabel(profile.FarEndButtonLabel ?? buttonLabel);

            thisProfile.User = this;

            TraderShoutDown outgoing = BackEndService.CreateShoutDown(thisProfile);

            outgoing.FixtureType = FixtureType.Dynamic;

            TestFixtureService.ShoutDowns.Add(shoutDownRef, outgoing);

            if (!thisProfile.LayoutEnabled.GetValueOrDefault(true))
            {
                return this;
            }

            return AcceptShoutDown(shoutDownRef, thisProfile);
        }

        public TraderUser AcceptShoutDown(TraderShoutDowns shoutDownRef, TraderShoutDownProfile profile = null)
        {
            if (profile == null)
            {
                profile = new TraderShoutDownProfile();
            }

            var testFixture = TestFixtureService.GetShoutDown(shoutDownRef);

            bool isNearEnd = testFixture.NearEnd.Group.Users.Contains(this);

            GroupEnd end = isNearEnd ? testFixture.NearEnd : testFixture.FarEnd;
            // Unlike AcceptRingDown, the near end takes NearEnd.ButtonLabel, and FarEnd is read
            // with null-conditional access so a missing far end yields the generated default
            // label.
            string buttonLabel = isNearEnd ? testFixture.NearEnd.ButtonLabel : testFixture.FarEnd?.ButtonLabel;
            buttonLabel = buttonLabel ?? string.Format("{0}{1:X8}", shoutDownRef, GetHashCode());

            var thisProfile = profile
                .UsingVirtualConnection((int) testFixture.VcId.Value, end.VcInstId.Value)
                .WithButtonLabel(buttonLabel);

            thisProfile.User = this;

            CreateButton(thisProfile);

            MoveToLayout(thisProfile, thisProfile.ToItem(testFixture.C9RefNum));

            return this;
        }

        public TraderUser AcceptShoutDown(TraderShoutDowns shoutDownRef, int pageNumber)
        {
            return AcceptShoutDown(shoutDownRef, new TraderShoutDownProfile().OnPage(pageNumber));
        }

        public TraderUser AcceptShoutDown(TraderShoutDowns shoutDownRef, string pageLabel)
        {
            return AcceptShoutDown(shoutDownRef, new TraderShoutDownProfile().OnPage(pageLabel));
        }

        /// <summary>
        /// Creates an intercom in the backend, making sure the creator is a participant, then
        /// accepts it onto this user's layout unless LayoutEnabled is false.
        /// </summary>
        public TraderUser CreateIntercom(TraderIntercoms intercomRef, TraderIntercomProfile profile)
        {
            TraderIntercom incoming;
            if (TestFixtureService.TryGetIntercom(intercomRef, out incoming))
            {
                throw new Exception(string.Format("Intercom {0} has already been setup", intercomRef));
            }

            // The default label is the plain reference name, without the hash suffix used for
            // ringdowns and shoutdowns.
            var thisProfile = profile.WithButtonLabel(profile.ButtonLabel ?? intercomRef.ToString());

            // Maps this user back to its key in TestFixtureService, so the membership test below
            // compares keys.
            var myRef = TestFixtureService.GetUserRef(this);

            // The creator is added as a user only when not already listed and not covered by any
            // listed group this user belongs to; a profile naming only a group that contains this
            // user is left unchanged.
            if (!thisProfile.UserRefs.Contains(myRef) && !thisProfile.GroupRefs.Any(gRef => Groups.Contains(TestFixtureService.GetGroup(gRef))))
            {
                thisProfile = thisProfile.AlsoWithUsers(myRef);
            }

            thisProfile.User = this;

            TraderIntercom outgoing = BackEndService.CreateIntercom(thisProfile);

            outgoing.FixtureType = FixtureType.Dynamic;

            TestFixtureService.Intercoms.Add(intercomRef, outgoing);

            if (!thisProfile.LayoutEnabled.GetValueOrDefault(true))
            {
                return this;
            }

            return AcceptIntercom(intercomRef, thisProfile);
        }

        /// <summary>
        /// Every participant shares the intercom's single VcInstId and ButtonLabel, so no end
        /// selection is needed; a null profile names no page, leaving the item where the button
        /// call put it.
        /// </summary>
        public TraderUser AcceptIntercom(TraderIntercoms intercomRef, TraderIntercomProfile profile = null)
        {
            if (profile == null)
            {
                profile = new TraderIntercomProfile();
            }

            var testFixture = TestFixtureService.GetIntercom(intercomRef);

            var thisProfile = profile
                .UsingVirtualConnection((int)testFixture.VcId.Value, testFixture.VcInstId.Value)
                .WithButtonLabel(testFixture.ButtonLabel);

            CreateButton(thisProfile);

            MoveToLayout(thisProfile, thisProfile.ToItem(testFixture.C9RefNum));

            return this;
        }

        public TraderUser AcceptIntercom(TraderIntercoms intercomRef, int pageNumber)
        {
            return AcceptIntercom(intercomRef, new TraderIntercomProfile().OnPage(pageNumber));
        }

        public TraderUser AcceptIntercom(TraderIntercoms intercomRef, string pageLabel)
        {
            return AcceptIntercom(intercomRef, new TraderIntercomProfile().OnPage(pageLabel));
        }

        /// <summary>
        /// Creates a Cdt user extension for this user and places one layout item per line
        /// appearance. Duplicate references throw.
        /// </summary>
        public TraderUser SubscribeToCdtExtension(TraderCdtUserExtensions extensionRef,
            TraderCdtUserExtensionProfile profile)
        {
            TraderCdtUserExtension incoming;
            if (TestFixtureService.TryGetCdtUserExtension(extensionRef, out incoming))
            {
                throw new Exception(string.Format("The Cdt user extension {0} already exist", extensionRef));
            }

            // Sets User on the caller's profile object itself, before any copy is made, so the
            // caller sees this change.
            profile.User = this;

            // With no label, WithButtonLabel supplies the reference name; otherwise the profile
            // goes through Duplicate.
            var thisProfile = profile.ButtonLabel == null
                ? profile.WithButtonLabel(extensionRef.ToString())
                : (TraderCdtUserExtensionProfile)profile.Duplicate();

            var outgoing = BackEndService.CreateCdtUserExtension(this, thisProfile.ToCdtUserExtension());

            outgoing.FixtureType = FixtureType.Dynamic;

            TestFixtureService.CdtUserExtensions.Add(extensionRef, outgoing);

            // Items come from the backend's LineAppearanceCount and all share the extension Id; a
            // count of 3 adds three identical items, and a count of 0 adds none.
            var count = outgoing.CdtExtension.LineAppearanceCount;
            var items = new DrariRia.Dto.Item[count];
            for (int i = 0; i < count; i++)
            {
                items[i] = thisProfile.ToItem(outgoing.Id.ToString());
            }

            // Extensions get layout items only, through AddToLayout, with no user button; a null
            // LayoutEnabled counts as enabled.
            if (thisProfile.LayoutEnabled.GetValueOrDefault(true))
            {
                AddToLayout(thisProfile, items);
            }

            return this;
        }

        /// <summary>
        /// Adds a group-broadcast item to this user's layout, optionally edits its button through
        /// the UI, then registers the broadcast. Any existing UI session for this user is disposed
        /// first, so a later UI step starts a fresh one.
        /// </summary>
        public TraderUser CreateGroupBroadcast(TraderGroupBroadcasts groupBroadcastRef, TraderGroupBroadcastProfile profile)
        {

            UserSession existingSession;
            if (SessionService.TryGetUserSession(this, out existingSession))
            {
                SessionService.DisposeUserSession(existingSession);
            }

            // An explicit GroupNumber wins; otherwise the next number is one above the highest
            // this user already has, or 1 when there are none. With broadcasts numbered 1 and 3,
            // the next is 4.
            var groupNumber = profile.GroupNumber ?? (GroupBroadcasts.Count != 0 ? GroupBroadcasts.Max(gB => gB.GroupNumber) + 1 : 1);

            // Only numbers 0 through 8 are accepted; a user already holding number 8 with no
            // explicit number gets 9, and this throws.
            if (groupNumber < 0 || groupNumber > 8)
            {
                throw new Exception(string.Format("Cannot create group broadcast {0}", groupNumber));
            }

            // The item is added first so that the layout rebuilt from backend pages below can
            // report which page it landed on.
            AddToLayout(profile, profile.ToItem(groupNumber.ToItemId()));

            TraderLayout traderLayout = new TraderLayout(BackEndService.GetUserPages(this), 16);
            string buttonLabel = groupNumber.ToButtonLabel();
            // This page label is used to navigate the UI to the new button.
            var pageLabel = traderLayout.PageLabel(traderLayout.FindItemPage(item => item.ItemId == groupNumber.ToItemId()));

            // The UI is opened only when shoutdowns must be attached or the label renamed;
            // otherwise the layout item alone is the result.
            if (profile.ShoutDowns.Any() || profile.ButtonLabel != null)
            {
                var session = SessionService.StartNewOrReuseUserSession(this);
                session.UiAgent.Login(Username, Password);

                Utils.IsTrueBeforeTimeOut(() => false, 1000, 100);

                session.UiAgent.GetSidePanelPage()
                    .OpenPagination()
                    .SelectPage(pageLabel);

                // The button is found under its number-derived label on that page, so any rename
                // happens afterwards, inside the settings page.
                ITraderButtonSettingsPage buttonSettingsPage = ((IPageWithButtonContextMenu) session.UiAgent.GetTraderButtonPadPage().FindButtonInPage(buttonLabel, pageLabel))
                    .OpenContextMenu()
                    .OpenAdvancedSettings();

                if (profile.ButtonLabel != null)
                {
                    buttonSettingsPage.SetButtonLabel(profile.ButtonLabel);
                }

                // Each listed shoutdown must already be registered; its registered ButtonLabel
                // names the button to add.
                foreach (var shoutDown in profile.ShoutDowns)
                {
                    buttonSettingsPage.AddButton(TestFixtureService.GetShoutDown(shoutDown).ButtonLabel);
                }

                buttonSettingsPage.SaveAndClose();
            }

            // The stored ButtonLabel is the number-derived label even when the profile renamed the
            // button in the UI.
            TestFixtureService.GroupBroadcasts.Add(
                groupBroadcastRef,
                new TraderGroupBroadcast(this)
                {
                    FixtureType = FixtureType.Dynamic,
                    ButtonLabel = buttonLabel,
                    GroupNumber = groupNumber
                });

            System.Threading.Thread.Sleep(1000);

            return this;
        }

        /// <summary>
        /// Creates a non-multicast hoot in this user's firm with the creator as a talker unless the
        /// profile already lists them as talker or listener, then accepts it unless LayoutEnabled
        /// is false. Duplicate references throw.
        /// </summary>
        public TraderUser CreateHoot(TraderHoots hootRef, TraderHootProfile profile)
        {
            TraderHoot incoming;
            if (TestFixtureService.TryGetHoot(hootRef, out incoming))
            {
                throw new Exception(string.Format("Hoot {0} has already been setup", hootRef));
            }

            var thisProfile = profile.ButtonLabel == null
                ? profile.WithButtonLabel(hootRef.ToString())
                : (TraderHootProfile)profile.Duplicate();

            // Firm is set on the working profile, replacing any value the caller supplied.
            thisProfile.Firm = Firm;

            var me = TestFixtureService.GetUserRef(this);

            if (!thisProfile.Listeners.Contains(me) && !thisProfile.Talkers.Contains(me))
            {
                thisProfile = thisProfile.AlsoWithTalkers(me);
            }

            TraderHoot outgoing = BackEndService.CreateNonMulticastHoot(thisProfile);
            
            outgoing.FixtureType = FixtureType.Dynamic;

            TestFixtureService.Hoots.Add(hootRef, outgoing);

            if (!thisProfile.LayoutEnabled.GetValueOrDefault(true))
            {
                return this;
            }

            return AcceptHoot(hootRef, thisProfile);
        }

        /// <summary>
        /// Binds to the hoot's VcId and VcInstId as given, with the hoot's label; a null profile
        /// names no page.
        /// </summary>
        public TraderUser AcceptHoot(TraderHoots hootRef, TraderHootProfile profile = null)
        {
            if (profile == null)
            {
                profile = new TraderHootProfile();
            }

            var testFixture = TestFixtureService.GetHoot(hootRef);

            var thisProfile = profile
                .UsingVirtualConnection(testFixture.VcId, testFixture.VcInstId)
                .WithButtonLabel(testFixture.ButtonLabel);

            CreateButton(thisProfile);

            MoveToLayout(thisProfile, thisProfile.ToItem(testFixture.C9RefNum));

            return this;
        }

        public TraderUser AcceptHoot(TraderHoots hootRef, int pageNumber)
        {
            return AcceptHoot(hootRef, new TraderHootProfile().OnPage(pageNumber));
        }

        public TraderUser AcceptHoot(TraderHoots hootRef, string pageLabel)
        {
            return AcceptHoot(hootRef, new TraderHootProfile().OnPage(pageLabel));
        }

        /// <summary>
        /// Creates a TV audio feed with this user among its subscribers, registers it, and
        /// subscribes this user's layout unless LayoutEnabled is false. Duplicate references throw.
        /// </summary>
        public TraderUser SubscribeToNewTvAudio(TraderTvAudios tvAudioRef, TraderTvAudioProfile profile)
        {
            TraderTvAudio incoming;
            if (TestFixtureService.TryGetTvAudio(tvAudioRef, out incoming))
            {
                throw new Exception(string.Format("TvAudio {0} has already been setup", tvAudioRef));
            }

            var thisProfile = profile.ButtonLabel == null
                ? profile.WithButtonLabel(tvAudioRef.ToString())
                : (TraderTvAudioProfile)profile.Duplicate();

            thisProfile.Firm = Firm;

            var me = TestFixtureService.GetUserRef(this);

            // Only the subscriber list is checked; the creator is added when missing from it.
            if (!thisProfile.UserRefs.Contains(me))
            {
                thisProfile = thisProfile.AlsoWithSubscribers(me);
            }
            
            TraderTvAudio outgoing = BackEndService.CreateTvAudio(thisProfile);

            outgoing.FixtureType = FixtureType.Dynamic;

            TestFixtureService.TvAudios.Add(tvAudioRef, outgoing);

            if (!thisProfile.LayoutEnabled.GetValueOrDefault(true))
            {
                return this;
            }
            
            return SubscribeToTvAudio(tvAudioRef, thisProfile);
        }

        /// <summary>
        /// Same button and layout steps as AcceptHoot, applied to a registered TV audio feed.
        /// </summary>
        public TraderUser SubscribeToTvAudio(TraderTvAudios tvAudioRef, TraderTvAudioProfile profile = null)
        {
            if (profile == null)
            {
                profile = new TraderTvAudioProfile();
            }

            var testFixture = TestFixtureService.GetTvAudio(tvAudioRef);

            var thisProfile = profile
                .UsingVirtualConnection(testFixture.VcId, testFixture.VcInstId)
                .WithButtonLabel(testFixture.ButtonLabel);

            CreateButton(thisProfile);

            MoveToLayout(thisProfile, thisProfile.ToItem(testFixture.C9RefNum));

            return this;
        }

        public TraderUser SubscribeToTvAudio(TraderTvAudios tvAudioRef, int pageNumber)
        {
            return SubscribeToTvAudio(tvAudioRef, new TraderTvAudioProfile().OnPage(pageNumber));
        }

        public TraderUser SubscribeToTvAudio(TraderTvAudios tvAudioRef, string pageLabel)
        {
            return SubscribeToTvAudio(tvAudioRef, new TraderTvAudioProfile().OnPage(pageLabel));
        }

        /// <summary>
        /// Non-shared contacts are created here, owned by and shared with this user, and
        /// registered; firm-shared ones go through Firm.CreateContact. A null FirmShared counts as
        /// not shared, and the follow-up layout step is governed by SpeedDialEnabled rather than
        /// LayoutEnabled.
        /// </summary>
        public TraderUser CreateContact(TraderContacts contactRef, TraderContactProfile profile)
        {
            if (!profile.FirmShared.GetValueOrDefault())
            {
                var profileWithOwner = profile
                    .InFirm(Firm)
                    .WithOwner(this)
                    .AlsoSharedWithUsers(this);

                TraderContact contact = BackEndService.CreateContact(profileWithOwner);

                contact.FixtureType = FixtureType.Dynamic;

                TestFixtureService.Contacts.Add(contactRef, contact);
            }
            else
            {
                Firm.CreateContact(contactRef, profile.InFirm(Firm));
            }

            // When speed dial is enabled the same profile is reused, so its page choice applies to
            // the speed-dial item.
            if (!profile.SpeedDialEnabled)
            {
                return this;
            }

            return AddContact(contactRef, profile);
        }

        /// <summary>
        /// Places a registered contact on this user's layout, keyed by the contact Id; unlike the
        /// Accept methods, no user button is created and the item is added rather than moved.
        /// </summary>
        public TraderUser AddContact(TraderContacts contactRef, TraderContactProfile profile = null)
        {
            if (profile == null)
            {
                profile = new TraderContactProfile();
            }

            var contact = TestFixtureService.GetContact(contactRef);

            AddToLayout(profile, profile.ToItem(contact.Id.ToString()));
            return this;
        }

        public TraderUser AddContact(TraderContacts contactRef, int pageNumber)
        {
            return AddContact(contactRef, new TraderContactProfile().OnPage(pageNumber));
        }

        public TraderUser AddContact(TraderContacts contactRef, string pageLabel)
        {
            return AddContact(contactRef, new TraderContactProfile().OnPage(pageLabel));
        }


        /// <summary>
        /// Sends the profile's button data to the backend for this user's Id and records the
        /// returned button, marked Dynamic, in Buttons.
        /// </summary>
        private void CreateButton<T, TP>(TestFixtureProfileOnPageWithButton<T, TP> profile)
                where T : ITestFixture
                where TP : TestFixtureProfileOnPageWithButton<T, TP>, new()
        {
            var result = BackEndService.AddUserButton(Id, profile.ToUserButtonArr());
            result.FixtureType = FixtureType.Dynamic;
            Buttons.Add(result);
        }

        /// <summary>
        /// Reloads this user's pages from the backend and, for each item already present with the
        /// same Type and ItemId, moves it to the profile's start page. Nothing moves when the
        /// profile names neither a page label nor a page number, and items absent from the layout
        /// are skipped.
        /// </summary>
        private void MoveToLayout<T, TP>(TestFixtureProfileOnPage<T, TP> profile, params DrariRia.Dto.Item[] items)
                where T : ITestFixture
                where TP : TestFixtureProfileOnPage<T, TP>, new()
        {
            TraderLayout traderLayout = new TraderLayout(BackEndService.GetUserPages(this), 16);

            foreach (DrariRia.Dto.Item item in items)
            {
                if (traderLayout.ContainsItem(itm => itm.Type == item.Type && itm.ItemId == item.ItemId)
                    && !(profile.PageLabel == null && profile.PageNumber == null))
                {
                    traderLayout.MoveItem(itm => itm.Type == item.Type && itm.ItemId == item.ItemId, traderLayout.GetStartPage(profile));
                    // Saving inside the loop persists each move on its own, so if a later item
                    // throws, earlier moves are already saved.
                    traderLayout.Save();
                }
            }

        }

        /// <summary>
        /// Adds new items to the freshly loaded layout, on the profile's start page when a page is
        /// named, otherwise wherever AddItems places them, and saves once for the whole batch.
        /// </summary>
        private void AddToLayout<T, TP>(TestFixtureProfileOnPage<T, TP> profile, params DrariRia.Dto.Item[] items)
                where T : ITestFixture
                where TP : TestFixtureProfileOnPage<T, TP>, new()
        {
            TraderLayout traderLayout = new TraderLayout(BackEndService.GetUserPages(this), 16);

            if (profile.PageLabel != null || profile.PageNumber != null)
            {
                traderLayout.AddItemsToPage(traderLayout.GetStartPage(profile), items);
            }
            else
            {
                traderLayout.AddItems(items);
            }

            traderLayout.Save();
        }


        #region ToString

        /// <summary>
        /// Formats the firm and user fields on one line; Firm must be non-null since its Id is
        /// read, and string concatenation renders null names as empty text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder strBldr = new StringBuilder();

            strBldr.Append(string.Format("FirmId: {0}, ", Firm.Id));
            strBldr.Append(string.Format("UserId: {0}, ", Id));
            strBldr.Append("FirstName: " + FirstName + ", ");
            strBldr.Append("LastName: " + LastName + ", ");
            strBldr.Append("Username: " + Username + ", ");
            strBldr.Append("Password: " + Password);
            return strBldr.ToString();
        }

        #endregion

        #region Equals-HashCode

        /// <summary>
        /// A null argument is unequal; otherwise two users are equal whenever their Ids match,
        /// regardless of firm or names.
        /// </summary>
        public bool Equals(TraderUser other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Id == other.Id;
        }

        /// <summary>
        /// Requires the exact same runtime type before deferring to the Id comparison, so a
        /// derived-type instance compared through this overload is unequal even with the same Id.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((TraderUser)obj);
        }

        /// <summary>
        /// Derived from Id alone, consistent with Equals; the default button labels above embed
        /// this value.
        /// </summary>
        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
        #endregion

        /// <summary>
        /// Creates a ringdown through the trader UI's community invitation flow rather than the
        /// backend API, then finds the new connection in the backend. Connections matching the far
        /// group and both labels are listed before and after the invitation, and the first one not
        /// in the earlier list is registered.
        /// </summary>
        private TraderUser CreateRingDownWithTrader(TraderRingDowns ringDownRef, TraderRingDownProfile profile)
        {
            TraderRingDown incoming;
            if (TestFixtureService.TryGetRingDown(ringDownRef, out incoming))
            {
                throw new Exception(string.Format("Ringdown {0} has already been setup", ringDownRef));
            }

            // Sets User on the caller's profile, and the session below is opened for that user's
            // reference, which is this user.
            profile.User = this;

            string nearEndButtonLabel = profile.ButtonLabel ?? string.Format("{0}{1:X8}", ringDownRef, GetHashCode());

            string farEndButtonLabel = profile.FarEndButtonLabel ?? nearEndButtonLabel;

            var nearEndGroup = TestFixtureService.GetGroup(profile.NearEndGroupRef.Value);
            var farEndGroup = TestFixtureService.GetGroup(profile.FarEndGroupRef.Value);

            List<TraderRingDown> existingRingDowns = BackEndService.GetRingDownConnections(nearEndGroup)
                .Where(rd => rd.FarEnd.Group.Equals(farEndGroup) && (rd.NearEnd.ButtonLabel == nearEndButtonLabel && rd.FarEnd.ButtonLabel == farEndButtonLabel)).ToList();

            var session = SessionService.StartNewOrReuseUserSession(TestFixtureService.GetUserRef(profile.User));

            if (!session.UiAgent.IsLoggedIn())
            {
                session.UiAgent.Login(Username, Password);
            }
            
            var createCommunityInvitationPage = session.UiAgent.GetSidePanelPage()
                .OpenCommunity()
                .OpenCreateInvitationPage()
                .OpenC9Community();

            // Same-firm groups are invited through the community named "My Firm"; otherwise the
            // far firm is searched by name and the first result is taken.
            if (nearEndGroup.Firm.Equals(farEndGroup.Firm))
            {
                createCommunityInvitationPage.SelectCommunityByName("My Firm");
            }
            else
            {
                createCommunityInvitationPage.SelectCommunityByName("Financial Community")
                .SearchFirm(farEndGroup.Firm.Name)
                .SelectFirstFirm();
            }

            // A false result from Create throws; the page is set from PageLabel only.
            if (!createCommunityInvitationPage.GetGroupPage(farEndGroup.Name)
                .ClickInvite()
                .SelectCallType(CallType.Ringdown)
                .Next<ICreateButtonSelfGroupPage>()
                .SelectGroup(nearEndGroup.Name)
                .Next<ICreateButtonConfirmationPage>()
                .SetNearEndButtonLabel(nearEndButtonLabel)
                .SetFarEndButtonLabel(farEndButtonLabel)
                .SetPage(profile.PageLabel)
                .Create())
            {
                throw new Exception(string.Format("There was a problem creating the invitation for ringdown {0}", ringDownRef));
            }

            session.UiAgent.GetSidePanelPage().CloseCommunity();

            List<TraderRingDown> postRingDowns = BackEndService.GetRingDownConnections(nearEndGroup)
                .Where(rd => rd.FarEnd.Group.Equals(farEndGroup) && (rd.NearEnd.ButtonLabel == nearEndButtonLabel && rd.FarEnd.ButtonLabel == farEndButtonLabel)).Except(existingRingDowns)
                .ToList();

            // No new matching connection in the backend after the invitation throws.
            if (!postRingDowns.Any())
            {
                throw new Exception(string.Format("Connection {0} not found", ringDownRef));
            }

            // With several new matches, the first returned is taken.
            TraderRingDown outgoing = postRingDowns[0];

            outgoing.FixtureType = FixtureType.Dynamic;

            TestFixtureService.RingDowns.Add(ringDownRef, outgoing);

            return this;
        }

        /// <summary>
        /// Accepts a registered ringdown's pending connection in the UI, placing it on the named
        /// page. The label is chosen by whether this user's Groups contain the near-end group;
        /// First throws when no listed connection carries that label.
        /// </summary>
        private TraderUser AcceptRingDownWithTrader(TraderRingDowns ringDownRef, string pageLabel)
        {
            TraderRingDown outgoing;
            if (!TestFixtureService.TryGetRingDown(ringDownRef, out outgoing))
            {
                throw new Exception(string.Format("Ringdown {0} has not been setup", ringDownRef));
            }

            string buttonLabel = Groups.Contains(outgoing.NearEnd.Group) ? outgoing.NearEnd.ButtonLabel : outgoing.FarEnd.ButtonLabel;

            var session = SessionService.StartNewOrReuseUserSession(TestFixtureService.GetUserRef(this));

            if (!session.UiAgent.IsLoggedIn())
            {
                session.UiAgent.Login(Username, Password);
            }

            if (
                !session.UiAgent.GetSidePanelPage()
                    .OpenCommunity()
                    .OpenConnectionsPage()
                    .FindGroupConnections(buttonLabel)
                    .First(page => page.ButtonLabel == buttonLabel)
                    .Add()
                    .SelectPage(pageLabel)
                    .Add())
            {
                throw new Exception(string.Format("There was a problem creating the invitation for ringdown {0}",
                    ringDownRef));
            }

            session.UiAgent.GetSidePanelPage().CloseCommunity();
            return this;
        }

        /// <summary>
        /// UI variant for shoutdowns; with no FarEndGroupRef the far group defaults to the near
        /// group, which the filters below treat as a shoutdown with no far end.
        /// </summary>
        private TraderUser CreateShoutDownWithTrader(TraderShoutDowns shoutDownRef, TraderShoutDownProfile profile)
        {
            TraderShoutDown incoming;
            if (TestFixtureService.TryGetShoutDown(shoutDownRef, out incoming))
            {
                throw new Exception(string.Format("Shoutdown {0} has already been setup", shoutDownRef));
            }

            profile.User = this;

            string nearEndButtonLabel = profile.ButtonLabel ?? string.Format("{0}{1:X8}", shoutDownRef, GetHashCode());

            string farEndButtonLabel = profile.FarEndButtonLabel ?? nearEndButtonLabel;

            var nearEndGroup = TestFixtureService.GetGroup(profile.NearEndGroupRef.Value);
            var farEndGroup = !profile.FarEndGroupRef.HasValue ? nearEndGroup : TestFixtureService.GetGroup(profile.FarEndGroupRef.Value);

            // For a same-group shoutdown a connection matches on near-end label with no far end;
            // otherwise the far group and far label must match too. The same filter runs again
            // after the invitation so the two lists are comparable.
            List<TraderShoutDown> existingShoutDowns = BackEndService.GetShoutDownConnections(nearEndGroup)
                .Where(rd => (rd.NearEnd.ButtonLabel == nearEndButtonLabel && ((farEndGroup.Equals(nearEndGroup) && rd.FarEnd == null) || (!farEndGroup.Equals(nearEndGroup) && rd.FarEnd.Group.Equals(farEndGroup) && rd.FarEnd.ButtonLabel == farEndButtonLabel)))).ToList();

            var session = SessionService.StartNewOrReuseUserSession(TestFixtureService.GetUserRef(profile.User));

            if (!session.UiAgent.IsLoggedIn())
            {
                session.UiAgent.Login(Username, Password);
            }

            var createCommunityInvitationPage = session.UiAgent.GetSidePanelPage()
                .OpenCommunity()
                .OpenCreateInvitationPage()
                .GetC9Community();

            if (nearEndGroup.Firm.Equals(farEndGroup.Firm))
            {
                createCommunityInvitationPage.SelectCommunityByName("My Firm");
            }
            else
            {
                createCommunityInvitationPage.SelectCommunityByName("Financial Community")
                    .SearchFirm(farEndGroup.Firm.Name)
                    .SelectFirstFirm();
            }

            if (!createCommunityInvitationPage.GetGroupPage(farEndGroup.Name)
                .ClickInvite()
                .SelectCallType(CallType.Shoutdown)
                .Next<ICreateButtonSelfGroupPage>()
                .SelectGroup(nearEndGroup.Name)
                .Next<ICreateButtonConfirmationPage>()
                .SetNearEndButtonLabel(nearEndButtonLabel)
                .SetFarEndButtonLabel(farEndButtonLabel)
                .SetPage(profile.PageLabel)
                .Create())
            {
                throw new Exception(string.Format("There was a problem creating the invitation for shoutdown {0}",
                    shoutDownRef));
            }

            session.UiAgent.GetSidePanelPage().CloseCommunity();

            List<TraderShoutDown> postShoutDowns = BackEndService.GetShoutDownConnections(nearEndGroup)
                .Where(rd => (rd.NearEnd.ButtonLabel == nearEndButtonLabel && ((farEndGroup.Equals(nearEndGroup) && rd.FarEnd == null) || (!farEndGroup.Equals(nearEndGroup) && rd.FarEnd.Group.Equals(farEndGroup) && rd.FarEnd.ButtonLabel == farEndButtonLabel)))).Except(existingShoutDowns)
                .ToList();

            if (!postShoutDowns.Any())
            {
                throw new Exception(string.Format("Connection {0} not found", shoutDownRef));
            }

            TraderShoutDown outgoing = postShoutDowns[0];

            outgoing.FixtureType = FixtureType.Dynamic;

            TestFixtureService.ShoutDowns.Add(shoutDownRef, outgoing);

            return this;
        }

        /// <summary>
        /// Same steps as AcceptRingDownWithTrader, applied to a registered shoutdown.
        /// </summary>
        private TraderUser AcceptShoutDownWithTrader(TraderShoutDowns shoutDownRef, string pageLabel)
        {
            TraderShoutDown outgoing;
            if (!TestFixtureService.TryGetShoutDown(shoutDownRef, out outgoing))
            {
                throw new Exception(string.Format("Shoutdown {0} has not been setup", shoutDownRef));
            }

            string buttonLabel = Groups.Contains(outgoing.NearEnd.Group) ? outgoing.NearEnd.ButtonLabel : outgoing.FarEnd.ButtonLabel;

            var session = SessionService.StartNewOrReuseUserSession(TestFixtureService.GetUserRef(this));

            if (!session.UiAgent.IsLoggedIn())
            {
                session.UiAgent.Login(Username, Password);
            }

            if (
                !session.UiAgent.GetSidePanelPage()
                    .OpenCommunity()
                    .OpenConnectionsPage()
                    .FindGroupConnections(buttonLabel)
                    .First(page => page.ButtonLabel == buttonLabel)
                    .Add()
                    .SelectPage(pageLabel)
                    .Add())
            {
                throw new Exception(string.Format("There was a problem accepting the invitation for shoutdown {0}",
                    shoutDownRef));
            }

            session.UiAgent.GetSidePanelPage().CloseCommunity();
            return this;
        }

        /// <summary>
        /// Creates an intercom through the UI's intercom invitation flow, selecting each listed
        /// group by name and each listed user, except the creator, by FullName; a group or user not
        /// found on the page throws.
        /// </summary>
        private TraderUser CreateIntercomWithTrader(TraderIntercoms intercomRef, TraderIntercomProfile profile)
        {
            TraderIntercom incoming;
            if (TestFixtureService.TryGetIntercom(intercomRef, out incoming))
            {
                throw new Exception(string.Format("Intercom {0} has already been setup", intercomRef));
            }

            profile.User = this;

            // True when the profile lists no groups and exactly one user; that case takes a
            // different confirmation path below.
            var hasSelfOnlyRecipient = profile.GroupRefs.Count == 0 && profile.UserRefs.Count == 1;

            string buttonLabel = profile.ButtonLabel ?? string.Format("{0}{1:X8}", intercomRef, GetHashCode());

            var session = SessionService.StartNewOrReuseUserSession(TestFixtureService.GetUserRef(this));

            if (!session.UiAgent.IsLoggedIn())
            {
                session.UiAgent.Login(Username, Password);
            }

            var createIntercomInvitationPage = session.UiAgent.GetSidePanelPage()
                .OpenCommunity()
                .OpenCreateInvitationPage()
                .OpenC9Intercom();

            foreach (var groupRef in profile.GroupRefs)
            {
                var groupName = TestFixtureService.GetGroup(groupRef).Name;
                createIntercomInvitationPage.Search(groupName);
                ICreateIntercomInvitePage invitePage;
                if (!createIntercomInvitationPage.TryGetIntercomGroupInvitePage(groupName, out invitePage))
                {
                    throw new Exception(string.Format("The group {0} was not found", groupRef));
                }

                invitePage.Select(true);
            }

            foreach (var userRef in profile.UserRefs.Except(new[] {TestFixtureService.GetUserRef(profile.User)}))
            {
                var userFullName = TestFixtureService.GetUser(userRef).FullName;
                createIntercomInvitationPage.Search(userFullName);
                ICreateIntercomInvitePage invitePage;
                if (!createIntercomInvitationPage.TryGetIntercomUserInvitePage(userFullName, out invitePage))
                {
                    throw new Exception(string.Format("The user {0} was not found", userRef));
                }

                invitePage.Select(true);
            }
            var invitationCreated = false;
            // In the single-user case the label is read back from the confirmation page as the
            // recipient label instead of being set, and that label is what the backend lookup
            // below searches for.
            if (hasSelfOnlyRecipient)
            {
                var confimationPage = createIntercomInvitationPage.Invite();
                buttonLabel = confimationPage.GetRecipientButtonLabel();
                var buttonLabel2 = confimationPage.GetButtonLabel();
                invitationCreated = confimationPage.SelectPage(profile.PageLabel)
                    .Create();
            }
            else
            {
                invitationCreated = createIntercomInvitationPage.Invite()
                    .SetButtonLabel(buttonLabel)
                    .SelectPage(profile.PageLabel)
                    .Create();
            }

            if (!invitationCreated)
            {
                throw new Exception(string.Format("There was a problem creating the invitation for intercom {0}",
                    intercomRef));
            }

            session.UiAgent.GetSidePanelPage().CloseCommunity();
            // The new intercom is found among this user's connections carrying buttonLabel and the
            // first result is registered, with no before-and-after comparison as in the ringdown
            // and shoutdown variants.
            var postIntercoms = BackEndService.GetUserIntercomConnectionsWithButtonLabel(this, buttonLabel).ToList();

            if (!postIntercoms.Any())
            {
                throw new Exception(string.Format("Connection {0} not found", intercomRef));
            }

            TraderIntercom outgoing = postIntercoms[0];

            outgoing.FixtureType = FixtureType.Dynamic;

            TestFixtureService.Intercoms.Add(intercomRef, outgoing);

            return this;
        }

        /// <summary>
        /// Accepts a registered intercom in the UI by its stored ButtonLabel, placing it on the
        /// named page; First throws if no listed connection has that label.
        /// </summary>
        private TraderUser AcceptIntercomWithTrader(TraderIntercoms intercomRef, string pageLabel)
        {
            TraderIntercom intercom;
            if (!TestFixtureService.TryGetIntercom(intercomRef, out intercom))
            {
                throw new Exception(string.Format("Intercom {0} has not been setup", intercomRef));
            }

            var session = SessionService.StartNewOrReuseUserSession(TestFixtureService.GetUserRef(this));

            if (!session.UiAgent.IsLoggedIn())
            {
                session.UiAgent.Login(Username, Password);
            }

            if (
                !session.UiAgent.GetSidePanelPage()
                    .OpenCommunity()
                    .OpenConnectionsPage()
                    .FindIntercomConnections(intercom.ButtonLabel)
                    .First(page => page.ButtonLabel == intercom.ButtonLabel)
                    .Add()
                    .SelectPage(pageLabel)
                    .Add())
            {
                throw new Exception(string.Format("There was a problem accepting the invitation for intercom {0}",
                    intercomRef));
            }

            session.UiAgent.GetSidePanelPage().CloseCommunity();
            return this;
        }
    }
}

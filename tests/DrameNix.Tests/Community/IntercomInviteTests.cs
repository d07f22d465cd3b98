/*
 * Tests IntercomInviteService: posting an invite, handling the circuit's approval status, and
 * building the invite list of groups. The REST fakes answer every call with status 200 and one
 * data item. The page, notification and invitation fakes record their calls so the tests can read
 * the arguments back. The signed-in user is user 1 of firm 9.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9CallTypes.Intercom.Wpf.Community;
using C9CallTypes.Intercom.Wpf.IntercomInvite;
using C9Logging.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using DrameNix.Common.Models.Groups;
using DrameNix.Contracts.Pagination;
using DrameNix.Tests.Components;
using QuabeVia.Components.Community;
using QuabeVia.Components.RequestInvitation;
using Xunit;
using IcmConnectionResponse = C9CallTypes.Intercom.Wpf.Community.IcmConnectionResponse;
using OutgoingIntercomInvitation = C9CallTypes.Intercom.Wpf.Community.OutgoingIntercomInvitation;

namespace DrameNix.Tests.Community
{
    public class IntercomInviteTests
    {
        private static readonly UserInfo User = new UserInfo { LoginInfo = new LoginInfo { UserId = 1, FirmId = 9 } };

        /// <summary>
        /// xUnit makes a new instance for each test, so these recorders start empty in every test.
        /// </summary>
        private readonly IPaginationService _pages = Fake.Of<IPaginationService>();
        private readonly INotificationService _notifications = Fake.Of<INotificationService>();
        /// <summary>
        /// Every call returns a completed task with no button, so SetupButton never yields one.
        /// </summary>
        private readonly IInvitationService _invitations = Fake.Of<IInvitationService>((n, a) => Task.FromResult<ButtonArr>(null));

        private IntercomInviteService Service(IRestCallService rest) =>
            new IntercomInviteService(Fake.Of<ILogService>(), _notifications, rest, Fake.Of<IUserInfoCacheService>((n, a) => User), _invitations, _pages);

        /// <summary>
        /// Any call returns status 200 with data as the only item.
        /// </summary>
        private static IRestCallService Answering<T>(T data) =>
            Fake.Of<IRestCallService>((n, a) => Task.FromResult(new StatusResponse<T> { Status = 200, Data = new[] { data } }));

        /// <summary>
        /// Invites are peer to peer, from "Me" to "Desk", onto a fake page the tests compare by
        /// reference.
        /// </summary>
        private static OutgoingIntercomInvitation Invite(params IIntercomInviteItem[] invitees) =>
            new OutgoingIntercomInvitation { Invitees = invitees.ToList(), ToLabel = "Desk", FromLabel = "Me", IsPeerToPeer = true, Page = Fake.Of<IPage>() };

        /// <summary>
        /// The circuit's values are all distinct, so each can be traced to the SetupButton argument
        /// it fills.
        /// </summary>
        private static IcmConnectionResponse Circuit(string approval) =>
            new IcmConnectionResponse { VirtualCircuit = new VirtualCircuit { ApprovalStatus = approval, C9RefNum = "iCM5", VcId = 5, VcInstId = 50, GroupId = 3, FirmId = 9 } };

        [Fact]
        public async Task An_invite_posts_the_users_and_a_pending_circuit_puts_a_pending_button_on_the_chosen_page()
        {
            var rest = Answering(Circuit("PENDING"));
            var invite = Invite(new IntercomMemberInviteItem(7, "Ann", "Lee", "ann", "Ann Lee", null), new IntercomMemberInviteItem(8, "Bo", "Ray", "bo", "Bo Ray", null));

            Assert.True(await Service(rest).CreateIntercomInvite(invite));

            // Single also checks that the invite made exactly one REST call.
            var posted = (Dictionary<string, string>)Fake.CallsOf(rest).Single().Args[0];
            Assert.Equal("icmConnection", posted["cmd"]);
            // Member ids are joined with commas, and with no group invitees the invitegroups key
            // is left out.
            Assert.Equal("7,8", posted["inviteusers"]);
            Assert.Equal("Desk", posted["buttonlabel"]);
            Assert.False(posted.ContainsKey("invitegroups"));
            var added = Fake.CallsOf(_pages).Single(c => c.Name == "AddPendingButtonToPage").Args;
            var pending = (InvitationConnection)added[0];
            // A pending circuit becomes a pending, peer-to-peer InvitationConnection under the
            // circuit's reference number, placed on the invite's own page.
            Assert.Equal((ConnectionState.Pending, true, "iCM5"), (pending.State, pending.IsPeerToPeer, pending.C9RefNum));
            Assert.Same(invite.Page, added[1]);
        }

        [Fact]
        public async Task An_approved_circuit_sets_its_button_up_at_once_and_fails_without_one_as_a_refused_or_empty_invite_does()
        {
            // An approved circuit goes straight to SetupButton, and the invite fails because the
            // fake returns no button.
            Assert.False(await Service(Answering(Circuit("APPROVED"))).CreateIntercomInvite(Invite(new IntercomMemberInviteItem(7, "Ann", "Lee", "ann", "Ann Lee", null))));
            var setup = Fake.CallsOf(_invitations).Single(c => c.Name == "SetupButton").Args;
            // The checked positions carry these values in order: FromLabel "Me", GroupId 3, VcId
            // 5, prefix "iCM", VcInstId 50, reference "iCM5", FirmId 9, then two true flags.
            Assert.Equal(new object[] { "Me", 3, 5, "iCM", 50, "iCM5", 9, true, true }, new[] { 1, 2, 4, 5, 6, 7, 8, 10, 11 }.Select(i => setup[i]));

            Assert.False(await Service(Answering(Circuit("REJECTED"))).CreateIntercomInvite(Invite(new IntercomMemberInviteItem(7, "Ann", "Lee", "ann", "Ann Lee", null))));
            // Neither the approved nor the rejected circuit touched the pages, since the list
            // still holds no calls after both.
            Assert.Empty(Fake.CallsOf(_pages));

            var rest = Fake.Of<IRestCallService>();
            // An invite with no invitees fails before any REST call and publishes an error
            // notification.
            Assert.False(await Service(rest).CreateIntercomInvite(Invite()));
            Assert.Empty(Fake.CallsOf(rest));
            Assert.Contains(Fake.CallsOf(_notifications), c => c.Name == "Publish" && (NotificationLevel)c.Args[1] == NotificationLevel.Error);
        }

        [Fact]
        public async Task The_invite_list_holds_each_colleague_once_in_all_their_groups_and_leaves_out_oneself_disabled_users_and_empty_groups()
        {
            // People default to enabled; user 1 is the signed-in user.
            IntercomInviteMember Person(int id, bool enabled = true) => new IntercomInviteMember { UserId = id, FirstName = "U" + id, LastName = "X", UserName = "u" + id, Enabled = enabled };
            var rest = Fake.Of<IRestCallService>((n, a) => Task.FromResult(new StatusResponse<IntercomInviteGroup>
            {
                Status = 200,
                Data = new[]
                {
                    new IntercomInviteGroup { Id = 1, GroupName = "Rates", Users = new List<IntercomInviteMember> { Person(1), Person(7), Person(8, enabled: false) } },
                    new IntercomInviteGroup { Id = 2, GroupName = "Credit", Users = new List<IntercomInviteMember> { Person(7), Person(9) } },
                    new IntercomInviteGroup { Id = 3, GroupName = "Solo", Users = new List<IntercomInviteMember> { Person(1) } },
                    new IntercomInviteGroup { Id = 4, GroupName = "None" }
                }
            }));

            // Group 4 has no Users list at all, and group 3 holds only the signed-in user.
            var groups = (await Service(rest).GetInviteGroups(null)).Cast<IntercomGroupInviteItem>().ToList();

            // Groups 3 and 4 are dropped, having no one left to invite, and the group order
            // follows the response.
            Assert.Equal(new[] { 1, 2 }, groups.Select(g => g.Id));
            // Group 1 keeps only user 7: user 1 is oneself and user 8 is disabled.
            Assert.Equal(new[] { 7 }, groups[0].Members.Select(m => m.Id));
            // User 7 is one shared item in both groups, and its Groups list names each group it
            // appears in.
            Assert.Same(groups[0].Members[0], groups[1].Members.Single(m => m.Id == 7));
            Assert.Equal(new[] { 1, 2 }, groups[0].Members[0].Groups.Select(g => g.Id));
            // The request is scoped by the signed-in user's firm id, sent as a string.
            Assert.Equal("9", ((Dictionary<string, string>)Fake.CallsOf(rest).Single().Args[0])["firmId"]);
        }
    }
}

/*
 * Loads a firm's invite groups through a REST call, turns them into view items, and sends intercom
 * connection requests for chosen users and groups. GetInviteGroups fetches the groups for the firm
 * in the cached login. Convert then builds one shared member item per user id and links that item
 * to every group it belongs to. CreateIntercomInvite posts the request through
 * CreateIntercomConnection. It then reads the first returned circuit's approval status and either
 * places a pending button on a page or sets up a live button. The latest converted list is kept in
 * _groups.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9CallTypes.Intercom.Wpf.Community;
using DrameNix.Common.Community;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Models;
using DrameNix.Contracts.Pagination;
using QuabeVia.Components.Community;
using QuabeVia.Components.RequestInvitation;
using OutgoingIntercomInvitation = C9CallTypes.Intercom.Wpf.Community.OutgoingIntercomInvitation;
using C9Logging.Contracts;

#endregion

namespace C9CallTypes.Intercom.Wpf.IntercomInvite;

public class IntercomInviteService : IIntercomInviteService, IDisposable
{
    /// <summary>
    /// Result of the latest GetInviteGroups. It is set to null on a failed call, and left unchanged
    /// when a successful reply carries no data, so the previous list is returned in that case.
    /// </summary>
    private List<IIntercomInviteItem> _groups;
    private readonly ILogService _logService;
    private readonly INotificationService _notificationService;
    private readonly IRestCallService _restCallService;
    private readonly IUserInfoCacheService _userInfoCacheService;
    private readonly IInvitationService _invitationService;
    private readonly IPaginationService _paginationService;
    /// <summary>
    /// Published to the user when the invitee list is empty, when the post fails, or when the reply
    /// has no first entry.
    /// </summary>
    const string FailedCreateInviteMessage = "Failed to create an invite, please try again or contact support";

    public IntercomInviteService(ILogService logService,
                               INotificationService notificationService,
                               IRestCallService restCallService,
                               IUserInfoCacheService userInfoCacheService,
                               IInvitationService invitationService,
                               IPaginationService paginationService)
    {
        _logService = logService;
        _notificationService = notificationService;
        _restCallService = restCallService;
        _userInfoCacheService = userInfoCacheService;
        _invitationService = invitationService;
        _paginationService = paginationService;
    }

    private void OnConnectionError(string createButtonErrorMessage)
    {
        _logService.Error($"Failed to create intercom button. message={createButtonErrorMessage}");
    }

    /// <summary>
    /// Returns null when the request fails, so callers must handle a null list. The cached user
    /// info is read once and passed both to the request, which takes the firm id from it, and to
    /// Convert, which uses it to drop the current user, so both work from the same snapshot.
    /// </summary>
    public async Task<List<IIntercomInviteItem>> GetInviteGroups(IIntercomInviteViewModel viewModel)
    {
        var userInfoCache = _userInfoCacheService.Value;
        var response = await GetInviteGroups(userInfoCache);
        if (!response.IsSuccessStatusCode)
        {
            _groups = null;
            return _groups;
        }

        var inviteGroups = response.Data;
        // A successful reply with null Data keeps the previous _groups, which may hold an earlier
        // list or null.
        if (inviteGroups != null)
        {
            _groups = Convert(inviteGroups, viewModel, userInfoCache);
        }

        return _groups;
    }

    /// <summary>
    /// True only when the server reports a pending or approved circuit and the matching button was
    /// placed; any other approval status yields false.
    /// </summary>
    public async Task<bool> CreateIntercomInvite(OutgoingIntercomInvitation outgoingInvitation)
    {
        // CreateIntercomConnection already publishes the error notification for these failures, so
        // this method only returns false and shows no second message.
        var response = await CreateIntercomConnection(outgoingInvitation);
        if (!response.IsSuccessStatusCode)
            return false;
        // Only the first entry of the reply is used; any further entries are ignored.
        var responseData = response.Data?.FirstOrDefault();
        if (responseData == null)
            return false;

        // The server's approval status picks the branch. Pending puts a placeholder button on the
        // target page without any setup call, while Approved builds the real button through the
        // invitation service.
        switch (responseData.VirtualCircuit.ApprovalStatus.ToConnectionStateEnum())
        {
            case ConnectionState.Pending:
                var invitation = responseData.VirtualCircuit.Map();

                var pendingButtonItem = new InvitationConnection(invitation)
                {
                    State = ConnectionState.Pending,
                    IsPeerToPeer = outgoingInvitation.IsPeerToPeer
                };

                // True is returned as soon as the pending button is placed, without waiting for
                // approval.
                _paginationService.AddPendingButtonToPage(pendingButtonItem, outgoingInvitation.Page);
                return true;

            case ConnectionState.Approved:
                // Success here depends only on whether SetupButton returns a non-null item.
                var setupButtonItem = await _invitationService.SetupButton(_userInfoCacheService.Value,
                                                                           outgoingInvitation.FromLabel,
                                                                           responseData.VirtualCircuit.GroupId,
                                                                           null,
                                                                           responseData.VirtualCircuit.VcId,
                                                                           "iCM",
                                                                           responseData.VirtualCircuit.VcInstId,
                                                                           responseData.VirtualCircuit.C9RefNum,
                                                                           responseData.VirtualCircuit.FirmId,
                                                                           outgoingInvitation.Page,
                                                                           true,
                                                                           outgoingInvitation.IsPeerToPeer);
                return setupButtonItem != null;
            // Statuses other than Pending and Approved place no button and return false.
            default:
                return false;
        }
    }

    /// <summary>
    /// Splits invitees by runtime type into user ids and group ids, and drops items of any other
    /// type. When both lists are empty, it returns a new empty StatusResponse without any network
    /// call. Example: users 5 and 7 plus group 12 give invitegroups "12" and inviteusers "5,7".
    /// </summary>
    public async Task<StatusResponse<IcmConnectionResponse>> CreateIntercomConnection(OutgoingIntercomInvitation outgoingInvitation)
    {
        var recipientUserIds = new List<int>(outgoingInvitation.Invitees.OfType<IntercomMemberInviteItem>().Select(u => u.Id));
        var representativeGroupIds = new List<int>(outgoingInvitation.Invitees.OfType<IntercomGroupInviteItem>().Select(g => g.Id));

        if (!representativeGroupIds.Any() && !recipientUserIds.Any())
        {
            _notificationService.Publish(FailedCreateInviteMessage, NotificationLevel.Error);
            return new StatusResponse<IcmConnectionResponse>();
        }

        var postData = new Dictionary<string, string>
        {
            { "cmd", "icmConnection" },
            { "action", "connection" },
            { "buttonlabel", outgoingInvitation.ToLabel }
        };

        // Each key is added only when its list is non-empty, so a users-only request carries no
        // invitegroups key.
        if (representativeGroupIds.Any())
        {
            postData.Add("invitegroups", string.Join(",", representativeGroupIds));
        }

        if (recipientUserIds.Any())
        {
            postData.Add("inviteusers", string.Join(",", recipientUserIds));
        }

        // Because of ConfigureAwait(false), the code after this await, including the notification
        // publish, may run off the captured context.
        var response = await _restCallService.PostAsync<IcmConnectionResponse>(postData, $"Error creating intercom button. buttonlabel={outgoingInvitation.ToLabel}").ConfigureAwait(false);
        // A success status with no first data entry is also reported as a failure, matching the
        // check in CreateIntercomInvite; the response is still returned unchanged.
        if (!response.IsSuccessStatusCode || response.Data?.FirstOrDefault() == null)
        {
            _notificationService.Publish(FailedCreateInviteMessage, NotificationLevel.Error);
        }

        return response;
    }

    /// <summary>
    /// Builds group items from enabled members other than the current user. The members list spans
    /// all groups, so a user who is in two groups gets one item whose Groups holds both group
    /// items. Example: groups A {1,2} and B {2,3} with current user 1 give items for users 2 and 3;
    /// A holds [2], B holds [2,3], and item 2 lists both A and B.
    /// </summary>
    private List<IIntercomInviteItem> Convert(IEnumerable<IntercomInviteGroup> inviteGroups, IIntercomInviteViewModel viewModel, UserInfo userInfoCacheLocal)
    {
        var members = new List<IntercomMemberInviteItem>();
        var groups = new List<IIntercomInviteItem>();

        foreach (var group in inviteGroups)
        {
            // A group with a null Users list is skipped entirely rather than treated as empty.
            if (group.Users == null)
                continue;

            var memberIds = new List<int>();
            var currentUserId = userInfoCacheLocal.LoginInfo.UserId;

            foreach (var member in group.Users.Where(x => x.Enabled))
            {
                if (member.UserId == currentUserId)
                    continue;

                memberIds.Add(member.UserId);
                // Reuses the item created for an earlier group so the same member object is shared
                // across groups.
                var item = members.FirstOrDefault(u => u.Id == member.UserId);
                if (item == null)
                {
                    item = new IntercomMemberInviteItem(member.UserId, member.FirstName, member.LastName, member.UserName, $"{member.FirstName} {member.LastName}", viewModel);
                    members.Add(item);
                }
            }

            // Picks the shared items for this group's ids. Their order follows the members list,
            // which is first-seen order across all groups, not the server's order within this
            // group. A user id repeated within a group still yields one item.
            var membersInGroup = members.Where(u => memberIds.Contains(u.Id)).ToList();
            // A group left with no members after filtering, for example all disabled or only the
            // current user, is omitted from the result.
            if (!membersInGroup.Any())
                continue;

            var intercomInviteGroup = new IntercomGroupInviteItem(group.Id, group.GroupName, membersInGroup, viewModel);

            foreach (var intercomInviteMember in membersInGroup)
            {
                intercomInviteMember.Groups.Add(intercomInviteGroup);
            }

            intercomInviteGroup.IsEnabled = intercomInviteGroup.Members.Any();
            groups.Add(intercomInviteGroup);
        }

        return groups;
    }


    /// <summary>
    /// Sends a GET with cmd and firmId parameters taken from the cached login; the second argument
    /// is an error text that names the firm id.
    /// </summary>
    private async Task<StatusResponse<IntercomInviteGroup>> GetInviteGroups(UserInfo userInfoCacheLocal)
    {
        var firmId = userInfoCacheLocal.LoginInfo.FirmId;
        var postData = new Dictionary<string, string>
        {
            { "cmd", "getGroupsWithUsers" },
            { "firmId", $"{firmId}" }
        };

        return await _restCallService.GetAsync<IntercomInviteGroup>(postData, $"Error getting Intercom Invite Groups. firmId={firmId}");
    }


    /// <summary>
    /// Empty: the injected services are not disposed here.
    /// </summary>
    public void Dispose()
    {
    }
}

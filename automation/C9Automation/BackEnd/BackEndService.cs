/*
 * Static helpers that set up, read and tear down back-end test data for automation: firms, groups,
 * users, ring-down, shout-down, intercom, hoot and TV-audio connections, CDT extensions, contacts,
 * pages and buttons. Each call builds a new API client, so no state is kept between calls.
 * Management and audit clients are keyed per firm, while the portal client uses only the
 * environment config. Creation methods usually write through one API and then read the record
 * back, so the returned model shows what the server stored. CreateUser runs a fixed sequence:
 * create, poll until visible, update, verify, then set permissions, groups and pages.
 */
using C9Automation.BackEndApis;
using C9Automation.BackEndApis.AuditApi;
using C9Automation.BackEndApis.CallDataApi;
using C9Automation.BackEndApis.CallDataApi.Domain;
using C9Automation.BackEndApis.Domain;
using C9Automation.BackEndApis.Domain.Cdt;
using C9Automation.BackEndApis.Domain.Connection;
using C9Automation.BackEndApis.Domain.Dto.Reference;
using C9Automation.BackEndApis.Domain.SharedContact;
using C9Automation.BackEndApis.Domain.User;
using C9Automation.BackEndApis.InternalUserService;
using C9Automation.BackEndApis.ManagementApi;
using C9Automation.BackEndApis.ManagementApi.Domain.Connection;
using C9Automation.BackEndApis.ManagementApi.Domain.Firm;
using C9Automation.BackEndApis.ManagementApi.Domain.Group;
using C9Automation.BackEndApis.ManagementApi.Domain.User;
using C9Automation.BackEndApis.PortalApi;
using C9Automation.Configuration;
using C9Automation.Models;
using C9Automation.TestFixtures;
using C9Automation.Tools;
using DrameNix.Common.Extensions;
using DrariRia.Dto;
using DrameNix.Common.Automation;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace C9Automation.BackEnd
{
    using Utils = DrameNix.Common.Automation.Utils;

    public static class BackEndService
    {
        /// <summary>
        /// Uses the call-data API key pair for the given firm, so only that firm's records can be
        /// returned.
        /// </summary>
        public static CallRecordsPageV11 SearchCallRecords(long firmId, CallRecordsRequestV2 callRecordsRequest)
        {
            var apiKeyPair = ConfigurationService.GetApiKeyPair("calldataapi", firmId);
            var callDataApiClient = new CallDataApiClient(ConfigurationService.EnvironmentConfig, apiKeyPair);

            return callDataApiClient.SearchCallRecords(callRecordsRequest);
        }

        /// <summary>
        /// The nullable tuple from the client is passed through unchanged. A null result is not
        /// turned into an exception here; the caller must handle it.
        /// </summary>
        public static (Regions, CallRecordsPageV11)? SearchCallRecordsAnyRegion(long firmId, CallRecordsRequestV2 callRecordsRequest)
        {
            var apiKeyPair = ConfigurationService.GetApiKeyPair("calldataapi", firmId);
            var callDataApiClient = new CallDataApiClient(ConfigurationService.EnvironmentConfig, apiKeyPair);

            return callDataApiClient.SearchCallRecordsAnyRegion(callRecordsRequest);
        }

        /// <summary>
        /// Finds the firm from the username, then searches with that firm's call-data key. The
        /// call-record request is not filtered by this user here.
        /// </summary>
        public static CallRecordsPageV11 SearchCallRecords(string username, CallRecordsRequestV2 callRecordsRequest)
        {
            var portalClient = new PortalApiClient(ConfigurationService.EnvironmentConfig);
            // A single equality filter on the USERNAME column. If several users match, only the
            // first one returned is used.
            var userSearchResult = portalClient.SearchUsers(new global::C9Automation.BackEndApis.Domain.Dto.Search.PortalSearchParameters
            {
                Filtering = new List<PortalFilter>
                {
                    new PortalFilter
                    {
                        Column = "USERNAME",
                        Operator = FilterOperationType.Equal,
                        Value = username
                    }
                }
            });

            var user = userSearchResult?.Users?.FirstOrDefault();

            // A null result, null Users or an empty list all end here.
            if (user == null)
            {
                throw new Exception("User not found");
            }


            // Firm.Id is cast to long. This assumes the portal user view always carries a firm.
            var apiKeyPair = ConfigurationService.GetApiKeyPair("calldataapi", (long)user.Firm.Id);
            var callDataApiClient = new CallDataApiClient(ConfigurationService.EnvironmentConfig, apiKeyPair);

            return callDataApiClient.SearchCallRecords(callRecordsRequest);
        }

        public static TraderFirm GetFirm(long firmId)
        {
            // SearchFirms takes no filter. The firm that comes back depends on the client, which
            // is built with this firm's key.
            FirmResponse firmResponse = GetManagementApiClient(firmId).SearchFirms();

            if (firmResponse == null)
            {
                throw new Exception($"There was a problem retrieving firm data for {firmId} ");
            }

            return new TraderFirm(firmResponse);
        }
        /// <summary>
        /// Only a null response is an error. When no group matches, Name stays null and a group
        /// with the requested id is still returned.
        /// </summary>
        public static TraderGroup GetGroup(TraderFirm firm, long groupId)
        {
            GroupResponse groupResponse = GetManagementApiClient(firm.Id).SearchGroups(new GroupRecordsRequest
            {
                GroupIds = new List<long> { groupId }
            });

            if (groupResponse == null)
            {
                throw new Exception($"There was a problem retrieving the group data");
            }

            return new TraderGroup(firm, groupId)
            {
                Name = groupResponse.Groups?.FirstOrDefault()?.GroupName
            };
        }
        /// <summary>
        /// The group is created through the management API with the profile firm's key. The model
        /// is built from the view the server returns, so server-assigned values such as the id are
        /// included.
        /// </summary>
        public static TraderGroup CreateGroup(TraderGroupProfile profile)
        {
            var groupView = GetManagementApiClient(profile.Firm.Id).AddGroup(profile.ToGroupView());

            return new TraderGroup(profile.Firm, groupView);
        }
        public static void DeleteGroup(TraderGroup group)
        {
            GetPortalApiClient().DeleteGroup(group.Id);
        }
        public static void DeleteCdtExtension(TraderCdtExtension cdtExtension)
        {
            GetPortalApiClient().DeleteCdtExtension(cdtExtension.Id);
        }
        /// <summary>
        /// Creates a CDT extension on the firm's first PBX with a random extension number, then
        /// reads it back through GetFirmCdtExtension.
        /// </summary>
        public static TraderCdtExtension CreateCdtExtension(TraderCdtExtensionProfile profile)
        {

            if (profile.Firm == null)
                throw new Exception("Firm must be specified in the profile to create a CDT Extension");

            var portalApiClient = GetPortalApiClient();
            var pbxs = portalApiClient.GetPbxsByFirmId(profile.Firm.Id);

            if (pbxs == null || !pbxs.Any())
            {
                throw new Exception($"Firm '{profile.Firm.Name}' is not connected to any PBX.");
            }

            // Only the first PBX in the list is used. Id and RegionId are nullable, so .Value
            // throws if either is missing.
            long pbxNodeId = pbxs[0].Id.Value;
            int pbxRegionId = (int)pbxs[0].RegionId.Value;
            string pbxName = pbxs[0].ToString();

            Random rng = new Random();
            // The upper bound of Random.Next is exclusive, so the number falls in 10000–99998 and
            // always has five digits.
            string extensionNumber = rng.Next(10000, 99999).ToString();

            // Every forwarding and DID target is this prefix joined to the extension number. For
            // example, extension 48213 gives "+15551048213" for all five target fields.
            const string DefaultC9Number = "+155510";
            CdtExtensionCreateRequest cdtExtensionCreateRequest = new CdtExtensionCreateRequest()
            {
                ExtensionNum = extensionNumber,
                DisplayName = profile.DisplayName,
                DivertTarget = DefaultC9Number + extensionNumber,
                DirectInwardDial = DefaultC9Number + extensionNumber,
                CallForwardNoAnswer = DefaultC9Number + extensionNumber,
                CallForwardBusyTarget = DefaultC9Number + extensionNumber,
                CallForwardNotRegisteredTarget = DefaultC9Number + extensionNumber,
                LineAppearance = profile.LineAppearance,
                PbxId = pbxNodeId,
                FirmId = profile.Firm.Id.ToString(),
                Aec = profile.Aec,
                NoiseGate = profile.NoiseGate,
                DivertTargetList = new List<string>(),
                Region = new CdtExtensionRegion()
                {
                    RegionId = pbxRegionId,
                    RegionName = pbxName
                },
                RecordingOptionId = null,
                PreRecordedAnnouncement = ""
            };

            CdtExtensionCreateResponse portalResult = portalApiClient.CreateCdtExtension(cdtExtensionCreateRequest);

            // portalResult.Data.Id is looked up across all the firm's PBXs. If the id is not
            // found, GetFirmCdtExtension throws.
            return BackEndService.GetFirmCdtExtension(profile.Firm, portalResult.Data.Id);

        }
        public static List<TraderRingDown> GetRingDownConnections(TraderGroup group)
        {
            var managementClient = GetManagementApiClient(group.Firm.Id);
            // The connection type is passed in lower case ("ringdown"), and the result is scoped
            // to this group's id.
            var ringDownResult = managementClient.GetConnections("RingDown".ToLower(), group.Id);

            return ringDownResult.Connections.Select(connection => new TraderRingDown(connection)).ToList();
        }

        public static List<ConnectionView> SearchConnections(int firmId, int connectionId)
        {
            var managementClient = GetManagementApiClient(firmId);
            var result = managementClient.SearchConnections(new ConnectionSearchRequest()
            {
                ConnectionIds = new List<int> { connectionId }
            });

            return result.Connections;
        }

        public static TraderRingDown CreateRingDown(TraderRingDownProfile profile)
        {

            var portalClient = GetPortalApiClient();
            var portalResult = portalClient.AddConnection(profile.ToVirtualCircuitReferenceDataDto());

            // The new connection is found in the near-end group's ring-downs by its DORBEDEX
            // reference number. First throws when no connection matches.
            return GetRingDownConnections(TestFixtureService.GetGroup(profile.NearEndGroupRef.Value)).First(ringDown => ringDown.C9RefNum == portalResult.C9RefNum);
        }

        /// <summary>
        /// Creates the ring-down through the management API instead of the portal. It needs the
        /// near-end group from fixtures only to pick the firm key, and it wraps the add response
        /// directly without a follow-up search.
        /// </summary>
        public static TraderRingDown CreateRingDownMgt(TraderRingDownProfile profile)
        {
            var group = TestFixtureService.GetGroup(profile.NearEndGroupRef.Value);
            var managementClient = GetManagementApiClient(group.Firm.Id);

            return new TraderRingDown(managementClient.AddConnection(profile.ToAddConnectionRequest()));
        }
        public static List<TraderShoutDown> GetShoutDownConnections(TraderGroup group)
        {
            var managementClient = GetManagementApiClient(group.Firm.Id);
            // The connection type is passed as "shoutdown" and filtered to the group id, in the
            // same way as the ring-down lookup.
            var ShoutDownResult = managementClient.GetConnections("ShoutDown".ToLower(), group.Id);

            return ShoutDownResult.Connections.Select(connection => new TraderShoutDown(connection)).ToList();
        }
        public static TraderShoutDown CreateShoutDown(TraderShoutDownProfile profile)
        {

            var portalClient = GetPortalApiClient();
            var portalResult = portalClient.AddConnection(profile.ToVirtualCircuitReferenceDataDto());

            // The portal add returns only a reference. The created shout-down is found by matching
            // C9RefNum in the near-end group's shout-downs, and an exception is thrown if none
            // matches.
            return GetShoutDownConnections(TestFixtureService.GetGroup(profile.NearEndGroupRef.Value)).First(shoutDown => shoutDown.C9RefNum == portalResult.C9RefNum);
        }
        public static void DeleteGroupConnection(TraderGroupConnection connection)
        {
            // Deletion goes through the portal by the near end's virtual-circuit instance id. A
            // null VcInstId makes .Value throw before any call is made.
            GetPortalApiClient().DeleteConnection(connection.NearEnd.VcInstId.Value);
        }
        public static List<TraderIntercom> GetUserIntercomConnectionsWithButtonLabel(TraderUser user, string buttonLabel)
        {
            var managementClient = GetManagementApiClient(user.Firm.Id);
            // Passes 0 instead of a group id. Matching on button label and user membership is done
            // on the client side, page by page.
            var connectionResponse = managementClient.GetConnections("Intercom".ToLower(), 0);

            var intercomList = connectionResponse.Connections.Where(
                connection => connection.NearEnd.ButtonLabel == buttonLabel && connection.NearEnd.UserIds.Contains((int)user.Id)
            ).ToList();

            var pageToken = connectionResponse.NextPageToken;

            // Paging stops at the first page that has at least one match. Only that page's matches
            // are returned. For example, if page 1 has none and page 2 has two, the result has two
            // items and page 3 is never requested.
            while (!intercomList.Any() && pageToken != null)
            {
                connectionResponse = managementClient.GetConnections("Intercom".ToLower(), 0, pageToken);
                intercomList = connectionResponse.Connections.Where(
                connection => connection.NearEnd.ButtonLabel == buttonLabel && connection.NearEnd.UserIds.Contains((int)user.Id)).ToList();
                pageToken = connectionResponse.NextPageToken;
            }
            return intercomList.Select(
                connection => new TraderIntercom(connection)
            ).ToList();
        }
        public static TraderIntercom GetUserIntercomConnectionWithId(TraderFirm firm, long connectionId)
        {
            var managementClient = GetManagementApiClient(firm.Id);
            // Walks the intercom pages until the connection id appears or the page tokens run out,
            // then throws if it was never found.
            var connectionResponse = managementClient.GetConnections("Intercom".ToLower(), 0);

            var intercomList = connectionResponse.Connections.Where(
                connection => connection.ConnectionId == connectionId
            ).ToList();

            var pageToken = connectionResponse.NextPageToken;

            while (!intercomList.Any() && pageToken != null)
            {
                connectionResponse = managementClient.GetConnections("Intercom".ToLower(), 0, pageToken);
                intercomList = connectionResponse.Connections.Where(
                connection => connection.ConnectionId == connectionId).ToList();
                pageToken = connectionResponse.NextPageToken;
            }

            if (!intercomList.Any())
                throw new Exception($"Intercom with Id {connectionId} not found");

            // Connection ids are expected to be unique, so only the first match is wrapped.
            return new TraderIntercom(intercomList[0]);
        }
        public static TraderIntercom CreateIntercom(TraderIntercomProfile profile)
        {
            var portalClient = GetPortalApiClient();
            // The portal call is made as the profile's user. The returned model's Users and Groups
            // are filled from the profile, not read back from the server.
            var result = portalClient.CreateIntercomConnection((int)profile.User.Id, profile.ToCreateIntercomParameters());

            TraderIntercom intercom = new TraderIntercom(result.VirtualCircuitInstance);
            intercom.Users.AddRange(profile.ToUserList());
            intercom.Groups.AddRange(profile.ToGroupList());

            return intercom;
        }
        public static List<TraderIntercom> GetUserIntercoms(TraderUser user)
        {

            var portalClient = GetPortalApiClient();
            // Looks up the user's intercoms through the portal's direct-route search. Each result
            // is wrapped together with the user passed in.
            var intercoms = portalClient.FindIntercomsDirectRoute((int)user.Id);

            return intercoms.Select(icmDetails => new TraderIntercom(user, icmDetails)).ToList();
        }
        public static void DeleteIntercomConnection(TraderIntercom connection)
        {
            // VcInstId is nullable, and .Value throws if the intercom model has none.
            GetPortalApiClient().DeleteIntercom(connection.VcInstId.Value);
        }

        /// <summary>
        /// Deletes by connection id through the management API with the firm's key. The
        /// portal-based delete methods above use virtual-circuit ids instead.
        /// </summary>
        public static void DeleteConnection(TraderFirm firm, int connectionId)
        {
            var managementClient = GetManagementApiClient(firm.Id);

            managementClient.DeleteConnection(connectionId);
        }

        public static TraderHoot CreateNonMulticastHoot(TraderHootProfile profile)
        {
            var portalClient = GetPortalApiClient();
            // Creates the hoot as firm admin, then adds users, sets roles and rebuilds the talker
            // and listener lists from the server.
            var connection = new TraderHoot(portalClient.NonMulticastConnectionAddConnectionByFirmAdmin((int)profile.Firm.Id, profile.ToNonMulticastHootDto()));

            // Union removes duplicates, so a user listed as both talker and listener is added only
            // once.
            var portalUsersAndListeners = profile.Talkers.Union(profile.Listeners).ToList();
            if (portalUsersAndListeners.Any())
            {
                portalClient.NonMulticastHootAddUsers(connection.VcInstId, portalUsersAndListeners.Select(userRef => (int)TestFixtureService.GetUser(userRef).Id));
            }

            // Every listener is then explicitly marked as not a talker. Talkers keep whatever role
            // the add call gives them.
            foreach (var listenerRef in profile.Listeners)
            {
                portalClient.NonMulticastHootAssignTalker(connection.VcInstId, (int)TestFixtureService.GetUser(listenerRef).Id, false);
            }

            // Reads the membership back so that the returned model matches the server rather than
            // the profile.
            var connectionUsers = portalClient.NonMultiCastHootGetUsers(connection.VcInstId);

            if(connectionUsers == null)
            {
                throw new Exception("Created connection could not be found");
            }

            if (connectionUsers.Users != null)
            {
                foreach (var user in connectionUsers.Users)
                {
                    // A null Talker flag is treated as a listener. Each user id is resolved
                    // through the test fixtures, so every member must be a known fixture user.
                    if (user.Talker != null && user.Talker == true)
                        connection.Talkers.Add(TestFixtureService.GetUser((long)user.UserId));
                    else
                        connection.Listeners.Add(TestFixtureService.GetUser((long)user.UserId));
                }
            }

            return connection;
        }

        public static void DeleteNonMulticastHoot(TraderHoot hoot)
        {
            var portalClient = GetPortalApiClient();

            portalClient.NonMulticastHootDeleteConnection(hoot.VcInstId);
        }

        public static TraderTvAudio CreateTvAudio(TraderTvAudioProfile profile)
        {
            var users = profile.UserRefs.Select(TestFixtureService.GetUser).ToList();
            var client = GetPortalApiClient();
            // The connection must exist before users can be added, because the add call needs its
            // VcInstId.
            DrariRia.Dto.VirtualCircuitInstance vci = client.NonMulticastTvAudioCreateConnection(profile.ToNewNonMulticastTvAudioConnection());
            client.NonMultiCastTvAudioAddUsers(vci.VcInstId, users.Select(user => (int)user.Id).ToArray());
            TraderTvAudio tvAudio = new TraderTvAudio(vci);
            tvAudio.Users.AddRange(users);
            return tvAudio;
        }

        /// <summary>
        /// Users are removed before the connection is deleted. The removal uses the model's Users
        /// list, so users added outside this model are not removed first.
        /// </summary>
        public static void DeleteTvAudio(TraderTvAudio tvAudio)
        {
            var client = GetPortalApiClient();
            client.NonMultiCastTvAudioRemoveUsers(tvAudio.VcInstId, tvAudio.Users.Select(user => (int)user.Id).ToArray());
            client.NonMulticastTvAudioDeleteConnection(tvAudio.VcInstId);
        }
        public static TraderUser GetUser(TraderFirm firm, long userId)
        {
            // The id is narrowed to int for the request. Only the first returned user is used.
            UserResponse usersResponse = GetManagementApiClient(firm.Id).SearchUsersV11(new UserRecordsRequest { UserIds = new List<int> { (int)userId } });

            if (usersResponse != null && usersResponse.Users != null && usersResponse.Users.Count > 0)
            {
                return new TraderUser(firm, usersResponse.Users[0]);
            }

            throw new Exception($"User {userId} not found");
        }
        /// <summary>
        /// Returns true as soon as any listed user has a logged-in session in the audit presence
        /// data. An empty userIds list gives false, but only after presence has been fetched
        /// successfully.
        /// </summary>
        public static bool IsAnyUserLoggedIn(long firmId, List<long> userIds)
        {
            bool isLoggedIn = false;

            var auditClient = GetAuditApiClient(firmId);
            var result = auditClient.GetTraderUserPresence();

            // A null response and a response without Users are both treated as failures, and the
            // environment name is included in the message.
            if (result?.Users == null)
            {
                throw new Exception($"Could not get user presence for env {ConfigurationService.EnvironmentConfig.Environment}");
            }

            foreach (var userId in userIds)
            {
                if (result.Users.Any(loginSession => loginSession.UserId == userId && loginSession.LoggedIn))
                {
                    isLoggedIn = true;
                    break;
                }
            }

            return isLoggedIn;
        }

        /// <summary>
        /// A null response is an error, but a null Groups list means the user is in no groups and
        /// an empty list is returned.
        /// </summary>
        public static List<TraderGroup> GetUserGroups(TraderFirm firm, int userId)
        {
            GroupResponse groupsResult = GetManagementApiClient(firm.Id).SearchGroups(new GroupRecordsRequest { UserId = userId });

            if (groupsResult == null)
            {
                throw new Exception("There was a problem retrieving the group data");
            }

            if (groupsResult.Groups == null)
            {
                return new List<TraderGroup>();
            }

            return groupsResult.Groups.Select(groupView => new TraderGroup(firm, groupView)).ToList();
        }
        public static List<TraderGroup> GetUserGroups(TraderUser user)
        {
            return GetUserGroups(user.Firm, (int)user.Id);
        }
        public static List<TraderUser> GetGroupUsers(TraderGroup group)
        {

            // The firm is fetched fresh so that each TraderUser is built with current firm data.
            // Each user id then costs one more management call.
            var firm = BackEndService.GetFirm(group.Firm.Id);

            var groupsResult = GetManagementApiClient(group.Firm.Id)
                .SearchGroupsV11(new GroupRecordsRequest { GroupIds = new List<long> { group.Id } });

            if (groupsResult == null || groupsResult.Groups == null)
            {
                throw new Exception("There was a problem retrieving the group data");
            }
            // Groups[0] assumes the search returned the requested group. The group's user ids are
            // resolved one at a time through GetUser, which throws for any id it cannot find.
            return groupsResult.Groups[0].UserIds.Select(userId => BackEndService.GetUser(firm, userId)).ToList();
        }

        /// <summary>
        /// Read-modify-write of group membership. The current group view is fetched, the user id is
        /// appended and the whole view is sent back.
        /// </summary>
        public static void AddUserToGroup(TraderGroup group, TraderUser user)
        {
            var managementClient = GetManagementApiClient(group.Firm.Id);

            var groupsResult = managementClient.SearchGroupsV11(new GroupRecordsRequest { GroupIds = new List<long> { group.Id } });

            // Exactly one group must come back. Zero or several matches are treated as a retrieval
            // problem rather than guessed at.
            if (groupsResult == null || groupsResult.Groups == null || groupsResult.Groups.Count != 1)
            {
                throw new Exception("There was a problem retrieving the group data");
            }

            GroupView groupView = groupsResult.Groups[0];
            // The id is appended without a duplicate check. Adding a user who is already a member
            // sends that id twice.
            groupView.UserIds.Add((int)user.Id);
            managementClient.UpdateGroup(group.Id, groupView);
            // The local model is updated only after UpdateGroup returns, so a failed update leaves
            // user.Groups unchanged.
            user.Groups.Add(group);
        }
        public static void RemoveUsersFromGroup(TraderGroup group, params TraderUser[] users)
        {
            var managementClient = GetManagementApiClient(group.Firm.Id);

            var groupsResult = managementClient.SearchGroupsV11(new GroupRecordsRequest { GroupIds = new List<long> { group.Id } });

            if (groupsResult == null || groupsResult.Groups == null || groupsResult.Groups.Count != 1)
            {
                throw new Exception("There was a problem retrieving the group data");
            }

            GroupView groupView = groupsResult.Groups[0];
            // List.Remove drops only the first occurrence of each id and does nothing for an id
            // that is not in the group. All removals go out in one UpdateGroup call.
            foreach (var user in users)
            {
                groupView.UserIds.Remove((int)user.Id);
            }
            managementClient.UpdateGroup(group.Id, groupView);
            // Local Groups lists are changed after the server update succeeds, in the same way as
            // in AddUserToGroup.
            foreach (var user in users)
            {
                user.Groups.Remove(group);
            }
        }
        public static void RemoveUserFromGroup(TraderGroup group, TraderUser user)
        {
            RemoveUsersFromGroup(group, user);
        }

        public static TraderUser CreateUser(TraderUserProfile profile)
        {
            // One guid feeds all generated defaults, so the last name, email and username come
            // from the same letter string.
            Guid guid = Guid.NewGuid();

            UserDto userDto = profile.ToUserDto();

            if (userDto.FirstName == null)
                userDto.FirstName = GenerateFirstName(guid);

            if (userDto.LastName == null)
                userDto.LastName = GenerateLastName(guid);

            if (userDto.Email == null)
                userDto.Email = GenerateEmail(guid);

            if (userDto.UserName == null)
                userDto.UserName = GenerateUsername(guid);

            // A profile password is used as given. Otherwise a fixed generated password is used,
            // and it is stored on the returned user.
            var password = profile.Password ?? GeneratePassword(guid);

            // Only the connection settings are copied from the OAuth credentials into the internal
            // user service client.
            OAuthCredentials authCreds = ConfigurationService.GetOAuthCredentials(ConfigurationService.EnvironmentConfig, "internaluserservice");

            InternalUserServiceClient internalUserServiceClient = new InternalUserServiceClient(new ApiSettings {
                Environment = authCreds.ApiSettings.Environment,
                BlueGreen = authCreds.ApiSettings.BlueGreen,
                Region = authCreds.ApiSettings.Region,
                BaseUrl = authCreds.ApiSettings.BaseUrl
            });

            Dictionary<string, object> result = internalUserServiceClient.AddTestUser(userDto, password);

            if (result == null)
                throw new Exception("There was a problem creating a new user");

            // The new id is read from the "userId" key. If the key is missing, the dictionary
            // indexer throws.
            int userId = Convert.ToInt32(result["userId"]);

            // Find user to verify that updateUser api call is not done prematurely
            List<UserView> users = FindUsers(profile.Firm.Id, userId);

            if (!users.Any())
                throw new Exception("Could not find created user");

            // Update user with custom profile
            UpdateUser(userId, profile.ToUserDto(users[0]));

            // Read again after the portal update so that the checks below see the stored
            // application settings.
            users = FindUsers(profile.Firm.Id, userId);

            if (!users.Any())
                throw new Exception("Could not find created user");

            // Both checks compare the stored values against the profile and fail with the expected
            // and actual values. This catches an update that did not take effect.
            if (users[0].ApplicationSettings?.ApplicationType?.ToProductType() != profile.ProductType)
                throw new Exception($"The user's product type was not set correctly; expected: {profile.ProductType}, actual {users[0].ApplicationSettings?.ApplicationType}");

            if (users[0].ApplicationSettings?.DialToneProduct?.ToDialToneProduct() != profile.DialToneProduct)
                throw new Exception($"The user's dial-tone product was not set correctly; expected: {profile.DialToneProduct}, actual {users[0].ApplicationSettings?.DialToneProduct}");

            // Update MV permissions of new user
            ManagementUpdateUserDto managementUpdateUserDto = new ManagementUpdateUserDto
            {
                PersonalSettings = profile.ToPersonalSettingsDto(users[0].PersonalSettings),
                ApplicationSettings = profile.ToApplicationSettingsDto(users[0].ApplicationSettings)
            };

            // With a ManagementUpdateUserDto, the int id widens to long and the management
            // UpdateUser overload is chosen. That overload requires PersonalSettings.FirmId.
            var user = new TraderUser(UpdateUser(userId, managementUpdateUserDto))
            {
                Password = password
            };

            // Group refs are resolved through the profile's firm. Each AddUserToGroup makes its
            // own read-modify-write call.
            foreach (var group in profile.GroupRefs.Select(groupRef => profile.Firm.GetGroup(groupRef)))
            {
                AddUserToGroup(group, user);
            }

            // Update UserPages of the new user
            UpdateUserPages(user, new UserPages { UserId = (int)user.Id });

            return user;
        }

        /// <summary>
        /// Loads up to 10000 users of the firm in one page and applies the condition on the client
        /// side. A null response or null Users gives an empty list.
        /// </summary>
        public static List<TraderUser> FindUsers(TraderFirm firm, Func<TraderUser, bool> condition)
        {
            var searchResults = GetManagementApiClient(firm.Id).SearchUsersV11(new UserRecordsRequest
            {
                PageSize = 10000
            });

            return searchResults?.Users?.Select(userView => new TraderUser(userView)).Where(condition).ToList() ?? new List<TraderUser>();
        }

        public static void DeleteUser(TraderUser user)
        {
            DeleteUser((int)user.Firm.Id, (int)user.Id);
        }

        /// <summary>
        /// Logs the user out, deactivates, deletes and then purges, each as a separate call. If one
        /// step throws, the later steps are not run.
        /// </summary>
        private static void DeleteUser(int firmId, int userId)
        {
            var managementClient = GetManagementApiClient(firmId);

            managementClient.LogoutUsers(new UserLogoutRequest { UserIds = new List<int> { userId } });
            managementClient.DeactivateUser(userId);
            managementClient.DeleteJustUser(userId);
            managementClient.PurgeDeletedUser(userId);
        }

        public static bool UserIsDeleted(TraderUser user)
        {
            // True only when exactly one deleted-user record matches. FindDeletedUsers throws when
            // the response has no Users.
            return FindDeletedUsers(user.Firm.Id, user.Id).Count == 1;
        }

        public static bool UserExists(TraderUser user)
        {
            // Uses the polling FindUsers. A non-null but empty Users list gives false, while a
            // Users list that stays null for the whole timeout throws.
            return FindUsers(user.Firm.Id, user.Id).Count == 1;
        }
        /// <summary>
        /// Fetches up to 10000 connections in one page and filters on the near end's button label
        /// on the client side. A null response gives an empty list.
        /// </summary>
        public static List<TraderGroupConnection> FindGroupConnections(TraderFirm firm, string buttonLabel)
        {
            var searchResults = GetManagementApiClient(firm.Id).SearchConnections(new ConnectionSearchRequest
            {
                PageSize = 10000
            })?.Connections;
            return searchResults?.Where(connectionView => connectionView.NearEnd.ButtonLabel == buttonLabel).Select(connectionView => new TraderGroupConnection(connectionView)).ToList() ?? new List<TraderGroupConnection>();
        }
        public static List<ConnectionSearchViewWithType> GetConnectionsByFirmId(int firmId)
        {
            var portalClient = GetPortalApiClient();

            return portalClient.GetConnectionsByFirmId(firmId);
        }
        /// <summary>
        /// Checks that the extension belongs to one of the firm's PBXs and that the user is not
        /// already subscribed, then inserts it and reads it back.
        /// </summary>
        public static TraderCdtUserExtension CreateCdtUserExtension(TraderUser user, CdtUserExtension cdtUserExtension)
        {
            CdtUserExtensionsWithDialPlan userExtensionsWithDialPlan = new CdtUserExtensionsWithDialPlan() { DialPlanId = 0 };
            PortalApiClient portalClient = GetPortalApiClient();

            // Aggregate joins the CDT extensions of every PBX in the firm into one list, with one
            // portal call per PBX.
            var extensionList = portalClient.GetPbxsByFirmId(user.Firm.Id)
            .Aggregate(
                new List<CdtExtension>(),
                (allExtensions, pbx) =>
                {
                    allExtensions.AddRange(portalClient.GetAllCdtExtensionsForFirm(user.Firm.Id, (long)pbx.Id));
                    return allExtensions;
                });
            var extensionIdList = extensionList.Select(ext => ext.Id).ToList();

            if (!extensionIdList.Contains(cdtUserExtension.ExtensionId))
            {
                throw new Exception($"The cdt extension {cdtUserExtension.ExtensionNumber} does not exist for firm {user.Firm.Id}");
            }

            if (portalClient.GetAllCdtUserExtensions((int)user.Id).UserExtensions.Any(userExtension => userExtension.ExtensionId == cdtUserExtension.ExtensionId))
            {
                throw new Exception($"The user is already subscribed to the cdt extension {cdtUserExtension.ExtensionId} already exists");
            }

            // The caller's CdtUserExtension object is changed here: its UserId is set before it is
            // sent.
            cdtUserExtension.UserId = (int)user.Id;
            userExtensionsWithDialPlan.UserExtensions.Add(cdtUserExtension);
            // Sent inside a wrapper with DialPlanId 0, which is the same wrapper shape used for
            // deletion.
            portalClient.InsertCdtUserExtensions((int)user.Id, userExtensionsWithDialPlan);

            // Read back by ExtensionId, because the insert call's result is not used.
            CdtUserExtension cdtUserExtensionResult = portalClient.GetAllCdtUserExtensions((int)user.Id)
                .UserExtensions
                .FirstOrDefault(ext => ext.ExtensionId == cdtUserExtension.ExtensionId);

            if (cdtUserExtensionResult == null)
            {
                throw new Exception("The newly created cdt user extension with display name " + cdtUserExtension.ButtonLabel + " was not found");
            }

            return new TraderCdtUserExtension(cdtUserExtensionResult);
        }

        public static void DeleteCdtUserExtension(TraderCdtUserExtension extension)
        {
            PortalApiClient portalClient = GetPortalApiClient();

            // Every entry of the user's subscriptions whose ExtensionId equals extension.Id is
            // collected. If none match, the delete call is still made with an empty list.
            List<CdtUserExtension> cdtUserExtensionList = portalClient.GetAllCdtUserExtensions((int)extension.User.Id).UserExtensions
                .Where(ext => ext.ExtensionId == extension.Id)
                .ToList();

            CdtUserExtensionsWithDialPlan userExtensionsWithDialPlan = new CdtUserExtensionsWithDialPlan() { DialPlanId = 0 };
            userExtensionsWithDialPlan.UserExtensions.AddRange(cdtUserExtensionList);
            portalClient.DeleteCdtUserExtensions((int)extension.User.Id, userExtensionsWithDialPlan);
        }

        /// <summary>
        /// Collects CDT extensions from every PBX of the firm, with one portal call per PBX. A firm
        /// without PBXs gives an empty list.
        /// </summary>
        public static List<TraderCdtExtension> GetFirmCdtExtensions(TraderFirm firm)
        {

            List<TraderCdtExtension> traderCdtExtensions = new List<TraderCdtExtension>();

            var portalClient = GetPortalApiClient();

            foreach (var pbx in portalClient.GetPbxsByFirmId(firm.Id))
            {
                traderCdtExtensions.AddRange(portalClient
                    .GetAllCdtExtensionsForFirm(firm.Id, (long)pbx.Id)
                    .Select(cdtExtension => new TraderCdtExtension(cdtExtension)));
            }

            return traderCdtExtensions;
        }
        /// <summary>
        /// PBXs are searched in the order the portal returns them, and the first PBX holding a
        /// matching id wins.
        /// </summary>
        public static TraderCdtExtension GetFirmCdtExtension(TraderFirm firm, long cdtExtensionId)
        {

            var portalClient = GetPortalApiClient();

            foreach (var pbx in portalClient.GetPbxsByFirmId(firm.Id))
            {
                var cdtExtensions = portalClient.GetAllCdtExtensionsForFirm(firm.Id, (long)pbx.Id).FindAll(ext => ext.Id == cdtExtensionId);

                if (cdtExtensions.Count > 0)
                {
                    return new TraderCdtExtension(cdtExtensions[0]);
                }
            }

            throw new Exception($"Could not find extension with id {cdtExtensionId}");
        }
        /// <summary>
        /// Resolves through the user's firm and the id of the wrapped CDT extension.
        /// </summary>
        public static TraderCdtExtension GetFirmCdtExtension(TraderCdtUserExtension cdtUserExtension)
        {
            return GetFirmCdtExtension(cdtUserExtension.User.Firm, cdtUserExtension.CdtExtension.Id);
        }
        public static List<TraderCdtUserExtension> GetCdtUserExtensions(TraderUser user)
        {

            PortalApiClient portalClient = GetPortalApiClient();

            // Each subscription triggers its own GetFirmCdtExtension, which lists the firm's PBXs
            // again. If any referenced extension is missing, the whole call throws.
            return portalClient
                .GetAllCdtUserExtensions((int)user.Id)
                .UserExtensions
                .Select(ext =>
                    new TraderCdtUserExtension((int)ext.Id, user, GetFirmCdtExtension(user.Firm, ext.ExtensionId)))
                .ToList();

        }
        /// <summary>
        /// Reads the user's contacts through the portal and wraps each one. There is no null check
        /// on the response or on its Contacts list.
        /// </summary>
        public static List<TraderContact> GetUserContacts(TraderUser user)
        {
            return GetPortalApiClient()
                .GetContactsByUserId((int)user.Id)
                .Contacts
                .Select(contact => new TraderContact(contact))
                .ToList();
        }
        public static List<TraderContact> GetFirmContacts(TraderFirm firm)
        {
            return GetPortalApiClient()
                .FindSharedContactsByFirm((int)firm.Id)
                .Select(contact => new TraderContact(contact))
                .ToList();
        }
        public static TraderContact CreateContact(TraderContactProfile profile)
        {
            // The firm is resolved from test fixtures by FirmRef. After creation the contact is
            // read back by id, so the returned model shows the stored data.
            var result = GetPortalApiClient().CreateFirmLevelContact(TestFixtureService.GetFirm(profile.FirmRef.Value).Id, profile.ToSharedContactDto());

            if (result == null || !result.Id.HasValue)
                throw new Exception("Could not create contact");

            return GetTraderContact((int)result.Id.Value);
        }
        public static TraderContact GetTraderContact(int contactId)
        {
            // A null contact result is treated as an error.
            var contactResult = GetPortalApiClient().GetContactsById(contactId);

            if (contactResult == null)
                throw new Exception("There was an issue getting contact");

            return new TraderContact(contactResult);
        }
        public static TraderContact UpdateContact(TraderUser user, TraderContact contact, TraderContactProfile profile)
        {
            PortalApiClient portalClient = GetPortalApiClient();

            // The current shared contact is read first so that the profile can be merged onto it
            // by ToContact, rather than replacing unset fields.
            var sharedContactResult = portalClient.GetContactsById(contact.Id);

            if (sharedContactResult == null)
            {
                throw new Exception("There was an issue getting contact");
            }

            // The update is sent as the given user, and the contact is then read back by its
            // original id.
            var portalResult = portalClient.ContactsUpdateV2((int)user.Id, profile.ToContact(sharedContactResult));

            // A null result, or one without the id of the saved contact, counts as failure.
            if (portalResult == null || portalResult.Id == 0)
            {
                throw new Exception("Could not update contact");
            }

            return GetTraderContact((int)contact.Id);
        }
        public static void DeleteContact(TraderContact contact)
        {
            // Deletes through the shared-contact endpoint by the contact's id.
            GetPortalApiClient().DeleteSharedContact((int)contact.Id);
        }
        public static UserPages GetUserPages(TraderUser user)
        {
            var portalClient = GetPortalApiClient();
            // Reads the pages stored for the user through the portal client.
            return portalClient.GetPagesForUser((int)user.Id);
        }

        public static UserPages UpdateUserPages(TraderUser user, UserPages userPages)
        {
            return GetPortalApiClient().UpdatePagesForUser((int)user.Id, userPages);
        }

        /// <summary>
        /// Takes the user id from the pages object itself instead of a separate user argument.
        /// </summary>
        public static UserPages UpdateUserPages(UserPages userPages)
        {
            return GetPortalApiClient().UpdatePagesForUser(userPages.UserId, userPages);
        }

        public static userButtonArrList GetUserButtons(long userId)
        {
            var client = GetPortalApiClient();
            // Reads the user's buttons through the portal client.
            return client.GetButtonByUserId(userId);
        }
        /// <summary>
        /// The returned TraderButton wraps the caller's button object. The create call's response
        /// is not read, so values assigned by the server are not reflected.
        /// </summary>
        public static TraderButton AddUserButton(long userId, DrariRia.Dto.userButtonArr button)
        {
            var client = GetPortalApiClient();
            client.CreateButton(userId, button);
            return new TraderButton(TestFixtureService.GetUser(userId), button);
        }
        public static void DeleteUserButton(long userId, DrariRia.Dto.userButtonArr button)
        {
            var client = GetPortalApiClient();
            // Needs button.Id to be set, and .Value throws if it is null.
            client.DeleteButton((int)userId, button.Id.Value);
        }

        /// <summary>
        /// A new client is built per call with the management API key pair of the given firm. Each
        /// firm-scoped operation therefore authenticates as that firm.
        /// </summary>
        private static ManagementApiClient GetManagementApiClient(long firmId)
        {
            return new ManagementApiClient(ConfigurationService.EnvironmentConfig, ConfigurationService.GetApiKeyPair(ConfigurationService.EnvironmentConfig, "managementapi", firmId));
        }

        private static AuditApiClient GetAuditApiClient(long firmId)
        {
            return new AuditApiClient(ConfigurationService.EnvironmentConfig, ConfigurationService.GetApiKeyPair(ConfigurationService.EnvironmentConfig, "auditapi", firmId));
        }

        /// <summary>
        /// The portal client takes only the environment config, so portal calls are not tied to a
        /// firm key.
        /// </summary>
        private static PortalApiClient GetPortalApiClient()
        {
            return new PortalApiClient(ConfigurationService.EnvironmentConfig);
        }

        /// <summary>
        /// Polls the management user search for up to 5000 ms at 500 ms intervals, which is about
        /// ten attempts. This waits for a new user to become visible.
        /// </summary>
        public static List<UserView> FindUsers(long firmId, params long[] userIds)
        {
            UserResponse usersResponse = null;

            UserRecordsRequest userRecordsRequest = new UserRecordsRequest { UserIds = userIds.Select(id => (int)id).ToList() };

            if (Utils.IsTrueBeforeTimeOut(() =>
            {
                try
                {
                    // The API call will throw an exception if the user is not found, we must handle the exception
                    usersResponse = GetManagementApiClient(firmId).SearchUsersV11(userRecordsRequest);
                    // A thrown exception and a null Users list both count as not ready yet. An
                    // empty but non-null list counts as success.
                    return usersResponse.Users != null;
                }
                catch (Exception)
                {
                    return false;
                }
            }, timeOutMilliseconds: 5000, intervalMilliseconds: 500))
            {
                return usersResponse.Users;
            }

            // Reached when the timeout passes without a successful search. All the requested ids
            // are listed in the message.
            throw new Exception($"There was an error trying to find the user(s) with ID {string.Join(", ", userIds)}");
        }

        public static BroadcastGroups GetBroadcastGroups(TraderUser user)
        {
            PortalApiClient client = GetPortalApiClient();
            return client.GetBroadcastGroupsForUser((int)user.Id);
        }

        /// <summary>
        /// The management client is keyed by the firm inside the DTO, so a DTO without
        /// PersonalSettings.FirmId is rejected before any call is made.
        /// </summary>
        private static UserView UpdateUser(long userId, ManagementUpdateUserDto managementUpdateUserDto)
        {
            if (managementUpdateUserDto.PersonalSettings == null || managementUpdateUserDto.PersonalSettings.FirmId == null)
            {
                throw new Exception($"Cannot update user {userId} without firm Id");
            }

            var result = GetManagementApiClient(managementUpdateUserDto.PersonalSettings.FirmId.Value).UpdateUser((int)userId, managementUpdateUserDto);

            if (result == null)
            {
                throw new Exception($"There was an error trying to update the user(s) with ID {userId}");
            }

            return result;
        }

        /// <summary>
        /// The portal overload takes an int id and a UserDto and returns the portal's response
        /// unchecked.
        /// </summary>
        private static UpdateTestUserResponse UpdateUser(int userId, UserDto userDto)
        {
            var portalClient = GetPortalApiClient();

            return portalClient.UpdateUser(userId, userDto);
        }

        /// <summary>
        /// Searches deleted users by id through the firm's management client and throws when the
        /// response or its Users list is null.
        /// </summary>
        private static List<DeletedUserApiView> FindDeletedUsers(long firmId, params long[] userIds)
        {
            var deletedUsers = GetManagementApiClient(firmId).SearchDeletedUsers(new DeletedUserRecordsRequest { UserIds = userIds.Select(id => (int)id).ToList() })?.Users;

            if (deletedUsers == null)
            {
                throw new Exception($"There was an error trying to find the deleted user(s) with ID {string.Join(", ", userIds)}");
            }

            return deletedUsers;
        }

        /// <summary>
        /// Same PBX-by-PBX search as GetFirmCdtExtension, but returns the raw CdtExtension instead
        /// of wrapping it.
        /// </summary>
        private static CdtExtension GetCdtExtension(long firmId, long cdtExtensionId)
        {

            var portalClient = GetPortalApiClient();

            foreach (var pbx in portalClient.GetPbxsByFirmId(firmId))
            {
                var cdtExtensions = portalClient.GetAllCdtExtensionsForFirm(firmId, (long)pbx.Id).FindAll(ext => ext.Id == cdtExtensionId);

                if (cdtExtensions.Count > 0)
                {
                    return cdtExtensions[0];
                }
            }

            throw new Exception($"Could not find extension with id {cdtExtensionId}");
        }

        /// <summary>
        /// The guid is not used here, so every generated first name is the same fixed value.
        /// </summary>
        private static string GenerateFirstName(Guid guid)
        {
            return "Testuser";
        }

        private static string GenerateLastName(Guid guid)
        {
            // The last name is the guid's letter string, capitalized.
            return guid.ToLetterString().Capitalize();
        }

        private static string GenerateEmail(Guid guid)
        {
            // The email uses the lower-cased letter string under a fixed test domain.
            return $"{guid.ToLetterString().ToLower()}@test.com";
        }

        private static string GenerateUsername(Guid guid)
        {
            // The username is the lower-cased letter string, the same as the email's local part.
            return guid.ToLetterString().ToLower();
        }

        /// <summary>
        /// The guid is not used here, so every generated password is the same fixed value.
        /// </summary>
        private static string GeneratePassword(Guid guid)
        {
            return "Passw0rd!Passw0rd!";
        }
    }
}

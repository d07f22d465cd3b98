/*
 * Wraps the management API as typed calls. Each method maps to one HTTP verb and path, passes its
 * request object as the JSON body or as query pairs to the inherited Send, and returns the
 * deserialized response type. The group, user and deleted-user searches catch ApiNotFoundException
 * and return an empty list instead. Paths prefixed /v1.1 or /v1.2 reach other versions of the same
 * resources. The class holds no state of its own beyond the settings and key pair handed to the
 * base class.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using C9Automation.BackEndApis.ManagementApi.Domain.Cdt;
using C9Automation.BackEndApis.ManagementApi.Domain.Firm;
using C9Automation.BackEndApis.ManagementApi.Domain.Connection;
using C9Automation.BackEndApis.ManagementApi.Domain.Group;
using C9Automation.BackEndApis.ManagementApi.Domain.Role;
using C9Automation.BackEndApis.ManagementApi.Domain.User;
using C9Automation.Configuration;
using ConnectionPatchResponse = C9Automation.BackEndApis.ManagementApi.Domain.Connection.ConnectionPatchResponse;
using DeletedUser = C9Automation.BackEndApis.Domain.User.DeletedUser;

namespace C9Automation.BackEndApis.ManagementApi
{
    internal class ManagementApiClient : ExternalRestApiClient
    {
        /// <summary>
        /// Every call made through this instance uses these settings, which name the API
        /// "managementapi" with content type "MANAGEMENT_API", together with the supplied key pair.
        /// </summary>
        public ManagementApiClient(EnvironmentConfig environmentConfig, ApiKeyPair apiKeyPair)
            : base(new ApiSettings(environmentConfig)
                {
                    ApiName = "managementapi",
                    C9ContentType = "MANAGEMENT_API"
                },
                apiKeyPair)
        {
        }

        internal ConnectionResponse SearchConnections(ConnectionSearchRequest connectionSearchRequest)
        {
            // Uses the same path as GetPendingConnectionApprovals; the POST with a search body
            // makes it a search, where the other is a GET with no body.
            return Send<ConnectionResponse, ConnectionSearchRequest>(HttpMethod.Post, "/external/apis/connections", connectionSearchRequest);
        }

        internal ConnectionView AddConnection(AddConnectionRequest addConnectionRequest)
        {
            // Uses the same PUT path as UpdateConnectionApprovals; only the body type and the
            // response type differ.
            return Send<ConnectionView, AddConnectionRequest>(HttpMethod.Put, "/external/apis/connections", addConnectionRequest);
        }
        internal ConnectionPatchResponse UpdateConnection(int connectionId, UpdateConnectionRequest updateConnectionRequest)
        {
            // PATCH is built from its verb string, and the connection id becomes the last path
            // segment.
            return Send<ConnectionPatchResponse, UpdateConnectionRequest>(new HttpMethod("PATCH"), $"/external/apis/connections/{connectionId}", updateConnectionRequest);
        }
        
        internal ConnectionPendingResponse GetPendingConnectionApprovals()
        {
            return Send<ConnectionPendingResponse>(HttpMethod.Get, "/external/apis/connections");
        }

        internal ConnectionApprovalResponse UpdateConnectionApprovals(ConnectionApprove connectionApprove)
        {
            return Send<ConnectionApprovalResponse, ConnectionApprove>(HttpMethod.Put, "/external/apis/connections", connectionApprove);
        }
 
        internal ConnectionControllerResponse GetConnections(string vcType, long groupId = 0, string nextPageToken = null, int pageSize = 0)
        {
            // vcType is always sent, while the other parameters are added only when they differ
            // from their defaults. For example, GetConnections("X", 5, null, 20) sends vcType=X,
            // groupId=5 and pageSize=20 but no nextPageToken.
            var queryString = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("vcType", vcType)
            };

            if (groupId != 0)
            {
                queryString.Add(new KeyValuePair<string, string>("groupId", groupId.ToString()));
            }

            if (nextPageToken != null)
            {
                queryString.Add(new KeyValuePair<string, string>("nextPageToken", nextPageToken));
            }

            if (pageSize != 0)
            {
                queryString.Add(new KeyValuePair<string, string>("pageSize", pageSize.ToString()));
            }

            return Send<ConnectionControllerResponse>(HttpMethod.Get, "/v1.1/external/apis/connections", queryString);
        }
        
        internal bool DeleteConnection(int connectionId)
        {
            // Send<object> keeps the body as whatever Send deserializes it into. Any result other
            // than a boxed bool, including null, throws. The bool's text form, "True" or "False",
            // is then parsed back into the return value.
            var result = Send<object>(HttpMethod.Delete, $"/v1.1/external/apis/connections/{connectionId}");

            if (result == null || result.GetType() != typeof(bool))
                throw new Exception("The HTTP response did not contain a boolean");

            return bool.Parse(result.ToString());
        }

        internal FirmResponse SearchFirms()
        {
            return Send<FirmResponse>(HttpMethod.Get, "/external/apis/firms");
        }

        internal DialPlanResponse GetDialPlans()
        {
            return Send<DialPlanResponse>(HttpMethod.Get, "/external/apis/firms/dialplans");
        }

        internal GroupResponse SearchGroups(GroupRecordsRequest groupRecordsRequest)
        {
            try
            {
                return Send<GroupResponse, GroupRecordsRequest>(HttpMethod.Post, "/external/apis/groups", groupRecordsRequest);
            }
            catch (ApiNotFoundException)
            {
                // A not-found response is treated as "no matching groups", so callers can iterate
                // Groups without a null check.
                return new GroupResponse
                {
                    Groups = new List<GroupView>()
                };
            }
        }

        internal GroupResponse SearchGroupsV11(GroupRecordsRequest groupRecordsRequest)
        {
            try
            {
                // Uses the same not-found handling as SearchGroups, against the /v1.1 path.
                return Send<GroupResponse, GroupRecordsRequest>(HttpMethod.Post, "/v1.1/external/apis/groups", groupRecordsRequest);
            }
            catch (ApiNotFoundException)
            {
                return new GroupResponse
                {
                    Groups = new List<GroupView>()
                };
            }
        }

        internal GroupView UpdateGroup(long groupId, GroupView groupView)
        {
            // The same GroupView type serves as both body and response, and the group id is placed
            // in the path.
            return Send<GroupView, GroupView>(new HttpMethod("PATCH"), $"/v1.1/external/apis/groups/{groupId}", groupView);
        }

        internal GroupView AddGroup(GroupView groupView)
        {
            // Creates through a POST to the fixed "newGroup" path segment rather than to a group
            // id.
            return Send<GroupView, GroupView>(HttpMethod.Post, $"/v1.1/external/apis/groups/newGroup", groupView);
        }

        internal RoleResponse GetRoles(RoleRecordsRequest roleRecordsRequest)
        {
            return Send<RoleResponse, RoleRecordsRequest>(HttpMethod.Post, "/external/apis/roles/search", roleRecordsRequest);
        }

        internal UserResponse SearchUsers(UserRecordsRequest userRecordsRequest)
        {
            try
            {
                return Send<UserResponse, UserRecordsRequest>(HttpMethod.Post, "/external/apis/users", userRecordsRequest);
            }
            catch (ApiNotFoundException)
            {
                // A not-found response is turned into an empty Users list.
                return new UserResponse
                {
                    Users = new List<UserView>()
                };
            }
        }

        internal DeletedUserResponse SearchDeletedUsers(DeletedUserRecordsRequest request)
        {
            try
            {
                return Send<DeletedUserResponse, DeletedUserRecordsRequest>(HttpMethod.Post, "/external/apis/deletedusers", request);
            }
            catch (ApiNotFoundException)
            {
                // A not-found response becomes an empty list of DeletedUserApiView items.
                return new DeletedUserResponse
                {
                    Users = new List<DeletedUserApiView>()
                };
            }
        }

        internal void ActivateUser(int userId)
        {
            // Sends no body and returns nothing. The verb differs from DeactivateUser, so each
            // endpoint keeps its own.
            Send(new HttpMethod("PATCH"), $"/external/apis/users/{userId}/activate");
        }

        internal void DeactivateUser(int userId)
        {
            Send(HttpMethod.Put, $"/external/apis/users/{userId}/deactivate");
        }

        internal Response<UserLogoutResponse> LogoutUsers(UserLogoutRequest userLogoutRequest)
        {
            return Send<Response<UserLogoutResponse>, UserLogoutRequest>(HttpMethod.Post, "/external/apis/users/logout", userLogoutRequest);
        }

        internal Response<UserLogoutResponse> LogoutAllUsers()
        {
            return Send<Response<UserLogoutResponse>>(HttpMethod.Post, "/external/apis/allUsers/logout");
        }

        internal Response<UserLogoutResult> GetUserLogoutResult(int requestId)
        {
            // Reads the logout status for the given requestId.
            return Send<Response<UserLogoutResult>>(HttpMethod.Get, $"/external/apis/users/logout/status/{requestId}");
        }

        internal UserView NewUserV1(ManagementCreateUserDto managementCreateUserDto)
        {
            return Send<UserView, ManagementCreateUserDto>(HttpMethod.Post, "/external/apis/users/newUser", managementCreateUserDto);
        }

        internal ManagementExtensionsResponse GetUsersCdtExtensions(int userId)
        {
            return Send<ManagementExtensionsResponse>(HttpMethod.Get, $"/external/apis/users/{userId}/extensions");
        }

        internal void DeleteJustUser(int userId, bool retainCallRecords = false)
        {
            var queryString = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("retainCallRecords", retainCallRecords.ToString())
            };
            Send(HttpMethod.Delete, $"/external/apis/users/delete/{userId}", queryString);
        }

        internal void PurgeDeletedUser(int userId)
        {
            Send(HttpMethod.Delete, $"/external/apis/users/purgedeleteduser/{userId}");
        }

        internal void DeleteOffnetUsersAndCallRecords(int userId, bool retainCallRecords = true, bool deleteC9UserProfile = false)
        {
            var queryString = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("retainCallRecords", retainCallRecords.ToString()),
                new KeyValuePair<string, string>("deleteC9UserProfile", deleteC9UserProfile.ToString())
            };

            Send(HttpMethod.Delete, $"/external/apis/offnetusers/delete/{userId}", queryString);
        }

        internal DeletedUser UpdateRetentionForDeletedUser(int userId, UserRetentionView userRetentionView)
        {
            // DeletedUser here resolves through the alias at the top of the file, not through the
            // Domain.User namespace imported above.
            return Send<DeletedUser, UserRetentionView>(new HttpMethod("PATCH"), $"/external/apis/deletedusers/{userId}", userRetentionView);
        }
        
        internal UserResponse SearchUsersV11(UserRecordsRequest userRecordsRequest)
        {
            try
            {
                return Send<UserResponse, UserRecordsRequest>(HttpMethod.Post, "/v1.1/external/apis/users", userRecordsRequest);
            }
            catch (ApiNotFoundException)
            {
                return new UserResponse
                {
                    Users = new List<UserView>()
                };
            }
        }

        internal ButtonResponse SearchUserButtons(int userId)
        {
            // A POST with no body. The user id in the path selects the user whose buttons are
            // returned.
            return Send<ButtonResponse>(HttpMethod.Post, $"/v1.1/external/apis/users/{userId}/buttons");
        }

        internal UserView NewUserV11(ManagementCreateUserDto managementCreateUserDto)
        {
            return Send<UserView, ManagementCreateUserDto>(HttpMethod.Post, "/v1.1/external/apis/users/newUser", managementCreateUserDto);
        }

        internal UserView NewUserV11(int userId, ManagementUpdateUserDto managementUpdateUserDto)
        {
            // This overload sends PATCH to the user's own path, so it changes an existing user;
            // the other overload creates one.
            return Send<UserView, ManagementUpdateUserDto>(new HttpMethod("PATCH"), $"/v1.1/external/apis/users/{userId}", managementUpdateUserDto);
        }

        // Just here to make it more obvious in the code that we are updating a user instead of making a new user
        internal UserView UpdateUser(int userId, ManagementUpdateUserDto managementUpdateUserDto)
        {
            return NewUserV11(userId, managementUpdateUserDto);
        }

        internal UserResponse SearchUsersV12(UserRecordsRequest userRecordsRequest)
        {
            // Unlike the V1 and V1.1 user searches, this one lets ApiNotFoundException reach the
            // caller.
            return Send<UserResponse, UserRecordsRequest>(HttpMethod.Post, "/v1.2/external/apis/users", userRecordsRequest);
        }

        internal Layout GetTraderLayout(int userId)
        {
            // Shares its /v1.1 user path with the PATCH calls in NewUserV11 and
            // UpdateTraderLayout; only the verb and body differ.
            return Send<Layout>(HttpMethod.Post, $"/v1.1/external/apis/users/{userId}");
        }

        internal Layout UpdateTraderLayout(int userId, Layout layout)
        {
            return Send<Layout, Layout>(new HttpMethod("PATCH"), $"/v1.1/external/apis/users/{userId}", layout);
        }

    }
}

/*
 * Wraps the portal back end's c9portalws v3 endpoints as typed calls, one method per endpoint,
 * grouped by area: users, login, groups, intercoms, connections, CDT extensions, lines, contacts,
 * shared contacts, non-multicast hoot and TV-audio connections, pages, buttons and broadcast
 * groups. Each endpoint method builds a path, and sometimes query or form parameters, then hands
 * it to a sender inherited from PortalClient: Send for DTO types, ProtobufSend for message types,
 * and FormSend or SendJsonEnumerable for form and list bodies. Many results arrive wrapped in
 * PortalResult and are unwrapped through Data or GetData. Null responses are either passed on as
 * null or turned into exceptions, depending on the method. Only two areas keep more logic: the CDT
 * extension delete polls a job status, and the page calls read the base class's LastStatusCode
 * right after their own send.
 */
using C9Automation.BackEndApis.Domain.Cdt;
using C9Automation.BackEndApis.Domain.Connection;
using C9Automation.BackEndApis.Domain.Dto.Connections;
using C9Automation.BackEndApis.Domain.Dto.Reference;
using C9Automation.BackEndApis.Domain.Dto.Search;
using C9Automation.BackEndApis.Domain.Portal;
using C9Automation.BackEndApis.Domain.SharedContact;
using C9Automation.BackEndApis.Domain.User;
using C9Automation.BackEndApis.InternalUserService;
using C9Automation.BackEndApis.PortalApi.Domain;
using C9Automation.BackEndApis.View.Login;
using C9Automation.Configuration;
using C9Automation.Models;
using C9Automation.TestFixtures;
using C9Automation.Tools;
using DrariRia.Dto;
using VirtualCircuitInstance = C9Automation.BackEndApis.Domain.Connection.VirtualCircuitInstance;
using Google.Protobuf.WellKnownTypes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace C9Automation.BackEndApis.PortalApi
{
    internal class PortalApiClient : PortalClient
    {
        /// <summary>
        /// Polling budget for DeleteCdtExtension. With three attempts and a 2000 ms pause after
        /// each non-final status, a job that never finishes is abandoned after about 6 seconds of
        /// sleeping, plus the time of the requests themselves.
        /// </summary>
        private const int CdtDeletionStatusPollIntervalMs = 2000;
        private const int CdtDeletionStatusMaxRetries = 3;

        /// <summary>
        /// The same EnvironmentConfig feeds both the base client and the PortalAuthenticator, so
        /// both work against one environment.
        /// </summary>
        public PortalApiClient(EnvironmentConfig environmentConfig) : base(environmentConfig, new PortalAuthenticator(environmentConfig))
        {
        }

        #region Users
        internal UpdateTestUserResponse UpdateUser(int userId, UserDto userDto)
        {
            // PUT sends the whole UserDto for the user named in the path.
            return Send<UpdateTestUserResponse, UserDto>(HttpMethod.Put, $"/c9portalws/v3/users/{userId}", userDto);
        }
        #endregion

        #region Login
        internal PortalResponse<PortalLoginInfoView> Login(LoginRequest loginRequest)
        {
            // The wrapped PortalResponse is returned without unwrapping, so callers read the login
            // view and any status fields from it themselves.
            return Send<PortalResponse<PortalLoginInfoView>, LoginRequest>(HttpMethod.Post, "/c9portalws/v3/login", loginRequest);
        }
        #endregion

        #region Groups
        internal bool DeleteGroup(long groupId)
        {
            // The response body is a plain string parsed with bool.Parse. "true" or "True", with
            // or without surrounding whitespace, gives true. A null body throws
            // ArgumentNullException, and any other text throws FormatException. DeleteIntercom and
            // DeleteConnection follow the same rule.
            return bool.Parse(Send<string>(HttpMethod.Delete, $"/c9portalws/v3/groups/{groupId}"));
        }
        #endregion

        #region Search
        internal UsersForUi SearchUsers(PortalSearchParameters portalSearchParameters)
        {
            var response = Send<PortalResult<UsersForUi>, PortalSearchParameters>(HttpMethod.Post, "/c9portalws/v3/users", portalSearchParameters);

            // A null response becomes an exception here, unlike the GetData-based methods further
            // down, which hand null back to the caller.
            if (response == null)
            {
                throw new Exception($"{nameof(SearchUsers)} returned a <null> response");
            }

            return response.Data;
        }
        #endregion

        #region Intercoms
        internal List<User> GetUsersByFirmId(long firmId)
        {
            // The same null-to-exception rule as SearchUsers applies to this firm-scoped intercom
            // user list.
            var response = Send<PortalResult<List<User>>>(HttpMethod.Get, $"/c9portalws/v3/firms/{firmId}/intercoms/users");

            if (response == null)
            {
                throw new Exception($"{nameof(GetUsersByFirmId)} returned a <null> response");
            }

            return response.Data;
        }

        internal List<IntercomConnectionDetails> FindIntercomsDirectRoute(int userId)
        {
            // This endpoint returns a bare list, not a PortalResult, so no unwrapping happens.
            return Send<List<IntercomConnectionDetails>>(HttpMethod.Get, $"/c9portalws/v3/intercoms/{userId}/intercoms");
        }

        internal VirtualCircuitInvitation CreateIntercomConnection(int userId, CreateIntercomParameters parameters)
        {
            // The POST returns a VirtualCircuitInvitation rather than a connection instance.
            return Send<VirtualCircuitInvitation, CreateIntercomParameters>(HttpMethod.Post, $"/c9portalws/v3/users/{userId}/intercoms", parameters);
        }

        internal bool DeleteIntercom(long connectionId)
        {
            return bool.Parse(Send<string>(HttpMethod.Delete, $"/c9portalws/v3/intercoms/{connectionId}"));
        }
        #endregion

        #region Connections
        internal List<ConnectionSearchViewWithType> GetConnectionsByFirmId(int firmId)
        {
            // The firm's connections come back as a bare list. A null response is passed through
            // unchanged.
            return Send<List<ConnectionSearchViewWithType>>(HttpMethod.Get, $"/c9portalws/v3/firms/{firmId}/connections");
        }

        internal ConnectionResponseMap AddConnection(VirtualCircuitReferenceDataDto virtualCircuitReferenceDataDto)
        {
            return Send<ConnectionResponseMap, VirtualCircuitReferenceDataDto>(HttpMethod.Post, "/c9portalws/v3/connections", virtualCircuitReferenceDataDto);
        }

        internal Dictionary<string, bool> UpdateConnection(int connectionId, UpdateConnectionReferenceData data)
        {
            // The server's answer is returned as a string-to-bool map, and its keys are not
            // interpreted here.
            return Send<Dictionary<string, bool>, UpdateConnectionReferenceData>(HttpMethod.Put, $"/c9portalws/v3/connections/{connectionId}", data);
        }

        internal bool DeleteConnection(int connectionId)
        {
            return bool.Parse(Send<string>(HttpMethod.Delete, $"/c9portalws/v3/connections/{connectionId}"));
        }
        #endregion

        #region CdtExtensions


        internal void GetAllCdtButtonsForUser(int userId)
        {
            // The response body is discarded. The call matters only for the request itself and for
            // whatever status the base class records.
            Send(HttpMethod.Get, $"/c9portalws/v3/cdtextension/users/{userId}");
        }

        internal CdtExtensionCreateResponse CreateCdtExtension(CdtExtensionCreateRequest payload)
        {
            return Send<CdtExtensionCreateResponse, CdtExtensionCreateRequest>(HttpMethod.Post, "/c9portalws/v3/cdtextension", payload);
        }

        internal async Task<CdtExtensionCreateResponse[]> CreateCdtExtensionsAsync(IEnumerable<CdtExtensionCreateRequest> payloads)
        {
            // Every payload is posted at once, not one after another. Task.WhenAll returns the
            // responses in the same order as the input and gives an empty array for empty input.
            // If any request faults, awaiting the result throws that request's exception.
            return await Task.WhenAll(payloads.Select(payload => SendAsync<CdtExtensionCreateResponse, CdtExtensionCreateRequest>(HttpMethod.Post, "/c9portalws/v3/cdtextension", payload, CancellationToken.None)));
        }

        private CdtDeleteStatusResponse GetCdtExtensionDeleteStatus(long extensionId, string jobId)
        {
            // jobId is the one handed out by the delete request, and each call is a single status
            // read with no retry.
            return Send<CdtDeleteStatusResponse>(HttpMethod.Get, $"/c9portalws/v3/cdtextension/{extensionId}/deletestatus/{jobId}");
        }

        // Deletes a CDT extension via the async backend job API and polls the resulting job until
        // it succeeds, fails or the retries run out, so callers keep synchronous semantics.
        internal void DeleteCdtExtension(long extensionId)
        {
            // The DELETE goes to the "updating" sub-path, and its response carries the job id that
            // the status polling below needs.
            var response = Send<CdtDeleteResponse>(HttpMethod.Delete, $"/c9portalws/v3/cdtextension/{extensionId}/updating");

            // A null response or an empty job id means there is no job to wait on, so the method
            // returns without polling.
            if (string.IsNullOrEmpty(response?.JobId))
            {
                return;
            }

            // Example: statuses QUEUED, IN_PROGRESS, SUCCESS sleep twice and then return on the
            // third attempt. Three IN_PROGRESS answers sleep three times and fall through to the
            // timeout.
            for (var attempt = 0; attempt < CdtDeletionStatusMaxRetries; attempt++)
            {
                var status = GetCdtExtensionDeleteStatus(extensionId, response.JobId);
                switch (status?.Status)
                {
                    case CdtJobStatuses.Success:
                        return;
                    case CdtJobStatuses.InProgress:
                    case CdtJobStatuses.Queued:
                        Thread.Sleep(CdtDeletionStatusPollIntervalMs);
                        continue;
                    case CdtJobStatuses.Failure:
                    case CdtJobStatuses.PartialFailure:
                        // Each error entry is rendered as "key: value", and entries are joined
                        // with ", ". For example, entries A→x and B→y give "A: x, B: y".
                        var errorDetails = status.Errors.Any()
                            ? string.Join(", ", status.Errors.Select(e => $"{e.Key}: {e.Value}"))
                            : "No error details provided.";
                        throw new Exception(
                            $"CDT extension delete job {response.JobId} failed with status '{status.Status}'. Details: {errorDetails}");
                }
            }

            // This is reached once every attempt has been used without a success or failure
            // status.
            throw new TimeoutException(
                $"Timed out waiting for CDT extension deletion job {response.JobId} to complete.");
        }

        #endregion


        #region CdtUserExtensions

        internal CdtUserExtensions GetAllCdtUserExtensions(int userId)
        {
            // The call is a GET for the user named in the path, and the result is typed as a
            // CdtUserExtensions message.
            return ProtobufSend<CdtUserExtensions>(HttpMethod.Get, $"/c9portalws/v3/cdtuserextension/{userId}");
        }

        internal CdtUserExtension GetCdtUserExtension(int id)
        {
            return ProtobufSend<CdtUserExtension>(HttpMethod.Get, $"/c9portalws/v3/cdtextension/{id}");
        }

        internal BoolValue UpdateCdtUserExtensions(int userId, CdtUserExtensionsWithDialPlan cdtUserExtensionsWithDialPlan)
        {
            // The message carries the extensions together with a dial plan, and the server's
            // answer is a BoolValue wrapper rather than a plain bool.
            return ProtobufSend<BoolValue, CdtUserExtensionsWithDialPlan>(HttpMethod.Put, $"/c9portalws/v3/cdt/cdtuserextension/{userId}", cdtUserExtensionsWithDialPlan);
        }

        internal BoolValue InsertCdtUserExtensions(int userId, CdtUserExtensionsWithDialPlan cdtUserExtensionsWithDialPlan)
        {
            return ProtobufSend<BoolValue, CdtUserExtensionsWithDialPlan>(HttpMethod.Post, $"/c9portalws/v3/cdtuserextension/{userId}", cdtUserExtensionsWithDialPlan);
        }

        internal BoolValue DeleteCdtUserExtensions(int userId, CdtUserExtensionsWithDialPlan cdtUserExtensionsWithDialPlan)
        {
            // A DELETE that still sends a body: the extensions to remove are identified by the
            // message, not by the path.
            return ProtobufSend<BoolValue, CdtUserExtensionsWithDialPlan>(HttpMethod.Delete, $"/c9portalws/v3/cdtuserextension/{userId}", cdtUserExtensionsWithDialPlan);
        }
        #endregion

        #region CdtTableView
        internal CdtTableViewRows GetCdtExtensionsTableViews(int firmId)
        {
            // firmId travels as a query parameter, not as part of the path.
            var parameters = Parameters(
                            Parameter("firmId", firmId.ToString())
             );

            return ProtobufSend<CdtTableViewRows>(HttpMethod.Get, "/c9portalws/v3/cdtextension/cdttableviews", parameters);
        }
        #endregion

        #region CdtExtensions
        internal CdtExtensionStatusList GetCdtExtensionsStatusForFirm(int firmId)
        {
            return ProtobufSend<CdtExtensionStatusList>(HttpMethod.Get, $"/c9portalws/v3/cdtextension/{firmId}/extensionsStatus");
        }
        #endregion

        #region Cdt DTV18 Extensions
        internal ExtensionInfoList GetLineExtensions(int userId, string provider)
        {
            // Both values become query parameters, and provider is passed exactly as given.
            var parameters = Parameters(
                            Parameter("userId", userId.ToString()),
                            Parameter("provider", provider)
             );

            return ProtobufSend<ExtensionInfoList>(HttpMethod.Get, "/c9portalws/v3/lines/extensions", parameters);
        }
        internal void CreateLineExtensions(ExtensionInfoList extensionList, string source = null)
        {
            // A null source is replaced by "UNKNOWN". An empty string is not null, so it is sent
            // as is.
            var parameters = Parameters(Parameter("source", source ?? "UNKNOWN"));

            // The result is typed as ExtensionInfoList but discarded, so callers see only side
            // effects.
            ProtobufSend<ExtensionInfoList>(HttpMethod.Post, "/c9portalws/v3/lines/extensions", parameters, extensionList);
        }
        internal void UpdateLineExtensions(ExtensionInfoList extensionList, string source = null)
        {
            var parameters = Parameters(Parameter("source", source ?? "UNKNOWN"));
            // The same defaulting of source applies as in CreateLineExtensions.
            ProtobufSend<ExtensionInfoList>(HttpMethod.Put, "/c9portalws/v3/lines/extensions", parameters, extensionList);
        }
        internal void DeleteLineExtensions(ExtensionInfoList extensionList)
        {
            // Unlike create and update, no source parameter is sent. The list to delete goes in
            // the body.
            ProtobufSend<ExtensionInfoList>(HttpMethod.Delete, "/c9portalws/v3/lines/extensions", extensionList);
        }

        #endregion

        #region CDT 
        /// <summary>
        /// Gets all CDT extensions for given firm and pbx
        /// </summary>
        /// <param name="firmId"></param>
        /// <param name="pbxId"></param>
        /// <returns>list of <see cref="CdtExtension"/> </returns>
        internal List<CdtExtension> GetAllCdtExtensionsForFirm(long firmId, long pbxId)
        {
            // A null response gives null, and otherwise the list comes from PortalResult.GetData.
            var result = Send<PortalResult<List<CdtExtension>>>(HttpMethod.Get, $"/c9portalws/v3/cdtextension/{firmId}/pbx/{pbxId}");
            return result?.GetData();
        }

        /// <summary>
        /// Gets all PBXs for given firm
        /// </summary>
        /// <param name="firmId"></param>
        /// <returns>Gets list of <see cref="CdtPbxView"/> </returns>
        internal List<CdtPbxView> GetPbxsByFirmId(long firmId)
        {
            // The null handling is the same as in GetAllCdtExtensionsForFirm, keyed only by firm.
            var result = Send<PortalResult<List<CdtPbxView>>>(HttpMethod.Get, $"/c9portalws/v3/cdt/pbxs/firms/{firmId}");
            return result?.GetData();
        }
        #endregion

        #region Contacts
        internal ContactList GetContactsByUserId(int userId)
        {
            // The call is a GET for the user's contacts, typed as a ContactList message.
            return ProtobufSend<ContactList>(HttpMethod.Get, $"/c9portalws/v3/users/{userId}/contacts");
        }

        internal Result ContactsUpdateV2(int userId, Contact contact)
        {
            // PUT of a single Contact, answered with a Result message.
            return ProtobufSend<Result, Contact>(HttpMethod.Put, $"/c9portalws/v3/users/{userId}/contacts", contact);
        }
        #endregion

        #region Shared Contacts

        internal List<SharedContactFirmLevel> FindSharedContactsByFirm(int firmId)
        {
            // GetData is called directly on the response, without the null-conditional used
            // elsewhere.
            return Send<PortalResult<List<SharedContactFirmLevel>>>(HttpMethod.Get, $"/c9portalws/v3/firms/{firmId}/shared/contacts").GetData();
        }

        internal SharedContactResult CreateFirmLevelContact(long firmId, SharedContactDto sharedContactDto)
        {
            // When Data is null the method returns null. An empty list makes First throw
            // InvalidOperationException. When the server returns several results, only the first
            // is kept.
            var result = Send<PortalResult<List<SharedContactResult>>, SharedContactDto>(HttpMethod.Post, $"/c9portalws/v3/firms/{firmId}/shared/contacts", sharedContactDto)?.Data;
            return result?.First();
        }

        public SharedContactWithDetails GetContactsById(long contactId)
        {
            var result = Send<PortalResult<List<SharedContactWithDetails>>>(HttpMethod.Get, $"/c9portalws/v3/shared/contacts/{contactId}");
            // The same null, empty and first-element rules apply as in CreateFirmLevelContact.
            return result?.Data?.First();
        }

        internal bool DeleteSharedContact(long contactId)
        {
            var result = Send<PortalResult<List<string>>>(HttpMethod.Delete, $"/c9portalws/v3/shared/contacts/{contactId}");
            // A null Data becomes "false" and so returns false. Otherwise the first string is
            // parsed, for example "true" returns true, and non-boolean text throws
            // FormatException.
            return bool.Parse(result.Data?.First() ?? "false");
        }
        #endregion

        #region NonMulticastProtobufConnections

        internal VirtualCircuitInstance NonMulticastHootAddConnection(NonMulticastHootDto nonMulticastHootDto)
        {
            // The path and verb are the same as NonMultiCastHootSearch; only the body type
            // differs. The alias at the top makes this the Domain.Connection
            // VirtualCircuitInstance.
            var result = Send<PortalResult<VirtualCircuitInstance>, NonMulticastHootDto>(HttpMethod.Post, $"/c9portalws/v3/non_multicast_hoots", nonMulticastHootDto);

            return result?.GetData();
        }

        internal VirtualCircuitInstance NonMulticastConnectionAddConnectionByFirmAdmin(int firmId, NonMulticastHootDto nonMulticastHootDto)
        {
            // The firm id in the path scopes the creation to that firm, and the body is the same
            // NonMulticastHootDto as the global create.
            var result = Send<PortalResult<VirtualCircuitInstance>, NonMulticastHootDto>(HttpMethod.Post, $"/c9portalws/v3/firms/{firmId}/non_multicast_hoots", nonMulticastHootDto);

            return result?.GetData();
        }

        public VirtualCircuitInstance NonMulticastHootUpdateConnection(int vcInstId, NonMulticastHootDto nonMulticastHootDto)
        {
            // PUT replaces the connection named by vcInstId with the given DTO, and GetData
            // unwraps the updated instance.
            var result = Send<PortalResult<VirtualCircuitInstance>, NonMulticastHootDto>(HttpMethod.Put, $"/c9portalws/v3/non_multicast_hoots/{vcInstId}", nonMulticastHootDto);
            return result?.GetData();
        }

        public void NonMulticastHootDeleteConnection(int vcInstId)
        {
            // No response body is read.
            Send(HttpMethod.Delete, $"/c9portalws/v3/non_multicast_hoots/{vcInstId}");
        }

        public void NonMulticastHootAddUsers(int vcInstId, IEnumerable<int> userIds)
        {
            // Ids are turned into strings before sending, so user ids 5 and 7 go out as the list
            // "5", "7". The path carries a v2 segment that the removal call does not.
            SendJsonEnumerable(HttpMethod.Post, $"/c9portalws/v3/non_multicast_hoots/v2/{vcInstId}/users", userIds.Select(s => s.ToString()).ToList());
        }

        public void NonMulticastHootRemoveUsers(int vcInstId, IEnumerable<int> userIds)
        {
            // All ids go in one form field named "userIds", built by ToCommaSeparatedList, and are
            // sent with DELETE.
            FormSend(HttpMethod.Delete, $"/c9portalws/v3/non_multicast_hoots/{vcInstId}/users", new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>("userIds", userIds.ToCommaSeparatedList()) });
        }

        public void NonMulticastHootAssignTalker(int vcInstId, int userId, bool isTalker = true)
        {
            // The flag is formatted through bool.ToString, so the form field is "True" or "False"
            // with a capital first letter.
            FormSend(HttpMethod.Put, $"/c9portalws/v3/non_multicast_hoots/{vcInstId}/users/{userId}", new List<KeyValuePair<string, string>>() { new KeyValuePair<string, string>("talker", $"{isTalker}") });
        }

        public NonMulticastHootConnectionUsers NonMultiCastHootGetUsers(int vcInstId)
        {
            // The call reads the hoot's users, and a null response gives null.
            var result = Send<PortalResult<NonMulticastHootConnectionUsers>>(HttpMethod.Get, $"/c9portalws/v3/non_multicast_hoots/{vcInstId}/users");
            return result?.GetData();
        }

        public NonMulticastHootConnectionsSearchView NonMultiCastHootSearch(PortalSearchParameters portalSearchParameters)
        {
            // The search parameters travel as a POST body.
            var result = Send<PortalResult<NonMulticastHootConnectionsSearchView>, PortalSearchParameters>(HttpMethod.Post, $"/c9portalws/v3/non_multicast_hoots", portalSearchParameters);

            return result?.GetData();
        }

        public NonMulticastHootConnectionsSearchView NonMultiCastHootSearchByFirm(int firmId, PortalSearchParameters portalSearchParameters)
        {
            // A GET is sent with the search parameters object passed as content to Send.
            var result = Send<PortalResult<NonMulticastHootConnectionsSearchView>, PortalSearchParameters>(HttpMethod.Get, $"/c9portalws/v3/firms/{firmId}/non_multicast_hoots", portalSearchParameters);

            return result?.GetData();
        }

        public NonMulticastHootConnectionsSearchView NonMultiCastHootSearchByFirms(List<int> firmIds, PortalSearchParameters portalSearchParameters)
        {
            // Firm ids are joined into one path segment, so ids 3 and 8 give
            // ".../firms/3,8/non_multicast_hoots".
            var result = Send<PortalResult<NonMulticastHootConnectionsSearchView>, PortalSearchParameters>(HttpMethod.Get, $"/c9portalws/v3/firms/{string.Join(",", firmIds)}/non_multicast_hoots", portalSearchParameters);

            return result?.GetData();
        }


        #endregion

        #region NonMulticastTVAudio
        public DrariRia.Dto.VirtualCircuitInstance NonMulticastTvAudioCreateConnection(NewNonMulticastTVAudioConnection nonMulticastTvAudioConnectionRequest)
        {
            // The result is fully qualified as DrariRia.Dto.VirtualCircuitInstance because the
            // file-level alias points the short name at the Domain.Connection type.
            return ProtobufSend<DrariRia.Dto.VirtualCircuitInstance, NewNonMulticastTVAudioConnection>(HttpMethod.Post, "/c9portalws/v3/non_multicast_tv_audios", nonMulticastTvAudioConnectionRequest);
        }
        public void NonMulticastTvAudioDeleteConnection(int vcInstId)
        {
            // No response body is read.
            Send(HttpMethod.Delete, $"/c9portalws/v3/non_multicast_tv_audios/{vcInstId}");
        }

        public void NonMultiCastTvAudioAddUsers(int vcInstId, params int[] userIds)
        {
            // The ids are collapsed by ToQueryParam into a single key-value pair named "userIds",
            // which Send receives as parameters.
            var parameters = new List<KeyValuePair<string, string>> { userIds.ToQueryParam("userIds") };
            Send(HttpMethod.Post, $"/c9portalws/v3/non_multicast_tv_audios/{vcInstId}/users", parameters);
        }

        public void NonMultiCastTvAudioRemoveUsers(int vcInstId, params int[] userIds)
        {
            var parameters = new List<KeyValuePair<string, string>> { userIds.ToQueryParam("userIds") };
            // The same parameter building as NonMultiCastTvAudioAddUsers is used, sent with
            // DELETE.
            Send(HttpMethod.Delete, $"/c9portalws/v3/non_multicast_tv_audios/{vcInstId}/users", parameters);
        }

        public NonMulticastTVAudioConnectionCandidatesAndUsersProto NonMulticastTvAudioGetCandidatesAndUsers(int vcInstId)
        {
            // The path is the same as the add and remove calls, but the GET returns both candidate
            // users and current users.
            return ProtobufSend<NonMulticastTVAudioConnectionCandidatesAndUsersProto>(HttpMethod.Get, $"/c9portalws/v3/non_multicast_tv_audios/{vcInstId}/users");
        }
        #endregion

        #region UserPages
        internal UserPages UpdatePagesForUser(int userId, UserPages userPages)
        {
            // The arguments are evaluated first, so ProtobufSend has finished and set
            // LastStatusCode before OfUser reads it.
            return OfUser(userId, ProtobufSend<UserPages, UserPages>(HttpMethod.Put, $"/c9portalws/v3/users/{userId}/pages", userPages));
        }

        internal UserPages GetPagesForUser(int userId)
        {
            // The same ordering as UpdatePagesForUser applies: the GET completes before OfUser
            // checks the status.
            return OfUser(userId, ProtobufSend<UserPages>(HttpMethod.Get, $"/c9portalws/v3/users/{userId}/pages"));
        }

        /// <summary>
        /// The program's page layout names no user: pages that the back end answered are the
        /// path's user's, and a failed call leaves UserId zero.
        /// </summary>
        private UserPages OfUser(int userId, UserPages userPages)
        {
            // Only an exact 200 sets UserId. Any other status, including other 2xx codes, leaves
            // the returned object untouched.
            if (LastStatusCode == System.Net.HttpStatusCode.OK) userPages.UserId = userId;
            return userPages;
        }

        internal UserPages DeletePagesForUser(int userId)
        {
            // This call does not pass through OfUser, so UserId stays as the response left it.
            return ProtobufSend<UserPages>(HttpMethod.Delete, $"/c9portalws/v3/users/{userId}/pages");
        }
        #endregion

        #region UserButtons
        
        internal userButtonArrList GetButtonByUserId(long userId)
        {
            // The type names are used as declared. The result is the user's buttons read from the
            // v3buttons path.
            return ProtobufSend<userButtonArrList>(HttpMethod.Get, $"/c9portalws/v3/users/{userId}/v3buttons");
        }

        internal void CreateButton(long userId, userButtonArr buttonDto)
        {
            // The response is discarded after the POST.
            ProtobufSend<userButtonArr>(HttpMethod.Post, $"/c9portalws/v3/users/{userId}/v3buttons", buttonDto);
        }

        internal userButtonArrList UpdateButton(long userId, userButtonArr buttonDto)
        {
            // The PUT returns a userButtonArrList, not the single button that was sent.
            return ProtobufSend<userButtonArrList, userButtonArr>(HttpMethod.Put, $"/c9portalws/v3/users/{userId}/v3buttons", buttonDto);
        }

        internal userButtonArrList GetButtonById(int buttonId)
        {
            // The button is looked up by its own id, without a user in the path.
            return ProtobufSend<userButtonArrList>(HttpMethod.Get, $"/c9portalws/v3/v3buttons/{buttonId}");
        }

        internal userButtonArrList DeleteButton(int userId, int buttonId)
        {
            // The DELETE addresses the button under its user and returns the response as a
            // userButtonArrList.
            return ProtobufSend<userButtonArrList>(HttpMethod.Delete, $"/c9portalws/v3/users/{userId}/v3buttons/{buttonId}");
        }
        #endregion

        #region BroadcastGroup

        internal BroadcastGroups GetBroadcastGroupsForUser(int userId)
        {
            // The call is a GET of the user's broadcast groups, typed as a BroadcastGroups
            // message.
            return ProtobufSend<BroadcastGroups>(HttpMethod.Get, $"/c9portalws/v3/users/{userId}/broadcastGroups");
        }
        #endregion

        /// <summary>
        /// When serialized with Newtonsoft.Json, new TalkerBoolean() becomes {"talker":true}
        /// because of the JsonProperty name and the default argument.
        /// </summary>
        public class TalkerBoolean
        {
            public TalkerBoolean(bool talker = true)
            {
                Talker = talker;
            }

            [JsonProperty("talker")]
            public bool Talker { get; set; }
        }

        /// <summary>
        /// Serializes as {"userIds":"..."} and holds the ids as one preformatted string.
        /// </summary>
        public class UserIdList
        {
            public UserIdList(string userIds)
            {
                UserIds = userIds;
            }
            [JsonProperty("userIds")]
            public string UserIds { get; set; }
        }

        /// <summary>
        /// The status strings are matched in DeleteCdtExtension's switch by exact, case-sensitive
        /// comparison with the server's value.
        /// </summary>
        private static class CdtJobStatuses
        {
            public const string InProgress = "IN_PROGRESS";
            public const string Queued = "QUEUED";
            public const string Success = "SUCCESS";
            public const string Failure = "FAILED";
            public const string PartialFailure = "PARTIALLY_FAILED";
        }
    }
}

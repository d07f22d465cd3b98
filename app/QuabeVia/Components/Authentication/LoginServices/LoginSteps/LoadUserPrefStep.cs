/*
 * Runs one login step that loads the user's preferences and the login data that hangs off them,
 * then sets up the services that depend on that data. StartAsync calls _loginDataManager in a
 * fixed order (preferences, button board, groups, page layout, dynamic neighbors, then loads that
 * depend on product type and dial tone), and it stops at the first failed load with a Failed
 * result. Each load uses a local token source that the caller's token can cancel and that also
 * cancels itself after the timeout, so the catch blocks can tell a user cancel from a timeout.
 * Each failure sets the Retry and RetryWithCache flags, which the caller reads to decide whether
 * to try again from the local cache. The TimedOut extension at the end builds the timeout result,
 * and its text depends on the VDI mode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using QuabeVia.Components.Authentication.LoginServices.Context;
using C9ButtonBoard.Contracts.Services.ButtonBoardConfiguration;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.Intercom.Contracts;
using C9CallTypes.Intercom.Contracts.Services;
using C9CallTypes.Intercom.Contracts.Services.UserService;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using C9Logging.Contracts;
using DalbeDex.Common.Components.Services.DirectoryServices;
using DrariRia.Dto;
using DrameNix.Common;
using DrameNix.Common.Components.ApplicationConfiguration;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.CallHistory;
using DrameNix.Common.Components.ConnectionAmountControl;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.Models;
using DrameNix.Common.ProductType;
using C9CallTypes.RingDown.Contracts;
using DrameNix.Common.Models.Groups;
using QuabeVia.Components.Neighbor;
using DrameNix.Contracts;
using DrameNix.Contracts.Pagination;

namespace QuabeVia.Components.Authentication.LoginServices.LoginSteps
{
    /// <summary>
    /// A login step with no state between calls beyond its injected services. StartAsync writes
    /// into several shared caches (user info, preferences, application settings), so the order of
    /// its calls matters to the services that later read those caches.
    /// </summary>
    public class LoadUserPrefStep : ILoginStep
    {
        private readonly ILogService _logService;
        private readonly ILogFileUploadService _logFileUploadService;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IApplicationParameters _applicationParameters;
        private readonly ITaskFactory _taskFactory;
        private readonly ILogonLogoffServiceApi _logonLogoffServiceApi;
        private readonly IDeviceExclusivityService _deviceExclusivityService;
        private readonly IRingdownAttributeService _ringdownService;
        private readonly ICallHistoryService _callHistoryService;
        private readonly IExtensionService _extensionService;
        private readonly ICdtExtensionService _cdtExtensionService;
        private readonly IContactsRepository _contactsRepository;
        private readonly IProtobufService _protobufService;
        private readonly IPaginationService _paginationService;
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;
        private readonly IButtonBoardPreferenceCacheService _buttonBoardPreferenceCacheService;
        private readonly IDynamicIntercomService _dynamicIntercomService;
        private readonly ILoginDataManager _loginDataManager;
        private readonly IApplicationSettingsCacheService _applicationSettingsCacheService;
        /// <summary>
        /// Product types this login accepts; StartAsync fails the step with no retry when the
        /// current product type is not in this list.
        /// </summary>
        private readonly IList<ProductType> _supportedProductTypes;
        private readonly IDynamicIntercomUserService _dynamicIntercomUserService;
        private readonly IDynamicNeighborService _dynamicNeighborService;
        private readonly IVdiModeService _vdiModeService;
        private readonly ITraderProductTypeService _traderProductTypeService;
        private readonly IConnectionCountController _connectionCountController;

        /// <summary>
        /// Fallback for _logService.LogBatchSizeInBytes, used by GetLogSizeInBytes when Misc is
        /// null or gives 0.
        /// </summary>
        private const long LogBatchSizeInBytes = 10000; // Default 10 Kb
        /// <summary>
        /// Fallback for _logFileUploadService.LogBatchTimeMillis, used by GetLogBatchTimeMillis
        /// when Misc is null or gives 0.
        /// </summary>
        private const long LogBatchTimeMillis = 10000; // 10s

        /// <summary>
        /// Published to the state context publisher as the first action of StartAsync, so the login
        /// screen shows it before any load starts.
        /// </summary>
        public string StepDisplayMessage { get { return "Setting up user settings"; } }

        /// <summary>
        /// Only stores the dependencies; nothing is checked for null here, so a missing service
        /// fails later, when StartAsync first uses it.
        /// </summary>
        public LoadUserPrefStep(ILogService logService,
                                ILogFileUploadService logFileUploadService,
                                IUserInfoCacheService userInfoCacheService,
                                IUserPreferenceCacheService userPreferenceCacheService,
                                IApplicationParameters applicationParameters,
                                ITaskFactory taskFactory,
                                ILogonLogoffServiceApi logonLogoffServiceApi,
                                IDeviceExclusivityService deviceExclusivityService,
                                IRingdownAttributeService ringdownService,
                                ICallHistoryService callHistoryService,
                                IExtensionService extensionService,
                                IContactsRepository contactsRepository,
                                IProtobufService protobufService,
                                IPaginationService paginationService,
                                ICdtExtensionService cdtExtensionService,
                                IButtonBoardPreferenceCacheService buttonBoardPreferenceCacheService,
                                IExtensionInfoCacheService extensionInfoCacheService,
                                IDynamicIntercomService dynamicIntercomService, 
                                ILoginDataManager loginDataManager,
                                IApplicationSettingsCacheService applicationSettingsCacheService,
                                IList<ProductType> supportedProductTypes,
                                IDynamicIntercomUserService dynamicIntercomUserService,
                                IDynamicNeighborService dynamicNeighborService,
                                IVdiModeService vdiModeService,
                                ITraderProductTypeService traderProductTypeService,
                                IConnectionCountController connectionCountController)
        {
            _logService = logService;
            _logFileUploadService = logFileUploadService;
            _userInfoCacheService = userInfoCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _applicationParameters = applicationParameters;
            _taskFactory = taskFactory;
            _logonLogoffServiceApi = logonLogoffServiceApi;
            _deviceExclusivityService = deviceExclusivityService;
            _ringdownService = ringdownService;
            _callHistoryService = callHistoryService;
            _extensionService = extensionService;
            _contactsRepository = contactsRepository;
            _protobufService = protobufService;
            _paginationService = paginationService;
            _cdtExtensionService = cdtExtensionService;
            _buttonBoardPreferenceCacheService = buttonBoardPreferenceCacheService;
            _extensionInfoCacheService = extensionInfoCacheService;
            _dynamicIntercomService = dynamicIntercomService;
            _loginDataManager = loginDataManager;
            _applicationSettingsCacheService = applicationSettingsCacheService;
            _supportedProductTypes = supportedProductTypes;
            _dynamicIntercomUserService = dynamicIntercomUserService;
            _dynamicNeighborService = dynamicNeighborService;
            _vdiModeService = vdiModeService;
            _traderProductTypeService = traderProductTypeService;
            _connectionCountController = connectionCountController;
        }

        /// <summary>
        /// Expects parameters[0] to be the UserInfo; an empty array throws before the try block, so
        /// no result is returned. loadLocalCache is passed to every load, and it also decides
        /// whether a failure asks for a cache retry (RetryWithCache = !loadLocalCache).
        /// </summary>
        public async Task<LoginStepResult<T>> StartAsync<T>(bool loadLocalCache, TimeSpan timeoutSpan, ILoginStateContextPublisher stateContextPublisher, System.Threading.CancellationTokenSource cancellationTokenSource, params object[] parameters) where T : class 
        {
            // Publishing happens before the cancel check, so the message shows even when the login
            // is already cancelled.
            stateContextPublisher.Publish(StepDisplayMessage);
            // The 'as' cast gives null for any other type; later code then uses userInfo?.UserName
            // in messages and stores the null in the user info cache.
            UserInfo userInfo = parameters[0] as UserInfo;

            LoginStepResult<T> result = new LoginStepResult<T>();
            // A separate source lets the timeout cancel the loads without touching the caller's
            // source, which the catch block reads to report Cancelled rather than TimedOut.
            System.Threading.CancellationTokenSource localCancellationTokenSource = new System.Threading.CancellationTokenSource();
            // Forwards a caller cancel to the local source. The Cancel call is handed to
            // _taskFactory instead of being made inside the registration callback.
            System.Threading.CancellationTokenRegistration cancelRegisteration = cancellationTokenSource.Token.Register(() =>
            {
                _taskFactory.StartNew(() =>
                {
                    localCancellationTokenSource.Cancel();
                });
            });

            // Register runs its callback at once when the token is already cancelled, but this
            // check returns before any load starts. The two disposables are released here because
            // the finally block below is not reached yet.
            if (cancellationTokenSource.IsCancellationRequested)
            {
                cancelRegisteration.Dispose();
                localCancellationTokenSource.Dispose();
                return result.Cancelled("user=" + userInfo?.UserName + " description=Login cancelled.");
            }

            // after timeout is elapsed, it will attempt to load the settings via cache.
            localCancellationTokenSource.CancelAfter(timeoutSpan);

            // Each load below gets the local token source. Each failure returns early, and the
            // finally block releases the registration and the local source on every path out.
            try
            {
                // Set before any load; it stays set even when a later load fails.
                _userInfoCacheService.Value = userInfo;

                // Only status 200 counts as success here, unlike the later loads that use
                // IsSuccessStatusCode; for example a 204 goes to the else branch and fails the
                // step.
                StatusResponse<UserPref> response = await _loginDataManager.LoadUserPreferenceDataAsync(loadLocalCache, localCancellationTokenSource);
                if (response.Status == (int)System.Net.HttpStatusCode.OK)
                {
                    // Only logs warnings, so bad heartbeat values never fail the login.
                    ValidateCtiHeartbeatSettings();

                    // Must run before the supported-type check and before the
                    // AllowPendingConnections, AllowIntercom and AllowDirectory checks below,
                    // which all read CurrentProductType.
                    _traderProductTypeService.OnInitializeProductType(_loginDataManager.IsSymphonyLogin);
                    // Called before the product type is checked, so it has already run when the
                    // step then fails for an unsupported type.
                    _connectionCountController.OnLogin();
                    // Check if the application type is supported. This operation will be done after userpreferences has completed
                    // to ensure we at least have all userpreferences cached.
                    if (!_supportedProductTypes.Contains(_traderProductTypeService.CurrentProductType.ProductType))
                    {
                        // An unsupported product type is final: retrying, or loading from cache,
                        // would give the same type, so both retry flags are cleared.
                        result.RetryWithCache = false;
                        result.ResultCode = LoginStepResultCode.Failed;
                        result.FailedReason = $"Application Type is not supported for this login.";
                        result.LogMessage.Message = string.Format("Invalid Application Type. applicationType={0}",
                            _traderProductTypeService.CurrentProductType);
                        result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                        result.Retry = false; // avoid retry.
                        return result;
                    }

                    // The application parameter overrides the loaded preference. This also affects
                    // the dial tone branch below, where the PBX path checks
                    // _applicationParameters.ForceCdt.
                    if (_applicationParameters.ForceCdt)
                    {
                        _userPreferenceCacheService.General.ForceCdt = true;
                    }

                    // Get the button board for the user.                        
                    StatusResponse<DrariRia.Dto.ButtonBoard> buttonBoardResponse = await _loginDataManager.LoadButtonBoardDataAsync(loadLocalCache, localCancellationTokenSource);
                    // Any non-success status other than 404 fails the step; for example 404
                    // carries on with no button board, while 500 returns Failed.
                    if (!buttonBoardResponse.IsSuccessStatusCode && buttonBoardResponse.Status != 404) //404: the user doesnt have a button board or the vdi doesn't have the button board for the station.
                    {
                        // The same pattern repeats for each load below: with loadLocalCache false,
                        // a failure sets RetryWithCache true so the caller can try again from
                        // cache; a failure while already reading the cache sets it false.
                        result.RetryWithCache = !loadLocalCache;
                        result.ResultCode = LoginStepResultCode.Failed;
                        result.FailedReason = $"Could not load Button Board";
                        result.LogMessage.Message =
                            $"statusMsg={buttonBoardResponse.StatusMsg} statusCode={buttonBoardResponse.Status} description=Button Board loading error occurred.";
                        result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                        result.Retry = true;
                        return result;
                    }

                    // Get the groups for the user.
                    StatusResponse<BroadcastGroups> groupResponse = await _loginDataManager.LoadBroadcastGroupsAsync(loadLocalCache, localCancellationTokenSource).ConfigureAwait(false);
                    if (!groupResponse.IsSuccessStatusCode)
                    {
                        result.RetryWithCache = !loadLocalCache;
                        result.ResultCode = LoginStepResultCode.Failed;
                        result.FailedReason = $"Could not load Groups";
                        result.LogMessage.Message =
                            $"statusMsg={groupResponse.StatusMsg} statusCode={groupResponse.Status} description=Groups loading error occurred.";
                        result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                        result.Retry = true;
                        return result;
                    }
                    // Page layout failures follow the same retry rules as the loads above.
                    StatusResponse<UserPages> UserPageResponse = await _loginDataManager.LoadPageLayoutAsync(loadLocalCache, localCancellationTokenSource);
                    if (!UserPageResponse.IsSuccessStatusCode)
                    {
                        result.RetryWithCache = !loadLocalCache;
                        result.ResultCode = LoginStepResultCode.Failed;
                        result.FailedReason = $"Could not load Page Layout";
                        result.LogMessage.Message =
                            $"statusMsg={UserPageResponse.StatusMsg} statusCode={UserPageResponse.Status} description=UserPages loading error occurred.";
                        result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                        result.Retry = true;
                        return result;
                    }

                    // Dynamic Neighbors users.
                    var dynamicNeighborUserResponse = await _loginDataManager.LoadDynamicNeighborUserAsync(loadLocalCache, localCancellationTokenSource);
                    // A null response counts as failure too, and the log message then says the
                    // data is empty instead of quoting a status.
                    if (dynamicNeighborUserResponse == null || !dynamicNeighborUserResponse.IsSuccessStatusCode)
                    {
                        result.RetryWithCache = !loadLocalCache;
                        result.ResultCode = LoginStepResultCode.Failed;
                        result.FailedReason = $"Could not load Dynamic Neighbor Users";
                        result.LogMessage.Message = dynamicNeighborUserResponse != null ? $"statusMsg={dynamicNeighborUserResponse.StatusMsg} statusCode={dynamicNeighborUserResponse.Status} description=Dynamic Neighbor User loading error occurred." : "description=Dynamic Neighbor User data is empty.";
                        result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                        result.Retry = true;
                        return result;
                    }

                    // Dynamic Neighbors.
                    var dynamicNeighborResponse = await _loginDataManager.LoadDynamicNeighborAsync(loadLocalCache, localCancellationTokenSource);
                    // Gated on IsSuccessStatusCode like the other loads; a failure returns with
                    // the same retry flags.
                    if (!dynamicNeighborResponse.IsSuccessStatusCode)
                    {
                        result.RetryWithCache = !loadLocalCache;
                        result.ResultCode = LoginStepResultCode.Failed;
                        result.FailedReason = $"Could not load Dynamic Neighbors";
                        result.LogMessage.Message = dynamicNeighborResponse != null ? $"statusMsg={dynamicNeighborResponse.StatusMsg} statusCode={dynamicNeighborResponse.Status} description=Dynamic Neighbor loading error occurred." : "description=Dynamic Neighbor data is empty.";
                        result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                        result.Retry = true;
                        return result;
                    }

                    // Product types without pending connections skip this load entirely, so it can
                    // never fail the step for them.
                    if (_traderProductTypeService.CurrentProductType.AllowPendingConnections)
                    {
                        StatusResponse<FirmConnectionsWithGroups> pendingConnections =
                            await _loginDataManager.LoadPendingConnectionAsync(loadLocalCache, localCancellationTokenSource);
                        if (!pendingConnections.IsSuccessStatusCode)
                        {
                            result.RetryWithCache = !loadLocalCache;
                            result.ResultCode = LoginStepResultCode.Failed;
                            result.FailedReason = $"Could not load pending connections";
                            result.LogMessage.Message = "Failed to load pending connection.";
                            result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                            result.Retry = true;
                            return result;
                        }
                        
                        // Only a non-empty list is pushed to the logon service; null or empty data
                        // leaves its pending connections as they were.
                        if (pendingConnections.Data != null && pendingConnections.Data.Any())
                            _logonLogoffServiceApi.UpdatePendingConnections(pendingConnections.Data);
                    }

                    // A dial tone product of NONE skips contacts and both extension loads.
                    if (_userPreferenceCacheService.General.DialToneProduct != DialPlanProduct.NONE)
                    {
                        // Contact
                        StatusResponse<ContactGetDto> contactResponse = await _loginDataManager.LoadDialToneContactAsync(loadLocalCache, localCancellationTokenSource);
                        if (!contactResponse.IsSuccessStatusCode)
                        {
                            result.RetryWithCache = !loadLocalCache;
                            result.ResultCode = LoginStepResultCode.Failed;
                            result.FailedReason = $"Could not load Contacts";
                            result.LogMessage.Message =
                                $"statusMsg={contactResponse.StatusMsg} statusCode={contactResponse.Status} description=Contacts loading error occurred.";
                            result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                            result.Retry = true;
                            return result;
                        }

                        // With the PBX product and ForceCdt set, this branch is skipped and the
                        // CDT branch does not match either, so no extension is loaded; for example
                        // PBX with ForceCdt true loads only contacts.
                        if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.PBX && !_applicationParameters.ForceCdt)
                        {
                            // PBX Extension
                            var extensionResponse = await _loginDataManager.LoadPbxExtensionAsync(loadLocalCache, localCancellationTokenSource);
                            if (!extensionResponse.IsSuccessStatusCode)
                            {
                                result.RetryWithCache = !loadLocalCache;
                                result.ResultCode = LoginStepResultCode.Failed;
                                result.FailedReason = $"Could not load extensions";
                                result.LogMessage.Message = $"statusMsg={extensionResponse.StatusMsg} statusCode={extensionResponse.Status} description=Extensions loading error occurred.";
                                result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                                result.Retry = true;
                                return result;
                            }
                            // Runs only after the PBX extension data loaded successfully.
                            _extensionService.LoadExtensions();
                        }
                        else if (_userPreferenceCacheService.General.DialToneProduct == DialPlanProduct.CDT)
                        {
                            // CDT Extension
                            var extensionResponse = await _loginDataManager.LoadCdtExtensionAsync(loadLocalCache, localCancellationTokenSource);
                            if (!extensionResponse.IsSuccessStatusCode)
                            {
                                result.RetryWithCache = !loadLocalCache;
                                result.ResultCode = LoginStepResultCode.Failed;
                                result.FailedReason = $"Could not load Cloud Dial Tone Extension";
                                result.LogMessage.Message =
                                    $"statusMsg={extensionResponse.StatusMsg} statusCode={extensionResponse.Status} description=Cloud Dial Tone Extension loading error occurred.";
                                result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                                result.Retry = true;
                                return result;
                            }
                        }
                    }

                    // SIP ICM Button
                    if (_traderProductTypeService.CurrentProductType.AllowIntercom)
                    {
                        // A null userInfo counts as not enabled.
                        if (userInfo?.ReadOnlySettings.DynamicIntercomEnabled ?? false)
                        {
                            var sipIcmResponse = await _loginDataManager.LoadSipIcmButtonAsync(loadLocalCache, localCancellationTokenSource);
                            // SIP ICM failures never fail the step; they only leave Registered
                            // unchanged.
                            if (sipIcmResponse.IsSuccessStatusCode)
                            {
                                // SIP ICM dial plan
                                var sipIcmDialPlanResponse = await _loginDataManager.LoadSipIcmDialPlanAsync(loadLocalCache, localCancellationTokenSource);
                                // Registered is set only when both the button and the dial plan
                                // load succeed, and then only if the service's DialPlan is not
                                // empty.
                                if (sipIcmDialPlanResponse.IsSuccessStatusCode)
                                {
                                    // SIP ICM dial plan must exist for Dynamic Intercom
                                    _dynamicIntercomService.Registered = !string.IsNullOrEmpty(_dynamicIntercomService.DialPlan);
                                }
                            }
                        }
                    }


                    // Writes the loaded preferences and button board settings to the log, for
                    // diagnostics only.
                    _userPreferenceCacheService.LogSettings();
                    _buttonBoardPreferenceCacheService.Log();

                    // Success is set before the setup calls below; if one of them throws, the
                    // general catch overwrites the result with Failed.
                    result.ResultCode = LoginStepResultCode.Success;
                    result.LogMessage.Message = $"description=cache setup successfully.";
                    result.LogMessage.TraderLogLevel = TraderLogLevel.Debug;

                    // Gets the loadLocalCache flag so the service knows whether the data came from
                    // cache.
                    _dynamicIntercomUserService.OnLoadUserPrefs(loadLocalCache);

                    // Call history setup and the directory start are skipped on a cache retry;
                    // they run only when the data came from the network.
                    if (!loadLocalCache)
                    {
                        // Directory setup also needs the product type to allow a directory.
                        _callHistoryService.Setup(); // This needs to be done before UserPreferencesManager has initialized.
                        if (_traderProductTypeService.CurrentProductType.AllowDirectory)
                            _logonLogoffServiceApi.InitEnhancedDirectory(userInfo);
                    }

                    // Runs in both modes, after the button board and preferences are cached.
                    _ringdownService.Setup();
                    // Copies the RPC keep-alive values from the preferences into the saved
                    // application settings.
                    UpdateRpcSettings();

                    // Zero or missing values fall back to the constants; for example a Misc size
                    // of 0 sets 10000 bytes.
                    _logService.LogBatchSizeInBytes = GetLogSizeInBytes(_userPreferenceCacheService.Misc);
                    _logFileUploadService.LogBatchTimeMillis = GetLogBatchTimeMillis(_userPreferenceCacheService.Misc);
                }
                else
                {
                    // Any status other than 200 for preferences ends here. There is no early
                    // return, so the finally block runs and the result is returned at the end.
                    result.RetryWithCache = !loadLocalCache;
                    result.ResultCode = LoginStepResultCode.Failed;
                    result.FailedReason = $"Could not setup cache";
                    result.LogMessage.Message = $"statusMsg={response.StatusMsg} statusCode={response.Status} description=Cache error occurred.";
                    result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                    result.Retry = true;
                }
            }
            catch (TaskCanceledException) when (cancellationTokenSource.IsCancellationRequested ||
                                                localCancellationTokenSource.IsCancellationRequested)
            {
                // The filter catches only when one of the two sources was cancelled. A caller
                // cancel takes priority, so when both sources are cancelled the result is
                // Cancelled, not TimedOut.
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    return result.Cancelled("user=" + userInfo?.UserName + " description=Login cancelled.");
                }
                else if (!cancellationTokenSource.IsCancellationRequested && localCancellationTokenSource.IsCancellationRequested)
                {
                    // Here only the timeout fired. After a network attempt (loadLocalCache false),
                    // RetryWithCache asks the caller to load from cache instead.
                    result.RetryWithCache = !loadLocalCache;
                    var timeoutMessage = "user=" + userInfo?.UserName + " description=Load user preference timed out.";
                    return result.TimedOut(timeoutMessage, "Load User Preference", _vdiModeService.VdiMode);
                }
            }
            catch (LoginInvalidDataException exception)
            {
                // Data that loaded but was invalid is retried, from cache after a network attempt.
                result.RetryWithCache = !loadLocalCache;
                result.Retry = true;
                result.ResultCode = LoginStepResultCode.Failed;
                result.FailedReason = $"Retrieved data is invalid";
                result.LogMessage.Message = exception.Message;
                result.LogMessage.Exception = exception;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                return result;
            }
            catch (FailToLoadLocalDataException exception)
            {
                // A failure to read the local cache stops retries and flags the data manager.
                // RetryWithCache is not set here, so it keeps its default.
                result.Retry = false;
                _loginDataManager.LocalCacheDataError = true;
                result.ResultCode = LoginStepResultCode.Failed;
                result.FailedReason = $"Failed to load user cached data";
                result.LogMessage.Message = exception.Message;
                result.LogMessage.Exception = exception;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
                return result;
            }
            catch (Exception exception)
            {
                // Also catches a TaskCanceledException when neither source was cancelled. Retry is
                // not set here, so it keeps its default, and the result is returned after the
                // finally block.
                result.RetryWithCache = !loadLocalCache;
                result.ResultCode = LoginStepResultCode.Failed;
                result.FailedReason = $"User Cache exception occurred";
                // The logged message comes from exception.Recurse(), and the full exception is
                // kept on LogMessage.Exception.
                string message = exception.Recurse().Message;
                result.LogMessage.Message = message;
                result.LogMessage.Exception = exception;
                result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
            }
            finally
            {
                // unregisters the client defined cancellation callback.
                cancelRegisteration.Dispose();
                // disposing the token source object.
                localCancellationTokenSource.Dispose();
            }

            // Reached from the success path, the non-200 branch and the general catch; the other
            // paths return inside the try or catch blocks.
            return result;
        }

        /// <summary>
        /// Builds the action/cmd query for a protobuf GET of broadcast groups and passes the local
        /// token source so the same timeout applies. The second argument is passed as null.
        /// </summary>
        private Task<StatusResponse<BroadcastGroups>> LoadBroadcastGroupsAsync(System.Threading.CancellationTokenSource localCancellationTokenSource)
        {
            var cmd = new System.Collections.Generic.Dictionary<string, string>
                {
                    { "action", "user" },
                    { "cmd", "broadcastGroups" },
                };

            return _protobufService.GetAsync<BroadcastGroups>(cmd, null, cancellationTokenSource: localCancellationTokenSource);
        }

        /// <summary>
        /// Validates the CTI heartbeat and heartbeat-keepaliveMargin to ensure we don't do something wrong.
        /// </summary>
        private void ValidateCtiHeartbeatSettings()
        {
            // Reads the cached Misc settings and only warns; the values are not changed. For
            // example, a heartbeat of 15 with a max wait of 60 gives only the first warning, and
            // 30 with 30 gives only the second.
            var misc = _userPreferenceCacheService.Misc;

            var heartbeatSeconds = misc.CtiWebSocketApplicationHeartBeatSecs;
            var missedHeartbeatKeepAliveSeconds = misc.CtiWebSocketApplicationMissedHeartBeatMaxWaitSecs;
            if (heartbeatSeconds < 20)
            {
                // time to warn
                _logService.Warn($"{nameof(misc.CtiWebSocketApplicationHeartBeatSecs)} has value of {heartbeatSeconds}");
            }

            // Equal values warn too, since the check uses >=.
            if (heartbeatSeconds >= missedHeartbeatKeepAliveSeconds)
            {
                // time to warn
                _logService.Warn($"Cti heartbeat ping interval ({heartbeatSeconds}s) is larger than timeout ({missedHeartbeatKeepAliveSeconds}s)");
            }
        }

        /// <summary>
        /// Save persists the keep-alive values, so they stay after this login; it runs in both the
        /// network and cache modes.
        /// </summary>
        private void UpdateRpcSettings()
        {
            _applicationSettingsCacheService.RpcKeepAliveTimeMs = _userPreferenceCacheService.General.KeepAliveTimeMs;
            _applicationSettingsCacheService.RpcKeepAliveTimeoutMs = _userPreferenceCacheService.General.KeepAliveTimeoutMs;
            _applicationSettingsCacheService.Save();
        }

        /// <summary>
        /// Only null and 0 fall back; for example 0 gives 10000, while 50000 is passed through
        /// unchanged, as is any other nonzero value.
        /// </summary>
        private static long GetLogSizeInBytes(Misc misc)
        {
            if (misc == null || misc.LogBatchSizeInBytes == 0) return LogBatchSizeInBytes;
            return misc.LogBatchSizeInBytes;
        }

        /// <summary>
        /// Same rule as GetLogSizeInBytes: null Misc or 0 gives 10000 ms, and any other value is
        /// passed through.
        /// </summary>
        private static long GetLogBatchTimeMillis(Misc misc)
        {
            if (misc == null || misc.LogBatchTimeMillis == 0) return LogBatchTimeMillis;
            return misc.LogBatchTimeMillis;
        }
    }

    /// <summary>
    /// The timeout result of a step, which reads the VDI mode; the other results and their
    /// extensions stand in LoginStepResult.cs.
    /// </summary>
    public static partial class LoginStepResultExtension
    {
        /// <summary>
        /// Always asks the state machine to retry. In work-from-home VDI mode, the user sees the
        /// description text and not the stage name.
        /// </summary>
        public static LoginStepResult<T> TimedOut<T>(this LoginStepResult<T> result, string message, string stage, VdiMode vdiMode)
        {
            // A null result is replaced, so the extension always returns a usable result.
            if (result == null) result = new LoginStepResult<T>();
            result.ResultCode = LoginStepResultCode.TimeOut;
            if (vdiMode == VdiMode.VdiWorkFromHome)
            {
                // Finds the start of the description in the message, for example "user=x
                // description=Load user preference timed out.".
                var index = string.IsNullOrEmpty(message) ? -1 : message.IndexOf("description=", StringComparison.Ordinal);
                // Adding 12 skips the "description=" marker itself, so that example gives "Load
                // user preference timed out."; a message with no marker, or an empty one, gets the
                // fixed thin-client text instead.
                var description = index >= 0 ? message.Substring(index + 12) : "Failed on connect to thin client!";
                result.FailedReason = $"{description}";
            }
            else
            {
                // Outside that VDI mode only the stage name is shown; for example "Load User
                // Preference" becomes "Load User Preference Timed out".
                result.FailedReason = $"{stage} Timed out";
            }

            // The full message, including the user part, goes to the log, while FailedReason holds
            // only the shorter text shown to the user.
            result.LogMessage.TraderLogLevel = TraderLogLevel.Error;
            result.LogMessage.Message = message;
            result.Retry = true;
            return result;
        }
    }
}

/*
 * Turns a list of API entries (name plus URL) into remote controllers, choosing one controller
 * kind for each URL. Entries are grouped by URL, ignoring case. A group of one gives a virtual CTI
 * controller, a backend websocket controller or a local fallback. A group of two gives a CTI
 * websocket controller when both the backend and CTI names are present, and a larger group falls
 * back to local. After a cached-data login, every group except a virtual one yields nothing. Each
 * controller is wired with broadcasters for outgoing messages and handlers for incoming ones, all
 * built from the injected services held in the fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C9Logging.Contracts;
using DrariRia.Dto;
using C9RemoteContracts;
using DrameNix.Common.Authentication;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DispatcherProvider;
using DrameNix.Common.ProductType;
using QuabeVia.Components.Authentication.LoginServices;
using QuabeVia.Components.Neighbor;
using QuabeVia.Components.RemoteControl.MessageBroadcasters;
using QuabeVia.Components.RemoteControl.MessageHandlers;
using QuabeVia.Components.RemoteControl.Services;
using QuabeVia.Components.RequestInvitation;
using DrameNix.Contracts.Pagination;
using Prism.Events;
using Prism.Ioc;
using C9CallTypes.CloudDialTone.Contracts.Services;
using C9CallTypes.CloudDialTone.RemoteMessageHandler;

namespace QuabeVia.Components.RemoteControl.Controllers
{
    /// <summary>
    /// Stateless apart from its injected services, so each call builds new controller, broadcaster
    /// and handler instances and never reuses earlier ones.
    /// </summary>
    public class RemoteControllerFactory : IRemoteControllerFactory
    {

        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IContainerProvider _container;
        private readonly IButtonStore _buttonStore;
        private readonly IInvitationService _invitationService;
        private readonly IConcurrentActionQueueFactory _concurrentActionQueueFactory;
        private readonly IDispatcherProvider _dispatcherProvider;
        private readonly ITaskFactory _taskFactory;
        private readonly IDynamicNeighborService _dynamicNeighborService;
        private readonly IGatewayService _gatewayService;
        private readonly INotificationService _notificationService;
        private readonly IEventAggregator _eventAggregator;
        private readonly IRemoteControllerStateHolder _remoteControllerStateHolder;
        private readonly IProtobufService _protobufService;
        private readonly IAccessTokenManager _accessTokenManager;
        private readonly ITraderProductTypeService _productTypeService;
        private readonly ICtiHeartbeatService _ctiHeartbeatService;
        
        private readonly ILogService _logService;
        private readonly ICdtManager _cdtManager;
        private readonly IPaginationService _paginationService;
        private readonly ILoginDataManager _loginDataManager;
        
        private readonly IVirtualCtiRemoteControlInteropService _virtualCtiRemoteControlService;
        /// <summary>
        /// These names are matched against ControllerInfo.Name ignoring case.
        /// RemoteControllerManager uses the same constants to filter and normalize its API list,
        /// and to request the virtual controller.
        /// </summary>
        internal const string CtiName = "Cloud CTI";
        internal const string BackendName = "realTimeNotification";
        internal const string VirtualCtiName = "virtualCtiController";
        
        public RemoteControllerFactory(
            IUserPreferenceCacheService userPreferenceCacheService,
            IContainerProvider container,
            IButtonStore buttonStore,
            IInvitationService invitationService,
            IConcurrentActionQueueFactory concurrentActionQueueFactory,
            IDispatcherProvider dispatcherProvider,
            ITaskFactory taskFactory,
            IGatewayService gatewayService,
            IVirtualCtiRemoteControlInteropService virtualCtiRemoteControlService,
            ILogService logService,
            ICdtManager cdtManager,
            ILoginDataManager loginDataManager, 
            IDynamicNeighborService dynamicNeighborService,
            IPaginationService paginationService,
            INotificationService notificationService,
            IEventAggregator eventAggregator,
            IRemoteControllerStateHolder remoteControllerStateHolder,
            IProtobufService protobufService,
            IAccessTokenManager accessTokenManager,
            ITraderProductTypeService productTypeService, 
            ICtiHeartbeatService ctiHeartbeatService)
        {
            _userPreferenceCacheService = userPreferenceCacheService;
            _container = container;
            _buttonStore = buttonStore;
            _invitationService = invitationService;
            _concurrentActionQueueFactory = concurrentActionQueueFactory;
            _dispatcherProvider = dispatcherProvider;
            _taskFactory = taskFactory;
            _gatewayService = gatewayService;
            _virtualCtiRemoteControlService = virtualCtiRemoteControlService;
            _logService = logService;
            _cdtManager = cdtManager;
            _loginDataManager = loginDataManager;
            _dynamicNeighborService = dynamicNeighborService;
            _paginationService = paginationService;
            _notificationService = notificationService;
            _eventAggregator = eventAggregator;
            _remoteControllerStateHolder = remoteControllerStateHolder;
            _protobufService = protobufService;
            _accessTokenManager = accessTokenManager;
            _productTypeService = productTypeService;
            _ctiHeartbeatService = ctiHeartbeatService;
        }
        
        public IEnumerable<IRemoteController> CreateRemoteControllers(IEnumerable<ControllerInfo> controllerInfo)
        {
            // Materializes the input once, so the count check and the grouping do not enumerate
            // the caller's sequence twice.
            var infoList = controllerInfo.ToList();

            // An empty list yields exactly one local controller. This check runs before any
            // cached-login check, so it applies even after a cached-data login.
            if (infoList.Count == 0)
            {
                _logService.Warn($"No apis found. Starting a local controller");
                yield return CreateLocalController();
                yield break;
            }

            // Group by to handle both single / dual backend controllers (new)
            // as well as 'the old' dual backend & CTI controllers (deprecated flow)
            var groupedControllers = infoList.GroupBy(x => x.Url, StringComparer.OrdinalIgnoreCase);
            // GroupBy keeps groups in the order their keys first appear, so controllers are
            // yielded in input order by URL.
            foreach (var group in groupedControllers)
            {
                var controllersForUrl = group.ToList();

                // The group size picks the handler. Each handler may return null when the login
                // used cached data.
                IRemoteController controller = controllersForUrl.Count switch
                {
                    1 => HandleSingleController(controllersForUrl.Single()),
                    2 => HandleDualController(controllersForUrl),
                    _ => HandleExcessiveControllers(group.Key)
                };

                // Null results are dropped here, so callers never receive a null controller.
                if (controller is not null)
                {
                    yield return controller;
                }
            }
        }
        
        /// <summary>
        /// The order of checks matters. The virtual name is tested before the cached-login check,
        /// so a virtual controller is still built after a cached-data login. A backend entry needs
        /// a non-empty URL. Any other single entry, such as a lone Cloud CTI entry, falls through
        /// to a local controller.
        /// </summary>
        private IRemoteController HandleSingleController(ControllerInfo info)
        {
            if (info.Name.Equals(VirtualCtiName, StringComparison.OrdinalIgnoreCase))
            {
                _logService.Info($"Creating a virtual controller");
                return CreateVirtualCtiController();
            }
            
            if (_loginDataManager.LoggedInWithCachedData)
            {
                _logService.Info($"1 api detected for URL {info.Url} while logging in with cached data, no controllers will be created");
                return null;
            }
            
            if (info.Name.Equals(BackendName, StringComparison.OrdinalIgnoreCase) && !string.IsNullOrEmpty(info.Url))
            {
                return CreateBackendController(info.Url);
            }
            
            _logService.Warn($"Single invalid API info detected: Name={info.Name}, Url={info.Url}. Starting local controller");
            return CreateLocalController();
        }

        /// <summary>
        /// Every entry in the group shares the same URL apart from case, so the first entry's URL
        /// stands for the group.
        /// </summary>
        private IRemoteController HandleDualController(List<ControllerInfo> controllers)
        {
            var url = controllers[0].Url;

            if (_loginDataManager.LoggedInWithCachedData)
            {
                _logService.Warn($"2 apis detected for URL {url} while logging in with cached data, no controllers will be created");
                return null;
            }
            
            var hasBackend = controllers.Any(x => x.Name.Equals(BackendName, StringComparison.OrdinalIgnoreCase));
            var hasCti = controllers.Any(x => x.Name.Equals(CtiName, StringComparison.OrdinalIgnoreCase));

            // Both names are required. For example, two backend entries at the same URL give
            // hasCti false, so a local controller is created instead.
            if (hasBackend && hasCti && !string.IsNullOrEmpty(url))
            {
                return CreateCtiController(url);
            }
            
            _logService.Warn($"2 APIs detected but configuration is invalid. Starting local controller. " +
                             $"HasBackend={hasBackend}, HasCti={hasCti}, Url={url}");

            return CreateLocalController();
        }

        /// <summary>
        /// Three or more entries for one URL are never used for a websocket connection. The result
        /// is a local controller, or nothing after a cached-data login.
        /// </summary>
        private IRemoteController HandleExcessiveControllers(string url)
        {
            if (_loginDataManager.LoggedInWithCachedData)
            {
                _logService.Warn($"More than 2 apis detected for URL {url} while logging in with cached data, no controllers will be created");
                return null;
            }
                
            _logService.Warn($"More than 2 apis detected for URL {url}, starting a local controller");
            return CreateLocalController();
        }

        /// <summary>
        /// Builds the same controller type as the CTI path but attaches only the heartbeat
        /// broadcaster plus the realtime handlers, with none of the CTI call handlers.
        /// </summary>
        private WebsocketRemoteControllerSend CreateBackendController(string url)
        {
            var websocketRemoteController = new WebsocketRemoteControllerSend(_userPreferenceCacheService, _concurrentActionQueueFactory,
                _taskFactory, url, _logService, _virtualCtiRemoteControlService, _remoteControllerStateHolder, _accessTokenManager, _ctiHeartbeatService);
            
            // The broadcaster is given the controller it sends through, so the controller has to
            // exist before any broadcaster can be made.
            var ctiHeartbeatBroadcaster = new CtiHeartbeatBroadcaster(websocketRemoteController);
            websocketRemoteController.AttachBroadcaster(ctiHeartbeatBroadcaster);
            AttachRealtimeHandlers(websocketRemoteController);
            
            return websocketRemoteController;
        }

        /// <summary>
        /// A websocket controller with four CTI broadcasters, three CTI call handlers and the
        /// shared realtime handlers. GetCtiController in the manager returns the first controller
        /// of this type.
        /// </summary>
        private WebsocketRemoteControllerSend CreateCtiController(string url)
        {
            var websocketRemoteController = new WebsocketRemoteControllerSend(_userPreferenceCacheService, _concurrentActionQueueFactory,
                _taskFactory, url, _logService, _virtualCtiRemoteControlService, _remoteControllerStateHolder, _accessTokenManager, _ctiHeartbeatService);
            
            // Each broadcaster wraps this controller. The reject broadcaster instance is shared by
            // the release and initiate handlers, and the active-status broadcaster is given to the
            // active-calls handler, so their replies go out through the same connection.
            var ctiRejectBroadcaster = new CtiRejectBroadcaster(websocketRemoteController);
            var ctiHeartbeatBroadcaster = new CtiHeartbeatBroadcaster(websocketRemoteController);
            var ctiCallStatusBroadcaster = new CtiCallStatusBroadcaster(websocketRemoteController);
            var ctiActiveStatusBroadcaster = new CtiActiveStatusBroadcaster(websocketRemoteController);
            
            websocketRemoteController.AttachBroadcaster(ctiRejectBroadcaster);
            websocketRemoteController.AttachBroadcaster(ctiHeartbeatBroadcaster);
            websocketRemoteController.AttachBroadcaster(ctiCallStatusBroadcaster);
            websocketRemoteController.AttachBroadcaster(ctiActiveStatusBroadcaster);
            
            websocketRemoteController.AttachHandler(new CtiReleaseCallRemoteMessageHandler(_buttonStore, _container, ctiRejectBroadcaster, _logService));
            websocketRemoteController.AttachHandler(new CtiInitiateCallRemoteMessageHandler(_buttonStore, _container, ctiRejectBroadcaster, _logService));
            websocketRemoteController.AttachHandler(new CtiActiveCallsRemoteMessageHandler(_buttonStore, _container, ctiActiveStatusBroadcaster, _gatewayService, _cdtManager, _logService));
            AttachRealtimeHandlers(websocketRemoteController);
            
            return websocketRemoteController;
        }

        /// <summary>
        /// The broadcasters here target the interop service rather than a socket, and there is no
        /// heartbeat broadcaster. Unlike AttachRealtimeHandlers, the connection approval handler is
        /// attached regardless of product type.
        /// </summary>
        private VirtualRemoteControllerSend CreateVirtualCtiController()
        {
            var virtualRemoteControllerSend = new VirtualRemoteControllerSend(_concurrentActionQueueFactory, _logService);
            
            // Broadcasters
            var ctiRejectBroadcaster = new VirtualCtiRejectBroadcaster(_virtualCtiRemoteControlService);
            var ctiCallStatusBroadcaster = new VirtualCtiCallStatusBroadcaster(_virtualCtiRemoteControlService);
            var ctiActiveStatusBroadcaster = new VirtualCtiActiveStatusBroadcaster(_virtualCtiRemoteControlService);

            virtualRemoteControllerSend.AttachBroadcaster(ctiRejectBroadcaster);
            virtualRemoteControllerSend.AttachBroadcaster(ctiCallStatusBroadcaster);
            virtualRemoteControllerSend.AttachBroadcaster(ctiActiveStatusBroadcaster);

            // Receiver-side remote message handlers
            virtualRemoteControllerSend.AttachHandler(new CtiActiveCallsRemoteMessageHandler(_buttonStore, _container, ctiActiveStatusBroadcaster, _gatewayService, _cdtManager, _logService));
            virtualRemoteControllerSend.AttachHandler(new CtiReleaseCallRemoteMessageHandler(_buttonStore, _container, ctiRejectBroadcaster, _logService));
            virtualRemoteControllerSend.AttachHandler(new CtiInitiateCallRemoteMessageHandler(_buttonStore, _container, ctiRejectBroadcaster, _logService));
            virtualRemoteControllerSend.AttachHandler(new CtiConnectionApprovalMessageHandler(_buttonStore, _container, _logService, _paginationService, _dispatcherProvider, _notificationService, _eventAggregator));
            
            return virtualRemoteControllerSend;
        }
        
        /// <summary>
        /// The fallback when no usable API configuration exists. The neighbor, invitation and CDT
        /// divert work runs through local long-running handlers instead of remote messages.
        /// </summary>
        private IRemoteController CreateLocalController()
        {
            var localRemoteController = new LocalRemoteController(_concurrentActionQueueFactory, _logService);
            var invitationLocalLongRunningHandler = new InvitationLocalLongRunningHandler(_invitationService, _dispatcherProvider, _taskFactory, _logService);
            var neighborLocalLongRunningHandler = new NeighborLocalLongRunningHandler(_dynamicNeighborService, _dispatcherProvider, _taskFactory, _logService);
            
            var cdtDivertLocalLongRunningHandler = new CdtDivertLocalLongRunningHandler(
                _cdtManager,
                _dispatcherProvider,
                _taskFactory,
                _logService
            );
            
            localRemoteController.AttachHandler(neighborLocalLongRunningHandler);
            localRemoteController.AttachHandler(invitationLocalLongRunningHandler);
            localRemoteController.AttachHandler(cdtDivertLocalLongRunningHandler);
            
            // Connection approval is only wired when the current product type allows pending
            // connections, matching the same check in AttachRealtimeHandlers.
            if (_productTypeService.CurrentProductType.AllowPendingConnections)
            {
                var connectionApprovalLocalLongRunningHandler =
                    new ConnectionApprovalLocalLongRunningHandler(_dispatcherProvider, _taskFactory, _logService, _paginationService, _protobufService);
                localRemoteController.AttachHandler(connectionApprovalLocalLongRunningHandler);
            }
            
            return localRemoteController;
        }
        
        /// <summary>
        /// Takes the receive side, which WebsocketRemoteControllerSend converts to because both
        /// create methods pass one in. Each call builds fresh long-running handlers, so the backend
        /// and CTI controllers never share them.
        /// </summary>
        private void AttachRealtimeHandlers(WebsocketRemoteControllerReceive controller)
        {
            // Create handlers once so they share the same ILocalLongRunningHandler instance
            var invitationLocalLongRunningHandler = new InvitationLocalLongRunningHandler(_invitationService, _dispatcherProvider, _taskFactory, _logService);
            var neighborLocalLongRunningHandler   = new NeighborLocalLongRunningHandler(_dynamicNeighborService, _dispatcherProvider, _taskFactory, _logService);
            var cdtDivertLocalLongRunningHandler  = new CdtDivertLocalLongRunningHandler(_cdtManager, _dispatcherProvider, _taskFactory, _logService);

            // CDT
            controller.AttachHandler(new CdtExtensionDivertStatusRemoteMessageHandler(_cdtManager, cdtDivertLocalLongRunningHandler));
            // This divert management handler gets no long-running handler, unlike the status
            // handler above it.
            controller.AttachHandler(new CdtExtensionDivertManangementRemoteMessageHandler(_dispatcherProvider, _cdtManager));

            // Re-using invitations handlers for Realtime responses
            controller.AttachHandler(new InvitationRemoteMessageHandler(_dispatcherProvider, _invitationService, invitationLocalLongRunningHandler));

            // Re-using neighbor handlers for Realtime responses
            controller.AttachHandler(new NeighborRemoteMessageHandler(_dispatcherProvider,  _dynamicNeighborService, neighborLocalLongRunningHandler));

            // Re-using CDT list handler for Realtime responses
            controller.AttachHandler(new CdtExtensionDivertListsRemoteMessageHandler(
                _cdtManager, _notificationService, _eventAggregator, _logService));

            // Connection approval
            if (_productTypeService.CurrentProductType.AllowPendingConnections)
            {
                // Reached only when the product type allows pending connections. Otherwise no
                // handler for connection approval messages is attached to websocket controllers.
                controller.AttachHandler(new CtiConnectionApprovalMessageHandler(
                    _buttonStore, _container, _logService, _paginationService, _dispatcherProvider, _notificationService, _eventAggregator));
            }
        }
    }
}

/*
 * Holds the remote controllers for the current session in one list. Login rewrites the cached API
 * list when a websocket URL parameter is present, keeps only backend and CTI entries, asks the
 * factory for controllers and starts each one. LogOffAsync stops, disposes and clears them all.
 * Send and SendReject route messages to the controllers that implement the send interface. The
 * virtual controller is created on request and stored in the same list, so logoff and restart also
 * reach it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrariRia.Dto;
using C9RemoteContracts;
using DrameNix.Common.RemoteControl;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.Models;
using QuabeVia.Components.RemoteControl.Controllers;
using QuabeVia.Components.Authentication;
using QuabeVia.Components.Authentication.LoginServices;

namespace QuabeVia.Components.RemoteControl.Controllers
{
    public class RemoteControllerManager : IRemoteControllerManager
    {
        private readonly ILogService _logService;
        
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IApplicationParameters _applicationParameters;
        private readonly IRemoteControllerFactory _remoteControllerFactory;
        /// <summary>
        /// The shared state for every method here. It is filled by Login and GetVirtualController
        /// and emptied only by LogOffAsync and RemoveVirtualController.
        /// </summary>
        private readonly IList<IRemoteController> _controllers = new List<IRemoteController>();

        public RemoteControllerManager(
            IUserInfoCacheService userInfoCacheService,
            IApplicationParameters applicationParameters,
            IRemoteControllerFactory remoteControllerFactory,
            ILogService logService)
        {
            _userInfoCacheService = userInfoCacheService;
            _applicationParameters = applicationParameters;
            _remoteControllerFactory = remoteControllerFactory;
            _logService = logService;
        }

        public void Login()
        {
            // Normalize the websocket URL into UserInfo cache
            // in cases there are WS URL is passed into login with both 'cti' & 'realTimeNotification'
            var websocketUrl = _applicationParameters.CtiWebSocketUrl;
            if (Uri.TryCreate(websocketUrl, UriKind.Absolute, out _))
            {
                _userInfoCacheService.Value?.Apis.RemoveAll(x => x.Name is RemoteControllerFactory.CtiName or RemoteControllerFactory.BackendName);
                _userInfoCacheService.Value?.Apis.Add(new Apis
                {
                    Name = RemoteControllerFactory.CtiName,
                    Url = websocketUrl
                });
                _userInfoCacheService.Value?.Apis.Add(new Apis
                {
                    Name = RemoteControllerFactory.BackendName,
                    Url = websocketUrl
                });
            }
            
            // Entries with any other name are dropped, compared ignoring case. A null user info or
            // a null Apis list gives an empty list, which makes the factory return one local
            // controller.
            var controllerInfo = _userInfoCacheService.Value?.Apis == null
                ? new List<ControllerInfo>()
                : _userInfoCacheService.Value.Apis
                    .Where(a => string.Equals(a.Name, RemoteControllerFactory.BackendName, StringComparison.OrdinalIgnoreCase)
                                || string.Equals(a.Name, RemoteControllerFactory.CtiName, StringComparison.OrdinalIgnoreCase))
                    .Select(api => new ControllerInfo(api.Name, api.Url))
                    .ToList();
            
            var remoteControllers = _remoteControllerFactory.CreateRemoteControllers(controllerInfo);
            // Enumerating here is what runs the factory's lazy iterator. Each controller is added
            // to the list before it is started.
            foreach (var remoteController in remoteControllers)
            {
                _controllers.Add(remoteController);
                remoteController.Start();
            }
        }

        /// <summary>
        /// Controllers are stopped one at a time, each awaited before it is disposed. The list is
        /// then cleared so a later Login starts from an empty set.
        /// </summary>
        public async Task LogOffAsync()
        {
            _logService.Info($"RemoteControllerManager: OnLogoff started.");

            foreach (var controller in _controllers)
            {
                await controller.Stop();
                controller.Dispose();
            }

            _controllers.Clear();

            _logService.Info($"RemoteControllerManager: OnLogoff finished.");
        }
        
        /// <summary>
        /// Each controller is stopped and started again in turn. The list itself is left unchanged.
        /// </summary>
        public async Task Restart()
        {
            foreach (var controller in _controllers)
            {
                await controller.Stop();
                controller.Start();
            }
        }

        /// <summary>
        /// Only controllers that report they can send this argument receive it. This can be none of
        /// them or several.
        /// </summary>
        public void Send(object arg)
        {
            var remoteSendControllers = _controllers
                .OfType<IRemoteControllerSend>()
                .Where(x => x.CanSend(arg));
            
            foreach (var controller in remoteSendControllers)
            {
                controller.Send(arg);
            }
        }
        
        /// <summary>
        /// Unlike Send, there is no CanSend filter here, so every send-capable controller is given
        /// the reject message.
        /// </summary>
        public void SendReject(RejectMessage message)
        {
            foreach (var controller in _controllers.OfType<IRemoteControllerSend>())
            {
                controller.Send(message);
            }
        }

        public bool CanSend<TV>() where TV : class
        {
            return _controllers.OfType<IRemoteControllerSend>().Any(x => x.CanSend<TV>());
        }

        /// <summary>
        /// Backend-only controllers share this type, so this can return a backend controller when
        /// it comes first in the list.
        /// </summary>
        public IRemoteController GetCtiController()
        {
            return _controllers.FirstOrDefault(x => x is WebsocketRemoteControllerSend);
        }

        /// <summary>
        /// Returns the existing virtual controller when there is one. Otherwise it asks the factory
        /// with the virtual name as both name and URL. That single-entry group reaches the virtual
        /// branch before the cached-login check, which is why the cast and Single hold. Unlike
        /// controllers from Login, the new controller is not started here.
        /// </summary>
        public IRemoteController GetVirtualController()
        {
            var controller = _controllers.OfType<VirtualRemoteControllerSend>().FirstOrDefault();
            if (controller != null)
                return controller;
            
            var info = new List<ControllerInfo>
            {
                new ControllerInfo(RemoteControllerFactory.VirtualCtiName, RemoteControllerFactory.VirtualCtiName)
            };

            controller = (VirtualRemoteControllerSend)_remoteControllerFactory.CreateRemoteControllers(info).Single();
            _controllers.Add(controller);
            
            return controller;
        }

        /// <summary>
        /// Removes the first virtual controller from the list without stopping or disposing it.
        /// Returns false when none was present.
        /// </summary>
        public bool RemoveVirtualController()
        {
            var removed = false;
            var controller = _controllers.FirstOrDefault(c => c is VirtualRemoteControllerSend);
            if (controller != null)
            {
                _controllers.Remove(controller);
                removed = true;
            }

            return removed;
        }
    }
}

using MineTra.Contracts;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.UserPreferences;
using Prism.Ioc;
using System;

namespace MineTra.Components.Gateway
{
    /// <summary>
    /// Chooses which registered IEventGateway instances the media client uses, depending on the VDI
    /// mode.
    /// </summary>
    public class EventGatewayFactory : IEventGatewayFactory
    {
        private readonly IContainerProvider _containerProvider;
        private readonly IUserInfoCacheService _userInfoCacheService;
        private readonly IUserPreferenceCacheService _userPreferenceCacheService;
        private readonly IVdiModeService _vdiModeService;
        private readonly Random _random = new Random();

        public EventGatewayFactory(IContainerProvider containerProvider, IUserInfoCacheService userInfoCacheService, IUserPreferenceCacheService userPreferenceCacheService, IVdiModeService vdiModeService)
        {
            _containerProvider = containerProvider;
            _userInfoCacheService = userInfoCacheService;
            _userPreferenceCacheService = userPreferenceCacheService;
            _vdiModeService = vdiModeService;
        }

        /// <summary>
        /// Must run before either property is read; until then both are null.
        /// </summary>
        public void Initialize()
        {
            // In VDI (the mode whose RPC port and proxy RpcEventGateway uses) events travel over the
            // RPC gateway, and the native gateway is kept separately for the recording side.
            if (_vdiModeService.VdiMode == VdiMode.VdiWio)
            {
                EventGateway = _containerProvider.Resolve<IEventGateway>(GatewayType.Rpc.ToString());
                EventGatewayForVdiRec = _containerProvider.Resolve<IEventGateway>(GatewayType.Native.ToString());
            }
            else
            {
                EventGateway = _containerProvider.Resolve<IEventGateway>(GatewayType.Native.ToString());
            }
        }

        public IEventGateway EventGateway { get; private set; }
        /// <summary>
        /// Set only in VDI mode; null in every other mode.
        /// </summary>
        public IEventGateway EventGatewayForVdiRec { get; private set; }

        /// <summary>
        /// The gateway service the login step signs in through. Resolved when read, as the gateway
        /// service itself takes this factory.
        /// </summary>
        public IGatewayService PublicGatewayService => _containerProvider.Resolve<IGatewayService>();
    }
}

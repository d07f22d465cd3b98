/*
 * Chooses the proxy settings the application uses, letting a proxyServer launch parameter override
 * the cached settings. Init must run before ProxyInfo is read, because without an override
 * ProxyInfo reads the cache field that Init sets. Init starts from the cached settings and either
 * turns proxying off for "DIRECT" or sets the address and port parsed from an IP with an optional
 * port. An unparseable value is logged and dropped, and UsesProxySettingsFromCache then reports
 * true.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;

using C9Logging.Contracts;

using MineTra.Contracts;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public class ProxyAdapter : IProxyAdapter
    {
        private readonly ILogService _logService;
        private ProxyInfo _proxyOverride;
        private IApplicationSettingsCacheService _applicationSettingsCache;

        public ProxyInfo ProxyInfo => _proxyOverride ?? _applicationSettingsCache.ProxyInfo;

        public bool UsesProxySettingsFromCache => _proxyOverride == null;

        public ProxyAdapter(ILogService logService)
        {
            _logService = logService;
        }

        public void Init(IApplicationSettingsCacheService applicationSettingsCache)
        {
            _applicationSettingsCache = applicationSettingsCache;
            var proxyServer = applicationSettingsCache.ApplicationParameters.ProxyServer;
            if (!string.IsNullOrEmpty(proxyServer)) {
                // Fields that the launch value leaves alone come from a clone of the cached
                // settings; a new ProxyInfo is used if the clone isn't a ProxyInfo.
                _proxyOverride = applicationSettingsCache.ProxyInfo.Clone() as ProxyInfo ?? new ProxyInfo();

                if (proxyServer.Equals("DIRECT")) {
                    _proxyOverride.EnableAutoProxyDetection = false;
                    _proxyOverride.EnableProxy = false;
                    _logService.Info($"Using proxyServer: {proxyServer} from launch args");
                    return;
                }

                var p = Parse(proxyServer);
                if (p != null) {
                    _proxyOverride.EnableAutoProxyDetection = false;
                    _proxyOverride.EnableProxy = true;
                    _proxyOverride.ProxyAddress = p.Address.ToString();
                    _proxyOverride.ProxyPort = p.Port;
                    _logService.Info($"Using proxyServer: {proxyServer} from launch args");
                    return;
                }

                _logService.Error($"Invalid value for proxyServer: {proxyServer}");
                // With no override, ProxyInfo falls back to the cache.
                _proxyOverride = null;
            }
        }

        private static IPEndPoint Parse(string ip)
        {
            var i = ip.Length;
            var num = ip.LastIndexOf(':');
            if (num > 0)
            {
                if (ip[num - 1] == ']')
                    i = num;
                else if (ip.Substring(0, num).LastIndexOf(':') == -1)
                    i = num;
            }

            uint result = 0;
            // NumberStyles.None rejects signs and spaces, and the port must fit in a ushort; with
            // no port, result stays 0. Host names fail IPAddress.TryParse and give null.
            if (IPAddress.TryParse(ip.Substring(0, i), out var address) && (i == ip.Length || uint.TryParse(ip.Substring(i + 1), NumberStyles.None, CultureInfo.InvariantCulture, out result) && result <= ushort.MaxValue))
                return new IPEndPoint(address, (int)result);
            return null;
        }
    }
}

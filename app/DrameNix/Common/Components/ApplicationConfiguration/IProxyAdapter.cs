/*
 * Supplies proxy info and reports whether it comes from the settings cache passed to Init.
 */
using MineTra.Contracts;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public interface IProxyAdapter
    {
        ProxyInfo ProxyInfo { get; }
        bool UsesProxySettingsFromCache { get; }
        void Init(IApplicationSettingsCacheService applicationSettingsCache);
    }
}

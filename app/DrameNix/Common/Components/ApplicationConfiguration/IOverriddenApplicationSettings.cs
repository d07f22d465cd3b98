/*
 * Overridden settings limited to proxy and audio, storable as a string dictionary.
 */
using MineTra.Contracts;

using DrameNix.Common.Components.Gateway;

namespace DrameNix.Common.Components.ApplicationConfiguration
{
    public interface IOverriddenApplicationSettings : IDictionarySettings
    {
        ProxyInfo ProxyInfo { get; set; }
        AudioSettings AudioSettings { get; set; }
    }
}

/*
 * Picks the outbound line from the extension service's user extensions, guided by the
 * DefaultOutboundLine number kept in the user preference cache. Setting a default writes the cache
 * and saves it. Lookups match extension numbers against that preference, then fall back to the
 * primary extension and finally to the first extension.
 */
using System.Linq;
using System.Threading.Tasks;

namespace DalbeDex.Common.Components.CallManager.LineManager
{
  public class LineManager : ILineManager
  {
    private readonly Services.ExtensionServices.IExtensionService _extensionsService;
    private readonly DrameNix.Common.Components.UserPreferences.IUserPreferenceCacheService _preferenceCacheService;
    private readonly DrameNix.Common.Components.Extension.IExtensionInfoCacheService _extensionInfoCacheService;

    public LineManager(Services.ExtensionServices.IExtensionService extensionsService,
                       DrameNix.Common.Components.UserPreferences.IUserPreferenceCacheService userPreferenceCacheService,
                       DrameNix.Common.Components.Extension.IExtensionInfoCacheService extensionInfoCacheService)
    {
      _extensionsService = extensionsService;
      _preferenceCacheService = userPreferenceCacheService;
      _extensionInfoCacheService = extensionInfoCacheService;
    }

    public async Task<bool> SetDefaultOutboundExtension(Services.ExtensionServices.IExtension extension, Services.ExtensionServices.IExtension previousExtension)
    {
      // The cache is updated before saving because SaveAsync persists whatever the cache currently
      // holds.
      _preferenceCacheService.Pbx.DefaultOutboundLine = extension.Number;
      if (!await _preferenceCacheService.SaveAsync()) //must save first
      {
        // On a failed save the previous number is put back, so the in-memory preference keeps
        // matching what is stored; previousExtension must be non-null on this path.
        _preferenceCacheService.Pbx.DefaultOutboundLine = previousExtension.Number;
        return false;
      }
      return true;
    }

    public Services.ExtensionServices.IExtension GetDefaultOutboundExtension()
    {
      // A match counts only if the extension can dial out and its number equals the saved
      // preference.
      var ext = _extensionsService.UserExtensions.FirstOrDefault(e => e.IsOutboundChannel && e.Number == _preferenceCacheService.Pbx.DefaultOutboundLine);

      if (ext == null)
      {
        // The fallback ignores IsOutboundChannel. Example: with no preference match, extensions
        // 100 (outbound) and 200 (primary, inbound only) yield 200. The result is null only when
        // the user has no extensions.
        ext = _extensionsService.UserExtensions.FirstOrDefault(e => e.IsPrimary) ??
              _extensionsService.UserExtensions.FirstOrDefault();
      }
      return ext;
    }
    public Services.ExtensionServices.IExtension GetRegisteredDefaultOutboundExtension()
    {
      // Materialised once so the preference, primary and first-item searches all scan the same
      // snapshot.
      var registeredOutboundExtensions = _extensionsService.UserExtensions.Where(e => e.IsRegistered && e.IsOutboundChannel).ToList();

      var ext = registeredOutboundExtensions.FirstOrDefault(e => e.Number == _preferenceCacheService.Pbx.DefaultOutboundLine);

      if (ext == null)
      {
        // select one that you're primary on or the first one.
        ext = registeredOutboundExtensions.FirstOrDefault(e => e.IsPrimary) ??
              registeredOutboundExtensions.FirstOrDefault() ??
              _extensionsService.UserExtensions.FirstOrDefault();
      }
      return ext;
    }
    public Services.ExtensionServices.IExtension GetRegisteredExtensionFromNumber(string extension)
    {
      // Exact, case-sensitive string match against registered extensions only; null when none
      // matches.
      return _extensionsService.UserExtensions.Where(e => e.IsRegistered).FirstOrDefault(re => re.Number.Equals(extension));
    }

    public Services.ExtensionServices.IExtension GetExtensionFromNumber(string extension)
    {
      return _extensionsService.UserExtensions.FirstOrDefault(re => re.Number.Equals(extension));
    }

    /// <summary>
    /// Holds no resources of its own; the injected services are not disposed here.
    /// </summary>
    public void Dispose()
    {
    }
  }
}

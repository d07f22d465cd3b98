using C9CallTypes.Pbx.Contracts.Services.CallManager.LineManager;
using C9CallTypes.Pbx.Contracts.Services.ExtensionServices;
using DrameNix.Common.Components.Extension;
using DrameNix.Common.Components.UserPreferences;
using System.Linq;
using System.Threading.Tasks;

namespace C9CallTypes.Pbx.Services.CallManager.LineManager
{
    /// <summary>
    /// Chooses the user's default outgoing line and persists that choice in user preferences.
    /// </summary>
    public class LineManager : ILineManager
    {
        private readonly IExtensionService _extensionsService;
        private readonly IUserPreferenceCacheService _preferenceCacheService;
           
        private readonly IExtensionInfoCacheService _extensionInfoCacheService;

        public LineManager(IExtensionService extensionsService,
            IUserPreferenceCacheService userPreferenceCacheService,
            IExtensionInfoCacheService extensionInfoCacheService)
        {
            _extensionsService = extensionsService;
            _preferenceCacheService = userPreferenceCacheService;
            _extensionInfoCacheService = extensionInfoCacheService;
        }

        /// <summary>
        /// Save the users default outbound {T:IExtension}.
        /// </summary>
        public async Task<bool> SetDefaultOutboundExtension(IExtension extension, IExtension previousExtension)
        {
            // The cache is changed before saving, and it is rolled back if the save reports
            // failure. An exception thrown by SaveAsync skips the rollback.
            _preferenceCacheService.Pbx.DefaultOutboundLine = extension.Number;
            var saved = await _preferenceCacheService.SaveAsync();
            if (!saved)
            {
                // previousExtension must not be null on this path.
                _preferenceCacheService.Pbx.DefaultOutboundLine = previousExtension.Number; /* reset to the original value if we fail */
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets the users default outbound {T:IExtension}.
        /// Will first check for an existing default, fallback to a primary line and finally the first in the list of {T:IUserExtension}s.
        /// </summary>
        /// <returns><see cref="IExtension"/>.</returns>
        public IExtension GetDefaultOutboundExtension()
        {
            // A saved default counts only if it is still an outbound channel. The fallbacks below
            // do not require IsOutboundChannel.
            var defaultOutboundLine = _extensionsService.UserExtensions.FirstOrDefault(e => e.IsOutboundChannel && e.Number == _preferenceCacheService.Pbx.DefaultOutboundLine);
            if (defaultOutboundLine == null)
            {
                // Returns null only when the user has no extensions.
                defaultOutboundLine = _extensionsService.UserExtensions.FirstOrDefault(e => e.IsPrimary) ?? _extensionsService.UserExtensions.FirstOrDefault();
            }

            return defaultOutboundLine;
        }

        /// <summary>
        /// Gets the user's default {T:IExtension} which is registered.
        /// </summary>
        /// <returns>The <see cref="IExtension"/>.
        /// This may be null if there are no registered extensions.</returns>
        public IExtension GetRegisteredDefaultOutboundExtension()
        {
            // Only lines that are both registered and outbound are candidates. The same order then
            // applies: saved default, then primary, then first.
            var registeredUserLines = _extensionsService.UserExtensions.Where(e => e.IsRegistered && e.IsOutboundChannel).ToList();
            /* As primary lines may be user assigned - prefer a user line that has been saved in preferences as the preferred extension,
             * otherwise try the primary line or fallback to the first registered extension */
            var registeredOutboundExtension = registeredUserLines.FirstOrDefault(e => e.Number == _preferenceCacheService.Pbx.DefaultOutboundLine);
            if (registeredOutboundExtension == null)
            {
                registeredOutboundExtension = registeredUserLines.FirstOrDefault(e => e.IsPrimary) ??
                                              registeredUserLines.FirstOrDefault();
            }

            return registeredOutboundExtension;
        }

        /// <summary>
        /// Gets the registered user {T:IUserExtension} for the provided extension number.
        /// </summary>
        /// <param name="extension"> the extension number.</param>
        /// <returns><see cref="IExtension"/>.</returns> 
        public IExtension GetRegisteredExtensionFromNumber(string extension)
        {
            // Uses exact ordinal matching. An extension whose Number is null throws here.
            return _extensionsService.UserExtensions.Where(e => e.IsRegistered).FirstOrDefault(re => re.Number.Equals(extension));
        }

        /// <summary>
        /// Gets the user's {T:IUserExtension} extension for the provided extension number (registered or not).
        /// </summary>
        /// <param name="extension"> the extension number.</param>
        /// <returns>
        /// The <see cref="IExtension"/>.
        /// May be null if the extension is not from the users extensions.
        /// </returns>
        public IExtension GetExtensionFromNumber(string extension)
        {
            // Unlike the method above, this one matches whether or not the extension is
            // registered.
            return _extensionsService.UserExtensions.FirstOrDefault(re => re.Number.Equals(extension));
        }

        public void Dispose()
        {
        }
    }
}

/*
 * Declares one generator with three entry points. The first builds a button cache item from a
 * dial-pad item, the second a call well from a call well item using a log service, and the third a
 * static page cache from a pagination page.
 */
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.CallWell;
using DrameNix.Common.DialPadState;
using DrameNix.Contracts.Pagination;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Elements.CallWells;

namespace C9CloudHub.Contracts.Elements
{
    public interface ICloudHubCacheGenerator
    {
        /// <summary>
        /// Only this and the call well method take the hub service; the static page method needs
        /// only the page.
        /// </summary>
        ICloudHubButtonCacheItem GenerateCloudHubCache(
            ICloudHubService cloudHubService,
            IDialPadItem item);

        ICloudHubCallWell GenerateCloudHubCallWell(
            ICloudHubService cloudHubService,
            ILogService logService,
            ICallWellItem item);

        IPageCloudHubCache GenerateStaticCloudHubCache(
            IPage item);
    }
}

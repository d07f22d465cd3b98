/*
 * Callback contract for cached button changes: add, remove or update one item, or add or update a
 * list. Every call also passes an ICloudHubService, and there is no list form of remove.
 */
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Services;
using System.Collections.Generic;

namespace DrameNix.Common.Notification
{
    public interface ICloudhubListener
    {
        void AddButton(ICloudHubButtonCacheItem item, ICloudHubService service);
        void RemoveButton(ICloudHubButtonCacheItem item, ICloudHubService service);
        void UpdateButton(ICloudHubButtonCacheItem item, ICloudHubService service);
        void AddButtons(IList<ICloudHubButtonCacheItem> items, ICloudHubService service);
        void UpdateButtons(IList<ICloudHubButtonCacheItem> items, ICloudHubService service);
    }
}

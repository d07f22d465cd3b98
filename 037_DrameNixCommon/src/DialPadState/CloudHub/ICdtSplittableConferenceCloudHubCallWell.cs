
/*
 * Call-well cache item that can enter a split mode, step forward or back between children, and be
 * dropped or reset. Syncing the selection also receives the previously selected item and returns a
 * bool.
 */
namespace DrameNix.Common.DialPadState.CloudHub
{
    public interface ICdtSplittableConferenceCloudHubCallWell : ICloudHubCallWellCacheItem
    {
        bool SyncSelectedItem(ICloudHubService cloudHubService, ICdtSplittableConferenceCloudHubCallWell previousItem);
        void Reset();
        bool SplitMode { get; }
        bool AllowSplitMode { get; }
        void Drop();
        void EnterSplitMode();
        void GoNextChild();
        void GoPreviousChild();
    }
}

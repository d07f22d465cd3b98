/*
 * Declares a call well for a conference that can be split, with stepping through its children, a
 * drop action and a reset.
 */
using C9CloudHub.Contracts.Services;

namespace C9CloudHub.Contracts.Elements.CallWells
{
    public interface ICdtSplittableConferenceCloudHubCallWell:
        ICloudHubCallWellCacheItem
    {
        /// <summary>
        /// The call takes the previous item of the same kind and returns a bool outcome.
        /// </summary>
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

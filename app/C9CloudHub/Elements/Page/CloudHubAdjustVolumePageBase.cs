/*
 * Shared base for pages where a held button ramps an item's volume up or down on a background
 * task. StartChangingVolume replaces any running ramp and records the target item. It then loops
 * in steps of 3 every 200 ms, within 0 to 30, until a limit is reached or its token is cancelled.
 * StopChangingVolume cancels that ramp. Page content comes straight from the page cache given to
 * the constructor.
 */
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.DialPadState;
using System;
using System.Linq;
using System.Threading;

namespace C9CloudHub.Elements.Page
{
    public abstract class CloudHubAdjustVolumePageBase : CloudHubPageBase
    {
        /// <summary>
        /// Token source of the current ramp; replaced on each start and set to null on stop.
        /// </summary>
        protected CancellationTokenSource UpdateVolumeCancellationTokenSource;
        /// <summary>
        /// Item being ramped, so StopChangingVolume can ignore stop requests for a different item.
        /// </summary>
        private IVolumeControl _targetItem;
        protected CloudHubAdjustVolumePageBase(IPageCloudHubCache pageCache)
        {
            PageCache = pageCache;
            Items = PageCache.Items;
        }
        public override bool Sync(ICloudHubService cloudHubService)
        {
            // The title is rebuilt from the cache display name, upper-cased, on every Sync.
            Title = PageCache.DisplayName.ToUpperInvariant();
            return true;
        }
        public override IDialPadItem GetItemAtIndex(int index)
        {
            return Items.ElementAt(index);
        }
        protected void StartChangingVolume(ICloudHubService cloudHubService, bool increasing, IVolumeControl item)
        {
            if (item == null)
            {
                return;
            }
            // Cancelling the previous source stops the earlier ramp's loop, which checks its own
            // captured source.
            UpdateVolumeCancellationTokenSource?.Cancel();
            UpdateVolumeCancellationTokenSource?.Dispose();
            UpdateVolumeCancellationTokenSource = new CancellationTokenSource();
            // The task captures this local copy, so a later start or stop that replaces the field
            // does not hand the running loop a different token.
            var localTokenSource = UpdateVolumeCancellationTokenSource;
            _targetItem = item;
            cloudHubService.TaskFactory.StartNew(() =>
            {
                    while (!localTokenSource.IsCancellationRequested)
                {
                    try
                    {
                        if (increasing)
                        {
                            // Steps are clamped: from 28, increasing gives min(30, 31) = 30, and
                            // the loop ends once the read-back volume equals 30.
                            var newVolume = Math.Min(30, item.GetVolume() + 3);
                            item.SetVolume(newVolume);
                            if (item.GetVolume() == 30)
                            {
                                break;
                            }
                        }
                        else
                        {
                            var newVolume = Math.Max(0, item.GetVolume() - 3);
                            item.SetVolume(newVolume);
                            if (item.GetVolume() == 0)
                            {
                                break;
                            }
                        }
                        // The wait is cancellable. Cancellation during the delay throws, the catch
                        // below swallows it, and the loop condition then ends the task.
                        cloudHubService.TaskFactory.Delay(TimeSpan.FromMilliseconds(200), localTokenSource.Token).Wait();
                    }
                    catch (Exception)
                    {
                    }
                }
            });
        }
        public void StopChangingVolume(IDialPadItem item = null)
        {
            // With no item it stops unconditionally; with an item, it stops only if that item is
            // the current target.
            if (item == null || _targetItem == item)
            {
                _targetItem = null;
                UpdateVolumeCancellationTokenSource?.Cancel();
                UpdateVolumeCancellationTokenSource?.Dispose();
                UpdateVolumeCancellationTokenSource = null;
            }
        }
    }
}

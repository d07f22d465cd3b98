/*
 * Base for pages that raise or lower an item's volume in steps over time. StartChangingVolume
 * launches a background loop that steps the volume, and StopChangingVolume cancels it. The two
 * share the current token source and target item, and each start cancels the previous loop. The
 * page's items come from the page cache it was built with.
 */
using System;
using System.Linq;
using System.Threading;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CloudHub;

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    public abstract class CloudHubAdjustVolumePageBase : CloudHubPageBase
    {
        protected CancellationTokenSource UpdateVolumeCancellationTokenSource;
        private IVolumeControl _targetItem;

        protected CloudHubAdjustVolumePageBase(IPageCloudHubCache pageCache)
        {
            this.PageCache = pageCache;
            this.Items = this.PageCache.Items;
        }

        public override bool Sync(ICloudHubService cloudHubService)
        {
            this.Title = this.PageCache.DisplayName.ToUpperInvariant();

            return true;
        }

        public override IDialPadItem GetItemAtIndex(int index)
        {
            // ElementAt throws when index is past the end of the items.
            return this.Items.ElementAt(index);
        }

        protected void StartChangingVolume(ICloudHubService cloudHubService, bool increasing, IVolumeControl item)
        {
            if (item == null)
            {
                return;
            }

            // Any loop already running is cancelled before a new one starts, so a second start
            // switches the target instead of running two loops.
            this.UpdateVolumeCancellationTokenSource?.Cancel();
            this.UpdateVolumeCancellationTokenSource?.Dispose();
            this.UpdateVolumeCancellationTokenSource = new CancellationTokenSource();
            // The loop captures this local source rather than the field, so it keeps watching its
            // own token after a later start or stop replaces or clears the field.
            var localTokenSource = this.UpdateVolumeCancellationTokenSource;

            this._targetItem = item;

            void Work()
            {
                while (!localTokenSource.IsCancellationRequested)
                {
                    // Any exception from a step or the wait is swallowed. The loop then re-checks
                    // the token, so a cancellation during the delay still ends it.
                    try
                    {
                        if (increasing)
                        {
                            // Steps of 3, clamped to 0..30, one every 200 ms. Example: increasing
                            // from 25, the loop sets 28, then 30, and stops at the bound on its
                            // own.
                            var newValue = Math.Min(30, item.GetVolume() + 3);
                            item.SetVolume(newValue);
                            if (item.GetVolume() == 30)
                            {
                                break;
                            }
                        }
                        else
                        {
                            var newValue = Math.Max(0, item.GetVolume() - 3);
                            item.SetVolume(newValue);
                            if (item.GetVolume() == 0)
                            {
                                break;
                            }
                        }

                        cloudHubService.TaskFactory
                                        .Delay(TimeSpan.FromMilliseconds(200), localTokenSource.Token)
                                        .Wait();
                    }
                    catch (Exception)
                    {
                        //ignored
                    }
                }
            }

            cloudHubService.TaskFactory.StartNew(Work);
        }

        public void StopChangingVolume(IDialPadItem item = null)
        {
            // With no item given, any change stops. With an item given, only the loop for that
            // same target stops, so a stop for a different item leaves the running loop alone.
            if (item == null || this._targetItem == item)
            {
                this._targetItem = null;
                this.UpdateVolumeCancellationTokenSource?.Cancel();
                this.UpdateVolumeCancellationTokenSource?.Dispose();
                this.UpdateVolumeCancellationTokenSource = null;
            }
        }
    }
}

/*
 * Shows a button page in recording-on-demand mode. Items whose recording can be toggled are drawn
 * highlighted, and pressing one toggles its recording on the UI dispatcher instead of running its
 * usual action. Other items fall back to the activity-mode handling of the base page. The page
 * builds eight rows that draw their buttons through GetPacket, and after any press on a non-blank
 * button it returns the hub to the initial mode.
 */
using C9CloudHub.Contracts.Elements.Buttons;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.Buttons;
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;
using System.Linq;

namespace C9CloudHub.Elements.Page
{
    public class CloudHubRecordingOnDemandModeButtonPage : CloudHubActivityModeButtonPage
    {
        public CloudHubRecordingOnDemandModeButtonPage(IPageCloudHubCache pageCache)
            : base(pageCache)
        {
            // Eight rows, indices 0 to 7, each bound back to this page so it can read the page's
            // items.
            Rows = new List<ICloudHubPageRow>
            {
                new CloudHubRecordingOnDemandModeButtonPageRow(0, this),
                new CloudHubRecordingOnDemandModeButtonPageRow(1, this),
                new CloudHubRecordingOnDemandModeButtonPageRow(2, this),
                new CloudHubRecordingOnDemandModeButtonPageRow(3, this),
                new CloudHubRecordingOnDemandModeButtonPageRow(4, this),
                new CloudHubRecordingOnDemandModeButtonPageRow(5, this),
                new CloudHubRecordingOnDemandModeButtonPageRow(6, this),
                new CloudHubRecordingOnDemandModeButtonPageRow(7, this)
            };
        }

        public override PageMode PageMode => PageMode.CloudHubRecordingOnDemandPage;

        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            // Logic: Grab the item.
            var item = Items.ElementAt(index);

            // Do nothing if it's a blank button.
            if (item == BlankDialPadItem.Instance)
            {
                // A blank button returns here, before the mode switch at the end, so the hub stays
                // in recording-on-demand mode.
                return;
            }

            // Either:
            // 1 - The item is recordable. Trigger a call recording up.
            // 2 - Not recordable, do the underlying stuff.
            if (item is IRecordingOnDemandAware rod && rod.CanToggleRecordingOnDemand())
            {
                // The toggle is queued on the dispatcher, and pressed is checked inside the queued
                // action, so a release queues an action that does nothing.
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (pressed)
                    {
                        rod.ToggleRecording(ToggleRecordingFrom.Cloudhub, true);
                    }
                }));
            }
            else
            {
                // Perform the item action.
                base.ButtonPressed(cloudHubService, index, pressed);
            }

            // Always drop out.
            cloudHubService.ModeFactory.SwitchMode(Contracts.Modes.CloudHubMode.InitialMode);
        }
    }


    public class CloudHubRecordingOnDemandModeButtonPageRow : CloudHubActivityModeButtonPageRow
    {
        public CloudHubRecordingOnDemandModeButtonPageRow(int rowIndex, ICloudHubPage cloudHubPage)
            : base(rowIndex, cloudHubPage)
        {
        }

        /// <inheritdoc />
        protected override object GetPacket(ICloudHubService cloudHubService, IDialPadItem item, int index)
        {
            // Logic is: Find out if whatever this item is can have its recording toggled and highlight it.
            if (item == null || item == BlankDialPadItem.Instance)
            {
                return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
            }
            else if (cloudHubService.Storage.ButtonLookUp.TryGetValue(item, out var cacheItem))
            {
                // An item found in ButtonLookUp is highlighted only while
                // CanToggleRecordingOnDemand is true; otherwise it is drawn as its plain button.
                if (item is IRecordingOnDemandAware rod && rod.CanToggleRecordingOnDemand())
                {
                    return cacheItem.ToHighlightedPacket(cloudHubService, index);
                }

                return cacheItem.ToCloudHubPacket(cloudHubService, index);
            }
            else
            {
                // An item with no ButtonLookUp entry is drawn blank, the same as a null or blank
                // item.
                return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
            }
        }
    }
}

/*
 * Shows a page's cached items on display one as eight rows of two buttons, left and right. A press
 * looks up the item directly by button index, ignores blank slots and queues the work on the
 * dispatcher. Joining a conference takes precedence over a plain hardware press. A plain press in
 * EditPage mode also returns the hub to Idle and refreshes PageTwo. Sync re-reads the title, and
 * IsValidForActivity accepts only items that are not on this page.
 */
using DrameNix.Common.DialPadState;
using System;
using System.Collections.Generic;
using System.Linq;
using C9CloudHub.Contracts;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Navigators;
using C9CloudHub.Contracts.Elements.Pages;
using MineTra.Contracts;
using C9CloudHub.Contracts.Elements;

namespace C9CloudHub.Elements.Page
{
    public class CloudHubActivityModeButtonPage : CloudHubPageBase, ICloudHubNavigatorAware
    {
        private static readonly ICloudHubPageNavigators StaticNavigators;

        // State
        private readonly IPageCloudHubCache _page;

        static CloudHubActivityModeButtonPage()
        {
            StaticNavigators = new CloudHubPageNavigators(CloudHubPagePreviousNavigator.Instance, CloudHubPageNextNavigator.Instance, CloudHubGoToNavigator.Instance);
        }

        public CloudHubActivityModeButtonPage(IPageCloudHubCache pageCache)
        {
            _page = pageCache;
            // The title is upper-cased with the invariant culture and is set again on each Sync.
            Title = _page.DisplayName.ToUpperInvariant();
            Items = pageCache.Items;
            // Row r owns items r and r + 8, giving sixteen buttons in total.
            Rows = new List<ICloudHubPageRow>()
            {
                new CloudHubActivityModeButtonPageRow(0, this),
                new CloudHubActivityModeButtonPageRow(1, this),
                new CloudHubActivityModeButtonPageRow(2, this),
                new CloudHubActivityModeButtonPageRow(3, this),
                new CloudHubActivityModeButtonPageRow(4, this),
                new CloudHubActivityModeButtonPageRow(5, this),
                new CloudHubActivityModeButtonPageRow(6, this),
                new CloudHubActivityModeButtonPageRow(7, this),
            };
        }
        public override PageMode PageMode
        {
            get
            {
                return PageMode.ButtonPage;
            }
        }
        public override VirtualDevice TargetScreen
        {
            get { return VirtualDevice.DisplayOne; }
        }
        public override Int32 MaxItemsToDisplay
        {
            get { return 16; }
        }
        public override IDialPadItem GetItemAtIndex(Int32 index)
        {
            // Unlike the favorites page, an index past the end throws from ElementAt instead of
            // returning null.
            return Items.ElementAt(index);
        }
        public override void ButtonPressed(ICloudHubService cloudHubService, Int32 index, Boolean pressed)
        {
            IDialPadItem item = Items.ElementAt(index);
            // Blank placeholders are skipped before anything is queued.
            if (item == BlankDialPadItem.Instance)
            {
                return;
            }
            // BeginInvoke queues the work, so it runs later on the dispatcher with the captured
            // item and pressed values.
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // A conferencable item joins the conference only while storage holds a call well
                // waiting to complete one. Otherwise it falls through to a hardware press.
                if ((item is IConferencable conferencable) && cloudHubService.Storage.GetCallwellToCompleteConferenceWith() != null)
                {
                    // The last argument is false here, while the favorites page passes true.
                    conferencable.CloudHubButtonJoinConference(pressed, HardwareType.CloudHub, item.IsLatching, null, false);
                }
                else if (item is IHardwareButtonPressAware hardwareButtonAware)
                {
                    hardwareButtonAware.HardwarePress(pressed, HardwareType.CloudHub, item.IsLatching, null, false);
                    // The mode switch comes first so that RefreshPage runs on the new current
                    // mode.
                    if (cloudHubService.ModeFactory.CurrentMode.Mode == CloudHubMode.EditPage)
                    {
                        cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Idle);
                        cloudHubService.ModeFactory.CurrentMode.RefreshPage(cloudHubService, cloudHubService.Storage.PageTwo, Array.Empty<CallType>());
                    }
                }
            }));
        }

        public ICloudHubPageNavigators GenerateNavigators()
        {
            return StaticNavigators;
        }

        public override Boolean Sync(ICloudHubService cloudHubService)
        {
            // Only the title is refreshed, and the method always reports success.
            Title = _page.DisplayName.ToUpperInvariant();
            return true;
        }

        public override Boolean IsValidForActivity(ICloudHubService cloudHubService, IDialPadItem item)
        {
            // An item is valid for activity only when it is not already on this page.
            return !Items.Contains(item);
        }
    }
}

namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using MineTra.Contracts;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CloudHub;
    using DrameNix.Common.DialPadState.CloudHub.Packet;

    /// <summary>
    /// Button page used in recording-on-demand mode. Pressing an item that can toggle recording
    /// toggles it on the dispatcher. Other items go through the normal activity handling. After
    /// each press that is not on a blank item, the mode goes back to Activity.
    /// </summary>
    public class CloudHubRecordingOnDemandModeButtonPage : CloudHubActivityModeButtonPage
    {
        public override PageMode PageMode => PageMode.RecordingOnDemand;

        public CloudHubRecordingOnDemandModeButtonPage(IPageCloudHubCache pageCache) : base(pageCache)
        {
            // Eight rows, indexed 0 to 7, each linked back to this page.
            Rows = new List<ICloudHubPageRow>()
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

        public override void ButtonPressed(ICloudHubService cloudHubService, int index, bool pressed)
        {
            // ElementAt throws when index is past the end of Items.
            var dialPadItem = Items.ElementAt(index);

            if (dialPadItem == BlankDialPadItem.Instance)
            {
                // A blank button returns without switching mode, so the page stays in
                // recording-on-demand.
                return;
            }

            if (dialPadItem is IRecordingOnDemandAware recordingOnDemandAware && recordingOnDemandAware.CanToggleRecordingOnDemand())
            {
                // The toggle is queued on the dispatcher and runs later. Only a press toggles, so
                // a release queues an action that does nothing.
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (pressed)
                    {
                        recordingOnDemandAware.ToggleRecording(ToggleRecordingFrom.CloudHub2PageRow);
                    }
                }));
            }
            else
            {
                base.ButtonPressed(cloudHubService, index, pressed);
            }
            
            // reset dialpad state
            cloudHubService.ModeFactory.SwitchMode(CloudHubMode.Activity);
        }
    }
}

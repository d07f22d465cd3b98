namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    using MineTra.Contracts;
    using DrameNix.Common.DialPadState;
    using DrameNix.Common.DialPadState.CloudHub;
    using DrameNix.Common.DialPadState.CloudHub.Packet;

    /// <summary>
    /// Row for the recording-on-demand page. An item known in the button lookup is drawn
    /// highlighted when it can toggle recording and drawn normally when it cannot. Null, blank and
    /// unknown items get the blank button packet at the same index.
    /// </summary>
    public class CloudHubRecordingOnDemandModeButtonPageRow : CloudHubActivityModeButtonPageRow
    {
        public CloudHubRecordingOnDemandModeButtonPageRow(int rowIndex, ICloudHubPage cloudHubPage) : base(rowIndex, cloudHubPage)
        {
        }

        protected override object GetPacket(ICloudHubService cloudHubService, IDialPadItem item, int index)
        {
            if (item == null || item == BlankDialPadItem.Instance)
            {
                return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
            }

            // Items missing from ButtonLookUp fall through to the blank packet below rather than
            // failing.
            if (cloudHubService.Storage.ButtonLookUp.TryGetValue(item, out var buttonCache))
            {
                if (item is IRecordingOnDemandAware recordingOnDemandAware && recordingOnDemandAware.CanToggleRecordingOnDemand())
                {
                    return buttonCache.ToHighlightedPacket(cloudHubService, index);
                }

                return buttonCache.ToCloudHubPacket(cloudHubService, index);
            }

            return BlankCloudHubButtonCache.Instance.ToCloudHubPacket(cloudHubService, index);
        }
    }
}

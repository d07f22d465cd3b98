/*
 * Adapts a CDT request call-well item to the cloud hub button board. Sync copies the underlying
 * item's readiness, label and extension into IsReady, Info1 and Info3, and asks for a repaint
 * whenever any of them changed. Left and right presses do nothing, volume reads as 0 and cannot be
 * set, and every navigator slot is blank. The one real action is the release button, which sends a
 * secondary-mode CDT connection-response request for the underlying request id. IsMatched returns
 * false, so no dial pad item is ever matched to this well.
 */
using System;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.CallConnections;
using DrameNix.Common.DialPadState.CloudHub;
using DrameNix.Contracts;
using QuabeVia.Components.ButtonBoard.CloudHub.Navigators;
using QuabeVia.Components.CallWell;
using QuabeVia.Components.DialBoard.ConnectionStrategy;
using C9Logging.Contracts;

namespace QuabeVia.Components.ButtonBoard.CloudHub.CallWells
{
    public class CdtRequestCloudHubCallWell : CloudHubCallWellBase<CdtRequestCallWellItem>, ICloudHubPrivacyAware
    {
        public bool IsPrivate { get; private set; }

        public CdtRequestCloudHubCallWell(ILogService logService, CdtRequestCallWellItem callWellItem, ICloudHubService cloudHubService, ITaskFactory taskFactory) : base(logService, callWellItem, taskFactory)
        {
            // Sync never writes Info2, so as far as this class goes it stays empty for the life of
            // the well.
            Info2 = string.Empty;
        }

        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            // Flags are ORed in as each field is compared, so several changes still give one
            // combined result, and Nothing means the caller need not repaint.
            CloudHubCallWellSyncResult cloudHubCallWellSyncResult = CloudHubCallWellSyncResult.Nothing;

            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
            }

            var tempLabel = Underlying.CallWellLabel;

            if (Info1 != tempLabel)
            {
                Info1 = tempLabel;
                cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
            }

            var extension = Underlying.Extension;

            if (Info3 != extension)
            {
                Info3 = extension;
                cloudHubCallWellSyncResult |= CloudHubCallWellSyncResult.RepaintDefaultRightThenDefaultLeft;
            }

            return cloudHubCallWellSyncResult;
        }

        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
        }

        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
        }

        protected override int VolumeStep => 3;

        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            // BeginInvoke queues the request on the hub's dispatcher and returns at once, so the
            // press handler does not wait for the connection strategy to run.
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Only the request id comes from the underlying item; the other arguments are
                // null, and the invoke source marks it as coming from the local front end.
                cloudHubService.ButtonStore.OnConnectionStrategyInvoke<CloudDialToneConnection, CdtLaConnectionResponseResult>(new CdtLaConnectionResponseRequest(Underlying.Request.RequestId, null, CloudDialToneInvokeMode.Secondary, null, InvokeSource.LocalFrontend));
            }));
        }

        public override bool IsMatched(IDialPadItem item)
        {
            return false;
        }

        public override ICloudHubPageNavigators GenerateNavigators()
        {
            return new CloudHubPageNavigators(CloudHubBlankNavigator.Instance, CloudHubBlankNavigator.Instance, CloudHubBlankNavigator.Instance);
        }

        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            return 0;
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            // no volume control
        }

        protected override int MaxVolume => 30;
    }
}

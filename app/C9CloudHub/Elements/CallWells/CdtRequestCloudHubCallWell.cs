/*
 * Shows a CDT request call well item on the CloudHub. Sync copies the item's ready state, its
 * label into Info1 and its extension into Info3, and flags a UI refresh on any change; Info2 stays
 * empty from construction. Presses on either side of the well do nothing and volume has no backing
 * device. The page shows blank navigators in all three slots. Release hands the item to its
 * CdtManager on the dispatcher.
 */
using C9CallTypes.CloudDialTone.CallWell;
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Packets;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Concurrency;
using DrameNix.Common.DialPadState;
using DrameNix.Common.Services;
using C9CloudHub.Contracts.Elements.CallWells;
using System;
using System.Reactive.Disposables;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Threading;
using DrameNix.Common.CallWell;
using MineTra.Contracts;
using C9CloudHub.Navigators;
using C9CloudHub.Contracts.Elements.Pages;

namespace C9CloudHub.Elements.CallWells
{
    public class CdtRequestCloudHubCallWell : CloudHubCallWellBase<CdtRequestCallWellItem>, ICloudHubPrivacyAware
    {

        #region public members
        public bool IsPrivate
        {
            get;
            private set;
        }
        #endregion

        public CdtRequestCloudHubCallWell(ILogService logService, CdtRequestCallWellItem callWellItem, ICloudHubService cloudHubService, ITaskFactory taskFactory)
            : base(logService, callWellItem, taskFactory)
        {
            // Sync never updates Info2, so it keeps this empty value.
            Info2 = string.Empty;
        }

        public override CloudHubCallWellSyncResult Sync(ICloudHubService cloudHubService)
        {
            // Each of the three comparisons adds RefreshUi on its own. If none differ, the
            // flag-free default result tells the caller nothing changed.
            CloudHubCallWellSyncResult result = default(CloudHubCallWellSyncResult);

            if (IsReady != Underlying.IsReady)
            {
                IsReady = Underlying.IsReady;
                result |= CloudHubCallWellSyncResult.RefreshUi;
            }

            var label = Underlying.CallWellLabel;
            // Compared by string value, so a label from the item that equals the current one sets
            // no flag.
            if (Info1 != label)
            {
                Info1 = label;
                result |= CloudHubCallWellSyncResult.RefreshUi;
            }

            var extension = Underlying.Extension;
            if (Info3 != extension)
            {
                Info3 = extension;
                result |= CloudHubCallWellSyncResult.RefreshUi;
            }

            return result;
        }

        #region button press handling

        public override void CloudHubLeftCallWellPress(ICloudHubService cloudHubService, bool isPressed)
        {
        }

        public override void CloudHubRightCallWellPress(ICloudHubService cloudHubService, bool isPressed) { 
        }


        #endregion

        protected override int VolumeStep { get { return 3; } }


        #region release handling

        public override void ReleaseButtonPress(ICloudHubService cloudHubService)
        {
            // Release is queued on the dispatcher rather than run on the calling thread, and is
            // tagged as a hardware-invoked action.
            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
            {
                Underlying.CdtManager.Release(Underlying, InvokeSource.Hardware);
            }));
        }

        #endregion

        public override bool IsMatched(IDialPadItem item)
        {
            // Returning false means no dial pad item is matched to this well.
            return false;
        }


        public override ICloudHubPageNavigators GenerateNavigators()
        {
            // The same blank navigator fills all three positions on the page.
            return new CloudHubPageNavigators(CloudHubBlankNavigator.Instance,
                                              CloudHubBlankNavigator.Instance,
                                              CloudHubBlankNavigator.Instance);
        }

        protected override int GetVolume(ICloudHubService cloudHubService)
        {
            // NOT SUPPORTED          
            return 0;
        }

        protected override void SetVolume(ICloudHubService cloudHubService, int volume, bool increasing)
        {
            // NOT SUPPORTED
        }

        protected override int MaxVolume
        {
            get { return 30; }
        }
    }
}

/*
 * Puts the current split-capable conference call well into split mode when the CALLERS control is
 * pressed, then syncs it and asks the current mode to repaint the current call well. The static
 * constructor builds the one shared instance, and the private constructor stops any other from
 * being made.
 */
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Services;

namespace C9CloudHub.Elements.Navigators
{
    public class CloudHubCloudDialToneCallersNavigator : ICloudHubPageNavigator
    {
        public string Label => "CALLERS";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubCloudDialToneCallersNavigator()
        {
            Instance = new CloudHubCloudDialToneCallersNavigator();
        }

        private CloudHubCloudDialToneCallersNavigator()
        {
        }

        /// <inheritdoc />
        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            // Releases are ignored; only a press acts.
            if (!pressed)
            {
                return;
            }

            // A call well of any other kind, or none at all, fails the pattern match and leaves
            // everything unchanged.
            if(cloudHubService.Storage.GetCurrentCallWell() is ICdtSplittableConferenceCloudHubCallWell cdtWell)
            {
                cdtWell.EnterSplitMode();

                // RefreshUi is OR-ed into the sync result, so the repaint redraws the UI whatever
                // Sync itself reported.
                var cloudHubCallWellResult = cdtWell.Sync(cloudHubService) | CloudHubCallWellSyncResult.RefreshUi;
                cloudHubService.ModeFactory.CurrentMode.RepaintCurrentCallWell(cloudHubService, cloudHubService.Storage.GetCurrentCallWell(), cloudHubCallWellResult);
            }
        }
    }
}

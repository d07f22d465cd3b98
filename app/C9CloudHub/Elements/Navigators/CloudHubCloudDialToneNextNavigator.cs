/*
 * Moves the current split-capable conference call well to its next child when NEXT is pressed,
 * then syncs it and hands the sync result to the current mode's repaint of the current call well.
 * The static constructor creates the single shared instance.
 */
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Services;

namespace C9CloudHub.Elements.Navigators
{
    public class CloudHubCloudDialToneNextNavigator : ICloudHubPageNavigator
    {
        public string Label => "NEXT";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubCloudDialToneNextNavigator()
        {
            Instance = new CloudHubCloudDialToneNextNavigator();
        }

        private CloudHubCloudDialToneNextNavigator()
        {
        }

        /// <inheritdoc />
        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            // Release events do nothing.
            if (!pressed)
            {
                return;
            }

            if(cloudHubService.Storage.GetCurrentCallWell() is ICdtSplittableConferenceCloudHubCallWell cdtWell)
            {
                cdtWell.GoNextChild();

                // Sync runs after the move, so its result and the repaint that uses it reflect the
                // newly selected child.
                var cloudHubCallWellResult = cdtWell.Sync(cloudHubService);
                cloudHubService.ModeFactory.CurrentMode.RepaintCurrentCallWell(cloudHubService, cloudHubService.Storage.GetCurrentCallWell(), cloudHubCallWellResult);
            }
        }
    }
}

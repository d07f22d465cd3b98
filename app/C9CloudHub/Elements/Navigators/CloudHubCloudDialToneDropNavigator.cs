/*
 * Calls Drop on the current split-capable conference call well when the DROP control is pressed,
 * then syncs that well and passes the sync result unchanged to the current mode's repaint. One
 * shared instance is built by the static constructor.
 */
using C9CloudHub.Contracts.Elements;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Services;

namespace C9CloudHub.Elements.Navigators
{
    public class CloudHubCloudDialToneDropNavigator : ICloudHubPageNavigator
    {
        public string Label => "DROP";

        public static ICloudHubPageNavigator Instance { get; }

        static CloudHubCloudDialToneDropNavigator()
        {
            Instance = new CloudHubCloudDialToneDropNavigator();
        }

        private CloudHubCloudDialToneDropNavigator()
        {
        }

        /// <inheritdoc />
        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            // A release returns at once; only a press drops.
            if (!pressed)
            {
                return;
            }

            // Null or any other call well type fails the match, so nothing is dropped or
            // repainted.
            if(cloudHubService.Storage.GetCurrentCallWell() is ICdtSplittableConferenceCloudHubCallWell cdtWell)
            {
                cdtWell.Drop();

                var cloudHubCallWellResult = cdtWell.Sync(cloudHubService);
                cloudHubService.ModeFactory.CurrentMode.RepaintCurrentCallWell(cloudHubService, cloudHubService.Storage.GetCurrentCallWell(), cloudHubCallWellResult);
            }
        }
    }
}

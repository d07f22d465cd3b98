/*
 * A navigator with an empty label whose Invoke does nothing on press or release. It is exposed as
 * one shared instance for key slots that have no action.
 */
namespace C9CloudHub.Navigators
{
    using C9CloudHub.Contracts.Elements.Pages;
    using C9CloudHub.Contracts.Services;

    public class CloudHubBlankNavigator : ICloudHubPageNavigator
    {
        static CloudHubBlankNavigator()
        {
            Instance = new CloudHubBlankNavigator();
        }

        private CloudHubBlankNavigator()
        {
        }

        public string Label => string.Empty;

        public static ICloudHubPageNavigator Instance { get; }

        /// <summary>
        /// Both arguments are ignored, so pressing a key bound to this navigator changes no state.
        /// </summary>
        public void Invoke(
            ICloudHubService cloudHubService,
            bool pressed)
        {
        }
    }
}

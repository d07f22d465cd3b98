using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.CallWells;

namespace C9CloudHub.Elements.Navigators
{
    /// <summary>
    /// Provides buttons on a call well to drop a call well.
    /// </summary>
    public class CloudHubDropNavigator :
        ICloudHubPageNavigator
    {
        #region Declarations

        /// <summary>
        /// Gets singleton instance.
        /// </summary>
        public static ICloudHubPageNavigator Instance { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the label to be displayed on the navigation key.
        /// </summary>
        public string Label => "DROP";

        #endregion

        #region Methods

        /// <summary>
        /// Static initializer.
        /// </summary>
        static CloudHubDropNavigator()
        {
            Instance = new CloudHubDropNavigator();
        }

        /// <summary>
        /// Restrict default construction.
        /// </summary>
        private CloudHubDropNavigator()
        {
        }

        /// <summary>
        /// Invokes the operation this navigator represents.
        /// </summary>
        /// <param name="cloudHubService">Service maintaining the call wells.</param>
        /// <param name="pressed"><c>true</c> if the press operation represents a press,
        /// <c>false</c> if the press operation represents a release.</param>
        public void Invoke(ICloudHubService cloudHubService, bool pressed)
        {
            // Only the press acts; the release is ignored.
            if (!pressed) return;

            // Only composite call wells can be dropped this way; any other type makes the key a
            // no-op.
            if (cloudHubService.Storage.GetCurrentCallWell() is CompositeCloudHubCallWell cloudHubCallWell)
            {
                // The drop is delegated to the well's own release handling, run on the calling
                // thread.
                cloudHubCallWell.ReleaseButtonPress(cloudHubService);
            }
        }

        #endregion
    }

}

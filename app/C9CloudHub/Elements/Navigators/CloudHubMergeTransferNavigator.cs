using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;

namespace C9CloudHub.Elements.Navigators
{
    /// <summary>
    /// Provides buttons on a Pbx conference call well on CloudHub to merge.
    /// </summary>
    public class CloudHubMergeTransferNavigator :
        ICloudHubPageNavigator
    {
        #region Declarations

        // Instance logger.
        private static readonly ILogService _logService = LogService.Instance;

        /// <summary>
        /// Gets singleton instance.
        /// </summary>
        public static ICloudHubPageNavigator Instance { get; }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the label to be displayed on the navigation key.
        /// </summary>
        public string Label => "TRANSFER";

        #endregion

        #region Methods

        /// <summary>
        /// Static initializer.
        /// </summary>
        static CloudHubMergeTransferNavigator()
        {
            Instance = new CloudHubMergeTransferNavigator();
        }

        /// <summary>
        /// Restrict default construction.
        /// </summary>
        private CloudHubMergeTransferNavigator()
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

            if (cloudHubService.Storage.GetCurrentCallWell() is ICloudHubPbxCallWell cloudHubPbxCallWell)
            {
                // The call well decides how its legs are merged; it runs on the calling thread.
                cloudHubPbxCallWell.InvokeMerge(cloudHubService);
            }

            // Logged on every press, including when the call well was not a PBX one.
            _logService.Kpi("Transfer key used on pbx call on CloudHub.");
        }

        #endregion
    }
}

using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Elements.Navigators
{
    /// <summary>
    /// Provides buttons on a Pbx conference call well on CloudHub to merge.
    /// </summary>
    public class CloudHubMergeConferenceNavigator :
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
        public string Label => "MERGE";

        #endregion

        #region Methods

        /// <summary>
        /// Static initializer.
        /// </summary>
        static CloudHubMergeConferenceNavigator()
        {
            Instance = new CloudHubMergeConferenceNavigator();
        }

        /// <summary>
        /// Restrict default construction.
        /// </summary>
        private CloudHubMergeConferenceNavigator()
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
                var manager = cloudHubPbxCallWell.GetPbxManager();
                // The second leg comes from shared storage, not from the call well; a non call
                // model becomes null here.
                var model = cloudHubService.Storage.ConferenceLeg2 as ICallModel;
                // Runs on the calling thread, not via the dispatcher, unlike the PBX resume and
                // conference keys.
                if (manager.CanCompleteConference(model))
                {
                    manager.CompleteConference(model, InvokeSource.Hardware);
                }
            }
            // Logged on every press, including when the call well was not a PBX one.
            _logService.Kpi("Merge key used on pbx conference call on CloudHub.");
        }

        #endregion
    }
}

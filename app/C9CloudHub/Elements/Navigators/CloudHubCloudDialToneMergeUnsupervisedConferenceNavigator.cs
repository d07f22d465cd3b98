using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.CloudDialTone.Utility;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.CallWells;
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Elements.Navigators
{
    /// <summary>
    /// Provides buttons on a Cloud Dial Tone transfer conference call well on CloudHub to merge unsupervised conference.
    /// </summary>
    public class CloudHubCloudDialToneMergeUnsupervisedConferenceNavigator :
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
        static CloudHubCloudDialToneMergeUnsupervisedConferenceNavigator()
        {
            Instance = new CloudHubCloudDialToneMergeUnsupervisedConferenceNavigator();
        }

        /// <summary>
        /// Restrict default construction.
        /// </summary>
        private CloudHubCloudDialToneMergeUnsupervisedConferenceNavigator()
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

            ICloudHubCallWell callWell = cloudHubService.Storage.GetCurrentCallWell();

            // Any call well other than a transfer conference one leaves the key without effect.
            if (callWell is CloudDialToneCloudHubTransferConferenceCallWell cdtCallWell)
            {
                // Queued so the Leg2 check and the completion run together on the dispatcher.
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(
                    () =>
                    {
                        // Checking the state of the Leg2.
                        if (cdtCallWell.Underlying.Leg2Call.State.CanCompleteConference())
                        {
                            // Same completion as the unsupervised CONFERENCE key; only label and
                            // metric text differ.
                            cdtCallWell.Underlying.CdtManager.CompleteUnsupervisedConference(
                                cdtCallWell.Underlying.Leg2Call, InvokeSource.Hardware);
                        }
                    });
            }
            // Logged on every press, even when no completion was queued.
            _logService.Kpi("Merge key used on cdt conference call on CloudHub.");
        }

        #endregion
    }
}

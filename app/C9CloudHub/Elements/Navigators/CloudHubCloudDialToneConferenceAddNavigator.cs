using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.CallWells;
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Elements.Navigators
{
    /// <summary>
    /// Provides buttons on a Cloud Dial Tone call well on CloudHub to conference.
    /// </summary>
    public class CloudHubCloudDialToneConferenceAddNavigator :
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
        public string Label => "ADD";

        #endregion

        #region Methods

        /// <summary>
        /// Static initializer.
        /// </summary>
        static CloudHubCloudDialToneConferenceAddNavigator()
        {
            Instance = new CloudHubCloudDialToneConferenceAddNavigator();
        }

        /// <summary>
        /// Restrict default construction.
        /// </summary>
        private CloudHubCloudDialToneConferenceAddNavigator()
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

            // Acts only on unsupervised conference call wells; plain Cloud Dial Tone wells are
            // handled by the CONFERENCE key.
            CloudDialToneCloudHubUnsupervisedConferenceCallWell cdtCallWell =
                cloudHubService.Storage.GetCurrentCallWell() as CloudDialToneCloudHubUnsupervisedConferenceCallWell;
            if (cdtCallWell == null) return;

            // Must be on a non-transfer call.
            ICdtExtensionAppearanceModel appearanceModel = cdtCallWell.Underlying.LineAppearance;
            // No line appearance means no manager to hold through, so the press ends before any
            // metric is logged.
            if (appearanceModel == null) return;

            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(
                () =>
                {
                    // Evaluated on the dispatcher when the work runs, because the call state can
                    // change between the press and that moment.
                    if (appearanceModel.CanConferenceHold)
                    {
                        appearanceModel.CdtManager.ConferenceHold(appearanceModel,
                            InvokeSource.Hardware, true);
                    }
                });
            // Shares its metric text with the CONFERENCE key, so the two are not told apart in
            // usage counts.
            _logService.Kpi("Conference key used on cdt call on CloudHub.");
        }

        #endregion
    }
}

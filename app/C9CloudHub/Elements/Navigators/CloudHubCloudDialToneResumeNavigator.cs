using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Contracts.Connection;
using C9CallTypes.CloudDialTone.Utility;
using C9Logging.Contracts;
using QuabeVia.Components.DialBoard.Button;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.CallWells;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;


namespace C9CloudHub.Elements.Navigators
{
    /// <summary>
    /// Provides buttons on a Cloud Dial Tone transfer conference call well on CloudHub to resume.
    /// </summary>
    public class CloudHubCloudDialToneResumeNavigator :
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
        public string Label => "RESUME";

        #endregion

        #region Methods

        /// <summary>
        /// Static initializer.
        /// </summary>
        static CloudHubCloudDialToneResumeNavigator()
        {
            Instance = new CloudHubCloudDialToneResumeNavigator();
        }

        /// <summary>
        /// Restrict default construction.
        /// </summary>
        private CloudHubCloudDialToneResumeNavigator()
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

            // The current call well is read twice, once per supported type, so at most one of the
            // two branches can match per read.
            CloudDialToneCloudHubTransferConferenceCallWell cdtCallWell =
                cloudHubService.Storage.GetCurrentCallWell() as CloudDialToneCloudHubTransferConferenceCallWell;

            if (cdtCallWell != null)
            {
                // Runs on the calling thread, unlike most call well keys, so the resume happens
                // before the second read.
                Resume(cdtCallWell.Underlying.Leg1Call);
            }

            // The second read can observe a call well replaced by the first resume, in which case
            // Leg1 of the new well is resumed too.
            CloudDialToneCloudHubTransferConferenceLeg1CallWell cdtCallWellAfterTransferMoveLeg2ToLeg1 =
                cloudHubService.Storage.GetCurrentCallWell() as CloudDialToneCloudHubTransferConferenceLeg1CallWell;

            if (cdtCallWellAfterTransferMoveLeg2ToLeg1 != null)
            {
                Resume(cdtCallWellAfterTransferMoveLeg2ToLeg1.Underlying.Leg1Call);
            }
            // Logged on every press, even when neither call well type matched.
            _logService.Kpi("Resume key pressed on cdt call on CloudHub");
        }

        /// <summary>
        /// Re-invokes the held leg in setup mode as the resume action; does nothing when the state
        /// does not allow resuming.
        /// </summary>
        private void Resume(ICdtExtensionAppearanceModel leg1)
        {
            if (!leg1.State.CanResume()) return;
            leg1.CdtManager.InvokeLineAppearance(leg1, InvokeSource.Hardware,
                CloudDialToneInvokeMode.Setup);
        }

        #endregion
    }
}

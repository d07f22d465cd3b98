using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Utility;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.CallWells;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Elements.Navigators
{
    /// <summary>
    /// Provides buttons on a Cloud Dial Tone call well on CloudHub to conference.
    /// </summary>
    public class CloudHubCloudDialToneConferenceNavigator :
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
        public string Label => "CONFERENCE";

        #endregion

        #region Methods

        /// <summary>
        /// Static initializer.
        /// </summary>
        static CloudHubCloudDialToneConferenceNavigator()
        {
            Instance = new CloudHubCloudDialToneConferenceNavigator();
        }

        /// <summary>
        /// Restrict default construction.
        /// </summary>
        private CloudHubCloudDialToneConferenceNavigator()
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
            // Only the press acts; the release is ignored so the hold is requested once.
            if (!pressed) return;

            // Any other call well type, including unsupervised conference wells, makes the cast
            // null and the key a no-op.
            CloudDialToneCloudHubCallWell cdtCallWell =
                cloudHubService.Storage.GetCurrentCallWell() as CloudDialToneCloudHubCallWell;
            if (cdtCallWell == null) return;

            // Must be on a non-transfer call.
            ICdtExtensionAppearanceModel appearanceModel = cdtCallWell.Underlying.LineAppearance;
            // Without a line appearance there is nothing to hold, so nothing is queued and no
            // metric is logged.
            if (appearanceModel == null) return;

            cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(
                () =>
                {
                    // Checked inside the queued work rather than before queuing, so the state is
                    // read when the action actually runs.
                    if (appearanceModel.CanConferenceHold)
                    {
                        appearanceModel.CdtManager.ConferenceHold(appearanceModel,
                            InvokeSource.Hardware, true);
                    }
                });
            // Logged as soon as the work is queued, even if the hold turns out not to be allowed.
            LogService.Instance.Kpi("Conference key used on cdt call on CloudHub.");
        }

        #endregion
    }
}

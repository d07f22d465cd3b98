using C9CallTypes.Pbx.CallWell;
using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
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
    /// Provides buttons on a call well to conference.
    /// </summary>
    public class CloudHubConferenceNavigator :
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
        public string Label => "CONFERENCE";

        #endregion

        #region Methods

        /// <summary>
        /// Static initializer.
        /// </summary>
        static CloudHubConferenceNavigator()
        {
            Instance = new CloudHubConferenceNavigator();
        }

        /// <summary>
        /// Restrict default construction.
        /// </summary>
        private CloudHubConferenceNavigator()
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

            // Only PBX call wells match; Cloud Dial Tone wells use their own conference key.
            if (callWell is PbxCloudHubCallWell pbxCloudHubCallWell)
            {
                // Queued so the capability check and the hold run together against the displayed
                // call's current state.
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(
                    () =>
                    {
                        // The displayed call is the one acted on, so the hold follows whichever
                        // call the well currently shows.
                        if (pbxCloudHubCallWell.Underlying.PbxManager.CanConferenceHold(
                            pbxCloudHubCallWell.Underlying.DisplayedCall))
                        {
                            pbxCloudHubCallWell.Underlying.PbxManager.ConferenceHoldPbx(
                                pbxCloudHubCallWell.Underlying.DisplayedCall, InvokeSource.Hardware);
                        }
                    });
                // Logged only when a PBX call well matched, even if the hold is then refused.
                _logService.Kpi("Conference key used on pbx call on CloudHub.");
            }
        }

        #endregion
    }
}

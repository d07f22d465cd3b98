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
    /// Provides buttons on a Cloud Dial Tone transfer conference call well on CloudHub to merge.
    /// </summary>
    public class CloudHubCloudDialToneMergeTransferNavigator :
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
        static CloudHubCloudDialToneMergeTransferNavigator()
        {
            Instance = new CloudHubCloudDialToneMergeTransferNavigator();
        }

        /// <summary>
        /// Restrict default construction.
        /// </summary>
        private CloudHubCloudDialToneMergeTransferNavigator()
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
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(
                    () =>
                    {
                        // Only can make a transfer if leg1 was on hold, and the target extension numbers are different.
                        if (!cdtCallWell.Underlying.Leg1Call.State.IsITransferHold)
                            return;
                        // Both extension numbers are passed so the state can refuse a transfer
                        // that would connect an extension to itself.
                        if (!cdtCallWell.Underlying.Leg2Call.State.CanCompleteTransfer(
                            cdtCallWell.Underlying.Leg1Call.ExtensionViewModel.ExtensionNumber,
                            cdtCallWell.Underlying.Leg2Call.ExtensionViewModel.ExtensionNumber)) return;

                        // Reached only when Leg1 is on transfer hold and Leg2 allows completion;
                        // otherwise the queued work just returns.
                        cdtCallWell.Underlying.CdtManager.CompleteTransfer(
                        cdtCallWell.Underlying.Leg2Call, InvokeSource.Hardware);

                    });
            }
            // Logged on every press, whether or not a transfer was attempted.
            _logService.Kpi("Transfer key used on cdt call on CloudHub.");
        }
        #endregion
    }
}

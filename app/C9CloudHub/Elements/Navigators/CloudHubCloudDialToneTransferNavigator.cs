using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using C9CallTypes.CloudDialTone.Utility;
using C9CloudHub.Contracts.Elements.CallWells;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.CallWells;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Elements.Navigators
{
    /// <summary>
    /// Provides buttons on a Cloud Dial Tone call well on CloudHub to transfer.
    /// </summary>
    public class CloudHubCloudDialToneTransferNavigator :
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
        public string Label => "TRANSFER";

        #endregion

        #region Methods

        /// <summary>
        /// Static initializer.
        /// </summary>
        static CloudHubCloudDialToneTransferNavigator()
        {
            Instance = new CloudHubCloudDialToneTransferNavigator();
        }

        /// <summary>
        /// Restrict default construction.
        /// </summary>
        private CloudHubCloudDialToneTransferNavigator()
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

            // The line appearance is not null-checked here, unlike the conference keys.
            if (callWell is CloudDialToneCloudHubCallWell cdtCallWell)
            {
                // The hold is queued, so the current call well is unchanged when it is read again
                // below.
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(
                    () =>
                    {
                        if (cdtCallWell.Underlying.LineAppearance.CanTransferHold)
                        {
                            cdtCallWell.Underlying.CdtManager.TransferHold(
                                cdtCallWell.Underlying.LineAppearance,
                                InvokeSource.Hardware);
                        }
                    });
                // Logged only when a matching call well was found, unlike most other keys.
                LogService.Instance.Kpi("Transfer key used on cdt call on CloudHub.");
            }

            // Read again so an unsupervised conference well, which does not match the plain type,
            // is also handled.
            callWell = cloudHubService.Storage.GetCurrentCallWell();

            if (callWell is CloudDialToneCloudHubUnsupervisedConferenceCallWell cdtUnsupervisedCallWell)
            {
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(
                    () =>
                    {
                        // Evaluated when the queued work runs, because the state can change after
                        // the press.
                        if (cdtUnsupervisedCallWell.Underlying.LineAppearance.CanTransferHold)
                        {
                            cdtUnsupervisedCallWell.Underlying.CdtManager.TransferHold(
                                cdtUnsupervisedCallWell.Underlying.LineAppearance,
                                InvokeSource.Hardware);
                        }
                    });
                LogService.Instance.Kpi("Transfer key used on cdt call on CloudHub.");
            }
        }
        #endregion
    }
}

using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Elements.CallWells;
using C9CallTypes.CloudDialTone.CallWell;
using C9CallTypes.CloudDialTone.Contracts;
using C9CallTypes.CloudDialTone.Contracts.CallWellDialPad;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Elements.Navigators
{
    /// <summary>
    /// Key that ends an unsupervised conference for every party, shown only on an unsupervised
    /// conference call well.
    /// </summary>
    public class CloudHubCloudDialToneEndUnsupervisedConferenceNavigator :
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
        public string Label => "END FOR ALL";

        #endregion

        #region Methods

        /// <summary>
        /// Static initializer.
        /// </summary>
        static CloudHubCloudDialToneEndUnsupervisedConferenceNavigator()
        {
            Instance = new CloudHubCloudDialToneEndUnsupervisedConferenceNavigator();
        }

        /// <summary>
        /// Restrict default construction.
        /// </summary>
        private CloudHubCloudDialToneEndUnsupervisedConferenceNavigator()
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
            // Only the press acts; the release of the same key is ignored so one press runs the
            // action once.
            if (!pressed) return;

            // The cast yields null for any other call well type, so the key does nothing on
            // ordinary or transfer calls.
            CloudDialToneCloudHubUnsupervisedConferenceCallWell cdtCallWell =
                cloudHubService.Storage.GetCurrentCallWell() as CloudDialToneCloudHubUnsupervisedConferenceCallWell;
            if (cdtCallWell == null) return;

            ICdtExtensionAppearanceModel appearanceModel = cdtCallWell.Underlying.LineAppearance;
            // A call well with no line appearance has no manager to act through, so the press is
            // dropped.
            if (appearanceModel == null) return;

            // Runs synchronously on the calling thread, unlike the other call well keys that queue
            // onto the dispatcher, and records no usage metric.
            appearanceModel.CdtManager.EndUnsupervisedConference(InvokeSource.Hardware, appearanceModel);
        }

        #endregion
    }
}

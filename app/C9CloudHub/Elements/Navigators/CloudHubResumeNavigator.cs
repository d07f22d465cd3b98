using C9CallTypes.Pbx.Contracts.Services.CallManager;
using C9CallTypes.Pbx.Contracts.Services.PbxServices;
using C9CloudHub.Contracts.Elements.Pages;
using C9CloudHub.Contracts.Services;
using C9CloudHub.Contracts.Elements.CallWells;
using C9Logging.Contracts;
using DrameNix.Common.Components.Logging;
using DrameNix.Common.DialPadState;

namespace C9CloudHub.Elements.Navigators
{
    /// <summary>
    /// Provides buttons on a pbx call well on CloudHub to resume.
    /// </summary>
    public class CloudHubResumeNavigator :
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
        static CloudHubResumeNavigator()
        {
            Instance = new CloudHubResumeNavigator();
        }

        /// <summary>
        /// Restrict default construction.
        /// </summary>
        private CloudHubResumeNavigator()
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

            if (callWell is ICloudHubPbxCallWell cloudHubPbxCallWell)
            {
                // Manager and target call are looked up when the queued work runs, so a change of
                // target after the press is followed.
                cloudHubService.DispatcherProvider.Dispatcher.BeginInvoke(
                    () =>
                    {
                        var manager = cloudHubPbxCallWell.GetPbxManager();
                        var model = cloudHubPbxCallWell.GetTargetCallModel();
                        // Resume is skipped when the target call cannot be resumed, leaving the
                        // call untouched.
                        if (manager.CanResume(model))
                        {
                            manager.ResumePbx(model, InvokeSource.Hardware);
                        }
                    });
            }
            // Logged on every press, including when the call well was not a PBX one.
            _logService.Kpi("Resume key pressed on pbx call on CloudHub");
        }

        #endregion
    }
}

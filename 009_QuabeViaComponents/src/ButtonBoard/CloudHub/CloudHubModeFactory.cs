/*
 * Keeps one instance of each dial pad mode and decides which one is current, so the rest of the
 * hub reaches mode behaviour through CurrentMode. Every mode is built once in the constructor and
 * reused on each switch. Init must run before any SwitchMode call, because each change of
 * CurrentMode hands the stored service to the unload and load hooks. A switch always unloads the
 * old mode and then loads the new one, even when both are the same instance.
 */
namespace QuabeVia.Components.ButtonBoard.CloudHub
{
    using DrameNix.Common.DialPadState.CloudHub;
    using DrameNix.Contracts;
    using C9Logging.Contracts;

    public class CloudHubModeFactory : ICloudHubModeFactory
    {
        private readonly ILogService _logService;

        private ICloudHubMode _currentMode;

        public ICloudHubMode CurrentMode
        {
            get => _currentMode;
            // The old mode's OnUnloading runs before the field changes, so it still sees the
            // previous state. OnLoaded runs on the new mode afterwards. On the first assignment
            // from Init there is no old mode, which is why the unload call is null-conditional.
            private set
            {
                _currentMode?.OnUnloading(_cloudHubService);
                _currentMode = value;
                value.OnLoaded(_cloudHubService);
            }
        }

        private ICloudHubService _cloudHubService;

        private readonly ICloudHubMode _activityMode;

        private readonly ICloudHubMode _activityAdjustVolumeMode;

        private readonly ICloudHubMode _activityGoToPageMode;

        private readonly ICloudHubMode _recordingOnDemandMode;

        private readonly ICloudHubMode _silenceMode;

        private readonly ICloudHubMode _historyMode;

        /// <summary>
        /// The modes share the log service and live as long as the factory, so any state a mode
        /// keeps carries over between switches.
        /// </summary>
        public CloudHubModeFactory(ILogService logService)
        {
            _logService = logService;
            _activityMode = new CloudHubActivityMode(_logService);
            _activityAdjustVolumeMode = new CloudHubActivityAdjustVolumeMode(_logService);
            _activityGoToPageMode = new CloudHubActivityGoToPageMode(_logService);
            _recordingOnDemandMode = new CloudHubRecordingOnDemandMode(_logService);
            _silenceMode = new CloudHubSilenceMode(_logService);
            _historyMode = new CloudHubHistoryMode(_logService);
        }

        /// <summary>
        /// The stored service must be set before CurrentMode is assigned, because the setter passes
        /// it to OnLoaded at once.
        /// </summary>
        public void Init(ICloudHubService cloudHubService)
        {
            _cloudHubService = cloudHubService;
            CurrentMode = _activityMode;
        }

        public void SwitchMode(CloudHubMode targetMode)
        {
            switch (targetMode)
            {
                case CloudHubMode.Activity: CurrentMode = _activityMode; break;
                case CloudHubMode.AdjustVolume: CurrentMode = _activityAdjustVolumeMode; break;
                case CloudHubMode.GotToPage: CurrentMode = _activityGoToPageMode; break;
                case CloudHubMode.RecordingOnDemand: CurrentMode = _recordingOnDemandMode; break;
                case CloudHubMode.PageNavigation: CurrentMode = _silenceMode; break;
                case CloudHubMode.History: CurrentMode = _historyMode; break;
                // Any enum value without a case throws, and in that case the current mode is left
                // unchanged.
                default: throw new System.ArgumentOutOfRangeException(nameof(targetMode), targetMode, null);
            }
        }
    }
}

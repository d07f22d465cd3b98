using System;
using C9CloudHub.Contracts.Modes;
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;

namespace C9CloudHub.Modes
{
    /// <summary>
    /// Factory for managing CloudHub modes and switching between them.
    /// Implements the Factory pattern to create and manage different mode instances.
    /// </summary>
    public class CloudHubModeFactory : ICloudHubModeFactory
    {
        /// <summary>
        /// Only the mode instances are readonly; the current mode and the service are set later by
        /// Init, so the factory is usable only after Init has run.
        /// </summary>
        private readonly ILogService _logService;
        
        private ICloudHubMode _currentMode;
        private ICloudHubService _cloudHubService;
        
        private readonly ICloudHubMode _activityMode;
        private readonly ICloudHubMode _activityAdjustVolumeMode;
        private readonly ICloudHubMode _activityGoToPageMode; 
        private readonly ICloudHubMode _recordingOnDemandMode;
        private readonly ICloudHubMode _silenceMode;
        private readonly ICloudHubMode _historyMode;
        
        /// <summary>
        /// Gets or sets the current active CloudHub mode.
        /// When set, triggers OnUnloading for the previous mode and OnLoaded for the new mode.
        /// </summary>
        public ICloudHubMode CurrentMode
        {
            get => _currentMode;
            // The old mode is unloaded before the field changes, so its OnUnloading still sees the
            // service as it was; OnLoaded runs last, so the new mode is already current if it
            // reads CurrentMode.
            private set
            {
                // Unload the current mode before switching
                _currentMode?.OnUnloading(_cloudHubService);
                // Setting the same mode again is not skipped: it unloads and reloads that mode,
                // turning its function key off and back on.
                _currentMode = value;
                // Load the new mode
                value.OnLoaded(_cloudHubService);
            }
        }
        
        /// <summary>
        /// Initializes a new instance of the CloudHubModeFactory.
        /// Creates instances of all supported CloudHub modes.
        /// </summary>
        /// <param name="logService">The logging service for diagnostic output.</param>
        public CloudHubModeFactory(ILogService logService)
        {
            // Every mode is built once here and reused, so any state a mode keeps survives being
            // switched away from and back to.
            _logService = logService;
            
            // Initialize all mode instances
            _activityMode = new CloudHubActivityMode(_logService);
            _activityAdjustVolumeMode = new CloudHubActivityAdjustVolumeMode(_logService);
            _activityGoToPageMode = new CloudHubActivityGoToPageMode(_logService);
            _recordingOnDemandMode = new CloudHubRecordingOnDemandMode(_logService);
            _silenceMode = new CloudHubSilenceMode(_logService);
            _historyMode = new CloudHubHistoryMode(_logService);
        }

        /// <summary>
        /// Initializes the factory with the cloud hub service and sets the initial mode.
        /// </summary>
        /// <param name="cloudHubService">The cloud hub service instance.</param>
        public void Init(ICloudHubService cloudHubService)
        {
            // The service must be stored before CurrentMode is set, because the setter passes it
            // to OnLoaded; swapping these two lines would load Activity mode with a null service.
            _cloudHubService = cloudHubService;
            // There is no previous mode on the first call, so only OnLoaded runs here.
            CurrentMode = _activityMode;
        }

        /// <summary>
        /// Switches to the specified CloudHub mode.
        /// </summary>
        /// <param name="targetMode">The target CloudHubMode enum value.</param>
        /// <exception cref="ArgumentOutOfRangeException">Thrown when the mode is not supported.</exception>
        public void SwitchMode(CloudHubMode targetMode)
        {
            // Each enum value maps to one shared instance; a new mode needs a field, a constructor
            // line and a case here, or SwitchMode throws for it.
            switch (targetMode)
            {
                case CloudHubMode.Activity:
                    CurrentMode = _activityMode;
                    break;
                case CloudHubMode.ActivityAdjustVolume:
                    CurrentMode = _activityAdjustVolumeMode;
                    break;
                case CloudHubMode.ActivityGoToPage:
                    CurrentMode = _activityGoToPageMode;
                    break;
                case CloudHubMode.RecordingOnDemand:
                    CurrentMode = _recordingOnDemandMode; 
                    break;
                case CloudHubMode.Silence: 
                    CurrentMode = _silenceMode;
                    break;
                case CloudHubMode.History:
                    CurrentMode = _historyMode;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(targetMode), targetMode, null);
            }
        }
    }
}

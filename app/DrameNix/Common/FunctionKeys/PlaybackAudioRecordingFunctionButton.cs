/*
 * Toggles recorded-audio playback when the key is pressed and reports the outcome. A press calls
 * the playback service's play-or-stop toggle, queued on the hub's UI dispatcher for hub presses or
 * run inline for UI presses, then logs a KPI entry and shows a message. On a start it also asks
 * the function key service to set the Playback key state On by mapped key, rather than setting its
 * own State. The key service and hub service are injected separately from the shared function
 * service bundle.
 */
using C9CloudHub.Contracts.Services;
using C9Logging.Contracts;
using DrameNix.Common.Components.UserPreferences;
using System;
using System.Linq;

namespace DrameNix.Common.FunctionKeys
{
    using DrameNix.Common.Components.Notifications;

    using Services;

    /// <summary>
    /// Function key that starts or stops playback of recorded Shoutdown audio.
    /// </summary>
    public class PlaybackAudioRecordingFunctionButton : FunctionKeyHandlerBase
    {
        /// <summary>
        /// Used only to push state by mapped key. The update lands on the first handler in that
        /// service's list mapped to Playback, and is dropped while its list is null after log off.
        /// </summary>
        private readonly IFunctionKeyService _functionKeyService;
        /// <summary>
        /// Used only for the banner on the hub path. The dispatcher and playback service still come
        /// from the function service bundle.
        /// </summary>
        private readonly ICloudHubService _cloudHubService;

        public override MappedFunctionKey MappedFunction => MappedFunctionKey.Playback;

        /// <summary>
        /// AudioPlayOrStop returns true when playback started. Only that branch sets the key state
        /// On; a stop leaves the state as it was.
        /// </summary>
        public override void PressButton(bool pressed, bool fromCloudHub)
        {
            // Release events are ignored, so one physical press toggles playback once.
            if (!pressed)
            {
                return;
            }

            if (fromCloudHub)
            {
                // The hub path shows feedback with a hub banner, while the UI path publishes an
                // in-app notification.
                FunctionService.CloudHubService.Value.DispatcherProvider.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (FunctionService.PlaybackService.AudioPlayOrStop())
                    {
                        _logService.Kpi("User starts audio recording playback from CloudHub Function Button");
                        _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.Playback, FunctionState.On);
                        _cloudHubService.ShowBanner("Playback started.", NotificationLevel.Informational);
                        // The early return stops the stop-path logging and message from also
                        // running after a start.
                        return;
                    }

                    _logService.Kpi("User stops audio recording playback from CloudHub Function Button");
                    _cloudHubService.ShowBanner("Playback stopped.", NotificationLevel.Informational);
                }));
            }
            else
            {
                // UI presses call the playback service directly on the calling thread, with no
                // dispatcher hop.
                if (FunctionService.PlaybackService.AudioPlayOrStop())
                {
                    _logService.Kpi("User starts audio recording playback from UI Function Button");
                    _functionKeyService.UpdateFunctionKeyState(MappedFunctionKey.Playback, FunctionState.On);
                    FunctionService.NotificationService.Publish("Playback started.", NotificationLevel.Informational);
                    return;
                }

                _logService.Kpi("User stops audio recording playback from UI Function Button");
                FunctionService.NotificationService.Publish("Playback stopped.", NotificationLevel.Informational);
            }
        }

        public PlaybackAudioRecordingFunctionButton(
            ILogService logService,
            IFunctionService functionService,
            IFunctionKeyService functionKeyService,
            ICloudHubService cloudHubService)
            : base(logService, functionService)
        {
            Label = "Playback";
            Description = "The Playback function button allows users to replay the last two minutes of Shoutdown audio at their desk. Pressing the playback button starts the replay, pressing it again stops it, and pressing once more replays the most recent two minutes of audio.";
            Category = "Audio Playback";

            // Assigned after the base constructor has run and before any press can reach
            // PressButton.
            _functionKeyService = functionKeyService;
            _cloudHubService = cloudHubService;
        }
    }
}

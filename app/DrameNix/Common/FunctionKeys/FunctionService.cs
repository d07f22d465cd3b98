/*
 * Bundles the services that function key handlers call, so each handler receives one object
 * instead of many. The CloudHub service, button store and master volume controller are held as
 * Lazy values and resolved only when Value is first read. Handlers raise a search toggle through
 * ToggleSearch as an event, and global mute goes straight to the master volume controller.
 */
namespace DrameNix.Common.FunctionKeys
{
    using System;

    using C9CloudHub.Contracts.Services;

    using Components.Audio;
    using Components.Notifications;
    using Components.UserPreferences;

    using DialPadState;
    using DialPadState.UIClickMode;

    using Services;

    public class FunctionService : IFunctionService
    {
        private readonly Lazy<IMasterVolumeController> _masterVolumeController;

        public Lazy<ICloudHubService> CloudHubService { get; }
        public INotificationService NotificationService { get; }
        public IDndService DndService { get; }
        public Lazy<IButtonStore> ButtonStore { get; }
        public IUserPreferenceCacheService UserPreferenceCacheService { get; }
        public IUIClickModeService UIClickModeService { get; }
        public IPlaybackService PlaybackService { get; }

        public FunctionService(
            Lazy<ICloudHubService> cloudHubService,
            INotificationService notificationService,
            IDndService dndService,
            Lazy<IButtonStore> buttonStore,
            IUserPreferenceCacheService userPreferenceCacheService,
            IUIClickModeService uiClickModeService,
            IPlaybackService playbackService,
            Lazy<IMasterVolumeController> masterVolumeController)
        {
            CloudHubService = cloudHubService;
            NotificationService = notificationService;
            DndService = dndService;
            ButtonStore = buttonStore;
            UserPreferenceCacheService = userPreferenceCacheService;
            UIClickModeService = uiClickModeService;
            PlaybackService = playbackService;
            _masterVolumeController = masterVolumeController;
        }

        /// <summary>
        /// Raised by ToggleSearch; with no subscribers, a search toggle does nothing.
        /// </summary>
        public event Action ToggleGlobalSearch;

        public void ToggleSearch()
        {
            ToggleGlobalSearch?.Invoke();
        }

        public void ToggleGlobalMute()
        {
            // Reading Value here resolves the controller on the first mute request.
            _masterVolumeController.Value.MasterVolumeMute();
        }
    }
}

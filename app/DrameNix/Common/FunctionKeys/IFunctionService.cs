/*
 * Bundles the services that function keys use: cloud hub, notifications, do-not-disturb, button
 * store, user preferences, click mode and playback. It also offers actions that toggle search and
 * global mute.
 */
using System;
using C9CloudHub.Contracts.Services;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Notifications;
using DrameNix.Common.Components.UserPreferences;
using DrameNix.Common.DialPadState;
using DrameNix.Common.DialPadState.UIClickMode;
using DrameNix.Common.Services;

namespace DrameNix.Common.FunctionKeys
{
	public interface IFunctionService
	{
		/// <summary>
		/// Lazy&lt;T&gt; defers creating the hub service until its Value is first read; ButtonStore
		/// is wrapped the same way.
		/// </summary>
		Lazy<ICloudHubService> CloudHubService { get; }

		INotificationService NotificationService { get; }

		IDndService DndService { get; }

		Lazy<IButtonStore> ButtonStore { get; }

		IUserPreferenceCacheService UserPreferenceCacheService { get; }

		IUIClickModeService UIClickModeService { get; }

		IPlaybackService PlaybackService { get; }

		void ToggleSearch();

		void ToggleGlobalMute();

		event Action ToggleGlobalSearch; // an ugly event to notify the button content view model to toggle the search icon
	}
}

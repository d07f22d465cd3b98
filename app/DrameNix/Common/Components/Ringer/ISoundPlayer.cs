using System.Collections.Generic;
using System.Linq;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.FunctionKeys;

namespace DrameNix.Common.Components.Ringer
{
	/// <summary>
	/// Plays and stops a list of ringtones.
	/// </summary>
	public interface ISoundPlayer
	{
		/// <summary>
		/// Play a dial tone via the gateway.
		/// </summary>
		/// <param name="device"></param>
		/// <param name="digit">Digit to play.</param>
		/// <param name="freq"></param>
		/// <param name="levelq15"></param>
		/// <param name="duration"></param>
		/// <param name="direction">Direction.</param>
		/// <returns></returns>
		int PlayDtmfToneByGateway(AudioDeviceTarget device, int digit, int freq = 0, int levelq15 = 0,
			int duration = 150,
			int direction = 2);

		/// <summary>
		/// The comfort tone stays on for the device until StopDtComfortTone is called for it.
		/// </summary>
		void PlayDtComfortTone(AudioDeviceTarget device);

		void StopDtComfortTone(AudioDeviceTarget device);

		/// <summary>
		/// When set, intercom rings are suppressed.
		/// </summary>
		bool IntercomDoNotDisturb { get; }

		void SetIntercomDoNotDisturb(bool isOn);

		bool DialToneDoNotDisturb { get; }

		void SetDialToneDoNotDisturb(bool isOn);

		/// <summary>
		/// Every enrolled ringer, whatever its play state.
		/// </summary>
		IList<IRingerItem> AllRingers { get; }

		IRingtoneService RingtoneService { get; }

		/// <summary>
		/// Maps ringtone names to their sources.
		/// </summary>
		Dictionary<string, string> Ringtones { get; }

		AudioDeviceTarget NotificationDevice { get; }

		/// <summary>
		/// True while the player has sound in progress.
		/// </summary>
		bool IsBusy { get; }

		#region playing sounds

		/// <summary>
		/// Notifications play on NotificationDevice, which SetNotificationDevice can change
		/// mid-play.
		/// </summary>
		void PlayNotification(IRingerItem ringerItem);

		void StopNotification(string ringerId);

		/// <summary>
		/// The hold recall tone stays on until StopHoldRecall is called with the same ringerId.
		/// </summary>
		void PlayHoldRecall(IRingerItem ringerItem);

		void StopHoldRecall(string ringerId);

		/// <summary>
		/// Plays the specified ringerItem.
		/// </summary>
		void PlayRingBack(AudioDeviceTarget audioDeviceTarget, IRingerItem ringerItem);

		/// <summary>
		/// Stops playing the audio associated with the ringerId.
		/// </summary>
		/// <param name="ringerId">Id of the ringerItem.</param>
		void StopRingBack(string ringerId);

		/// <summary>
		/// The Immediate variants stop at once, without waiting for the next playback round.
		/// </summary>
		void StopRingBackImmediate(string ringerId);
		void StopSignalRingBackImmediate(string ringerId);

		/// <summary>
		/// Locates the ringer item and then stops it immediately 
		/// (without waiting for the next playback iteration).
		/// </summary>
		/// <param name="mediaId">MediaId of the ringer item.</param>
		void StopByMediaId(int mediaId);

		#endregion

		/// <summary>
		/// Quickly plays a sound without enrolling it into the system.
		/// Returns the Ranatech mediaId.
		/// </summary>
		int QuickPlay(string ringTone, RingCadence ringCadence, float volume = 100, AudioDeviceTarget device = AudioDeviceTarget.BusyWithNoActiveCall);

		/// <summary>
		/// Quickly stops a sound, enrolled outside the system.
		/// </summary>
		void QuickStop(AudioDeviceTarget device, int mediaId);

		/// <summary>
		/// Silences a currently played device (the volume is set at 0, but played still).
		/// </summary>
		/// <param name="ringerId"></param>
		void Silence(string ringerId);

		/// <summary>
		/// Unsilences a currently played device (the volume is set back at the set state).
		/// </summary>
		/// <param name="ringerId"></param>
		/// <param name="volumeToResumeAt"></param>
		void UnSilence(string ringerId, float volumeToResumeAt);

		/// <summary>
		/// Called from the gateway when a tone finished playing.
		/// </summary>
		/// <param name="id">Ranatech MediaId of the sound played.</param>
		void OnToneFinished(string id);

		/// <summary>
		/// Changes the notification device, during a notification.
		/// </summary>
		void SetNotificationDevice(AudioDeviceTarget oldDevice, AudioDeviceTarget newDevice);

		/// <summary>
		/// The two off-hook getters supply a ringtone and a cadence used together.
		/// </summary>
		string GetOnOffHookRingtone();

		RingCadence GetOnOffHookCadence();

		/// <summary>
		/// Log on and log off bracket the session; log off is expected to end playback that belongs
		/// to the user.
		/// </summary>
		void OnLogOn();
		void OnLogOff();

		/// <summary>
		/// Must be registered before playback that needs device selection.
		/// </summary>
		void RegisterAudioDeviceManager(IAudioDeviceManager audioDeviceManager);
	}
}

using System.Collections.Generic;
using MineTra.Contracts;
using DrameNix.Common.Components.Audio;
using DrameNix.Common.Components.Gateway;

namespace DrameNix.Common.Components.Ringer
{
	/// <summary>
	/// One ringtone enrolled with the sound player, with its play state and target device.
	/// </summary>
	public interface IRingerItem
	{
		/// <summary>
		/// Cadence of the ringtone.
		/// </summary>
		RingCadence RingCadence { get; }

		/// <summary>
		/// Name of the ringtone to play
		/// </summary>
		string RingTone { get; set; }

		/// <summary>
		/// Volume to play the ringtone.
		/// </summary>
		float Volume { get; }

		/// <summary>
		/// Id of the ringer.
		/// </summary>
		string RingerId { get; }

		/// <summary>
		/// Ranatech mediaId.
		/// </summary>
		int MediaId { get; }

		/// <summary>
		/// Current state of the playback.
		/// </summary>
		PlayState PlayState { get; }

		/// <summary>
		/// Use the select advisory on the defined device? Or the static select device?
		/// </summary>
		bool IsNotification { get; }

		/// <summary>
		/// If playing, this id represents device id is currently playing locally,
		/// or video chat if set to -1.
		/// </summary>
		AudioDeviceTarget PlayingDevice { get; set; }

		/// <summary>
		/// Determines if this device can play.
		/// A device can play if none of the previous boxes are in a playing state this round and this 
		///   box isn't finished playing.
		/// </summary>
		/// <returns>True if can play.</returns>
		bool CanPlay(ISoundPlayer soundPlayer);

		/// <summary>
		/// Moves the item to Playing on a device chosen through the audio device manager.
		/// </summary>
		void Play(ISoundPlayer soundPlayer, IAudioControl audioControl, IAudioDeviceManager audioDeviceManager);

		/// <summary>
		/// Stops the ringtone.
		/// </summary>
		bool TryStop(IAudioControl audioControl, string ringerId, bool tempPause);

		/// <summary>
		/// Stops by media id rather than ringer id; tempPause marks the stop as a pause, not the
		/// end of the ring.
		/// </summary>
		bool TryStop(IAudioControl audioControl, int mediaId, bool tempPause);

		/// <summary>
		/// Silences the play back.
		/// </summary>
		bool TrySilence(IAudioControl audioControl, string ringerId);

		/// <summary>
		/// Unsilences the play back and resumes it at the specified volume.
		/// </summary>
		/// <param name="volumeToResumeAt">The volume to resume at.</param>
		bool TryUnSilence(string ringerId, float volumeToResumeAt);

		/// <summary>
		/// Based on the type of ringer, will retrieve the next items.
		/// </summary>
		IEnumerable<IRingerItem> GetNextPlayableItems(ISoundPlayer soundPlayer);
	}
}

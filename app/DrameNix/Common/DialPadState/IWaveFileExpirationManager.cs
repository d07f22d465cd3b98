using System;
using System.Collections.Generic;
using MineTra.Contracts;

namespace DrameNix.Common.DialPadState
{
	/// <summary>
	/// Stops wave file playback on a device after a set time and raises WaveFileExpired when it
	/// does.
	/// </summary>
	public interface IWaveFileExpirationManager
	{
		event EventHandler<WaveFileExpiredArgs> WaveFileExpired;

		void Initialize();

		void OnLogOff();

		/// <summary>
		/// Matches the expiry timers to the dial pad buttons that are active now.
		/// </summary>
		void ControlDialPadDevices(List<IDialPadItem> activeButtons);

		/// <summary>
		/// Initiate the auto expiration of wave file for this device / call type
		/// </summary>
		void Start(AudioDeviceTarget device, CallType callType);

		/// <summary>
		/// Stops the auto expiration of wave file for this device / call type
		/// </summary>
		void Stop(AudioDeviceTarget device, CallType callType);
	}
}

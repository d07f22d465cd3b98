using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using MineTra.Contracts;
using MineTra.Contracts.Gateway.Models;
using C9StateMachine;

namespace DrameNix.Common.Components.WarningTone
{
	/// <summary>
	/// Service that decides if warning tones should be played,
	/// based on incoming session status updates and dialpad connection
	/// state updates.
	/// </summary>
	public interface IWarningToneService : INotifyPropertyChanged
	{
		/// <summary>
		/// True once the service has started taking updates.
		/// </summary>
		bool Started { get; }

		bool IsShoutDownSessionWarningToneActivated(Session session, ShoutDownState state);

		bool IsRingDownSessionWarningToneActivated(Session session, RingDownState state);

		bool IsIntercomSessionWarningToneActivated(Session session, IntercomState state);

		/// <summary>
		/// Called on a session update to show/hide the warning tone.
		/// </summary>
		/// <param name="c9Ref">Refencerence number.</param>
		/// <param name="statusActive">If the call is active.</param>
		/// <param name="hasVolume">If the audio volume is greater than 0.</param>
		/// <param name="device">Has the device, console involved.</param>
		/// <param name="sessions">All sessions on this account.</param>
		/// <param name="recording">the recording state of a session</param>
		/// <returns>True if warning tone toggles on/off.</returns>
		bool UpdateSession(string c9Ref, bool statusActive, bool hasVolume,
			AudioDeviceTarget device, IList<Session> sessions, bool recording);

		/// <summary>
		/// Called on a pbx status session update to show/hide the warning tone.
		/// </summary>
		/// <param name="c9Ref">Refencerence number.</param>
		/// <param name="statusActive">If the call is active.</param>
		/// <param name="enableLocal"></param>
		/// <param name="device">Has the device, console involved.</param>
		/// <returns>True if warning tone toggles on/off.</returns>
		bool UpdatePbxSession(string c9Ref, bool statusActive, bool enableLocal,
			AudioDeviceTarget device);

		/// <summary>
		/// Holds the offset between server time and local time so server timestamps can be read on
		/// the local clock.
		/// </summary>
		void UpdateServerTime(long serverTime, System.DateTime localTime);

		/// <summary>
		/// The returned completion source finishes when log off cleanup is done.
		/// </summary>
		TaskCompletionSource<object> OnLogOff();
	}
}

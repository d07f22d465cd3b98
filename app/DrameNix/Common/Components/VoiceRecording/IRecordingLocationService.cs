/*
 * Sets up the recording folder for a user and returns a RecordingFileStorage outcome. It also
 * exposes the path, setup state, IO strategy, file expiry in seconds and a log-off hook.
 */
using System.Threading.Tasks;
using DrameNix.Common.Components.Gateway;
using DrameNix.Common.Components.OS;

namespace DrameNix.Common.Components.VoiceRecording
{
	public interface IRecordingLocationService
	{
		Task<RecordingFileStorage> RecordingFolderSetup(UserInfo userInfo);

		bool IsServiceSetup { get; }

		string RecordingPath { get; }

		bool IsInitialized { get; }

		ILocalServiceIoStrategy GetIoStrategy();

		int GetRecordingFileExpiryInSecs();

		void OnLogOff();

		void StartDiskSpaceTask();
	}
}

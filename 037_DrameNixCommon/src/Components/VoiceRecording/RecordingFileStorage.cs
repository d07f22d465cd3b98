namespace DrameNix.Common.Components.VoiceRecording
{
	/// <summary>
	/// Result of the recording folder setup.
	/// </summary>
	public enum RecordingFileStorage
	{
		VoiceRecordingDisabled,
		StandardRecordingSetup,
		FortifyRecordingSetup,
		DiskFull,
		FortifyNotSetupCorrectly
	}
}

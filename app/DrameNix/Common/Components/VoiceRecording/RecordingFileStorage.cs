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
		FortifyNotSetupCorrectly,

		// Members below are added from the callers: the same results under the names they use
		// (the recording service is the Fortify setup, the app's own the standard one).
		SetupOnService = FortifyRecordingSetup,
		SetupOnApp = StandardRecordingSetup,
		InsufficientStorage = DiskFull,
		IntegrityVerificationFailed = FortifyNotSetupCorrectly
	}
}

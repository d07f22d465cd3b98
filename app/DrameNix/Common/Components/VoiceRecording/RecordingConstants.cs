/*
 * Holds the file name extension string shared by the voice recording code.
 */
namespace DrameNix.Common.Components.VoiceRecording
{
	public static class RecordingConstants
	{
		public const string ObfuscatedFileExtension = ".c9w";
	}
}

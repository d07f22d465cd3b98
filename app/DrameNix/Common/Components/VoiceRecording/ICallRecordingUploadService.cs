/*
 * Uploads a queued recording to a URL, optionally with a type string and notes, and returns a
 * CallRecordUploadResult. It is also told when the service stops.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.VoiceRecording
{
	public interface ICallRecordingUploadService
	{
		Task<CallRecordUploadResult> Upload(string url, RecordingFileQueueItem recording, string arType, IEnumerable<string> arNotes);

		void OnServiceStopped();
		Task<CallRecordUploadResult> Upload(string url, RecordingFileQueueItem recording);
	}
}

using System.Collections.Generic;
using System.Threading;
using DrameNix.Common.Models;

namespace DrameNix.Common.Components.VoiceRecording
{
	/// <summary>
	/// Queue of recording files awaiting local or cloud upload.
	/// </summary>
	public interface IBlockingFileCollection
	{
		void Enqueue(RecordingFileQueueItem item);

		/// <summary>
		/// Blocks until an item is there or the token is cancelled; returns false on cancellation.
		/// </summary>
		bool TryPeek(out RecordingFileQueueItem item, CancellationToken token,
			RecordingStorage recordingStorage);

		bool TryGetNextRecording(out RecordingFileQueueItem item, CancellationToken token);

		int Count();

		void UpdateCloudUploadStatus(RecordingFileQueueItem item);
		void UpdateLocalUploadStatus(RecordingFileQueueItem item);
		void UpdateDeleteToNoneStatus(RecordingFileQueueItem item);
		/// <summary>
		/// The delay pushes the item's queue time later, so a failed upload is retried after that
		/// many seconds.
		/// </summary>
		void UpdateQueueTimeStamp(long id, int delayInSeconds = 0);
		void SetCloudUploadFailureReported(long id, string failureReason);
		void SetLocalUploadFailureReported(long id, string failureReason);

		/// <summary>
		/// Stores the running count of cloud upload failures for the item.
		/// </summary>
		void SetCloudUploadFailureCount(long id, int failureCount);
		bool IsExists(string fileName);

		/// <summary>
		/// This will fetch a fresh object based on the id
		/// This is required in some cases where s3UploadRecordingAsync returns failed
		/// because during the course of time, the place where we are trying to save changes is nulll.
		/// This will resolve that issue
		/// </summary>
		/// <returns></returns>
		RecordingFileQueueItem GetRecordingQueueItemById(RecordingFileQueueItem item);

		/// <summary>
		/// Entries whose upload has completed.
		/// </summary>
		IEnumerable<RecordingFileQueueItem> GetUploadedEntries(CancellationToken token);

		IEnumerable<string> RecordingNames();
	}
}

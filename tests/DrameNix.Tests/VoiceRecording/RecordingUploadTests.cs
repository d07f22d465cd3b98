/*
 * Drives CallRecordingUploadService.Upload against fakes for logging, checksums and REST calls,
 * checking how it classifies a 401 answer.
 */
using System.Threading.Tasks;
using C9Logging.Contracts;
using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Components.Checksum;
using DrameNix.Common.Components.RestCall;
using DrameNix.Common.Components.VoiceRecording;
using DrameNix.Common.Models;
using DrameNix.Tests.Components;
using Xunit;

namespace DrameNix.Tests.VoiceRecording
{
    public class RecordingUploadTests
    {
        // The server rejects the credentials and sends no status message: the upload reports the
        // rejection instead of a transient failure to retry.
        [Fact]
        public void Rejected_credentials_without_a_status_message_are_not_retried_as_transient()
        {
            // Only UploadFileAsync is answered, with status 401 and nothing else set, and every
            // other call on this fake gets null.
            var rest = Fake.Of<IRestCallService>((name, args) =>
                name == "UploadFileAsync" ? Task.FromResult(new StatusResponse<string> { Status = 401 }) : null);
            var service = new CallRecordingUploadService(Fake.Of<ILogService>(),
                Fake.Of<IChecksumService>((name, args) => "md5"), rest);
            var recording = new RecordingFileQueueItem { Path = "rec1.mp4", FileBytes = new byte[] { 1 } };

            // Result blocks until the upload task has finished, so the assertion sees the final
            // outcome.
            var result = service.Upload("https://recordings.example/upload", recording, "ar", new[] { "note" }).Result;

            Assert.Equal(CallRecordUploadResult.FailInvalidAccessCredentials, result);
        }
    }
}

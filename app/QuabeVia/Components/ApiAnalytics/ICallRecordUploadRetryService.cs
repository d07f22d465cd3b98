/*
 * Declares upload retries for recordings: initialization with a recording path, a write-only
 * server-available flag, cleanup, logoff and recording names.
 */
using System.Collections.Generic;

namespace QuabeVia.Components.ApiAnalytics
{
    public interface ICallRecordUploadRetryService
    {
        void Initialize(string recordingPath);
        bool RecordingServerAvailable { set; }
        void CleanupUploadRetries();
        void OnLogOff();
        IEnumerable<string> RecordingNames();
    }
}

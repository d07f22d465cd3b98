using System.Collections.Generic;

using DrameNix.Common.Components.ActivityRecord;
using DrameNix.Common.Models;

namespace DrameNix.Common.Compliance
{
    /// <summary>
    /// Tracks recordings that are expected for calls, so that uploads can be matched against them.
    /// </summary>
    public interface IComplianceExpectedRecordingService
    {
        void AddRecordingExpectation(ExpectedRecordingData data);
        void AddRangeRecordingExpectation(IEnumerable<ExpectedRecordingData> metadata);
        IEnumerable<ExpectedRecordingData> GetRecordingExpectation(string c9ReferenceNumber);
        /// <summary>
        /// Returns the expectations that were removed.
        /// </summary>
        IEnumerable<ExpectedRecordingData> DeleteRecordingExpectation(int recordId);
        /// <summary>
        /// Parses callback JSON and returns the expectations affected by it.
        /// </summary>
        IEnumerable<ExpectedRecordingData> ProcessCallbackData(string callbackJson);
        /// <summary>
        /// Attaches metadata taken from the given activity records to the matching expectations.
        /// </summary>
        void AddMetadata(List<IActivityRecord> activityRecords);

        /// <summary>
        /// A specific file was uploaded with a call record so it is no longer required in expected recordings.
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        IEnumerable<ExpectedRecordingData> RemoveRecordingExpectationByFilename(string filename);
    }
}

/*
 * One call record inside a compliance call: its device, recording file and mode, and its activity
 * records, with ParentCall linking back to the owning call. It repeats the call's
 * terminate-then-process steps at record level: ForceTerminate yields a record-level result, and
 * Process takes both the call-level and the record-level results and returns a bool.
 */
using System.Collections.Generic;

using MineTra.Contracts;

using DrameNix.Common.Models;

namespace DrameNix.Common.Compliance
{
    public interface IComplianceCallRecord<TRequest, TState> where TRequest : IComplianceRequest<TState>
    {
        IList<IComplianceActivityRecord<TRequest, TState>> ActivityRecords { get; }
        AudioDeviceTarget Device { get; }
        string RecordingFile { get; }
        RecordingChannelizedMode RecordingChannelizedMode { get; }
        bool IsRecorded { get; }
        string TimeStamp { get; }
        bool OpusVad { get; }
        IComplianceCall<TRequest, TState> ParentCall { get; }
        bool IsEnded { get; }

        bool Process(TRequest request,
            ComplianceCallTerminationResult<TRequest, TState> callTerminationResult,
            ComplianceCallRecordTerminationResult<TRequest, TState> crTerminationResult);

        ComplianceForceTerminationReason ShouldForceTerminate(TRequest request);

        ComplianceCallRecordTerminationResult<TRequest, TState> ForceTerminate(TRequest request,
            ComplianceForceTerminationReason terminationReason);
    }
}

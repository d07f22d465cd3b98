/*
 * Carry the outcome of a forced termination: CompleteProcess on the call-level result makes
 * ComplianceServiceBase.Process stop instead of starting a replacement call, and the call-record
 * variant holds the same flag and reason for one call record.
 */
namespace DrameNix.Common.Compliance
{
    public class ComplianceCallTerminationResult<TRequest, TState> where TRequest : IComplianceRequest<TState>
    {
        public bool CompleteProcess { get; set; }
        public ComplianceForceTerminationReason TerminationReason { get; set; }
        public IComplianceCall<TRequest, TState> TerminatedCall { get; set; }
        public ComplianceCallRecordTerminationResult<TRequest, TState> CallRecordTerminationResult { get; set; }
    }

    public class ComplianceCallRecordTerminationResult<TRequest, TState> where TRequest : IComplianceRequest<TState>
    {
        public bool CompleteProcess { get; set; }
        public ComplianceForceTerminationReason TerminationReason { get; set; }
        public IComplianceCallRecord<TRequest, TState> TerminatedCallRecord { get; set; }
    }

}
